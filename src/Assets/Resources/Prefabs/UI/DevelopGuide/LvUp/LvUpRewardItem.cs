/*
 * Shows one reward icon with a title.
 */
using UnityEngine;

public class LvUpRewardItem : MonoBehaviour 
{
    public GameObject pItem;
    public UILabel pTitle;
    public void Setup(string title, DataStructure.Reward reward)
    {
        pItem.GetComponent<RewardItem>().SetMailReward(reward);
        pTitle.text = title;
    }
}
