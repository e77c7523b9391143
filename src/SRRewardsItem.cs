/*
 * Displays one reward: its icon through RewardItem and its text in a label.
 */
using UnityEngine;
using DataStructure;

public class SRRewardsItem : MonoBehaviour
{
	public RewardItem pItem;
	public UILabel pName;

	public void Setup(Reward reward)
	{
		pItem.SetMailReward(reward);
		pName.text = reward.ToString();
	}
}
