/*
 * Row for one contact in the platoon invite list. Setup stores the id, and Refresh fills name and
 * rank from the account cache and status, color, opacity and the invite button from the contact
 * list. The button shows only for contacts in the lobby and is kept disabled while the contact is
 * in the platoon's invitee cache.
 */
using UnityEngine;

public class InviteItem : MonoBehaviour
{
    public UILabel contactName;
    public UILabel vip;
    public RankIcon rank;
    public UILabel companyName;
    public UILabel status;
    public UIButton2 buttonInvite;
    public Color32[] statusLabelColors;

    int mContactID;
    float mAlpha;

    public int contactID { get { return mContactID; } }
    public float alpha { get { return mAlpha; } }

	void Update()
	{
        // Rechecked each frame so the button follows changes to the invitee cache.
        if (buttonInvite.gameObject.activeSelf) buttonInvite.isEnabled = !LocalPlatoon.HasInviteeCache(mContactID);
	}

    public void Setup(int contactID)
    {
        mContactID = contactID;
    }

    public void Refresh()
    {
        var briefInfo = AccountCache.RetrieveBrief(mContactID);

        if (briefInfo != null)
        {
            contactName.text = briefInfo.mName;
            rank.Set(RankTable.GetRank(briefInfo.mVictories));
        }

        var contact = LocalContacts.Get(mContactID);

        if (contact != null)
        {
            status.text = Localization2.Get("contact_status_" + ((int)contact.mStatus).ToString());
            // Indexed by the numeric status, so the array needs an entry for every status value.
            status.color = statusLabelColors[(int)contact.mStatus];
            // When no contact is found, the earlier mAlpha (0 before any) is applied below.
            mAlpha = contact.mStatus == UserStatus.Offline ? 0.5f : 1.0f;
            buttonInvite.gameObject.SetActive(contact.mStatus == UserStatus.Lobby);

            if (buttonInvite.gameObject.activeSelf) buttonInvite.isEnabled = !LocalPlatoon.HasInviteeCache(mContactID);
        }

        GetComponent<UIWidget>().alpha = mAlpha;
    }

    public void OnButtonInvite()
    {
        ServerUtils.PlatoonInvite(new int[] { mContactID });
        // Cached as well as sent so Update keeps the button disabled.
        LocalPlatoon.CacheInvitee(mContactID);
        buttonInvite.isEnabled = false;
    }
}
