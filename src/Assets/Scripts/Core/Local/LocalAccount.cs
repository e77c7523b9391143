/*
 * Keeps the local player's account in a static record and keeps it current from server messages.
 * Start subscribes handlers that read fields off a BinaryReader in a fixed order, write them into
 * the record and raise an Events notification. The record is created lazily by SetID, Data or Load
 * and set back to null in Awake. The handlers write to it directly, so one of those three must run
 * first. Static helpers derive the VIP level, pending reward flags, remaining card days and the
 * role info sent to QuickSDK, and a one-shot cache carries QuickSDK user info between calls.
 */
using System;
using System.IO;
using UnityEngine;

using quicksdk;

public class LocalAccount : MonoBehaviour
{
    /// <summary>
    /// Set by CacheUserInfo and handed out only once by ReadCacheUserInfo.
    /// </summary>
    private static UserInfo mUserInfo = null;

    /// <summary>
    /// Copied into GetRoleInfo as the server name.
    /// </summary>
    public static string mServerName = null;
    private static int mChannelID = 0;
    private static string mChannelUID = null;

    /// <summary>
    /// The same instance is refilled by every AccountOtherPlayerLoad reply, so readers see only the
    /// most recently requested player.
    /// </summary>
    public static DataStructure.AccountOtherPlayer OtherPlayerAccount
    { get { return mOtherPlayerAccount; } }

    void Awake()
    {
        // Drops the record held in the static field; the next SetID, Data or Load call creates a
        // fresh one.
        mAccount = null;
    }

    void OnDestroy()
    {
        // Only the QuickSDK publisher caches user info, so only that publisher clears the cache
        // here.
        if (Defines.Publisher == EPublisher.QUICKSDK)
            ClearCacheUserInfo();
    }

    void Start()
    {
        // Each handler reads its payload in the exact order the message was written. Reading one
        // field too many or too few shifts every later value.
        Servers.Forward.Subscribe(UserMessage.UpdateGold, OnMsgUpdateGold);
        Servers.Forward.Subscribe(UserMessage.UpdateDiamond, OnMsgUpdateDiamond);
        Servers.Forward.Subscribe(UserMessage.UpdateExperience, OnMsgUpdateExperience);
        Servers.Forward.Subscribe(UserMessage.UpdateTicket, OnMsgUpdateTicket);
        Servers.Forward.Subscribe(UserMessage.UpdateWPTicket, OnMsgUpdateWPTicket);
        Servers.Forward.Subscribe(UserMessage.UpdateActivity, OnMsgUpdateActivity);
        Servers.Forward.Subscribe(UserMessage.GainDailyUpdate, OnMsgGainDailyUpdate);

        Servers.Forward.Subscribe(UserMessage.Recharge, OnMsgRecharge);
        Servers.Forward.Subscribe(UserMessage.Chat, OnMsgChat);
        Servers.Forward.Subscribe(UserMessage.ChatError, OnMsgChatError);
        Servers.Forward.Subscribe(UserMessage.Rename, OnMsgRename);
        Servers.Forward.Subscribe(UserMessage.AccountOtherPlayerLoad, OnMsgAccountOtherPlayerLoad);
        Servers.Forward.Subscribe(UserMessage.FreecaPurchase, OnMsgFreecaPurchase);
        Servers.Forward.Subscribe(UserMessage.DailyVictoriesRewardRedeem, OnMsgDailyVictoriesRewardRedeem);

        Servers.Forward.Subscribe(UserMessage.QQHallRedeemNew, OnMsgQQHallRedeemNew);
        Servers.Forward.Subscribe(UserMessage.QQHallRedeemDaily, OnMsgQQHallRedeemDaily);
        Servers.Forward.Subscribe(UserMessage.QQHallRedeemLv, OnMsgQQHallRedeemLv);

        Servers.Forward.Subscribe(UserMessage.BlueVipRedeemNew, OnMsgBlueVipRedeemNew);
        Servers.Forward.Subscribe(UserMessage.BlueVipRedeemLv, OnMsgBlueVipRedeemLv);
        Servers.Forward.Subscribe(UserMessage.BlueVipRedeemDaily, OnMsgBlueVipRedeemDaily);
        Servers.Forward.Subscribe(UserMessage.BlueVipRedeemDailySuper, OnMsgBlueVipRedeemDailySuper);
        Servers.Forward.Subscribe(UserMessage.BlueVipRedeemDailyYear, OnMsgBlueVipRedeemDailyYear);

        Servers.Forward.Subscribe(UserMessage.PurchaseAmazon, OnPurchaseAmazonDone);
    }

    void OnPurchaseAmazonDone(BinaryReader br)
    {
        Debug.LogError("1");
        string id = NetUtility.ReadString(br, System.Text.Encoding.ASCII);
        Debug.LogError("2");
        Debug.LogError("3");
    }

    #region OnMsgUpdate
    void OnMsgUpdateGold(BinaryReader br)
    {
        mAccount.mGold = br.ReadInt64();
    }

    void OnMsgUpdateDiamond(BinaryReader br)
    {
        mAccount.mDiamond = br.ReadInt64();
    }

    void OnMsgUpdateExperience(BinaryReader br)
    {
        // The previous level is kept so ExperienceUpdate can report the change and the QuickSDK
        // role update runs only when the level actually changed.
        var oldLv = mAccount.mLevel;
        mAccount.mLevel = br.ReadInt16();
        mAccount.mExperience = br.ReadInt64();
        Events.Invoke<short, short>(EventEnum.ExperienceUpdate, oldLv, mAccount.mLevel);

        // The tech tree handbook is triggered only when the level threshold is reached,
        // SkillUnlockTime(1) is not positive and skill 1 is not owned yet.
        if (mAccount.mLevel >= Defines.TechtreeUnlockLevel &&
            LocalSkilltree.SkillUnlockTime(1) <= 0 &&
            LocalSkilltree.GetSkill(1) == null)
        {
            LocalHandbook.Instance.TouchoffHandbook(LocalHandbook.EHandBookType.handbook_techtree);
        }

        // Runs on every experience update at or above the ladder level, not only on the level-up
        // itself.
        if (mAccount.mLevel >= Defines.LadderUnlockLevel) LocalHandbook.Instance.TouchoffHandbook(LocalHandbook.EHandBookType.handbook_ladder);

        if (Defines.Publisher == EPublisher.QUICKSDK && oldLv != mAccount.mLevel)
        {
            QuickSDK.getInstance().updateRoleInfoWith(LocalAccount.GetRoleInfo(), false);
        }
    }

    void OnMsgUpdateTicket(BinaryReader br)
    {
        mAccount.mTicket = br.ReadInt64();
    }

    void OnMsgUpdateWPTicket(BinaryReader br)
    {
        mAccount.mWPTicket = br.ReadInt64();
    }

    void OnMsgUpdateActivity(BinaryReader br)
    {
        mAccount.mActivity = br.ReadInt16();
        Events.Invoke(EventEnum.ActivityUpdate);
    }

    void OnMsgGainDailyUpdate(BinaryReader br)
    {
        // Gains, last game time and both daily victory counters arrive together, then a single
        // DailyVictoriesReceiveUpdate is raised.
        mAccount.mGainGold = br.ReadInt64();
        mAccount.mGainExperience = br.ReadInt64();
        mAccount.mLastGameTime = br.ReadInt64();
        mAccount.mDailyVictories = br.ReadInt16();
        mAccount.mDailyVictoriesReveiveTimes = br.ReadInt16();
        Events.Invoke(EventEnum.DailyVictoriesReceiveUpdate);
    }
    #endregion

    #region OnMsgRecharge
    /// <summary>
    /// Layout: goods ID and amount as Int32, an Int64 ticket total only for NORME goods, the Int64
    /// cost, then a Unicode order ID.
    /// </summary>
    void OnMsgRecharge(BinaryReader br)
    {
        var goodsID = br.ReadInt32();
        var amount = br.ReadInt32();
        
        var goods = GoodsTable.Get((short)goodsID);
        // For unknown goods the handler returns before reading the rest of the message, and no
        // Recharge event is raised.
        if (goods == null)
            return;
        
        if (goods.mType == SpecialCategory.NORME)
        {
            var total = br.ReadInt64();
            // The ticket balance is replaced by the server total rather than incremented.
            mAccount.mTicket = total;
        }
        
        var consume = br.ReadInt64();
        // Spending accumulates, unlike the ticket total.
        mAccount.mMoneySpent += consume;

        var orderId = NetUtility.ReadString(br, System.Text.Encoding.Unicode);

        if (Defines.Publisher == EPublisher.QUICKSDK)
        {
            // The cost is cast to int for the tracking call and reported in CNY.
            TDADT.TDAdTrackingWrapper.OnPay(QuickSDK.getInstance().userId(), orderId, (int)consume, "CNY", "unknown");
        }
        else
        {
            Debug.Log("Recharging without QuickSDK.. orderId:" + orderId + " cost: " + consume);
        }

        Events.Invoke<int, int>(EventEnum.Recharge, goodsID, amount);
    }
    #endregion

    #region OnMsgChat
    void OnMsgChat(BinaryReader br)
    {
        var m = new DataStructure.ChatMessage();
        m.Reader(br);

        // Only senders with no known brief are cached, so an existing entry keeps its data. The
        // local player always gets a brief from RetrieveBrief, so the player's own messages are
        // never cached.
        if (AccountCache.RetrieveBrief(m.mSenderID) == null)
        {
            DataStructure.AccountBrief brief = new DataStructure.AccountBrief();
            brief.mAccountID = m.mSenderID;
            brief.mName = m.mSender;
            AccountCache.StoreBrief(brief);
        }

        Events.Invoke<DataStructure.ChatMessage>(EventEnum.Chat, m);
    }
    #endregion

    #region OnMsgChatError
    void OnMsgChatError(BinaryReader br)
    {
        var error = br.ReadInt16();
        Events.Invoke<short>(EventEnum.ChatError, error);
    }
    #endregion

    #region OnMsgRename
    void OnMsgRename(BinaryReader br)
    {
        // Zero means the rename succeeded and the new name follows. Any other code carries no
        // name, and the event passes the code in both cases.
        var result = br.ReadUInt16();
        if (result == 0)
            mAccount.mName = NetUtility.ReadString(br, System.Text.Encoding.Unicode);
        Events.Invoke<ushort>(EventEnum.Rename, result);
    }
    #endregion

    #region OnMsgAccOtherPlayerLoad
    void OnMsgAccountOtherPlayerLoad(BinaryReader br)
    {
        // Fills the shared record in place instead of allocating a new one.
        mOtherPlayerAccount.Read(br);
        Events.Invoke(EventEnum.OtherPlayerAccountLoad);
    }
    #endregion

    #region OnMsgFreecaPurchase
    void OnMsgFreecaPurchase(BinaryReader br)
    {
        short id = br.ReadInt16();
        long endDate = br.ReadInt64();

        // Only the week and month IDs update a date; other IDs still raise FreecaPurchase.
        if (id == (short)FreecaID.WEEK)
            mAccount.mWeekCardDate = endDate;
        else if (id == (short)FreecaID.MONTH)
            mAccount.mMonthCardDate = endDate;

        Events.Invoke(EventEnum.FreecaPurchase);
    }
    #endregion

    #region OnMsgDailyVictoriesRewardRedeem
    void OnMsgDailyVictoriesRewardRedeem(BinaryReader br)
    {
        mAccount.mDailyVictoriesReveiveTimes = br.ReadInt16();
        Events.Invoke(EventEnum.DailyVictoriesReceiveUpdate);        
    }
    #endregion

    #region OnMsgQQHallRedeemNew
    void OnMsgQQHallRedeemNew(BinaryReader br)
    {
        // The redeemed flag is written and pushed to LocalQQHall whether or not noError is set; a
        // false noError only adds the failure popup.
        bool noError = br.ReadBoolean();
        bool success = br.ReadBoolean();

        mAccount.mQQHallReward.mRedeemedNew = success;
        LocalQQHall.Instance.SetQQHallRewardInfo(mAccount.mQQHallReward);

        if (!noError)
        {
            Popup.Show(Localization2.Get("qqhall_redeem_failed"));
        }

        Events.Invoke(EventEnum.QQHallRewardRedeemNew);  
    }
    #endregion

    #region OnMsgQQHallRedeemDaily
    void OnMsgQQHallRedeemDaily(BinaryReader br)
    {
        bool noError = br.ReadBoolean();
        long lastDaliy = br.ReadInt64();

        mAccount.mQQHallReward.mRedeemedLastDaily = lastDaliy;
        LocalQQHall.Instance.SetQQHallRewardInfo(mAccount.mQQHallReward);

        if (!noError)
        {
            Popup.Show(Localization2.Get("qqhall_redeem_failed"));
        }

        Events.Invoke(EventEnum.QQHallRewardRedeemDaily);          
    }
    #endregion

    #region OnMsgQQHallRedeemLv
    void OnMsgQQHallRedeemLv(BinaryReader br)
    {
        bool noError = br.ReadBoolean();
        short newLevel = br.ReadInt16();
        // The level before the update is captured, so QQHallRewardRedeemLv receives the previously
        // redeemed level, not the new one.
        short lastLevel = mAccount.mQQHallReward.mRedeemedLastLevel;

        mAccount.mQQHallReward.mRedeemedLastLevel = newLevel;
        LocalQQHall.Instance.SetQQHallRewardInfo(mAccount.mQQHallReward);

        if (!noError)
        {
            Popup.Show(Localization2.Get("qqhall_redeem_failed"));
        }

        Events.Invoke<short>(EventEnum.QQHallRewardRedeemLv, lastLevel);  
    }
    #endregion

    #region OnMsgBlueVipRedeem
    /// <summary>
    /// Same pattern as the QQ hall handlers, but state goes to mBlueVipReward through
    /// SetBlueVipRewardInfo, and failures reuse the QQ hall popup text.
    /// </summary>
    void OnMsgBlueVipRedeemNew(BinaryReader br)
    {
        bool noError = br.ReadBoolean();
        bool success = br.ReadBoolean();

        mAccount.mBlueVipReward.mRedeemedNew = success;
        LocalQQHall.Instance.SetBlueVipRewardInfo(mAccount.mBlueVipReward);

        if (!noError)
        {
            Popup.Show(Localization2.Get("qqhall_redeem_failed"));
        }

        Events.Invoke(EventEnum.BlueVipRedeemNew);
    }

    void OnMsgBlueVipRedeemLv(BinaryReader br)
    {
        bool noError = br.ReadBoolean();
        short newLevel = br.ReadInt16();
        // As in the QQ hall level handler, the event receives the level held before this update.
        short lastLevel = mAccount.mBlueVipReward.mRedeemedLastLevel;

        mAccount.mBlueVipReward.mRedeemedLastLevel = newLevel;
        LocalQQHall.Instance.SetBlueVipRewardInfo(mAccount.mBlueVipReward);

        if (!noError)
        {
            Popup.Show(Localization2.Get("qqhall_redeem_failed"));
        }

        Events.Invoke<short>(EventEnum.BlueVipRedeemLv, lastLevel);
    }

    void OnMsgBlueVipRedeemDaily(BinaryReader br)
    {
        bool noError = br.ReadBoolean();
        long lastDaliy = br.ReadInt64();

        mAccount.mBlueVipReward.mRedeemedLastDaily = lastDaliy;
        LocalQQHall.Instance.SetBlueVipRewardInfo(mAccount.mBlueVipReward);

        if (!noError)
        {
            Popup.Show(Localization2.Get("qqhall_redeem_failed"));
        }

        Events.Invoke(EventEnum.BlueVipRedeemDaily);  
    }

    void OnMsgBlueVipRedeemDailySuper(BinaryReader br)
    {
        bool noError = br.ReadBoolean();
        long lastDaliy = br.ReadInt64();

        mAccount.mBlueVipReward.mRedeemedLastDailySuper = lastDaliy;
        LocalQQHall.Instance.SetBlueVipRewardInfo(mAccount.mBlueVipReward);

        if (!noError)
        {
            Popup.Show(Localization2.Get("qqhall_redeem_failed"));
        }

        Events.Invoke(EventEnum.BlueVipRedeemDailySuper);  
    }

    void OnMsgBlueVipRedeemDailyYear(BinaryReader br)
    {
        bool noError = br.ReadBoolean();
        long lastDaliy = br.ReadInt64();

        mAccount.mBlueVipReward.mRedeemedLastDailyYear = lastDaliy;
        LocalQQHall.Instance.SetBlueVipRewardInfo(mAccount.mBlueVipReward);

        if (!noError)
        {
            Popup.Show(Localization2.Get("qqhall_redeem_failed"));
        }

        Events.Invoke(EventEnum.BlueVipRedeemDailyYear);  
    }
    #endregion

    /// <summary>
    /// The reply arrives as AccountOtherPlayerLoad and is read by OnMsgAccountOtherPlayerLoad into
    /// the shared record.
    /// </summary>
    public static void RequestOtherPlayerAccount(int accountId)
    {
        var packet = NetPacket.Create(UserMessage.AccountOtherPlayerLoad, false);
        packet.Push(accountId);
        Servers.Forward.Send(packet, false);
    }

    static DataStructure.Account mAccount = null;
    static DataStructure.AccountOtherPlayer mOtherPlayerAccount = new DataStructure.AccountOtherPlayer();
    /// <summary>
    /// Creates the record if needed and sets only the ID; other fields keep their defaults until
    /// Load runs.
    /// </summary>
    public static void SetID(int id)
    {
        if (mAccount == null) mAccount = new DataStructure.Account();
        mAccount.mAccountID = id;
    }
    /// <summary>
    /// Never returns null; an empty record is created on first access.
    /// </summary>
    public static DataStructure.Account Data
    {
        get
        {
            if (mAccount == null) mAccount = new DataStructure.Account();
            return mAccount;
        }
    }

    /// <summary>
    /// Reads the full record into the existing instance when there is one, then raises AccountLoad.
    /// </summary>
    public static void Load(BinaryReader br)
    {
        if (mAccount == null) mAccount = new DataStructure.Account();
        mAccount.Read(br);
        Events.Invoke(EventEnum.AccountLoad);
    }

    /// <summary>
    /// Returns one more than the highest table index whose mExp is at or below mPremiumPoint, or 0
    /// if none matches. With mExp values 0, 100 and 500 and 150 points, indexes 0 and 1 match, so
    /// the VIP level is 2. Reads mAccount directly, so the record must exist.
    /// </summary>
    public static int GetVipLv()
    {
        int vip = 0;
        var vipLevels = VIPTable.AllData;
        for (int i = 0; i < vipLevels.Count;i++ )
        {
            if(vipLevels[i].mExp <= mAccount.mPremiumPoint)
            {
                vip = i + 1;
            }
        }
        return vip;
    }

    /// <summary>
    /// These getters return an empty string, 0 or false while no record exists, instead of creating
    /// one.
    /// </summary>
    public static string GetUserToken()
    { return mAccount == null ? String.Empty : mAccount.mCstvToken; }

    public static int GetServerId()
    { return mAccount == null ? 0 : mAccount.mZoneId; }
    public static string GetServerName()
    { return mAccount == null ? String.Empty : mAccount.mZoneName; }

    public static string GetCstvGameId()
    { return mAccount == null ? String.Empty : mAccount.mCstvGameId; }
    public static string GetCstvAppKey()
    { return mAccount == null ? String.Empty : mAccount.mCstvAppKey; }
    public static string GetCstvAppSecret()
    { return mAccount == null ? String.Empty : mAccount.mCstvAppSecret; }
    public static bool GetMobileAdsVisible()
    { return mAccount == null ? false : mAccount.mMobileAdsVisible; }

    /// <summary>
    /// A record whose ID is 0 or less counts as not logged in.
    /// </summary>
    public static bool HasRoleLogin()
    {
        return mAccount == null ? false : mAccount.mAccountID > 0;
    }

    /// <summary>
    /// True when any of three rewards is claimable. The first is the next level reward: the level
    /// from RewardTable has been reached and is above the last redeemed level. The second is the
    /// daily reward: GameUtility.IsToday of its last timestamp is nonzero. The third is the
    /// one-time new reward if not yet redeemed. Level and daily data come from LocalQQHall; the
    /// new-reward flag comes from mAccount.
    /// </summary>
    public static bool HasQQHallBonus()
    {
        short nextRewardLv = RewardTable.GetNextQQHallRewardLevel(LocalQQHall.Instance.QQHallRewardInfo.mRedeemedLastLevel);

        bool hasReceive = mAccount.mLevel >= nextRewardLv
            && nextRewardLv > LocalQQHall.Instance.QQHallRewardInfo.mRedeemedLastLevel;
        bool hasReceiveDaily = GameUtility.IsToday(LocalQQHall.Instance.QQHallRewardInfo.mRedeemedLastDaily) != 0;

        bool hasNoReceiveNew = !mAccount.mQQHallReward.mRedeemedNew;

        if (hasReceive || hasReceiveDaily || hasNoReceiveNew)
            return true;
        return false;
    }

    public static bool HasBlueVipBonus()
    {
        // No blue VIP reward counts while the VIP status is invalid.
        if (LocalQQHall.Instance.BlueVIPInfo.IsVipValid() == false)
        {
            return false;
        }

        DataStructure.BlueVipReward blueInfo = LocalQQHall.Instance.BlueVipRewardInfo;

        short nextRewardLv = RewardTable.GetNextQQHallRewardLevel(blueInfo.mRedeemedLastLevel);

        bool hasReceive = (mAccount.mLevel >= nextRewardLv
            && nextRewardLv > blueInfo.mRedeemedLastLevel);
        bool hasReceiveDaily = GameUtility.IsToday(blueInfo.mRedeemedLastDaily) != 0;
        // Super and year dailies count only for players who hold those VIP kinds.
        bool hasReceiveSuperDaily = LocalQQHall.Instance.BlueVIPInfo.isBlueSuperVip && GameUtility.IsToday(blueInfo.mRedeemedLastDailySuper) != 0;
        bool hasReceiveYearDaily = LocalQQHall.Instance.BlueVIPInfo.isBlueYearVip && GameUtility.IsToday(blueInfo.mRedeemedLastDailyYear) != 0;

        bool hasNoReceiveNew = !mAccount.mBlueVipReward.mRedeemedNew;

        if (hasReceive || hasReceiveDaily || hasNoReceiveNew || hasReceiveSuperDaily || hasReceiveYearDaily)
            return true;

        return false;
    }

    /// <summary>
    /// Builds the role record passed to QuickSDK.updateRoleInfoWith. Balance and party are left
    /// empty, and the VIP level is derived by GetVipLv.
    /// </summary>
    public static GameRoleInfo GetRoleInfo()
    {
        GameRoleInfo info = new GameRoleInfo();
        info.gameRoleName = mAccount.mName;
        info.gameRoleID = mAccount.mAccountID.ToString();
        info.roleCreateTime = mAccount.mCreateTime.ToString();
        info.gameRoleBalance = String.Empty;
        info.vipLevel = GetVipLv().ToString();
        info.serverID = mAccount.mZoneId.ToString();
        info.serverName = mServerName;
        info.partyName = String.Empty;
        info.gameRoleLevel = mAccount.mLevel.ToString(); 
        
        return info;
    }

    public static void CacheUserInfo(UserInfo userInfo)
    {
        mUserInfo = userInfo;
        // Channel type and user ID are taken from QuickSDK at the moment of caching.
        mChannelID = QuickSDK.getInstance().channelType();
        mChannelUID = QuickSDK.getInstance().userId();
    }

    /// <summary>
    /// One-shot: returns false if nothing is cached, otherwise copies out the three values and
    /// clears the user info, so a second call returns false. Channel ID and UID stay set until
    /// ClearCacheUserInfo.
    /// </summary>
    public static bool ReadCacheUserInfo(ref UserInfo userInfo, ref int channelID, ref string channeUlID)
    {
        if (mUserInfo == null)
            return false;

        userInfo = mUserInfo;
        channelID = mChannelID;
        channeUlID = mChannelUID;

        mUserInfo = null;
        return true;
    }

    public static void ClearCacheUserInfo()
    {
        mUserInfo = null;
        mChannelID = 0;
        mChannelUID = String.Empty;
    }

    /// <summary>
    /// Days left on the week card. Timer.sysTime is shifted back 21600 seconds and turned into a
    /// local date at midnight. The cutoff is 108000 seconds past that midnight, measured from
    /// GameUtility.DateOrigin. If the card ends at or after the cutoff, the whole days between them
    /// plus one are returned. An end equal to the cutoff gives 1; the cutoff plus 172900 seconds
    /// gives 172900 / 86400 + 1 = 3. An earlier end, or a date of 0, gives 0.
    /// </summary>
    public static int GetLeftWeekDay()
    {
        if (Data.mWeekCardDate == 0)
            return 0;

        DateTime serverNow = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(Timer.sysTime - 21600).ToLocalTime();
        DateTime serverToday = new DateTime(serverNow.Year, serverNow.Month, serverNow.Day, 0, 0, 0, DateTimeKind.Local);

        long serverTomorow = (long)(serverToday - GameUtility.DateOrigin).TotalSeconds + 108000;

        if (serverTomorow <= Data.mWeekCardDate)
        {
            long deltaDays = (Data.mWeekCardDate - serverTomorow) / 86400 + 1;
            return (int)deltaDays;
        }

        return 0;
    }
    
    /// <summary>
    /// Same calculation as GetLeftWeekDay, applied to the month card's end date.
    /// </summary>
    public static int GetLeftMonthDay()
    {
        if (Data.mMonthCardDate == 0)
            return 0;

        DateTime serverNow = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(Timer.sysTime - 21600).ToLocalTime();
        DateTime serverToday = new DateTime(serverNow.Year, serverNow.Month, serverNow.Day, 0, 0, 0, DateTimeKind.Local);

        long serverTomorow = (long)(serverToday - GameUtility.DateOrigin).TotalSeconds + 108000;

        if (serverTomorow <= Data.mMonthCardDate)
        {
            long deltaDays = (Data.mMonthCardDate - serverTomorow) / 86400 + 1;
            return (int)deltaDays;
        }

        return 0;
    }
}
