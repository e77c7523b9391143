/*
 * Shows one ladder level's name and its season rewards, in a row cloned from the template set by
 * SetTemplate.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using Dark;
using Parameters;

public class LadderSeasonRankBonusItem : ScrollItem
{
	static GameObject mTemplate;
	
	public static void SetTemplate(GameObject _template)
	{
		mTemplate = _template;
	}
	
	public static LadderSeasonRankBonusItem GetNew()
	{
		GameObject go = (GameObject)GameObject.Instantiate(mTemplate);
		return go.GetComponent<LadderSeasonRankBonusItem>();
	}
	
	public UILabel rankName;

	public RewardItem[] rewards = new RewardItem[3];

	public override void SetData(object _data)
	{
		SetData(_data as LadderTable.Data);
	}
	
	public void SetData(LadderTable.Data _data){
		
		if (_data != null)
		{
			rankName.text = Localization2.Get("ladder_" + _data.mLevel);

			for(int i = 0 ; i < rewards.Length ; i ++)
			{
				// Slots past mSeasonRewardCount are cleared with null. A level with one reward
				// fills slot 0 and clears slots 1 and 2.
				if(i < _data.mSeasonRewardCount)
				{
					rewards[i].SetMailReward(_data.mSeasonRewards[i]);
				}
				else
				{
					rewards[i].SetMailReward(null);
				}
			}
		}
		else
		{
			// Null data, such as a failed cast in SetData(object), blanks the name and every slot.
			rankName.text = string.Empty;
			
			for(int i = 0 ; i < rewards.Length ; i ++)
			{
				rewards[i].SetMailReward(null);
			}
		}
	}
}
