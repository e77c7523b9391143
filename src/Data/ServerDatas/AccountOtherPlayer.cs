/*
 * Reads another player's profile as 55 bytes: a 32-bit ID, a 34-byte UTF-16 name passed through
 * GameUtility.TrimString, avatar, level, 64-bit experience and a newly created 5-byte BlueVipInfo.
 */
using System.IO;
using System.Text;

namespace DataStructure
{
    public class AccountOtherPlayer
    {
        public int mAccountId;
        public string mName;
        public short mAvatar;
        public short mLevel;
        public long mExperience;
        public BlueVipInfo mBluevip;

        public void Read(BinaryReader br)
        {
            mAccountId = br.ReadInt32();
            mName = Encoding.Unicode.GetString(br.ReadBytes(34));
            mName = GameUtility.TrimString(mName);
            mAvatar = br.ReadInt16();
            mLevel = br.ReadInt16();
            mExperience = br.ReadInt64();
            mBluevip = new BlueVipInfo();
            mBluevip.Read(br);
        }
    }
}
