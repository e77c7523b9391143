/*
 * Holds the player's ladder standing, another player's ladder info and the daily hour window, all
 * static and updated from ladder server messages. OnMsgLadderLoad creates and fills the player's
 * info, and most other handlers write fields of that same object, so they rely on a load having
 * arrived first. The hours stay at 0 and 24 until a load or time update replaces them.
 */
using UnityEngine;
using System.IO;

public class LocalLadder : MonoBehaviour
{
    static DataStructure.LadderInfo mLadderInfo;
    static DataStructure.LadderInfo mOtherPlayerLadderInfo;

    static int mStartHour = 0;
    static int mEndHour = 24;

    public static DataStructure.LadderInfo Data { get { return mLadderInfo; } }
    public static DataStructure.LadderInfo OtherPlayerData { get { return mOtherPlayerLadderInfo; } }
    public static int StartHour { get { return mStartHour; } }
    public static int EndHour { get { return mEndHour; } }

    void Start()
    {
        Servers.Forward.Subscribe(UserMessage.LadderUpdateBattleScore, OnMsgLadderUpdateBattleScore);
        Servers.Forward.Subscribe(UserMessage.LadderRedeemRankBonus, OnMsgLadderRedeemRankBonus);
        Servers.Forward.Subscribe(UserMessage.LadderRedeemDailyBonus, OnRedeemDailyBonus);
        Servers.Forward.Subscribe(UserMessage.LadderLoad, OnMsgLadderLoad);
        Servers.Forward.Subscribe(UserMessage.LadderRedeemSeasonBonus, OnLadderRedeemSeasonBonus);
        Servers.Forward.Subscribe(UserMessage.LadderOtherPlayerLoad, OnMsgLadderOtherPlayerLoad);
        Servers.Forward.Subscribe(UserMessage.LadderResetDaily, OnMsgLadderResetDaily);
        Servers.Forward.Subscribe(UserMessage.LadderSeasonFinish, OnMsgLadderSeasonFinish);
        Servers.Forward.Subscribe(UserMessage.LadderTimeUpdate, OnMsgLadderTimeUpdate);
    }

    private void OnMsgLadderUpdateBattleScore(BinaryReader br)
    {
        int oldCount = mLadderInfo.mPoint;
        bool oldDown = mLadderInfo.mRoundDown;

        // Fields are read in the server's write order, and the counters are overwritten rather
        // than added to.
        mLadderInfo.mPoint = br.ReadInt32();
        mLadderInfo.mRoundDown = br.ReadBoolean();
        mLadderInfo.mGrand = br.ReadBoolean();
        mLadderInfo.mWinStreak = br.ReadInt32();
        mLadderInfo.mDailyVictories = br.ReadInt16();
        mLadderInfo.mSeasonMaxLevel = br.ReadInt16();
        mLadderInfo.mMaxLevel = br.ReadInt16();
    }

    private void OnMsgLadderRedeemRankBonus(BinaryReader br)
    {
        short level = br.ReadInt16();
        // mLevelBonus is stored as sent, and the rewards shown come from LadderTable for the level
        // in the message.
        mLadderInfo.mLevelBonus = br.ReadInt64();

        LadderTable.Data ladder = LadderTable.Get(level);

        ShowRewards.Show(ladder.mRewards);
        Events.Invoke(EventEnum.LadderRedeemRankBonus);
    }

    void OnRedeemDailyBonus(BinaryReader br)
    {
        mLadderInfo.mDailyBonus = true;

        // No payload is read: the client marks the daily bonus as taken and shows a fixed chest
        // reward with both params set to 1.
        DataStructure.Reward reward = new DataStructure.Reward();
        reward.mType = RewardType.Chest;
        reward.mShortParam = 1;
        reward.mLongParam = 1;
        ShowRewards.Show(reward);

        Events.Invoke(EventEnum.LadderRedeemDailyBonus);
    }

	void OnMsgLadderLoad(BinaryReader br)
	{
		// The object is created once and then reused, so code holding Data keeps seeing updates;
		// the two hour values follow the ladder record in the payload.
		if ( null == mLadderInfo )
			mLadderInfo = new DataStructure.LadderInfo();

		mLadderInfo.Read(br);
        mStartHour = br.ReadInt32();
        mEndHour = br.ReadInt32();
		
		Events.Invoke(EventEnum.LadderLoad);
	}

    void OnLadderRedeemSeasonBonus(BinaryReader br)
    {
        // mFinalBonus is 1 after a season finishes and 2 once the season bonus is redeemed.
        mLadderInfo.mFinalBonus = 2;
    }

    void OnMsgLadderOtherPlayerLoad(BinaryReader br)
    {
        if (mOtherPlayerLadderInfo == null)
        {
            mOtherPlayerLadderInfo = new DataStructure.LadderInfo();
        }

        mOtherPlayerLadderInfo.Read(br);
        Events.Invoke(EventEnum.OtherPlayerLadderLoad);
    }

    void OnMsgLadderResetDaily(BinaryReader br)
    {
        mLadderInfo.mDailyVictories = 0;
        mLadderInfo.mDailyBonus = false;
        mLadderInfo.mGrand = br.ReadBoolean();

        // When the daily reset reports grand, both max levels are set to 21.
        if (mLadderInfo.mGrand)
        {
            mLadderInfo.mSeasonMaxLevel = 21;
            mLadderInfo.mMaxLevel = 21;
        }
    }

    void OnMsgLadderSeasonFinish( BinaryReader br )
    {
        mLadderInfo.mPoint = 0;
        mLadderInfo.mRoundDown = false;
        mLadderInfo.mGrand = false;
        mLadderInfo.mWinStreak = 0;
        mLadderInfo.mLevelBonus = 0;

        // Season standings are reset locally before the final rank and final max level are read.
        mLadderInfo.mFinalRank = br.ReadInt32();
        mLadderInfo.mFinalMaxLevel = br.ReadInt16();
        mLadderInfo.mFinalBonus = 1;

        if (LadderPanel.Instance != null)
        {
            LadderPanel.Instance.Return();
        }
    }

    void OnMsgLadderTimeUpdate( BinaryReader br )
    {
        mStartHour = br.ReadInt32();
        mEndHour = br.ReadInt32();

        Events.Invoke(EventEnum.LadderTimeUpdate);
    }

    public static void RequestOtherPlayerLadder(int accountId)
    {
        // The reply uses the same message id and is handled by OnMsgLadderOtherPlayerLoad, which
        // fills OtherPlayerData.
        NetPacket packet = NetPacket.Create(UserMessage.LadderOtherPlayerLoad);
        packet.Push(accountId);

        Servers.Forward.Send(packet);
    }

    void OnShowLadderSeaonBonus()
    {
        LadderSeasonBonusPanel.Show( );
    }
}
