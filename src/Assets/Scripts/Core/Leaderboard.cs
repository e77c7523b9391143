/*
 * Holds one leaderboard's season list and entry list, fills them from server replies read off a
 * BinaryReader, and announces each load through Events. Seasons are fetched once: RequestSeasons
 * asks the server only while none are loaded, and later calls just raise the load event again. The
 * static Instance points at the most recently started board.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class Leaderboard : MonoBehaviour
{
    private List<LeaderBoardEntry> mEntryList = new List<LeaderBoardEntry>();

    public LeaderboardType type;

    private List<LeaderboardSeason> mSeasons;
    public List<LeaderboardSeason> Seasons { get { return mSeasons; } }

    public List<LeaderBoardEntry> EntryList { get { return mEntryList; } }

    private static Leaderboard mInstance;
    public static Leaderboard Instance { get { return mInstance; } }
    
    private void Start()
    {
        mInstance = this;
    }
    
    /// <summary>
    /// Either path ends with LeaderboardSeasonLoad being raised, at once from the loaded list or
    /// after LoadSeasons handles the reply.
    /// </summary>
    public void RequestSeasons()
    {
        if (mSeasons == null)
            ServerUtils.LeaderboardRewardLoad(type);
        else
            Events.Invoke(EventEnum.LeaderboardSeasonLoad);
    }

    /// <summary>
    /// Reads an Int16 count, then an Int16 index and Int64 start and deadline for each season; the
    /// whole list is replaced.
    /// </summary>
    public void LoadSeasons(BinaryReader br)
    {
        mSeasons = new List<LeaderboardSeason>();
        var Count = br.ReadInt16();
        for (var i = 0; i < Count; i++)
        {
            var season = new LeaderboardSeason();
            season.mIndex = br.ReadInt16();
            season.mStartTime = br.ReadInt64();
            season.mDeadline = br.ReadInt64();
            mSeasons.Add(season);
        }
        Events.Invoke(EventEnum.LeaderboardSeasonLoad);
    }

    public void LoadEntrys(BinaryReader br)
    {
        // Cleared first, so each reply replaces the entries; the count here is Int32, unlike the
        // seasons' Int16.
        mEntryList.Clear();
        var Count = br.ReadInt32();
        for (var i = 0; i < Count; i++)
        {
            var entry = new LeaderBoardEntry();
            entry.Read(br);
            mEntryList.Add(entry);
        }
        Events.Invoke(EventEnum.LeaderboardLoad);        
    }

    /// <summary>
    /// Returns the first season whose half-open range [start, deadline) contains Timer.sysTime.
    /// With start 100 and deadline 200, time 100 matches and time 200 does not. Returns null while
    /// unloaded or when no season matches.
    /// </summary>
    public LeaderboardSeason CurrentSeason()
    {
        if (mSeasons == null)
            return null;
        foreach (var season in mSeasons)
            if (season.mStartTime <= Timer.sysTime && Timer.sysTime < season.mDeadline)
                return season;
        return null;
    }
}
