/*
 * One cell of the 30-day check-in grid, or a blank filler when given day -1. Setup finds the table
 * entry whose mDays equals the day and shows its first reward, the day number and a gray or yellow
 * frame chosen by the entry's mNum; Refresh later updates only the redeemed marker, alpha and the
 * "sign_1" highlight effect. The effect is placed at the cell's position in CheckInPanel2's space
 * and hidden each frame while a ShowRewards instance exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class CIDailyItem : MonoBehaviour 
{
    public UIWidget pAlphaRoot;
    public GameObject pItem;
    public UILabel pDay;
    public UISprite pEmpty;
    public UISprite pGray;
    public UISprite pYellow;
    public UISprite pRedeemed;

    short mDay;
    GameObject mEffect = null;

    void OnDestroy()
    {
        if(mEffect != null)
        {
            DestroyImmediate(mEffect);
            mEffect = null;
        }
    }

    void Update()
    {
        if(mEffect != null)
        {
            // Polled every frame so the highlight disappears while the rewards popup is open and
            // returns after it closes.
            mEffect.SetActive(CheckInPanel2.instance.IsEffectsVisable());
        }
    }

    public void Setup(short i)
    {
        mDay = i;

        // A filler shows only pEmpty; Refresh returns early for it.
        if (mDay == -1)
        {
            pItem.SetActive(false);
            pDay.gameObject.SetActive(false);
            pEmpty.gameObject.SetActive(true);
            pGray.gameObject.SetActive(false);
            pYellow.gameObject.SetActive(false);
            pRedeemed.gameObject.SetActive(false);
        }
        else
        {
            List<RewardTable.CheckInRewardInfo> info = RewardTable.FullCheckInRewards();

            // If no entry's mDays matches, the cell's widgets keep their prefab state.
            foreach (RewardTable.CheckInRewardInfo inf in info)
            {
                if( inf.mDays == mDay )
                {
                    // E.g. with 6 rewards redeemed and check-in open, day 7 is redeemable and days
                    // 1 to 6 are redeemed.
                    bool redeemable = LocalRewards.checkInRedeemable && mDay == (LocalRewards.redeemedCheckInReward + 1);
                    bool redeemed = ( mDay <= LocalRewards.redeemedCheckInReward );

                    pItem.GetComponent<RewardItem>().SetMailReward( inf.mRewards[0] );
                    pItem.SetActive(true);

                    pDay.text = GameUtility.BoldItalic(mDay.ToString());
                    pDay.gameObject.SetActive(true);
                    pEmpty.gameObject.SetActive(false);
                    pGray.gameObject.SetActive(inf.mNum == 1);
                    pYellow.gameObject.SetActive(inf.mNum == 2);
                    pRedeemed.gameObject.SetActive(redeemed);

                    pAlphaRoot.alpha = redeemed ? 0.5f : 1.0f;

                    if(redeemable)
                    {
                        // Invoked by name after half a second, so the string must match the
                        // SetEffect method.
                        Invoke("SetEffect", 0.5f);
                    }
                    else
                    {
                        mEffect = null;
                    }

                    break;
                }
            }
        }

    }

    public void Refresh()
    {
        if (mDay == -1)
            return;


        bool redeemable = LocalRewards.checkInRedeemable && mDay == (LocalRewards.redeemedCheckInReward + 1);
        bool redeemed = (mDay <= LocalRewards.redeemedCheckInReward);


        pRedeemed.gameObject.SetActive(redeemed);

        pAlphaRoot.alpha = redeemed ? 0.5f : 1.0f;

        if (redeemable)
        {
            SetEffect();
        }
        else if(mEffect != null)
        {
            DestroyImmediate(mEffect);
            mEffect = null;
        }
    }

    void SetEffect()
    {
        mEffect = UIEffect.Play("sign_1", false, true);
        // Converts this cell's world position into CheckInPanel2's local space and uses it as the
        // effect's local position.
        mEffect.transform.localPosition = CheckInPanel2.instance.transform.InverseTransformPoint(transform.position);
    }
}
