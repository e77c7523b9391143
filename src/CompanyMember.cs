/*
 * Reads one company member record: player ID, position, level, a 34-byte UTF-16 name, status,
 * icon, point and two flags, 52 bytes in all. After these, a fresh BlueVipInfo continues reading
 * from the same stream.
 */
using System.IO;
using System.Text;

namespace DataStructure
{
	public class CompanyMember
	{
		public int mPlayer;
		public short mPosition;
		public short mLevel;
		public string mName;
		public short mStatu;
		public short mIcon;
		public int mPoint;
		public bool mRoundDown;
		public bool mGrand;
		BlueVipInfo mBluevip;

		public void Read(BinaryReader br)
		{
			mPlayer = br.ReadInt32();
			mPosition = br.ReadInt16();
			mLevel = br.ReadInt16();
            mName = GameUtility.TrimString(System.Text.Encoding.Unicode.GetString(br.ReadBytes(34)));
			mStatu = br.ReadInt16();
			mIcon = br.ReadInt16();
			mPoint = br.ReadInt32();
			mRoundDown = br.ReadBoolean();
			mGrand = br.ReadBoolean();

			mBluevip = new BlueVipInfo();
			mBluevip.Read(br);
		}
	}
}
