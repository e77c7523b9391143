/*
 * Displays one quest. Setup fills the title, goal text and reward icons from a progress log.
 * Refresh updates the bar and swaps the Go button for Redeem once progress reaches the
 * requirement. Redeem sends the claim request.
 */
using UnityEngine;

using DataStructure;

public class DailyQuestItem : MonoBehaviour
{
    public GameObject rewardIconTemplate;
    public UILabel title;
    public UILabel progressLabel;
    public UIProgressBar progress;
    public UILabel goal;
    public UIGrid rewardGrid;

    public UIButton2 buttonRedeem;
    public UIButton2 buttonGo;

    DataStructure.QuestProgress mLog;
    public UISprite[] emptySlot = new UISprite[4];

    public void Setup(DataStructure.QuestProgress log)
    {
        mLog = log;
        // The literal string is passed as the localized title's {0} argument.
        title.text = string.Format(Localization2.GetBold("quest_" + log.mKind), "FFFFFFFF");
        goal.text = GameUtility.Bold(GameUtility.QuestGoalString(log.mData.mCondition, log.mData.mConditionData).Replace("{0}", log.mData.mRequirement.ToString()));
        foreach (var reward in log.mData.mRewards)
        {
            GameObject go = GameObject.Instantiate(rewardIconTemplate);
            go.transform.SetParent(rewardGrid.transform, false);
            RewardItem ri = go.GetComponent<RewardItem>();
            ri.SetMailReward(reward);
        }
        for (int i = 0; i < emptySlot.Length; ++i)
        {
            // Placeholders fill the slots past the reward count: two rewards leave slots 2 and 3
            // showing.
            emptySlot[i].gameObject.SetActive((i >= log.mData.mRewards.Count));
        }
        rewardGrid.Reposition();
    }

    public bool Refresh()
    {
        int meta = mLog.mMeta;
        int requirement = mLog.mData.mRequirement;
        // Uses float division, so 3 of 5 gives 0.6 rather than 0.
        progress.value = meta / (float)requirement;
        progressLabel.text = GameUtility.Bold(meta.ToString() + "/" + requirement.ToString());
        if (meta >= requirement)
        {
            buttonRedeem.gameObject.SetActive(true);
            buttonGo.gameObject.SetActive(false);
        }
        else
        {
            buttonRedeem.gameObject.SetActive(false);
            buttonGo.gameObject.SetActive(true);
        }
        // Returns true while the reward has not yet been collected.
        return mLog.mStatus != QuestStatus.Collected;
    }

    public void OnButtonRedeem()
    {
        if (mLog != null)
        {
            ServerUtils.QuestRewardRedeem(mLog.mKind);
            // The button stays disabled after the request; nothing in this class re-enables it.
            buttonRedeem.isEnabled = false;
        }
    }

    public void OnButtonGo()
    {
        if (Benefits.instance != null)
        {
            Benefits.RemoveInstance();
        }
    }
}
