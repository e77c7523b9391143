/*
 * Reads a short summary of an account as 105 bytes: ID, a 34-byte UTF-16 name, level, victories,
 * logout time, head icon, a point value, two flags, a 5-byte BlueVipInfo, then company ID, a
 * 34-byte company name and position.
 */
using System.IO;
using System.Text;

namespace DataStructure
{
    public class AccountBrief
    {
        // Account ID
        public int mAccountID;
        // Name
        public string mName;
        // Level
        public short mLevel;
        // Number of victories
        public int mVictories;

        public long mLastLogoutTime;

        public short mHeadIcon;

        public int mPoint;
        public bool mRoundDown;
        public bool mGrand;

        public BlueVipInfo mBlueVIP;
        public int mCompany;
        public string mCompanyName;
        public short mCompanyPosition;

        public void Read(BinaryReader br)
        {
            // Use 32-bits for legacy configuration.
            mAccountID = br.ReadInt32();
            mName = Encoding.Unicode.GetString(br.ReadBytes(34));
            mName = GameUtility.TrimString(mName);
            mLevel = br.ReadInt16();
            mVictories = br.ReadInt32();
            mLastLogoutTime = br.ReadInt64();
            mHeadIcon = br.ReadInt16();

            mPoint = br.ReadInt32();
            mRoundDown = br.ReadBoolean();
            mGrand = br.ReadBoolean();
            // A new BlueVipInfo is created on each Read, so references taken after an earlier read
            // keep the old values.
            mBlueVIP = new BlueVipInfo();
            mBlueVIP.Read(br);
            mCompany = br.ReadInt32();
            mCompanyName = Encoding.Unicode.GetString(br.ReadBytes(34));
            mCompanyPosition = br.ReadInt16();
        }
    }
}
