/*
 * Shows one quest as a list row: title, goal, reward icons, progress, and redeem state. Setup
 * stores the QuestProgress and builds the fixed parts once, Refresh redraws progress and the
 * button or stamp from the stored data, and OnButtonRedeem sends the claim.
 */
using UnityEngine;

public class DailyItem : MonoBehaviour
{
    public UILabel title;
    public UILabel progressLabel;
    public UIProgressBar progress;
    public UILabel goal;
    public UIButton2 redeemButton;
    public GameObject redeemed;
    public UIGrid rewardGrid;
    public GameObject rewardIconTemplate;

    DataStructure.QuestProgress mLog;

    public void Setup(DataStructure.QuestProgress log)
    {
        mLog = log;

        // The string argument fills the localized title's {0}.
        title.text = string.Format(Localization2.GetBold("quest_" + log.mKind), "FFFFFFFF");
        // The {0} in the goal text is replaced by the requirement number.
        goal.text = GameUtility.Bold(Localization2.Get("quest_goal") + ": " + GameUtility.QuestGoalString(log.mData.mCondition, log.mData.mConditionData).Replace("{0}", log.mData.mRequirement.ToString()));

        foreach (var reward in log.mData.mRewards)
        {
            GameObject go = Instantiate(rewardIconTemplate);
            go.transform.SetParent(rewardGrid.transform, false);
            RewardIcon icon = go.GetComponent<RewardIcon>();
            icon.Set(reward);
        }

        rewardGrid.Reposition();
    }

    public void Refresh()
    {
        int progressCurrent = mLog.mMeta;
        int progressGoal = mLog.mData.mRequirement;

        // Example: progress 3 with a requirement of 5 gives 0.6 and the label 3/5.
        progress.value = (float)progressCurrent / (float)progressGoal;
        progressLabel.text = GameUtility.Bold(progressCurrent.ToString() + "/" + progressGoal.ToString());

        // The row can be redeemed only when the goal is met and mStatus is 0; an mStatus above 0
        // shows the redeemed stamp instead.
        if (progressCurrent >= progressGoal && mLog.mStatus == 0)
        {
            redeemButton.isEnabled = true;
            redeemed.SetActive(false);
        }
        else
        {
            redeemButton.isEnabled = false;
            var alreadyRedeemed = redeemed.activeSelf;
            redeemed.SetActive(mLog.mStatus > 0);

            // The stamp animates only when it turns on during this call: it starts 700 units back
            // in z and OscillatePosition brings it to its original place.
            if (!alreadyRedeemed && mLog.mStatus > 0)
            {
                var originalPos = redeemed.transform.localPosition;
                var hiddenPos = originalPos;
                hiddenPos.z -= 700;
                redeemed.transform.localPosition = hiddenPos;

                OscillatePosition.Begin(redeemed, originalPos, Vector3.zero);
            }
        }
    }

    public void OnButtonRedeem()
    {
        if (mLog != null)
        {
            ServerUtils.QuestRewardRedeem(mLog.mKind);
            // The button is disabled at once so a second tap sends nothing before the next
            // Refresh.
            redeemButton.isEnabled = false;
        }
    }
}
