/*
 * Reads one platoon member in a fixed order: account ID, a 34-byte UTF-16 name passed through
 * TrimString, vehicle kind and join time, 48 bytes in all.
 */
using System.IO;

namespace DataStructure
{
	public class PlatoonMember
	{
		public int mAccountID;
		public string mName;
		public short mVehicleKind;
		public long mJoinTime;

		public void Read(BinaryReader br)
		{
			mAccountID = br.ReadInt32();
			mName = System.Text.Encoding.Unicode.GetString(br.ReadBytes(34)); // AccountName
            mName = GameUtility.TrimString(mName);
			mVehicleKind = br.ReadInt16();
			mJoinTime = br.ReadInt64();
		}
	}
}
