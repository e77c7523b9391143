/*
 * Renders one login reward row from its index. SetData fetches the entry and shows the required
 * days, the reward name and the count. It then picks a redeem button, a redeemed marker or
 * neither, based on the login count and the last redeemed day count. OnRedeemClick repeats the
 * same checks before asking the server to redeem.
 */
using UnityEngine;

/// <summary>
/// Login奖励项
/// </summary>
public class WelfareLoginRewardItem : ScrollItem
{
	public UISprite progress;
	
	public UILabel loginDays;
	public UILabel rewardName;
	public UILabel rewardCount;
	
	public UISprite redeemed;
	public UIButton2 btnRedeem;

	static GameObject mTemplate;
	
	RewardTable.LoginRewardInfo mRewardData;
	
	// 设置模版节点
	public static void SetTemplate(GameObject _template)
	{
		mTemplate = _template;
	}
	
	// 对象池接口
	public static WelfareLoginRewardItem GetNew()
	{
		GameObject _item = GameObject.Instantiate(mTemplate) as GameObject;
		return _item.GetComponent<WelfareLoginRewardItem>();
	}

	public override void SetData (object _data)
	{
		// The boxed value must be an int, unlike the level-up item, which takes a short.
		SetData((int)_data);
	}
	
	public void SetData(int _data)
	{
		mRewardData = RewardTable.LoginReward((short)_data);
		loginDays.text = mRewardData.mDays.ToString();
		// With 5 login days, a 3-day row gets the filled circle and a 7-day row the plain one.
		progress.spriteName = (LocalRewards.loginCount >= mRewardData.mDays ? "welfare_bg_progress_circle" : "welfare_progress_circle");
		rewardName.text = GameUtility.GetRewardName(mRewardData.mReward);
		rewardCount.text = string.Format(Localization2.Get("chest_count"), mRewardData.mReward.mLongParam.ToString());

		//	是否完成
		if (LocalRewards.loginCount >= mRewardData.mDays)
		{
			//	是否领取
			if (LocalRewards.loginLastRedeemed >= mRewardData.mDays)
			{
				btnRedeem.gameObject.SetActive(false);
				redeemed.gameObject.SetActive(true);
			}
			else
			{
				btnRedeem.gameObject.SetActive(true);
				redeemed.gameObject.SetActive(false);
			}

			loginDays.color = NGUIMath.HexToColor(0xFFFFFFFF);
			loginDays.effectColor = NGUIMath.HexToColor(0x5CA4CCFF);
		}
		//	未完成
		else
		{
			btnRedeem.gameObject.SetActive(false);
			redeemed.gameObject.SetActive(false);

			loginDays.color = NGUIMath.HexToColor(0x7B838AFF);
			loginDays.effectColor = NGUIMath.HexToColor(0x00000020);
		}
	}

	/* 事件 */
	public void OnRedeemClick()
	{
		// Does nothing when no data is set, the days are not yet reached, or this row was already
		// redeemed.
		if (mRewardData == null || mRewardData.mDays > LocalRewards.loginCount || mRewardData.mDays <= LocalRewards.loginLastRedeemed)
			return;
		ServerUtils.LoginRewardRedeem();
	}
}
