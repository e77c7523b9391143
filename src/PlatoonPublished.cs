/*
 * Reads one published platoon listing in a fixed order: ID, a 34-byte UTF-16 leader name passed
 * through TrimString, rank, vehicle kind and publish time, 50 bytes in all.
 */
using System.IO;

namespace DataStructure
{
	public class PlatoonPublished
	{
		public int mPlatoonID;
		public string mLeaderName;
		public short mRank;
		public short mVehicleKind;
		public long mPublishTime;

		public void Read(BinaryReader br)
		{
			mPlatoonID = br.ReadInt32();
			mLeaderName = System.Text.Encoding.Unicode.GetString(br.ReadBytes(34)); // AccountName
            mLeaderName = GameUtility.TrimString(mLeaderName);
			mRank = br.ReadInt16();
			mVehicleKind = br.ReadInt16();
			mPublishTime = br.ReadInt64();
		}
	}
}
