/*
 * Reads one announcement record in a fixed 585-byte layout. It holds the ID, the trigger and its
 * 34-byte UTF-16 name, type and two parameters, loop flag and interval, and start and end times. A
 * 514-byte UTF-16 content field comes last.
 */
using System.IO;
using System.Text;

namespace DataStructure
{
	public class Pronouncement
	{
		public uint mID;
		public int mTrigger;
		public string mTriggerName;
		public short mType;
		public short mParamS;
		public int mParamL;
		public bool mLoop;
		public int mInterval;
		public long mStartTime;
		public long mEndTime;// end time
		public string mContent;
		public void Read(BinaryReader br)
		{
			mID = br.ReadUInt32();
			mTrigger = br.ReadInt32();
			mTriggerName = GameUtility.TrimString(System.Text.Encoding.Unicode.GetString(br.ReadBytes(34)));
			mType = br.ReadInt16();
			mParamS = br.ReadInt16();
			mParamL = br.ReadInt32();
			mLoop = br.ReadBoolean();
			mInterval = br.ReadInt32();
			mStartTime = br.ReadInt64();
			mEndTime = br.ReadInt64();
			mContent = GameUtility.TrimString(System.Text.Encoding.Unicode.GetString(br.ReadBytes(514)));
		}
	}
}
