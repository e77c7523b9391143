using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Local vehicle's rewards level mark, mark which level is the player acquiring the rewards.
/// 玩家领取奖励的等级标记
/// </summary>
public class LocalLvRewardMark : MonoBehaviour
{
    public static List<Int16> Marks { get { return mMarks; } }

    void OnDestroy()
    {
        mMarks.Clear();
    }

    void Start()
    {
        Servers.Forward.Subscribe(UserMessage.LvRewardMarkLoad, OnMsgLvRewardMarkLoad);
        Servers.Forward.Subscribe(UserMessage.LvRewardMarkAdd, OnMsgLvRewardMarkAdd);
    }

    /// <summary>
    /// Load appends without clearing; the list is emptied only in OnDestroy.
    /// </summary>
    void OnMsgLvRewardMarkLoad(BinaryReader br)
    {
        Int16 count = br.ReadInt16();
        for (Int16 i = 0; i < count; i++)
        {
            Int16 lv = br.ReadInt16();
            mMarks.Add(lv);
        }
    }

    void OnMsgLvRewardMarkAdd(BinaryReader br)
    {
        // The mark is stored only when the server echoes it back, not when AddLvRewardMark sends
        // it.
        Int16 lv = br.ReadInt16(); // mMarked lv which successfully marked
        mMarks.Add(lv);

        // Popup reward to player.
        UserUpgradeTable.Data record = UserUpgradeTable.Get((Int16)(lv - 1));
        ShowRewards.Show(record.mRewards);

        Events.Invoke<Int16>(EventEnum.LvRewardMarkAdd, lv);
    }
    /// <summary>
    /// Submit a lv reward mark to server. 
    /// </summary>
    /// <param name="lv">Level.</param>
    public static void AddLvRewardMark(Int16 lv)
    {
        NetPacket req = NetPacket.Create(UserMessage.LvRewardMarkAdd);
        req.Push(lv);
        Servers.Forward.Send(req);
    }
    /// <summary>
    /// Gets the count of not marked lv.
    /// </summary>
    /// <returns>The not marked lv.</returns>
    public static int NotMarkedLvCount()
    {
        int value = 0;
        // Checks marks 2 through the current level: at level 4 it looks for 2, 3 and 4, and at
        // level 1 it returns 0.
        for (Int16 i = 1; i < LocalAccount.Data.mLevel; ++i)
        {
            if (!mMarks.Contains((Int16)(i + 1)))
            {
                ++value;
            }
        }
        return value;
    }

    static List<Int16> mMarks = new List<short>();
}
