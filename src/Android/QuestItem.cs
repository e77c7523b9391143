/*
 * Renders one pending quest row in the quest panel, with icon, name, goal, reward text and a
 * progress bar. Setup fills the static parts once. Refresh updates progress and the redeem button,
 * and its return value tells the panel whether the quest has left status 0, so the panel can
 * remove the row.
 */
using UnityEngine;

public class QuestItem : MonoBehaviour
{
    public UISprite     questIcon;
    public UILabel      questName;
    public UILabel      goal;
    public UIProgressBar progress;
    public UILabel      progressLabel;
    public UILabel      reward;
    public UIButton2    redeemButton;
    public GameObject   redeemed;
    public GameObject   redeemableEffect;

    private DataStructure.QuestProgress mLog;

    public void Setup(DataStructure.QuestProgress questLog)
    {
        mLog = questLog;

        questIcon.spriteName = "quest_" + questLog.mKind;
        questName.text = string.Format(Localization2.GetBold("quest_" + questLog.mKind), "FFFFFFFF");
        // The requirement replaces the literal "{0}" in the goal string instead of going through
        // string.Format.
        goal.text = GameUtility.Bold(GameUtility.QuestGoalString(questLog.mData.mCondition, questLog.mData.mConditionData).Replace("{0}", questLog.mData.mRequirement.ToString()));

        string rewardString = string.Empty;
        foreach (var reward in questLog.mData.mRewards)
        {
            // Rewards are joined with five spaces each, including after the last one.
            rewardString += reward.ToString() + "     ";
        }
        reward.text = GameUtility.Bold(rewardString);
    }

    public bool Refresh()
    {
        int progressing = mLog.mMeta;
        int requirement = mLog.mData.mRequirement;

        // For example, 3 of 5 gives 0.6. With a requirement of 0 the float division gives infinity
        // or NaN instead of throwing.
        progress.value = (float)progressing / (float)requirement;
        progressLabel.text = GameUtility.Bold(progressing + "/" + requirement);

        // The button is visible in both branches; it is only enabled, and the effect only shown,
        // once progress meets the requirement.
        if (progressing >= requirement)
        {
            redeemButton.gameObject.SetActive(true);
            redeemed.SetActive(false);
            redeemButton.isEnabled = true;
            redeemableEffect.SetActive(true);
        }
        else
        {
            redeemButton.gameObject.SetActive(true);
            redeemed.SetActive(false);
            redeemButton.isEnabled = false;
            redeemableEffect.SetActive(false);
        }

        return mLog.mStatus != 0;
    }

    public void OnButtonRedeem()
    {
        if (mLog != null)
        {
            ServerUtils.QuestRewardRedeem(mLog.mKind);
            redeemButton.isEnabled = false;
        }
    }
}
