/*
 * Deserializes one per-mode block of account battle statistics from a binary stream: a 16-bit mode
 * followed by fourteen 32-bit counters, 58 bytes in all, read in a fixed order that must match the
 * sender's layout.
 */
using System.IO;

namespace DataStructure
{
	public class AccountStats
	{
		public GameMode mMode;
		public int mBattles;
		public int mVictories;
		public int mSurvivals;
		public int mMVPs;
		public int mShots;
		public int mHits;
		public int mKills;
		public int mDeaths;
		public int mTotalOutput;
		public int mEleminate;

		public int mEleminateMedal;
		public int mHitsMedal;
		public int mKillsMedal;
		public int mTotalOutputMedal;
		
		/// <summary>
		/// Each read advances the stream, so reordering or dropping a field shifts every later
		/// value.
		/// </summary>
		public void Read(BinaryReader br)
		{
			mMode = (GameMode)br.ReadInt16();
			mBattles = br.ReadInt32();
			mVictories = br.ReadInt32();
			mSurvivals = br.ReadInt32();
			mMVPs = br.ReadInt32();
			mShots = br.ReadInt32();
			mHits = br.ReadInt32();
			mKills = br.ReadInt32();
			mDeaths = br.ReadInt32();
			mTotalOutput = br.ReadInt32();
			mEleminate = br.ReadInt32();

			mEleminateMedal = br.ReadInt32();
			mHitsMedal = br.ReadInt32();
			mKillsMedal = br.ReadInt32();
			mTotalOutputMedal = br.ReadInt32();
		}
	}
}
