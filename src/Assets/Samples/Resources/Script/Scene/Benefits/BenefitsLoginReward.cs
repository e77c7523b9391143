/*
 * Fills up to seven login-reward slots from the reward table, stopping early if the table has
 * fewer entries.
 */
using UnityEngine;
using DataStructure;

public class BenefitsLoginReward : MonoBehaviour 
{
    static int LoginRewardCount = 7;
    public RewardItem[] rewardItems = new RewardItem[LoginRewardCount];
    public UISprite[] redeemed = new UISprite[LoginRewardCount];

    public void Setup()
    {
        System.Collections.Generic.List<RewardTable.LoginRewardInfo> infolist = RewardTable.FullLoginRewards();
        for (int i = 0; i < LoginRewardCount && i < infolist.Count; ++i)
        {
            // Slot i counts as redeemed when loginLastRedeemed exceeds i: a value of 3 dims slots
            // 0 to 2 and shows their redeemed mark.
            bool got = LocalRewards.loginLastRedeemed > i;
            rewardItems[i].SetMailReward(infolist[i].mReward);
            rewardItems[i].background.color = got ? new Color(1, 1, 1, 0.5f) : Color.white;
            redeemed[i].gameObject.SetActive(got);
        }
    }
}
