/*
 * Reads a player's ladder state from a binary stream in a fixed 33-byte layout. It holds current
 * points and flags, win streak and daily progress, season maximum and level bonus, then the final
 * ranking fields. Each boolean takes one byte.
 */
using System.IO;

namespace DataStructure
{
	public class LadderInfo
	{
		public int mPoint;
		public bool mRoundDown;
		public bool mGrand;
		public int mWinStreak;
		public short mDailyVictories;
		public bool mDailyBonus;

		public short mSeasonMaxLevel;
		public long mLevelBonus;

		public int mFinalRank;
		public short mFinalMaxLevel;
		public short mFinalBonus;
		public short mMaxLevel;

		public void Read(BinaryReader br)
		{
			mPoint = br.ReadInt32();
			mRoundDown = br.ReadBoolean();
			mGrand = br.ReadBoolean();
			mWinStreak = br.ReadInt32();
			mDailyVictories = br.ReadInt16();
			mDailyBonus = br.ReadBoolean();

			mSeasonMaxLevel = br.ReadInt16();
			mLevelBonus = br.ReadInt64();

			mFinalRank = br.ReadInt32();
			mFinalMaxLevel = br.ReadInt16();
			mFinalBonus = br.ReadInt16();
			mMaxLevel = br.ReadInt16();
		}
	}
}
