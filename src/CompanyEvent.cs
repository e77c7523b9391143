/*
 * Reads one company event entry from a binary stream. It holds time, member ID, type and three
 * parameters (26 bytes), then a 34-byte UTF-16 member name, for 60 bytes in total.
 */
using System.IO;
using System.Text;

namespace DataStructure
{
	public class CompanyEvent
	{
		public long mTime;
		public int mMember;
		public short mType;
		public short mParam0;
		public short mParam1;
		public long mParam2;
		public string mMemberName;

		public void Read(BinaryReader br)
		{
			mTime = br.ReadInt64();
			mMember = br.ReadInt32();
			mType = br.ReadInt16();
			mParam0 = br.ReadInt16();
			mParam1 = br.ReadInt16();
			mParam2 = br.ReadInt64();
			mMemberName = GameUtility.TrimString(System.Text.Encoding.Unicode.GetString(br.ReadBytes(34)));
		}
	}
}
