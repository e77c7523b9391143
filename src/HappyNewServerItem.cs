/*
 * One row of a quest list. Setup stores a quest's progress record, writes the reward and goal
 * labels with NGUI colour tags and picks a reward icon by quest condition. Refresh rebuilds the
 * labels and shows the reward button, go-to button, unfinished label or rewarded label from the
 * record's status and progress, and greys the row out once it has been rewarded. The reward button
 * sends a redeem request to the server, and the go-to button passes the quest's condition to
 * goToBtnClicked.
 */
using UnityEngine;

public class HappyNewServerItem : MonoBehaviour {
    public UITexture rewardableTexture;
    public UITexture unRewardableTexture;
    public GameObject rewardIcon;
    public UILabel questLabel;
    public UILabel rewardLabel;
    public UIButton2 rewardButton;
    public UIButton2 goToButton;
    public UILabel undoLabel;
    public UILabel getRewardedLabel;

    /// <summary>
    /// Set by the owner; it receives the quest condition when the go-to button is pressed, and
    /// nothing happens while it is null.
    /// </summary>
    public GoToButtonDelegate goToBtnClicked;

    private DataStructure.QuestProgress mLog;
    /// <summary>
    /// Colour codes put into NGUI [RRGGBBAA] tags: index 0 for the reward text, 1 for the goal, 2
    /// for the progress count, 3 for every part once the row is greyed.
    /// </summary>
    private string[] mColorDefine = new string[]{
        "F1B20CFF",
        "54A4B3FF",
        "F1B20CFF",
        "9195983A"
    };

    public void Setup(DataStructure.QuestProgress log) {

        mLog = log;

        rewardLabel.text = string.Format(Localization2.Get("quest_" + log.mKind), mColorDefine[0]);
        // Goal text and a "progress of requirement" count, each wrapped in its own colour tag;
        // Refresh and TurnItemGray build the same string.
        questLabel.text = "[b][" + 
            mColorDefine[1] + 
            "]" + 
            string.Format(GameUtility.QuestGoalString(log.mData.mCondition, log.mData.mConditionData), log.mData.mRequirement) + 
            "[-]" +
            "[" + 
            mColorDefine[2] + 
            "]" + 
            string.Format(Localization2.Get("quest_progress"), log.mMeta, log.mData.mRequirement) + 
            "[-]";

        rewardableTexture.gameObject.SetActive(true);
        unRewardableTexture.gameObject.SetActive(false);

        // With no table entry for the quest kind the reward icon is left unset; button states are
        // set only by Refresh.
        var table = QuestTable.Get(mLog.mKind);
        if (table == null)
            return;

        RewardItem item = rewardIcon.GetComponent<RewardItem>();
        if (table.mCondition == QuestGoal.PurchaseChest) {
            item.SetMailReward(log.mData.mRewards[0]);
        } else if (table.mCondition == QuestGoal.OwnTank) {
            item.SetMailReward(log.mData.mRewards[0]);
        } else if (table.mCondition == QuestGoal.OwnRatingStaff) {
            item.SetSpriteDirectly("icon_gifts");
        }
    }

    public void Refresh() {
        questLabel.text = "[b][" + 
            mColorDefine[1] + 
            "]" + 
            string.Format(GameUtility.QuestGoalString(mLog.mData.mCondition, mLog.mData.mConditionData), mLog.mData.mRequirement) + 
            "[-]" +
            "[" + 
            mColorDefine[2] + 
            "]" + 
            string.Format(Localization2.Get("quest_progress"), mLog.mMeta, mLog.mData.mRequirement) + 
            "[-]";

        rewardableTexture.gameObject.SetActive(true);
        unRewardableTexture.gameObject.SetActive(false);

        var status = mLog.mStatus;
        var table = QuestTable.Get(mLog.mKind);

        if (table == null)
            return;
        if (table.mCondition == QuestGoal.PurchaseChest) {
            // A chest-purchase quest with status 0 shows the reward button once mMeta reaches
            // mRequirement and the go-to button before that, e.g. 3 of 5 shows go-to and 5 of 5
            // shows reward.
            rewardButton.gameObject.SetActive(status == 0 && mLog.mMeta >= mLog.mData.mRequirement);
            rewardButton.isEnabled = status == 0 && mLog.mMeta >= mLog.mData.mRequirement;
            goToButton.gameObject.SetActive(status == 0 && mLog.mMeta < mLog.mData.mRequirement);
            goToButton.isEnabled = status == 0 && mLog.mMeta < mLog.mData.mRequirement;
            undoLabel.gameObject.SetActive(false);
            getRewardedLabel.gameObject.SetActive(status == 1);
        } else {
            // For other conditions an unfinished quest shows the unfinished label instead of a
            // go-to button.
            rewardButton.gameObject.SetActive(status == 0 && mLog.mMeta >= mLog.mData.mRequirement);
            rewardButton.isEnabled = status == 0 && mLog.mMeta >= mLog.mData.mRequirement;
            goToButton.gameObject.SetActive(false);
            goToButton.isEnabled = false;
            undoLabel.gameObject.SetActive(status == 0 && mLog.mMeta < mLog.mData.mRequirement);
            getRewardedLabel.gameObject.SetActive(status == 1);
        }
        // Status 1 means rewarded: both buttons are hidden and the row is recoloured grey.
        if (status == 1) {
            TurnItemGray();
        }

        // The alpha tween on the reward button runs only while the button can be pressed.
        rewardButton.GetComponent<TweenAlpha>().enabled = rewardButton.isEnabled;
    }

    public short CurrentStatus {
        get {
            return mLog.mStatus;
        }
    }

    public DataStructure.QuestProgress GetQuestPorgress() {
        return mLog;
    }

    private void TurnItemGray() {
        rewardableTexture.gameObject.SetActive(false);
        unRewardableTexture.gameObject.SetActive(true);

        rewardLabel.text = string.Format(Localization2.Get("quest_" + mLog.mKind), mColorDefine[3]);
        questLabel.text = "[b][" + 
            mColorDefine[3] + 
            "]" + 
            string.Format(GameUtility.QuestGoalString(mLog.mData.mCondition, mLog.mData.mConditionData), mLog.mData.mRequirement) + 
            "[-]" +
            "[" + 
            mColorDefine[3] + 
            "]" + 
            string.Format(Localization2.Get("quest_progress"), mLog.mMeta, mLog.mData.mRequirement) + 
            "[-]";
    }

    public void OnButtonReward() {
        if (mLog != null) {
            ServerUtils.QuestRewardRedeem(mLog.mKind);
            // Disabled at once so that another tap cannot send a second redeem request before the
            // row is refreshed.
            rewardButton.isEnabled = false;
        }
    }

    public void OnButtonGoto() {
        QuestTable.Data table = QuestTable.Get(mLog.mKind);
        if (table == null)
            return;
        if (goToBtnClicked != null) {
            goToBtnClicked(table.mCondition);
        }
    }

    public delegate void GoToButtonDelegate(QuestGoal type);
}
