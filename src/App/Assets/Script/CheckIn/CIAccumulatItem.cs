/*
 * One card in the accumulative check-in list, showing a staff reward tied to a check-in day. Setup
 * stores the day and reward, binds the reward display, picks the background from the staff's
 * rating and shows the staff name; Refresh then derives the card's state from LocalRewards.
 * Holding the card down shows a staff tip, built once from staffPrefeb and afterwards only
 * toggled.
 */
using UnityEngine;

public class CIAccumulatItem : MonoBehaviour
{
    public UIWidget pAlphaRoot;
    public UISprite pBg;
    public GameObject pItem;
    public UISprite pRedeemed;
    public UISprite pHint;
    public UILabel pTitle;
    public UILabel pAmount;
    public Transform tipsRoot;
    public GameObject staffPrefeb;
    private GameObject tips;

    short mDay;
    DataStructure.Reward mReward;

    public void Setup(short i, DataStructure.Reward r)
    {
        mDay = i;
        mReward = r;

        this.pItem.GetComponent<RewardItem>().SetMailReward(r);


        // The reward's mShortParam is used as the staff id, both here and for the tip in OnPress.
        StaffTable.Data staff = StaffTable.Get(r.mShortParam);

        pBg.spriteName = "ci_act_bg_" + staff.mRating;
        pAmount.text = Localization2.Get(staff.mNameId);

        Refresh();
    }

    public void Refresh()
    {
        // With redeemedCheckInReward at 4, days 1 to 4 count as redeemed and day 5 is redeemable
        // only while checkInRedeemable is set.
        bool redeemable = LocalRewards.checkInRedeemable && mDay == (LocalRewards.redeemedCheckInReward + 1);
        bool redeemed = (mDay <= LocalRewards.redeemedCheckInReward);

        string promt = string.Empty;

        if (!redeemed)
        {
            // The localized title receives the day number as its format argument.
            promt = string.Format(Localization2.Get("checkin_accumulative_title1"), mDay);
        }
        else
        {
            promt = string.Format(Localization2.Get("checkin_accumulative_title3"));
        }

        pTitle.text = GameUtility.BoldItalic(promt);

        pHint.gameObject.SetActive(redeemable);
        pRedeemed.gameObject.SetActive(redeemed);

        pAlphaRoot.alpha = redeemed ? 0.5f : 1.0f;
    }

    /// <summary>
    /// Receives true on press and false on release, so the tip is visible only while the card is
    /// held.
    /// </summary>
    private void OnPress(bool value)
    {
        if(value)
        {
            if (tips == null)
            {
                GameObject tip = (GameObject)Instantiate(staffPrefeb);
                ChestStaffItem infoItem = tip.GetComponent<ChestStaffItem>();
                infoItem.SetStaffKind(mReward.mShortParam);
                tip.gameObject.transform.parent = tipsRoot.transform;
                tip.gameObject.transform.localScale = Vector3.one;
                // Under tipsRoot, the tip is placed at the negative of this card's local y.
                tip.gameObject.transform.localPosition = new Vector3(0, -transform.localPosition.y, 0);
                tips = tip.gameObject;
            }
            else
            {
                tips.gameObject.SetActive(true);
            }
            
        }
        else
        {
            if (tips != null)
            {
                tips.gameObject.SetActive(false);
            }
        }
    }
}
