/*
 * Reads a quest's kind, meta value and status (8 bytes), and attaches whatever QuestTable.Get
 * returns for that kind at read time.
 */
using System.IO;


namespace DataStructure
{
	public class QuestProgress
	{
		public short mKind;
		public int mMeta;
		public short mStatus;
		public QuestTable.Data mData;

		public void Read(BinaryReader br)
		{
			mKind = br.ReadInt16();
			mMeta = br.ReadInt32();
			mStatus = br.ReadInt16();
			mData = QuestTable.Get(mKind);
		}
	}
}
