/*
 * Decodes the logged-in player's full account record from a BinaryReader and pushes parts of it
 * into client singletons. Read consumes fields in exact stream order: fixed-width UTF-16 strings,
 * integers, arrays sized by Defines counts, three nested records, and then ASCII strings read
 * through NetUtility.ReadString. Each nested VIP or reward record is handed to
 * LocalQQHall.Instance as soon as it is read, and the tutorial stage goes to LocalGuide.Instance
 * as the last step.
 */
using System;
using System.IO;
using System.Text;

namespace DataStructure
{
    public class Account
    {
        public int mAccountID;
        public string mUserName;
        public string mUserID;
        public short mUserSource0;
        public bool mIsInner;

        public string mName;
        public short mAvatar;
        public long mCreateTime;
        public long mLastLoginTime;
        public long mLastLogoutTime;

        public TutorialStage mTutorialStage;

        public long mMoneySpent;
        public long mGold;
        public long mDiamond;
        public long mTicket;
        public long mWPTicket;
        public short mLevel;
        public long mExperience;
        public short mActivity;
        /// <summary>
        /// Five flags, one per Defines.NumActivityReward.
        /// </summary>
        public bool[] mActivityRrewardReceived = new bool[Defines.NumActivityReward];

        public long mWeekCardDate;
        public long mMonthCardDate;

        public long mPremiumPoint;
        public long mPremiumExpireTime;

        /// <summary>
        /// NumCrewSetMembers + 1 = 4 entries, the same count Crew.Assigned checks in
        /// LocalPlayer.crew.
        /// </summary>
        public short[] mBattleCrews = new short[Defines.NumCrewSetMembers + 1]; 

        public short[] mChestOpenTimes = new short[Defines.NumChestTypes]; 

        public long mFreeChestOpenTime;
        public long mFreeRecruitTime;
        public short[] mRecruitEnsure = new short[Defines.RecruitType];
        public short mRaffleTimes;

        public long mGainGold;
        public long mGainExperience;
        public long mLastGameTime;

        public short mDailyVictories;
        public short mDailyVictoriesReveiveTimes;

        public short mSpeaker;
        public short mBattleServerID;

        /// <summary>
        /// These three objects are created once per Account, and Read overwrites them in place; the
        /// instances passed to LocalQQHall are these same field objects.
        /// </summary>
        public BlueVipInfo mBluevip = new BlueVipInfo();
        public QQHallReward mQQHallReward = new QQHallReward();
        public BlueVipReward mBlueVipReward = new BlueVipReward();
        public int mCompany;
        public int mZoneId;
        public string mZoneName;

        public bool mMobileAdsVisible;

        public String mCstvGameId;
        public String mCstvAppKey;
        public String mCstvAppSecret;
        public String mCstvToken;

        public void Read(BinaryReader br)
        {
            // Use 32-bits for legacy configuration.
            mAccountID = br.ReadInt32();

            // 130 bytes decode as 65 UTF-16 little-endian code units, which then pass through
            // GameUtility.TrimString. mUserID uses the same width, and mName below uses 34 bytes
            // (17 code units).
            mUserName = Encoding.Unicode.GetString(br.ReadBytes(130));
            mUserName = GameUtility.TrimString(mUserName);            

            mUserID = Encoding.Unicode.GetString(br.ReadBytes(130));
            mUserID = GameUtility.TrimString(mUserID);

            mUserSource0 = br.ReadInt16();
            mIsInner = br.ReadBoolean();

            mName = Encoding.Unicode.GetString(br.ReadBytes(34));
            mName = GameUtility.TrimString(mName);

            mAvatar = br.ReadInt16();
            mCreateTime = br.ReadInt64();
            mLastLoginTime = br.ReadInt64();
            mLastLogoutTime = br.ReadInt64();
            // Cast from a 16-bit value with no range check, so any short becomes a TutorialStage,
            // including values that name no member.
            mTutorialStage = (TutorialStage)br.ReadInt16();

            mMoneySpent = br.ReadInt64();
            mGold = br.ReadInt64();
            mDiamond = br.ReadInt64();
            mTicket = br.ReadInt64();
            mWPTicket = br.ReadInt64();
            mLevel = br.ReadInt16();
            mExperience = br.ReadInt64();
            mActivity = br.ReadInt16();
            for (int i = 0; i < Defines.NumActivityReward; ++i )
            {
                mActivityRrewardReceived[i] = br.ReadBoolean();
            }
            mWeekCardDate = br.ReadInt64();
            mMonthCardDate = br.ReadInt64();

            mPremiumPoint = br.ReadInt64();
            mPremiumExpireTime = br.ReadInt64();

            for (int i = 0; i < Defines.NumCrewSetMembers + 1; ++i )
            {
                mBattleCrews[i] = br.ReadInt16();
            }

            for (int i = 0; i < Defines.NumChestTypes; ++i )
            {
                mChestOpenTimes[i] = br.ReadInt16();
            }
            mFreeChestOpenTime = br.ReadInt64();
            mFreeRecruitTime = br.ReadInt64();
            for (int i = 0; i < Defines.RecruitType; ++i)
            {
                mRecruitEnsure[i] = br.ReadInt16();
            }
            mRaffleTimes = br.ReadInt16();

            mGainGold = br.ReadInt64();
            mGainExperience = br.ReadInt64();            
            mLastGameTime = br.ReadInt64();

            mDailyVictories = br.ReadInt16();
            mDailyVictoriesReveiveTimes = br.ReadInt16();

            mSpeaker = br.ReadInt16();
            mBattleServerID = br.ReadInt16();
            // Each nested record is read and passed on before the next is read, so the three
            // LocalQQHall setters run in this order during Read.
            mBluevip.Read(br);
            LocalQQHall.Instance.SetBlueVipInfo(mBluevip);

            mQQHallReward.Read(br);
            LocalQQHall.Instance.SetQQHallRewardInfo(mQQHallReward);

            mBlueVipReward.Read(br);
            LocalQQHall.Instance.SetBlueVipRewardInfo(mBlueVipReward);

            mCompany = br.ReadInt32();
            mZoneId = br.ReadInt32();
            // From here on, strings are read through NetUtility.ReadString with ASCII encoding
            // instead of the fixed UTF-16 blocks above.
            mZoneName = NetUtility.ReadString(br, Encoding.ASCII);
            mMobileAdsVisible = br.ReadBoolean();
            mCstvGameId = NetUtility.ReadString(br, Encoding.ASCII);
            mCstvAppKey = NetUtility.ReadString(br, Encoding.ASCII);
            mCstvAppSecret = NetUtility.ReadString(br, Encoding.ASCII);
            mCstvToken = NetUtility.ReadString(br, Encoding.ASCII);
            // Runs only after every field has been read, so a reader exception earlier leaves the
            // guide unchanged, although the LocalQQHall setters may already have run.
            LocalGuide.Instance.SetCurrentGuide((short)mTutorialStage);
        }
    }
}
