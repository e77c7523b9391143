/*
 * Keeps the client-side state of several reward systems in static fields: monthly calendar marks,
 * rank rewards, daily login and check-in rewards, level-up rewards, timed online rewards and sales
 * purchases. Start subscribes server messages that fill and change these fields. Each handler
 * reads its BinaryReader payload, updates the fields and fires an Events notification where the UI
 * needs to refresh. Static query methods then answer from this cached state. Player actions such
 * as marking or rectifying the calendar only send a request, and the local state changes when the
 * server's matching message comes back.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LocalRewards : MonoBehaviour {
    /// <summary>
    /// Gold cost of a rectify, indexed by how many rectified entries the calendar already holds;
    /// counts past the last slot stay at the last price.
    /// </summary>
    public static readonly int[] CalendarRectifyPrices = new int[] { 0, 10, 20, 40, 80 };

    /// <summary>
    /// Seconds that must pass from the tier's start before tier i is redeemable, parallel to the
    /// type and amount arrays; tier 0 needs 0 seconds, so it can be claimed right after the daily
    /// reset.
    /// </summary>
    public static readonly int[] OnlineRewardRequirement = new int[] { 0, 5 * 60, 10 * 60, 20 * 60, 30 * 60, 60 * 60 };
    public static readonly RewardType[] OnlineRewardType = new RewardType[] { RewardType.Gold, RewardType.Gold, RewardType.Gold, RewardType.Gold, RewardType.Gold, RewardType.Gold };
    /// <summary>
    /// Amount for each tier, placed in the reward's long parameter by GetOnlineReward.
    /// </summary>
    public static readonly int[] OnlineRewardAmount = new int[] { 5000, 500, 10000, 1000, 30000, 50000 };

    public const short CalendarRewardsPerMonth = 4;
    public const int NumOnlineRewardTiers = 6;
    public const int LoginRewardMaxDays = 7;
    public const int CheckInRewardMaxDays = 30;

    /// <summary>
    /// Calendar entries keyed by timestamp in seconds since GameUtility.DateOrigin; value 0 is a
    /// normal mark and 1 a rectified (bought) mark. The sorted key order lets CalendarMarked() walk
    /// the days in a single pass.
    /// </summary>
    private static SortedDictionary<long,short> mCalendar = new SortedDictionary<long,short>();
    /// <summary>
    /// One redeemed flag per calendar reward, indexed in the order of
    /// RewardTable.FullCalendarRewards().
    /// </summary>
    private static bool[] mCalendarRewardRedeemed = new bool[CalendarRewardsPerMonth];
    private static long mLatestCalendarEntry = 0;
    
    private static bool[] mRankRewardRedeemed = new bool[Defines.NumRanks];

    /// <summary>
    /// Login-day counter from the server; both the login and the check-in reward compare their last
    /// claimed day against it.
    /// </summary>
    private static short mCountedLogins = 0;
    private static short mLatestLoginRewardRedeemd = 0;
    /// <summary>
    /// True once today's login reward has been claimed; cleared when the server sends a new day
    /// count.
    /// </summary>
    private static bool mLoginRewardRedeemed = false;
    
    private static short mLatestRedeemedCheckInReward = 0;
    private static bool mCheckInRewardRedeemed = false;

    private static short mLastRedeemedLevelupReward = 0;

    private static short mOnlineRewardTier = 0;      
    /// <summary>
    /// Start of the current tier's timer, in the same seconds-since-origin units as Timer.sysTime;
    /// the remaining time is measured from it.
    /// </summary>
    private static long mOnlineRewardLoginTime = 0;
    private static long mOnlineRewardRemainTime = 0;
    private static bool mOnlineRewardRedeemable = false;
    private static List<int> mSalesPurchasedList = new List<int>();
    
    private float mTickTimer = 0f;
    /// <summary>
    /// Keeps the online-reward tick from running until OnMsgPassiveRewardLoad has run.
    /// </summary>
    private bool mPassiveRewardLoaded = false; // Add bool for logic order
    
    public static short levelupLastRedeemed { get { return mLastRedeemedLevelupReward; } }
    
    public static short loginCount { get { return mCountedLogins; } }
    public static short loginLastRedeemed { get { return mLatestLoginRewardRedeemd; } }
    public static short redeemedCheckInReward { get { return mLatestRedeemedCheckInReward; } }
    
    /// <summary>
    /// Example: 3 counted logins, day 2 last claimed and the flag unset gives true; after day 3 is
    /// claimed it stays false until the server reports more logins. Claims stop after the seventh
    /// day.
    /// </summary>
    public static bool loginRedeemable { get { return mLatestLoginRewardRedeemd < LoginRewardMaxDays && !mLoginRewardRedeemed && mLatestLoginRewardRedeemd < mCountedLogins; } }
    /// <summary>
    /// Same rule as the login reward, but capped at 30 days and tracked with its own flag.
    /// </summary>
    public static bool checkInRedeemable { get { return mLatestRedeemedCheckInReward < CheckInRewardMaxDays && !mCheckInRewardRedeemed && mLatestRedeemedCheckInReward < mCountedLogins; } }

    public static short onlineRewardTier { get { return mOnlineRewardTier; } }
    public static bool onlineRewardRedeemable { get { return mOnlineRewardRedeemable; } }
    /// <summary>
    /// Example: 600 seconds remaining from a tier start at T, with now at T+250, gives 350; the
    /// value goes negative once the tier is due and before it is claimed.
    /// </summary>
    public static long onlineRewardRemainingSeconds { get { return mOnlineRewardRemainTime - (Timer.sysTime - mOnlineRewardLoginTime); } }

    public static List<int> SalesPurchasedList {get {return mSalesPurchasedList;}}
    
    /// <summary>
    /// Each UserMessage is routed by the forwarding server to the matching OnMsg handler, which
    /// receives the message payload.
    /// </summary>
    void Start() {
        // Calendar
        Servers.Forward.Subscribe(UserMessage.CalendarLoad, OnMsgCalendarLoad);
        Servers.Forward.Subscribe(UserMessage.RankRewardLoad, OnMsgRankRewardLoad);

        // Passive Reward
        Servers.Forward.Subscribe(UserMessage.PassiveRewardLoad, OnMsgPassiveRewardLoad);
        
        // Calendar
        Servers.Forward.Subscribe(UserMessage.CalendarMarkToday, OnMsgCalendarMarkToday);
        Servers.Forward.Subscribe(UserMessage.CalendarRectify, OnMsgCalendarRectify);
        Servers.Forward.Subscribe(UserMessage.CalendarReset, OnMsgCalendarReset);
        Servers.Forward.Subscribe(UserMessage.CalendarRewardRedeem, OnMsgCalendarRewardRedeem);
        
        // Passive Reward
        Servers.Forward.Subscribe(UserMessage.LoginRewardUpdateDays, OnMsgLoginRewardUpdateDays);
        Servers.Forward.Subscribe(UserMessage.LoginRewardRedeem, OnMsgLoginRewardRedeem);
        Servers.Forward.Subscribe(UserMessage.CheckInRewardRedeem, OnMsgCheckInRewardRedeem);
        
        Servers.Forward.Subscribe(UserMessage.LevelupRewardRedeem, OnMsgLevelupRewardRedeem);

        // Rank 
        Servers.Forward.Subscribe(UserMessage.RankRewardRedeem, OnMsgRankRewardRedeem);

        // online Reward
        Servers.Forward.Subscribe(UserMessage.OnlineRewardRedeem, OnMsgOnlineRewardRedeem);

        // Sales Reward
        Servers.Forward.Subscribe(UserMessage.SalesRewardLoad, OnMsgSalesRewardLoad);
        Servers.Forward.Subscribe(UserMessage.SalesRewardPurchase, OnMsgSalesRewardPurchase);
    }
    
    void Update () {
        mTickTimer += Time.deltaTime;
        // Runs about once a second; resetting to zero drops the leftover fraction, so ticks drift
        // slightly behind wall time.
        if (mTickTimer > 1f) {
            mTickTimer = 0f;

            if(mPassiveRewardLoaded)
            {
                TickOnlineReward();
            }
        }
    }

    void TickOnlineReward()
    {
        // Once all six tiers are claimed, no timer is tracked and the reward stays unredeemable.
        if ( mOnlineRewardTier < NumOnlineRewardTiers ) {
            // On a new day the timer restarts from today's midnight at tier 0. Because tier 0
            // needs 0 seconds, the next tick finds the remaining time at or below 0 and makes the
            // reward redeemable at once.
            if ( !GameUtility.IsSameDay( mOnlineRewardLoginTime, Timer.sysTime ) ) {
                DateTime start = GameUtility.DateOrigin.AddSeconds(Timer.sysTime);
                DateTime today = new DateTime( start.Year, start.Month, start.Day ); // so that time component is 0
                
                mOnlineRewardLoginTime = (long)(today - GameUtility.DateOrigin).TotalSeconds;
                mOnlineRewardTier = 0;
                mOnlineRewardRemainTime = OnlineRewardRequirement[mOnlineRewardTier];
                mOnlineRewardRedeemable = false;
            } else if ( !mOnlineRewardRedeemable ) {

                // Example: a tier needs 300 s and started at T; at T+299 the remaining time is 1
                // and nothing happens, and at T+300 it reaches 0, the tier becomes redeemable and
                // one event fires.
                long curOnlineTime = Timer.sysTime - mOnlineRewardLoginTime;
                long remainingTime = mOnlineRewardRemainTime -  curOnlineTime;
                         
                if ( remainingTime <= 0 ) {
                    mOnlineRewardRedeemable = true;
                    Events.Invoke( EventEnum.OnlineRewardsUpdate );
                }
            }   
        }
        else
            mOnlineRewardRedeemable = false;    
    }
    
    /// <summary>
    /// Only calendar state is cleared here; the other static reward fields keep their values until
    /// new server messages overwrite them.
    /// </summary>
    void OnDestroy() {
        mCalendar.Clear();
        mLatestCalendarEntry = 0;
    }
    
    void OnMsgCalendarLoad( System.IO.BinaryReader br ) {
    }

    /// <summary>
    /// Payload: an Int16 count, then an Int16 rank and an Int64 date for each record; ranks outside
    /// 0..NumRanks-1 are skipped.
    /// </summary>
    void OnMsgRankRewardLoad( System.IO.BinaryReader br ) {
        // sender already initializes this value, but let's do it again anyway
        for(int i=0;i<Defines.NumRanks;i++)
        {
            mRankRewardRedeemed[i] = false;
        }
        
        short count = br.ReadInt16();
        for(short i=0;i<count;i++)
        {
            short rank = br.ReadInt16();
            long date = br.ReadInt64();

            if(rank < 0 || rank >= Defines.NumRanks)
                continue;

            // zeros on date means not redeemed
            mRankRewardRedeemed[rank]=date>0;
        }
    }
    
    /// <summary>
    /// The read order must match the sender: Int16 login count, Int16 last login day claimed, bool
    /// login claimed, Int16 last check-in day claimed, bool check-in claimed.
    /// </summary>
    void OnMsgPassiveRewardLoad( System.IO.BinaryReader br ) {
        mCountedLogins = br.ReadInt16();
        mLatestLoginRewardRedeemd = br.ReadInt16();
        mLoginRewardRedeemed = br.ReadBoolean();

        mLatestRedeemedCheckInReward = br.ReadInt16();
        mCheckInRewardRedeemed = br.ReadBoolean();

        mPassiveRewardLoaded = true;
    }

    void OnMsgCalendarMarkToday( System.IO.BinaryReader br ) {
        long time = br.ReadInt64();

        // SortedDictionary.Add throws if this timestamp is already stored. Only a later timestamp
        // moves the latest entry, which CalendarMarkable compares against.
        mCalendar.Add( time, (short)0 );
        if ( time > mLatestCalendarEntry ) {
            mLatestCalendarEntry = time;
        }

        Events.Invoke( EventEnum.CalendarUpdate );
    }

    void OnMsgCalendarRectify( System.IO.BinaryReader br ) {
        long time = br.ReadInt64();
        // Stored with value 1 so NumCalendarRectifies counts it and the next rectify price rises;
        // it does not move the latest entry.
        mCalendar.Add( time, (short)1 );

        Events.Invoke( EventEnum.CalendarUpdate );
    }

    void OnMsgCalendarReset( System.IO.BinaryReader br ) {
        // Keys are collected first because a SortedDictionary cannot be changed while it is being
        // enumerated. Every entry older than the received time is dropped and all calendar reward
        // flags are cleared.
        List<long> toRemove = new List<long>();
        
        long time = br.ReadInt64();
        foreach ( var pair in mCalendar ) {
            if ( pair.Key < time )
                toRemove.Add( pair.Key );
        }

        for ( int i = 0; i < toRemove.Count; i++ )
            mCalendar.Remove( toRemove[ i ] );

        for ( int i = 0; i < mCalendarRewardRedeemed.Length; i++ ) {
            mCalendarRewardRedeemed[ i ] = false;
        }
        
        Events.Invoke( EventEnum.CalendarReset );
    }

    void OnMsgCalendarRewardRedeem( System.IO.BinaryReader br ) {
        short index = br.ReadInt16();
        // The index is not range-checked here, so a value outside 0..CalendarRewardsPerMonth-1
        // throws.
        mCalendarRewardRedeemed[ index ] = true;

        Events.Invoke<short>( EventEnum.CalendarRedeem, index );
    }

    void OnMsgLoginRewardUpdateDays( System.IO.BinaryReader br ) {
        mCountedLogins = br.ReadInt16();
        mLoginRewardRedeemed = false;
        mCheckInRewardRedeemed = false;

        Events.Invoke( EventEnum.LoginRewardsUpdate );
    }

    void OnMsgLoginRewardRedeem( System.IO.BinaryReader br ) {
        mLatestLoginRewardRedeemd = br.ReadInt16();
        mLoginRewardRedeemed = true;
        
        // The server sends the 1-based day just claimed, while the reward table is 0-based, so day
        // 3 reads entry 2.
        RewardTable.LoginRewardInfo loginReward = RewardTable.LoginReward( (short)(mLatestLoginRewardRedeemd - 1) );
        ShowRewards.Show( loginReward.mReward );

        Events.Invoke( EventEnum.LoginRewardsUpdate );
    }

    void OnMsgCheckInRewardRedeem( System.IO.BinaryReader br ) {
        mLatestRedeemedCheckInReward = br.ReadInt16();
        mCheckInRewardRedeemed = true;

        List<DataStructure.Reward> rewards = new List<DataStructure.Reward>();

        // Shows the rewards of the first table entry whose day count equals the claimed day,
        // copying its first mNum rewards; if no entry matches, an empty list is shown.
        List<RewardTable.CheckInRewardInfo> checkinRewards = RewardTable.FullCheckInRewards();
        foreach (RewardTable.CheckInRewardInfo rewardInfo in checkinRewards)
        {
            if( rewardInfo.mDays == mLatestRedeemedCheckInReward )
            {
                for(int i=0;i<rewardInfo.mNum;i++)
                {
                    rewards.Add(rewardInfo.mRewards[i]);
                }
                break;
            }
        }
        ShowRewards.Show( rewards );

        Events.Invoke( EventEnum.CheckInRewardUpdate );
    }

    void OnMsgLevelupRewardRedeem( System.IO.BinaryReader br ) {
        mLastRedeemedLevelupReward = br.ReadInt16();

        Events.Invoke( EventEnum.LevelupRewardRedeem );
    }

    void OnMsgRankRewardRedeem( System.IO.BinaryReader br ) {
        short rank = br.ReadInt16();

        // An out-of-range rank sets no flag, but the event still fires with that rank.
        if(rank >=0 && rank < mRankRewardRedeemed.Length)
            mRankRewardRedeemed[ rank ] = true;

        Events.Invoke<short>( EventEnum.RankRewardRedeem, rank );
    }
    
    void OnMsgOnlineRewardRedeem( System.IO.BinaryReader br ) {
        long time = br.ReadInt64();

        // The server's time restarts the timer for the next tier. After the sixth claim the tier
        // equals NumOnlineRewardTiers, the remaining time keeps its old value, and
        // TickOnlineReward holds the reward unredeemable.
        mOnlineRewardLoginTime = time;
        mOnlineRewardTier++;
        if ( mOnlineRewardTier < NumOnlineRewardTiers )
            mOnlineRewardRemainTime = OnlineRewardRequirement[mOnlineRewardTier];
        mOnlineRewardRedeemable = false;

        Events.Invoke( EventEnum.OnlineRewardsUpdate );
    }

    void OnMsgSalesRewardLoad( System.IO.BinaryReader br)
    {
        // Replaces the whole list: an Int32 count followed by that many Int32 ids.
        mSalesPurchasedList.Clear();

        int purchasedCount = br.ReadInt32();
        for(int i=0;i<purchasedCount;i++)
        {
            int id = br.ReadInt32();
            mSalesPurchasedList.Add(id);
        }
    }

    void OnMsgSalesRewardPurchase( System.IO.BinaryReader br)
    {
        int id = br.ReadInt32();
        mSalesPurchasedList.Add(id);
        // Id 0 is looked up in the first-charge table and every other id in the sales table. The
        // id is appended even if it is already in the list.
        if(id == 0)
        {
            // FirstCharge
            RewardTable.FirstChargeInfo rewardInfo = RewardTable.GetFirstChargeReward((short)id);
            ShowRewards.Show(rewardInfo.mRewards);
        }
        else
        {
            RewardTable.SalesInfo rewardInfo = RewardTable.GetSalesReward((short)id);
            ShowRewards.Show(rewardInfo.mRewards);
        }

        Events.Invoke<int>( EventEnum.SalesRewardPurchase, id );
    }

    /// <summary>
    /// Walks the calendar reward table with a running index that matches the flag array, and
    /// returns true at the first reward whose day requirement is met by this month's marks and
    /// whose flag is unset. Example: rewards at 7 and 14 days, 10 marks and the first reward
    /// claimed gives false; 14 marks gives true.
    /// </summary>
    public static bool CalendarRedeemable() {
        int numMarks = NumCalendarMarks();
        int index = 0;
        foreach ( RewardTable.CalendarRewardInfo rewardInfo in RewardTable.FullCalendarRewards() ) {
            if ( rewardInfo.mDays <= numMarks && !CalendarRewardRedeemed( index ) ) {
                return true;
            }

            index++;
        }
        return false;
    }

    public static bool CalendarMarkable() {
        DateTime lastMarked = GameUtility.DateOrigin.AddSeconds( mLatestCalendarEntry );
        DateTime now = DateTime.Now;

        // Markable when no entry falls on today's date and the latest entry lies before now.
        return !CalendarMarked( now.Day ) && lastMarked < now;
    }

    public static bool CalendarMarkToday() {
        // Only sends the request and reports whether it was sent; the mark is stored when
        // OnMsgCalendarMarkToday gets the server reply.
        if ( CalendarMarkable() ) {
            ServerUtils.CalendarMarkToday();
            return true;
        }

        return false;
    }

    public static void CalendarRectify() {
        // The checks run in order: an earlier day of the month must be unmarked, then the gold
        // price must be affordable. Only then is the request sent, and OnMsgCalendarRectify adds
        // the entry.
        if ( !CalendarRectifiable() ) {
            Notification.Show( Localization2.GetBold( "rewards_calendar_cannot_rectify"), NotificationType.Error );
            return;
        }

        Price price = new Price();
        price.Add( Currency.Gold, CalendarRectifyPrice() );
        if ( !price.Affordable() ) {
            Popup.Show( price.UnaffordableString() );
            return;
        }

        ServerUtils.CalendarRectify();
    }

    public static int CalendarRectifyPrice() {
        // Example: 0 rectifies costs 0, 2 costs 20, and 7 is clamped to the last slot and costs
        // 80.
        return CalendarRectifyPrices[ Mathf.Min( NumCalendarRectifies(), CalendarRectifyPrices.Length - 1 ) ];
    }

    public static bool CalendarMarked( int dayInMonth ) {
        DateTime now = DateTime.Now;
        // The window covers midnight to the next midnight of that day in the current year and
        // month, in seconds since DateOrigin.
        long earlyToday = (long)(new DateTime( now.Year, now.Month, dayInMonth ) - GameUtility.DateOrigin).TotalSeconds;
        long lateToday = earlyToday + 24 * 60 * 60;
        foreach ( var pair in mCalendar ) {
            if ( pair.Key >= earlyToday && pair.Key < lateToday ) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the day numbers of this month that have entries. Sorted keys let the day window only
    /// move forward: a key 2 days and 5 hours after the 1st advances the window twice and adds day
    /// 3. Keys before the 1st match no window and are skipped, and a day with two entries appears
    /// twice.
    /// </summary>
    public static List<int> CalendarMarked() {
        List<int> days = new List<int>();

        DateTime now = DateTime.Now;
        int currDay = 1;
        long earlyDay = (long)(new DateTime( now.Year, now.Month, 1 ) - GameUtility.DateOrigin).TotalSeconds;
        long lateDay = earlyDay + 24 * 60 * 60;

        foreach ( var pair in mCalendar ) {
            while ( pair.Key >= lateDay ) {
                currDay++;
                earlyDay += 24 * 60 * 60;
                lateDay += 24 * 60 * 60;
            }

            if ( pair.Key >= earlyDay && pair.Key < lateDay ) {
                days.Add( currDay );
            }
        }

        return days;
    }

    public static bool CalendarRewardRedeemed( int index ) {
        return index >= 0 && index < mCalendarRewardRedeemed.Length && mCalendarRewardRedeemed[ index ];
    }

    /// <summary>
    /// Counts entries whose month equals the current month; the year is not compared.
    /// </summary>
    public static int NumCalendarMarks() {
        DateTime now = DateTime.Now;
        int cnt = 0;
        foreach ( var pair in mCalendar ) {
            DateTime dt = GameUtility.DateOrigin.AddSeconds( pair.Key );
            if ( dt.Month == now.Month ) {
                cnt++;
            }
        }
        return cnt;
    }

    /// <summary>
    /// Counts rectified entries across the whole calendar, not only the current month.
    /// </summary>
    static int NumCalendarRectifies() {
        int cnt = 0;
        foreach ( var pair in mCalendar ) {
            if ( pair.Value > 0 ) {
                cnt++;
            }
        }
        return cnt;
    }

    /// <summary>
    /// True if any day from the 1st to yesterday has no entry; on the 1st the loop is empty and the
    /// result is false.
    /// </summary>
    static bool CalendarRectifiable() {
        DateTime now = DateTime.Now;
        for ( int i = 1; i < now.Day; i++ ) {
            if ( !CalendarMarked( i ) ) return true;
        }
        return false;
    }

    public static bool RankRedeemed( short rank ) {
        return rank >= 0 && rank < mRankRewardRedeemed.Length && mRankRewardRedeemed[ rank ];
    }
    
    public static bool RankRedeemable() {
        short rank = LocalStatistics.rank;
        // Checks ranks 1 through the current rank for an unset flag; rank 0 is never considered.
        for ( int i = 1; i <= rank; i++ ) {
            if ( !mRankRewardRedeemed[ i ] ) {
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Builds a new reward for a tier, or returns null outside 0..5. Example: index 2 gives Gold
    /// with 10000 in the long parameter.
    /// </summary>
    public static DataStructure.Reward GetOnlineReward( short index ) {
        if ( index < 0 || index >= NumOnlineRewardTiers )
            return null;

        DataStructure.Reward ret = new DataStructure.Reward();
        ret.mType = OnlineRewardType[ index ];
        ret.mShortParam = 0;
        ret.mLongParam = OnlineRewardAmount[ index ];

        return ret;
    }
    
}
