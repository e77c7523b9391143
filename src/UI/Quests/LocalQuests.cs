/*
 * Keeps the player's quests in one static list that the server messages rewrite. A load replaces
 * the list, a daily reset swaps out the quests of type 100, and an update changes or adds one
 * quest and shows rewards when it is redeemed. Reward messages for activity, seven-day quests and
 * vehicle mastery update account or vehicle data and then show rewards. The static queries filter
 * the list by its quest table data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DataStructure;
using UnityEngine;

public class LocalQuests : MonoBehaviour
{
    private static List<QuestProgress> mQuests = new List<QuestProgress>();

    public static List<QuestProgress> list
    {
        get { return mQuests; }
    }

    void Start()
    {
        Servers.Forward.Subscribe(UserMessage.QuestLoad, OnMsgQuestLoad);
        Servers.Forward.Subscribe(UserMessage.QuestResetDaily, OnMsgQuestResetDaily);
        Servers.Forward.Subscribe(UserMessage.QuestUpdate, OnMsgQuestUpdate);
        Servers.Forward.Subscribe(UserMessage.QuestRewardRedeem, OnMsgQuestRewardRedeem);
        Servers.Forward.Subscribe(UserMessage.QuestActivityRewardRedeem, OnMsgQuestActivityRewardRedeem);
        Servers.Forward.Subscribe(UserMessage.QuestSevenDayFinished, OnMsgQuestSevenDayFinished);
        Servers.Forward.Subscribe(UserMessage.VehicleMasteryGetReward, OnMessageVehicleMasteryGetReward);

    }

    void OnDestroy()
    {
        mQuests.Clear();
    }

    private void OnMessageVehicleMasteryGetReward(BinaryReader br)
    {
        // Reads the mastery kind, the inventory id and the new redeem record, in that order.
        short vehicleMasteryKind = br.ReadInt16();
        short invenoryID = br.ReadInt16();
        long redeemRecord = br.ReadInt64();
        Instance.Vehicle vehicle = LocalInventory.Get<Instance.Vehicle>(invenoryID);
        vehicle.mMasteryRedeemRecord = redeemRecord;

        MasteryTable.Data tableData = MasteryTable.Get(vehicleMasteryKind);
        ShowRewards.Show(tableData.mRewards);
        Events.Invoke(EventEnum.VehicleMasteryGetReward, vehicle.mKind);
    }

    #region Messages
    private void OnMsgQuestLoad(BinaryReader br)
    {
        // A load replaces the whole list.
        mQuests.Clear();
        short count = br.ReadInt16();
        for(short i = 0; i < count; ++i)
        {
            DataStructure.QuestProgress progress = new QuestProgress();
            progress.Read(br);
            mQuests.Add(progress);
        }
    }

    private void OnMsgQuestResetDaily(BinaryReader br)
    {
        // Matching quests are gathered first and removed afterwards, because the list cannot
        // change while foreach runs over it.
        List<QuestProgress> dailyQuests = new List<QuestProgress>();
        foreach (QuestProgress quest in mQuests)
        {
            if (quest.mData.mType == 100)
                dailyQuests.Add(quest);
        }
        foreach (QuestProgress quest in dailyQuests)
        {
            mQuests.Remove(quest);
        }

        short count = br.ReadInt16();
        for (int i = 0; i < count; ++i)
        {
            QuestProgress quest = new QuestProgress();
            quest.Read(br);

            mQuests.Add(quest);
        }
        // A daily reset also zeroes the activity points and clears the first NumActivityReward
        // received flags.
        LocalAccount.Data.mActivity = 0;
        for (int i = 0; i < Defines.NumActivityReward; ++i)
        {
            LocalAccount.Data.mActivityRrewardReceived[i] = false;
        }
        Events.Invoke(EventEnum.QuestResetDaily);
    }

    private void OnMsgQuestUpdate(BinaryReader br)
    {
        short oldKind = br.ReadInt16();
        short newKind = br.ReadInt16();
        // Only the first quest whose kind matches oldKind is changed. If none matches, a new quest
        // is added with newKind.
        int meta = br.ReadInt32();
        short status = br.ReadInt16();

        bool found = false;
        foreach (QuestProgress quest in mQuests)
        {
            if (quest.mKind != oldKind)
                continue;

            // && binds tighter than ||. A quest is redeemed when its status goes from 0 to 1, or
            // whenever the kind changes. For example, kind 5 becoming kind 6 counts as redeemed
            // even with the status unchanged.
            bool redeem = quest.mStatus == 0 && status == 1 || oldKind != newKind;
            quest.mKind = newKind;
            quest.mMeta = meta;
            quest.mStatus = status;
            quest.mData = QuestTable.Get(newKind);

            if (redeem)
            {
                // The rewards shown are the old kind's, since the quest that was just redeemed is
                // the old one.
                QuestTable.Data oldData = QuestTable.Get(oldKind);
                List<Reward> rewards = new List<Reward>();
                foreach (Reward reward in oldData.mRewards)
                {
                    rewards.Add(reward);
                }
                ShowRewards.Show(rewards);
                Events.Invoke(EventEnum.QuestRedeem);
            }
            else
            {
                Events.Invoke(EventEnum.QuestUpdate);
            }
            found = true;
            break;
        }
        if (!found)
        {
            QuestProgress newQuest = new QuestProgress();
            newQuest.mKind = newKind;
            newQuest.mMeta = meta;
            newQuest.mStatus = status;
            newQuest.mData = QuestTable.Get(newKind);

            mQuests.Add(newQuest);

            Events.Invoke(EventEnum.QuestUpdate);
        }
        Events.Invoke(EventEnum.QuestUpdate);
    }

    private void OnMsgQuestRewardRedeem(BinaryReader br)
    {
    }

    private void OnMsgQuestActivityRewardRedeem(BinaryReader br)
    {
        short requirement = br.ReadInt16();
        // requirement is used directly as the index into the received flags and as the key into
        // the activity reward table.
        LocalAccount.Data.mActivityRrewardReceived[requirement] = true;
        List<Reward> rewards = new List<Reward>();
        RewardTable.ActivityRewardInfo info = RewardTable.ActivityReward(requirement);
        // Only the first mRewardCount entries of mRewards are shown.
        for (int i = 0; i < info.mRewardCount; i++)
        {
            rewards.Add(info.mRewards[i]);
        }
        ShowRewards.Show(rewards);
        Events.Invoke(EventEnum.QuestActivityRedeem, requirement);
    }

    private void OnMsgQuestSevenDayFinished(BinaryReader br)
    {
        //7日任务已经完成，这周内不再触发7日任务系统（7日任务特殊，优先检测）
        short quest = br.ReadInt16();
        foreach (QuestProgress q in mQuests)
        {
            // Only a quest whose kind matches and whose goal is SevenDayQuestFinished is marked
            // with status 1. The event is raised even if none matches.
            if (q.mKind == quest && q.mData.mCondition == QuestGoal.SevenDayQuestFinished)
            {
                q.mStatus = 1;
                break;
            }
        }
        Events.Invoke(EventEnum.QuestSevenDayFinished);

    }
    #endregion

    /// <summary>
    /// 获取坦克相关的任务列表
    /// </summary>
    public static List<QuestProgress> GetQuestListByType(short type, short tankKind)
    {
        List<QuestProgress> result = new List<QuestProgress>();
        foreach(QuestProgress quest in mQuests)
        {
            // tankKind is compared with the quest table's mTypeData.
            if (quest.mData.mType == type && quest.mData.mTypeData == tankKind)
                result.Add(quest);
        }
        return result;
    }

    /// <summary>
    /// 获取可领取的任务数量
    /// </summary>
    public static int RedeemableCount(short type)
    {
        int count = 0;
        foreach(QuestProgress quest in mQuests)
        {
            // Redeemable means status 0 with progress at or above the requirement. For example,
            // meta 10 against requirement 10 counts; meta 9 does not.
            if (quest.mData.mType == type && quest.mStatus == 0 && quest.mMeta >= quest.mData.mRequirement)
                count += 1;
        }
        return count;
    }

    public static int QuestCount(short type)
    {
        int count = 0;
        foreach (QuestProgress quest in mQuests)
        {
            if (quest.mData.mType == type)
                count += 1;
        }
        return count;
    }
}
