/*
 * Holds per-game-mode account statistics for the local player and, on request, for another player,
 * filled from server messages. Each load or update of the local stats recomputes the cached rank
 * from Deathmatch victories through RankTable. The static properties derive win rate, rank-up
 * state and best vehicle score from this data and the inventory.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class LocalStatistics : MonoBehaviour {
    static List<DataStructure.AccountStats> mAccountStats = new List<DataStructure.AccountStats>();
    public static List<DataStructure.AccountStats> AccountStats { get { return mAccountStats; } }

    static List<DataStructure.AccountStats> mOtherPlayerAccountStats = new List<DataStructure.AccountStats>();
    public static List<DataStructure.AccountStats> OtherPlayerAccountStats { get { return mOtherPlayerAccountStats; } }

    static short mRank = 0;
    
    void Start() {
        Servers.Forward.Subscribe( UserMessage.StatsLoad, OnMsgStatsLoad );
        Servers.Forward.Subscribe( UserMessage.StatsUpdate, OnMsgStatsUpdate );
        Servers.Forward.Subscribe( UserMessage.StatsOtherPlayerLoad, OnMsgStatsOtherPlayerLoad );
    }

    void OnDestroy() {
        mAccountStats.Clear();
    }

    void OnMsgStatsLoad( BinaryReader br ) {
        short count = br.ReadInt16();

        for ( int i = 0; i < count; i++ ) {
            DataStructure.AccountStats accountStat = new DataStructure.AccountStats();
            accountStat.Read( br );
            // Records are appended to whatever the list already holds.
            mAccountStats.Add( accountStat );
        }

        RefreshRank();
    }

    void OnMsgStatsUpdate( BinaryReader br ) {
        DataStructure.AccountStats accountStat = new DataStructure.AccountStats();
        accountStat.Read( br );

        bool found = false;
        // Every entry with the same mode is replaced; if none matches, the record is added.
        for ( int i = 0; i < mAccountStats.Count; i++ ) {
            if ( mAccountStats[ i ].mMode == accountStat.mMode ) {
                mAccountStats[ i ] = accountStat;
                found = true;
            }
        }

        if ( !found )
            mAccountStats.Add( accountStat );

        RefreshRank();
    }

    void OnMsgStatsOtherPlayerLoad( BinaryReader br ) {
        mOtherPlayerAccountStats.Clear();
        short count = br.ReadInt16();

        for ( int i = 0; i < count; i++ ) {
            DataStructure.AccountStats accountStat = new DataStructure.AccountStats();
            accountStat.Read( br );
            mOtherPlayerAccountStats.Add( accountStat );
        }

        Events.Invoke( EventEnum.OtherPlayerStatsLoad );
    }

    /// <summary>
    /// Sends the account id; the reply arrives as StatsOtherPlayerLoad, whose handler replaces the
    /// other-player list and fires OtherPlayerStatsLoad.
    /// </summary>
    public static void RequestOtherPlayerStats( int accountId ) {
        NetPacket p = NetPacket.Create( UserMessage.StatsOtherPlayerLoad );
        p.Push( accountId );
        Servers.Forward.Send( p );
    }

    void RefreshRank() {
        // The previous rank is passed to RankTable along with the victory count.
        mRank = RankTable.GetRank( GetMode( GameMode.Deathmatch ).mVictories, mRank );
    }

    /// <summary>
    /// True only when the current rank has a nonzero requirement equal to the Deathmatch victory
    /// count, e.g. requirement 50 with 50 victories; at 51 victories it is false.
    /// </summary>
    public static bool JustRankedUp() {
        RankTable.Data rank = RankTable.Get( mRank );
        if ( rank != null && rank.mRequirement > 0 && rank.mRequirement == sheet.mVictories ) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Changes made to the zeroed fallback instance are not stored in the list.
    /// </summary>
    public static DataStructure.AccountStats GetMode( GameMode mode ) {
        foreach ( var stat in mAccountStats ) {
            if ( stat.mMode == mode )
                return stat;
        }
        return new DataStructure.AccountStats(); // create and return 0'd instance if not found
    }

    public static DataStructure.AccountStats sheet { get { return GetMode( GameMode.Deathmatch ); } }
    public static short rank { get { return mRank; } } 

    public static float winPct {
        get {
            DataStructure.AccountStats stat = GetMode( GameMode.Deathmatch );
            if ( stat.mBattles > 0 ) {
                // Example: 30 victories in 40 battles gives 0.75; with no battles the result is 0.
                return (float)stat.mVictories / (float)stat.mBattles;
            }
            return 0f;
        }
    }
    /// <summary>
    /// Highest VehicleUtils.ScoreOf over the inventory vehicles; 0 when there are none or no score
    /// is above 0.
    /// </summary>
    public static float highestRating {
        get {
            float ret = 0f;
            List<Instance.Vehicle> list = LocalInventory.GetListOf<Instance.Vehicle>();
            foreach(var item in list)
            {
                float tmp = VehicleUtils.ScoreOf(item);
                if(ret < tmp)
                    ret = tmp;
            }
        return ret;
        }
    }
}
