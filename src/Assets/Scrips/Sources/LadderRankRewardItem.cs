/*
 * Holds a range label and up to three reward slots, with no logic.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using Parameters;

public class LadderRankRewardItem : MonoBehaviour 
{
	private const int MaxRewardItemsCount = 3;

	public UILabel range;
	
	public RewardItem[] rewards = new RewardItem[MaxRewardItemsCount];
}
