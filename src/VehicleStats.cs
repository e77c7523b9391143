/*
 * Reads one vehicle's per-mode statistics from a binary stream. It holds a 16-bit kind and a
 * 16-bit mode, then twelve 32-bit counters, 52 bytes in a fixed order.
 */
using System.IO;

namespace DataStructure
{
	public class VehicleStats
	{
		public short mKind;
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
		public int mTotalTaken;
		public int mHighestOutputShot;
		public int mHighestOutputGame;
		
		/// <summary>
		/// After the leading kind and mode, the first nine counters follow the same order as
		/// AccountStats.
		/// </summary>
		public void Read(BinaryReader br)
		{
			mKind = br.ReadInt16();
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
			mTotalTaken = br.ReadInt32();
			mHighestOutputShot = br.ReadInt32();
			mHighestOutputGame = br.ReadInt32();
		}
	}
}
