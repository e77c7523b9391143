/*
 * Fills one bonus row with a title and two rewards.
 */
using UnityEngine;

public class LadderRankBonusItem : MonoBehaviour 
{
	public UILabel	title;
	public RewardItem reward1;
	public RewardItem reward2;

	public void SetData(string t, DataStructure.Reward r1, DataStructure.Reward r2)
	{
		title.text = t;
		reward1.SetMailReward (r1);
		reward2.SetMailReward (r2);
	}

}
