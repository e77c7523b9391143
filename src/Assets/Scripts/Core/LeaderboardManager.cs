/*
 * Creates a child GameObject with a Leaderboard component for each LeaderboardType covered by the
 * loop, and routes leaderboard server messages to the matching board. Each message begins with a
 * type; the handler looks up the board with Get and passes the rest of the reader on. Messages for
 * unknown types are dropped. The board list is static and is cleared on destroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

public class LeaderboardManager : MonoBehaviour
{
    static List<Leaderboard> mLeaderboardList = new List<Leaderboard>();

    void Start()
    {
        // The loop bound of 1 creates only the board for type value 0, named "By" plus its enum
        // name.
        for (var i = 0; i < 1; i++)
        {
            var type = (LeaderboardType)i;
            var leaderboard = new GameObject("By" + type.ToString(), typeof(Leaderboard));
            leaderboard.transform.SetParent(transform, false);
            var instance = leaderboard.GetComponent<Leaderboard>();
            instance.type = type;
            mLeaderboardList.Add(instance);
        }

        Servers.Forward.Subscribe(UserMessage.LeaderboardSeasonLoad, OnMsgLeaderboardSeasonLoad);
        Servers.Forward.Subscribe(UserMessage.LeaderboardLoad, OnMsgLeaderBoardLoad);
    }

    void OnDestroy()
    {
        mLeaderboardList.Clear();
    }


    void OnMsgLeaderboardSeasonLoad(BinaryReader br)
    {
        // Season replies carry the type as Int16; LoadSeasons reads the remaining bytes.
        var type = (LeaderboardType)br.ReadInt16();
        var leaderboard = Get(type);
        if (leaderboard != null)
            leaderboard.LoadSeasons(br);
    }

    #region OnMsgLeaderBoardLoad
    void OnMsgLeaderBoardLoad(BinaryReader br)
    {
        // Entry replies carry the type as Int32, unlike season replies.
        var type = br.ReadInt32();
        Leaderboard leaderboard = Get((LeaderboardType)type);
        if (null == leaderboard)
            return;
        leaderboard.LoadEntrys(br);
    }
    #endregion

    /// <summary>
    /// Linear search that returns the first board of that type. Returns null before Start has run
    /// or after OnDestroy.
    /// </summary>
    public static Leaderboard Get(LeaderboardType t)
    {
        foreach (var board in mLeaderboardList)
            if (board.type == t)
                return board;
        return null;
    }
}
