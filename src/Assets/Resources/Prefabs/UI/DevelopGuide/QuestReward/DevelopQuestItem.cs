/*
 * Shows one quest row. Setup keeps the QuestProgress reference, fills in the title and goal text,
 * and adds the reward icons. Refresh re-reads status and progress to pick the background and
 * exactly one action: redeem, go to, a disabled button, or the finished mark. Finished rows are
 * then greyed. The go-to button sends the player to a screen that depends on the goal's group and
 * then closes the guide panel.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// 开发指南界面 - 任务列表中的一个item
/// </summary>
public class DevelopQuestItem : MonoBehaviour
{
    #region Unity Inspector
    public GameObject rewardIconTemplate;
    public UISprite blueBg;
    public UISprite blackBg;

    public UILabel title;
    public UILabel goal;
    public UIGrid rewardGrid;
    public UIButton2 redeemBtn;
    public UIButton2 gotoBtn;
    public UIButton2 undoBtn;
    public UISprite finished;
    #endregion
    #region Variable
    DataStructure.QuestProgress mLog;
    /// <summary>
    /// Membership in these three groups decides both whether the go-to button appears and what it
    /// opens. A goal in none of them gets the disabled undo button instead.
    /// </summary>
    QuestGoal[] mQuestGoals1 =
    {
        QuestGoal.Battle, 
        QuestGoal.Competitive,
        QuestGoal.MVP,
        QuestGoal.GoldMedal,
        QuestGoal.WinStreak,
        QuestGoal.Kills,
        QuestGoal.TripleKill

    };
    QuestGoal[] mQuestGoals2 =
    {
        QuestGoal.WeekCard,
        QuestGoal.MonthCard
    };
    QuestGoal[] mQuestGoals3 =
    {
        QuestGoal.OpenChest,
        QuestGoal.PurchaseChest
    };
    /// <summary>
    /// By use: index 0 is the normal title colour, 1 the goal text, 2 the progress text, and 3 the
    /// colour for all text on finished rows.
    /// </summary>
    string[] mColorDefine = 
    {
        "FFFFFFFF", 
        "54A4B3FF",
        "F1B20CFF",
        "9195983A"
    };
    #endregion
    #region Public Method

    public void Setup(DataStructure.QuestProgress log)
    {
        mLog = log;
        // The localized title is a format string that takes the colour as {0}.
        title.text = string.Format(Localization2.Get("quest_" + log.mKind), mColorDefine[0]);
        SetupQuestGoalLabel(log);
        // The undo button stays disabled. Refresh only toggles whether it is visible.
        undoBtn.isEnabled = false;

        foreach (DataStructure.Reward reward in log.mData.mRewards)
        {
            GameObject temp = Instantiate(rewardIconTemplate) as GameObject;
            temp.transform.SetParent(rewardGrid.transform, false);
            RewardItem rewardItem = temp.GetComponent<RewardItem>();
            rewardItem.SetMailReward(reward);
        }
    }

    public void Refresh()
    {
        SetupQuestGoalLabel(mLog);
        short status = mLog.mStatus;
        blueBg.gameObject.SetActive(status == QuestTable.Quest.Status.Finished);
        blackBg.gameObject.SetActive(!(status == QuestTable.Quest.Status.Finished));
        // With an Active status and meta at or above the requirement, redeem shows. Below the
        // requirement, go to shows for goals in a group and undo for other goals. For example,
        // meta 2, requirement 5 and goal Battle gives go to. Statuses other than Active and
        // Finished show none of these.
        redeemBtn.gameObject.SetActive(status == QuestTable.Quest.Status.Active && !(mLog.mMeta < mLog.mData.mRequirement));
        gotoBtn.gameObject.SetActive(HasQuestGoal(mLog.mData.mCondition) && (status == QuestTable.Quest.Status.Active && (mLog.mMeta < mLog.mData.mRequirement)));
        undoBtn.gameObject.SetActive(!HasQuestGoal(mLog.mData.mCondition) && (status == QuestTable.Quest.Status.Active && (mLog.mMeta < mLog.mData.mRequirement)));
        finished.gameObject.SetActive(status == QuestTable.Quest.Status.Finished);
        if (status == QuestTable.Quest.Status.Finished)
        {
            TurnItemGray();
        }
    }

    public DataStructure.QuestProgress getQuestProgress()
    {
        return mLog;
    }
    #endregion
    #region Private Method
    void SetupQuestGoalLabel(DataStructure.QuestProgress log)
    {
        // Week and month card goals: with meta 0 the label shows "(0/requirement)". Otherwise it
        // shows the days left on the card in place of a count.
        if (log.mData.mCondition == QuestGoal.MonthCard || log.mData.mCondition == QuestGoal.WeekCard)
        {
            if(log.mMeta == 0)
            {
                goal.text = string.Format("[b][" + mColorDefine[1] + "]{0}[-][" + mColorDefine[2] + "]({1}/{2})[-]", GameUtility.QuestGoalString(log.mData.mCondition, log.mData.mConditionData), log.mMeta, log.mData.mRequirement);
            }
            else
            {
                int leftday = log.mData.mCondition == QuestGoal.WeekCard ? LocalAccount.GetLeftWeekDay() : LocalAccount.GetLeftMonthDay();
                goal.text = string.Format("[b][" + mColorDefine[1] + "]{0}[-][" + mColorDefine[2] + "]{1})[-]", GameUtility.QuestGoalString(log.mData.mCondition, log.mData.mConditionData), string.Format(Localization2.Get("store_left_day"), leftday));
            }

        }
        else
        {
            // Other goals: the goal string is formatted with the requirement, then followed by the
            // "meta/requirement" progress text.
            goal.text = string.Format("[b][" + mColorDefine[1] + "]{0}[-][" + mColorDefine[2] + "]{1}[-]", string.Format(GameUtility.QuestGoalString(log.mData.mCondition, log.mData.mConditionData), log.mData.mRequirement), string.Format(Localization2.Get("quest_progress"), log.mMeta, log.mData.mRequirement));
        }
    }

    void TurnItemGray()
    {
        // Runs after SetupQuestGoalLabel in Refresh, so this grey text overrides the coloured
        // label.
        title.text = string.Format(Localization2.Get("quest_" + mLog.mKind), mColorDefine[3]);
        goal.text = string.Format("[b][" + mColorDefine[3] + "]{0}[-][" + mColorDefine[3] + "]{1}[-]", string.Format(GameUtility.QuestGoalString(mLog.mData.mCondition, mLog.mData.mConditionData), mLog.mData.mRequirement), string.Format(Localization2.Get("quest_progress"), mLog.mMeta, mLog.mData.mRequirement));
    }

    bool HasQuestGoal(QuestGoal goal)
    {
        return mQuestGoals1.Contains(goal) || mQuestGoals2.Contains(goal) || mQuestGoals3.Contains(goal);
    }
    #endregion
    #region UI
    // 领取
    public void OnButtonRedeemClicked()
    {
        if (mLog != null)
        {
            ServerUtils.QuestRewardRedeem(mLog.mKind);
            // Disabled right away, so repeated clicks send no extra requests before Refresh hides
            // the button.
            redeemBtn.isEnabled = false;
        }
    }

    // 前往
    public void OnButtonGotoClicked()
    {
        // A live panel is required, because every branch ends by closing it through the instance.
        if(mLog != null && DevelopGuidePanel.instance)
        {
            // 快速排位 + 天梯赛
            if (mQuestGoals1.Contains(mLog.mData.mCondition))
            {
                // Queueup, which opens mode selection, runs when the lobby flow handles the queued
                // QueueUp event.
                LobbyFlow.QueueEvent(Queueup, LobbyStartupEvent.QueueUp);
            }
            // 周卡 月卡
            else if (mQuestGoals2.Contains(mLog.mData.mCondition))
            {
               StorePanel.Show(Merchandise.Diamond, true);
            }
            // 开箱 购买箱子
            else if(mQuestGoals3.Contains(mLog.mData.mCondition))
            {
                ChestDisplay.Show();
            }
            // Closes the guide after any go-to action, so the destination screen is not covered.
            DevelopGuidePanel.instance.OnButtonBack();
        }
    }
    void Queueup()
    {
        ModeSelection.Show();
    }
    #endregion
}
