/*
 * One day slot in the seven-day panel. Setup loads the day's login reward (table index day-1),
 * shows either a tank sprite or a RewardItem, and marks days already redeemed; Refresh updates
 * those marks. The slot that is next to redeem gets a particle effect, positioned in the panel's
 * space and hidden each frame while a ShowRewards popup exists.
 */
using UnityEngine;

public class SevenDayRewardItem : MonoBehaviour 
{
    public RewardItem pRewardItem;
    public UISprite pRewardTankIcon;
    public UISprite pGoldEdge;
    public UILabel pDay;
    public UILabel pRewardItemRewardItemNames;
    public UILabel pRewardItemRewardedLabels;
    public UISprite pRewardItemRewardedMasks;
    public Transform pEffectPos;

    short mDay;
    RewardTable.LoginRewardInfo mInfo;
	GameObject mEffect;

    void OnDestroy()
    {
		if(mEffect != null)
		{
            // DestroyImmediate removes the effect together with the slot right away.
            DestroyImmediate(mEffect);
            mEffect = null;
		}
    }

    void Update()
    {
        if(mEffect != null)
        {
            mEffect.SetActive(SevenDayLoginPanel.instance.IsEffectsVisable());
        }
    }

    public void Setup(short day)
    {
        mDay = day;
        mInfo = RewardTable.LoginReward((short)(day - 1));
        if(mInfo.mReward.mType == RewardType.Tank)
        {
            pRewardItem.gameObject.SetActive(false);
            pRewardTankIcon.gameObject.SetActive(true);
            if(mInfo.mIsSpecial)
            {
                // Special tank rewards use the big sprite, others the small one; both are suffixed
                // by the tank id.
                pRewardTankIcon.spriteName = "tank_big_" + mInfo.mReward.mShortParam;
            }
            else
            {
                pRewardTankIcon.spriteName = "tank_small_" + mInfo.mReward.mShortParam;
            }
        }
        else
        {
            pRewardItem.gameObject.SetActive(true);
            pRewardTankIcon.gameObject.SetActive(false);
            pRewardItem.SetMailReward(mInfo.mReward);
        }

        if(pGoldEdge != null)
        {
            pGoldEdge.gameObject.SetActive(mInfo.mReward.mType == RewardType.Tank);
        }

        pDay.text = day.ToString();
        pRewardItemRewardItemNames.text = mInfo.mReward.ToString() + "X" + mInfo.mReward.mLongParam;
        // e.g. with loginLastRedeemed 3, days 1 to 3 show the rewarded label and mask.
        pRewardItemRewardedLabels.gameObject.SetActive(mDay <= LocalRewards.loginLastRedeemed);
        pRewardItemRewardedMasks.gameObject.SetActive(mDay <= LocalRewards.loginLastRedeemed);

        // Only the day right after the last redeemed one, e.g. day 4 after 3, gets the effect, and
        // only while a login reward is redeemable.
        if(mDay == LocalRewards.loginLastRedeemed + 1 && LocalRewards.loginRedeemable)
        {
            SetEffect();
        }
		else
		{
			mEffect = null;
		}
    }

    public void Refresh()
    {
        pRewardItemRewardedLabels.gameObject.SetActive(mDay <= LocalRewards.loginLastRedeemed);
        pRewardItemRewardedMasks.gameObject.SetActive(mDay <= LocalRewards.loginLastRedeemed);
		
        if(mDay == LocalRewards.loginLastRedeemed + 1 && LocalRewards.loginRedeemable)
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
		string name = !mInfo.mIsSpecial ? "sign_2" : "sign_3";
		mEffect = UIEffect.Play(name, false, true);
		// Converts the anchor's world position into the panel's local space.
		mEffect.transform.localPosition = SevenDayLoginPanel.instance.transform.InverseTransformPoint(pEffectPos.position);
	}


}
