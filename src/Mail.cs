/*
 * Reads one mail from a binary stream, 714 bytes in all.
 */
using System.IO;

namespace DataStructure
{
	public class Mail
	{
		public long mID;
		public int mSender;
		public long mTime;
		public string mName;
		public string mDesc;
		public short mCount;
		public Reward[] mItems = new Reward[4];

		public void Read(BinaryReader br)
		{
			mID = br.ReadInt64();
			mSender = br.ReadInt32();
			mTime = br.ReadInt64();
			// Name and description are fixed 130-byte and 514-byte UTF-16 fields padded with NULs,
			// which TrimEnd strips.
			mName = System.Text.Encoding.Unicode.GetString(br.ReadBytes(130)).TrimEnd('\0') + "";
			mDesc = System.Text.Encoding.Unicode.GetString(br.ReadBytes(514)).TrimEnd('\0') + "";
			mCount = br.ReadInt16();
			// All four reward slots are read regardless of mCount, 12 bytes each.
			for (int i = 0; i < mItems.Length; ++i)
			{
				mItems[i] = new Reward();
				mItems[i].Read(br);
			}
		}
	}
}
