/*
 * Renders one level-up reward row. SetData looks up the upgrade entry by key. For levels not yet
 * reached it shows a progress bar; for reached levels it shows a redeem button, a redeemed marker
 * or a lock. Only the entry returned by GetCurRedeemable shows the button, and clicking it asks
 * the server to redeem.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Levelup奖励项
/// </summary>
public class WelfareLevelupRewardItem : ScrollItem
{
	public UILabel level;

	public Transform underWay;
	public UISprite progress;
	public Transform complete;
	public UILabel rewardName;
	public UILabel rewardCount;
	public UISprite locked;

	public UIButton2 btnRedeem;
	public UISprite redeemed;

	static GameObject mTemplate;

	UserUpgradeTable.Data mUpgradeData;
	
	// 设置模版节点
	public static void SetTemplate(GameObject _template)
	{
		mTemplate = _template;
	}
	
	// 对象池接口
	public static WelfareLevelupRewardItem GetNew()
	{
		GameObject _item = GameObject.Instantiate(mTemplate) as GameObject;
		return _item.GetComponent<WelfareLevelupRewardItem>();
	}

	public override void SetData (object _data)
	{
		// The boxed value must be a short; unboxing any other type throws.
		SetData((short)_data);
	}

	public void SetData(short _data)
	{
		mUpgradeData = UserUpgradeTable.Get(_data);
		level.text = mUpgradeData.mLevel.ToString();

		//	是否完成
		if (LocalAccount.Data.mLevel >= mUpgradeData.mLevel)
		{
			underWay.gameObject.SetActive(false);
			complete.gameObject.SetActive(true);
			locked.gameObject.SetActive(false);

			//	是否领取
			if (LocalRewards.levelupLastRedeemed < mUpgradeData.mLevel)
			{
				UserUpgradeTable.Data _curRedeemable = GetCurRedeemable();
				btnRedeem.gameObject.SetActive(false);
				redeemed.gameObject.SetActive(false);

				//	当前可领
				if (_curRedeemable != null && _curRedeemable.mLevel == mUpgradeData.mLevel)
				{
					btnRedeem.gameObject.SetActive(true);
				}
				//	未解锁
				else
				{
					locked.spriteName = "welfare_unlock";
					locked.gameObject.SetActive(true);
				}
			}
			// 已领取
			else
			{
				btnRedeem.gameObject.SetActive(false);
				redeemed.gameObject.SetActive(true);
			}
			
			level.color = NGUIMath.HexToColor(0xFFFFFFFF);
			level.effectColor = NGUIMath.HexToColor(0x5CA4CCFF);
		}
		//	未完成
		else
		{
			underWay.gameObject.SetActive(true);
			complete.gameObject.SetActive(false);
			// Fraction of the target level reached; for example, level 6 toward level 10 fills
			// 0.6.
			progress.fillAmount = (float)LocalAccount.Data.mLevel / (float)mUpgradeData.mLevel;
			locked.spriteName = "welfare_lock";
			locked.gameObject.SetActive(true);

			btnRedeem.gameObject.SetActive(false);
			redeemed.gameObject.SetActive(false);

			level.color = NGUIMath.HexToColor(0x7B838AFF);
			level.effectColor = NGUIMath.HexToColor(0x00000020);
		}
	}

	//	当前可领的奖励（解锁而未领果的等级最高）
	public UserUpgradeTable.Data GetCurRedeemable()
	{
		// Walks the entries in table order. It stops at the first level above the account level
		// and keeps the last level above the last redeemed one. With levels 5, 10 and 15, account
		// level 12 and last redeemed 5, level 10 is returned and level 15 ends the loop. The early
		// break expects GetAll to list levels in ascending order.
		UserUpgradeTable.Data _reData = null;
		List<UserUpgradeTable.Data> _levelUpgradeData = new List<UserUpgradeTable.Data>(UserUpgradeTable.GetAll());
		for (int i=0; i<_levelUpgradeData.Count; ++i)
		{
			if (_levelUpgradeData[i].mLevel > LocalAccount.Data.mLevel)
				break;
			if (_levelUpgradeData[i].mLevel > LocalRewards.levelupLastRedeemed)
				_reData = _levelUpgradeData[i];
		}
		return _reData;
	}
	
	/* 事件 */
	public void OnRedeemClick()
	{
		// Skips the request once this level or a higher one has been redeemed. The server call
		// carries no level.
		if (LocalRewards.levelupLastRedeemed < mUpgradeData.mLevel)
		{
			ServerUtils.LevelupRewardRedeem();
		}
	}
}
