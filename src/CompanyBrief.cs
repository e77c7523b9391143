/*
 * Reads a company summary from a binary stream. It holds nine numeric fields (27 bytes) followed
 * by four fixed-width UTF-16 text fields, and each text field is passed through
 * GameUtility.TrimString.
 */
using System.IO;
using System.Text;

namespace DataStructure
{
	public class CompanyBrief
	{
		public int mID;
		public ushort mLevel;
		public int mHeader;
		public short mHeaderIcon;
		public ushort mNumber;
		public bool mNeedCheck;
		public ushort mLimit;
		public short mIcon;
		public long mLastResign;
		public string mName;
		public string mHeaderName;
		public string mIntro;
		public string mNotice;
		public void Read(BinaryReader br)
		{
            mID = br.ReadInt32();
			mLevel = br.ReadUInt16();
			mHeader = br.ReadInt32();
            mHeaderIcon = br.ReadInt16();
            mNumber = br.ReadUInt16();
            mNeedCheck = br.ReadBoolean();
            mLimit = br.ReadUInt16();
			mIcon = br.ReadInt16();
			mLastResign = br.ReadInt64();
            // 34 bytes hold 17 UTF-16 code units for each name field.
            mName = System.Text.Encoding.Unicode.GetString(br.ReadBytes(34));
            mName = GameUtility.TrimString(mName);
            mHeaderName = System.Text.Encoding.Unicode.GetString(br.ReadBytes(34));
            mHeaderName = GameUtility.TrimString(mHeaderName);
            // The intro and notice fields are 102 bytes, or 51 code units, each, which makes the
            // whole record 299 bytes.
            mIntro = System.Text.Encoding.Unicode.GetString(br.ReadBytes(102));
            mIntro = GameUtility.TrimString(mIntro);
			mNotice = System.Text.Encoding.Unicode.GetString(br.ReadBytes(102));
            mNotice = GameUtility.TrimString(mNotice);
		}
	}
}
