/*
 * Reads one chat message whose text fields are length-prefixed rather than fixed-width, followed
 * by the sender's BlueVipInfo.
 */
using System.IO;
using System.Text;

namespace DataStructure
{
	public class ChatMessage
	{
		public short mType;
		public string mSender;
		public int mSenderID;
		public int mWhisperTo;
		public string mMessage;
		public BlueVipInfo mSenderBlueVip;

		public void Reader(BinaryReader br)
		{
			mType = br.ReadInt16();

			// The prefix counts bytes, not characters, so 10 means five UTF-16 code units.
			ushort strlen = br.ReadUInt16();
			mSender = Encoding.Unicode.GetString(br.ReadBytes(strlen));
			mSenderID = br.ReadInt32();

			mWhisperTo = 0;
			// Only type 2 carries a recipient ID; for other types the field stays 0.
			if (mType == 2) // private msg
			{
				mWhisperTo = br.ReadInt32();
			}

			strlen = br.ReadUInt16();
			mMessage = Encoding.Unicode.GetString(br.ReadBytes(strlen));

			mSenderBlueVip = new BlueVipInfo();
			mSenderBlueVip.Read(br);
		}
	}
}
