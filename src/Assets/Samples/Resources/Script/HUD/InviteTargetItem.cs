/*
 * Renders one contact row. SetData resolves the contact's cached account brief into a name, rank
 * sprite, rank label, head icon and status line, and clicking the row sends a platoon invite for
 * that account. Rows are spawned from a shared static template, which must be set before GetNew is
 * called.
 */
using UnityEngine;
using System.Collections.Generic;

public class InviteTargetItem : MonoBehaviour
{
    static GameObject mTemplate;
    public UISprite rank;
    public UILabel rankLabel;
    public UILabel name;
    public UILabel statu;
    public GameObject eventReceiver;
    public delegate void InviteDelegate(InviteTargetItem Sender);
    private object mData;
    public InviteDelegate onItemClick;

    public object Data
    {
        get { return mData; }
    }

    public UISprite HeroIcon;
    public int AccountID
    {
        get
        {
            // Returns -1 when the data is not a Contact, and also when it is null.
            if (mData is LocalContacts.Contact)
            {
                return (mData as LocalContacts.Contact).mAccountID;
            }
            return -1;
        }
    }

    void Awake()
    {
    }

    void Start()
    {
    }

    public void SetData(object _data)
    {
        mData = _data;
        if (mData is LocalContacts.Contact)
        {
            LocalContacts.Contact contact = (mData as LocalContacts.Contact);
            DataStructure.AccountBrief ab = AccountCache.RetrieveBrief(contact.mAccountID);
            // With no cached brief, the labels keep whatever they showed before.
            if (ab != null)
            { 
            name.text = ab.mName;
            LadderTable.Data data = LadderTable.GetWithPoints(ab.mPoint, ab.mRoundDown);
            // Grand accounts show one segment and one ladder level above the table entry; for
            // example, segment 3 becomes segment_4.
            rank.spriteName = "segment_" + (ab.mGrand ? data.mSegment + 1 : data.mSegment);
            rankLabel.text = Localization2.GetBold("ladder_" + (ab.mGrand ? data.mLevel + 1 : data.mLevel));
            HeroIcon.spriteName = ab.mHeadIcon.ToString();
            RefreshStatu(contact.mStatus, ab.mLastLogoutTime);
            }
        }
    }

    public void OnItemClick(GameObject Sender)
    {
        if (mData == null) return;
        // Only contacts in the Lobby can be invited. The cast assumes that the data set through
        // SetData was a Contact.
        if (((LocalContacts.Contact)mData).mStatus != UserStatus.Lobby) return;
        Invite();
        if (onItemClick != null)
        {
            onItemClick(this);
        }
    }

    void Invite()
    {
        List<int> targets = new List<int>();
        targets.Add(AccountID);
        ServerUtils.PlatoonInvite(targets.ToArray());
    }

    void RefreshStatu(UserStatus _statu, long logtoutTime)
    {
        statu.text = Localization2.Get("contact_status_" + (int)_statu);
        // The click receiver is turned off first and re-enabled only for Lobby status, so any
        // status change clears an earlier enable.
        eventReceiver.SetActive(false);
        if (_statu == UserStatus.Game)
        {
            statu.color = NGUIMath.HexToColor(0xd52728ffu);
        }
        else if (_statu == UserStatus.Queue)
        {
            statu.color = NGUIMath.HexToColor(0x5ca4ccffu);
        }
        else if (_statu == UserStatus.Lobby)
        {
            statu.color = NGUIMath.HexToColor(0x2abd4dffu);
            eventReceiver.SetActive(true);
        }
        else if (_statu == UserStatus.Offline)
        {
            statu.color = NGUIMath.HexToColor(0x7b838affu);
            // For offline rows, the localized status text is replaced by a string built from the
            // logout time.
            statu.text = GameUtility.LogoutTimeToString(logtoutTime);
        }
    }

    public static void SetTemplate(GameObject template)
    {
        mTemplate = template;
    }

    public static InviteTargetItem GetNew()
    {
        return GameObject.Instantiate(mTemplate).GetComponent<InviteTargetItem>();
    }
}
