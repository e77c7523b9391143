/*
 * Fills one reward row with a formatted amount, a daily-limit line for gold or experience, and a
 * first-victory badge.
 */
using UnityEngine;

public class RP3RewardItem : MonoBehaviour
{
	public UILabel pNum;
	public UILabel pLimite;
	public UILabel pFirstVictory;
	public RewardItem pItem;
	
	public void Setup(DataStructure.Reward r)
	{
		pNum.text = string.Format(Localization2.Get("report_reward_num"), r.ToString(), r.mLongParam);
		if (r.mType == RewardType.Gold)
		{
			pLimite.gameObject.SetActive(true);
			pLimite.text = string.Format(Localization2.Get("report_reward_goldlimite"), LocalAccount.Data.mGainGold, Defines.MaxGoldDaily);
			// The badge shows only when the amount is exactly twice the per-win value. For other
			// reward types its state is left unchanged.
			pFirstVictory.gameObject.SetActive(r.mLongParam == Defines.GoldWin*2);
		}
		else if (r.mType == RewardType.Experience)
		{
			pLimite.gameObject.SetActive(true);
			pLimite.text = string.Format(Localization2.Get("report_reward_explimite"), LocalAccount.Data.mGainExperience, Defines.MaxExperienceDaily);
			pFirstVictory.gameObject.SetActive(r.mLongParam == Defines.ExperienceWin*2);
		}
		else
		{
			pLimite.gameObject.SetActive(false);
		}
		
		pItem.SetMailReward(r);
	}
}
