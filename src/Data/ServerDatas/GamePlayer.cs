/*
 * Reads one match participant's data from a BinaryReader as a fixed 901-byte block. A 56-byte
 * header comes first: server ID, account and platoon IDs, platoon size, a 34-byte UTF-16 name,
 * rank, avatar, ladder point and team. Then come MaxVehicles (18) vehicle and exterior kinds,
 * MaxSkilltreeActive (64) skill-tree kinds and levels, 126 four-byte mastery pairs, gold and a
 * 5-byte BlueVipInfo: 56 + 72 + 256 + 504 + 8 + 5 = 901.
 */
using System.IO;
using System.Text;

namespace DataStructure
{
    // Player data.
    public class GamePlayer
    {
        public short mServerID;
        public int mAccountID;
        public int mPlatoonID;
        public short mPlatoonSize;
        public string mName;
        public short mRank;
        public short mAvatar;
        public int mLadderPoint;
        public short mTeam;

        public short[] mVehicle = new short[Defines.MaxVehicles];
        public short[] mExterior = new short[Defines.MaxVehicles];

        public short[] mSkilltree = new short[Defines.MaxSkilltreeActive];
        public short[] mSkilltreeLevel = new short[Defines.MaxSkilltreeActive];

        /// <summary>
        /// Fixed at 126 entries; Read fills every slot with a new MasteryTankAndVehicle.
        /// </summary>
        public MasteryTankAndVehicle[] mMasterySkills = new MasteryTankAndVehicle[126];

        public long mGold;

        public BlueVipInfo mBlueVip;

        /// <summary>
        /// Read does not touch this field, so Read alone leaves it null.
        /// </summary>
        public PlayerAttributes mPreset;

        public void Read(BinaryReader br)
        {
            // Use 32-bits for legacy configuration.
            mServerID = br.ReadInt16();
            mAccountID = br.ReadInt32();
            mPlatoonID = br.ReadInt32();
            mPlatoonSize = br.ReadInt16();
            mName = Encoding.Unicode.GetString(br.ReadBytes(34));
            mName = GameUtility.TrimString(mName);            
            mRank = br.ReadInt16();
            mAvatar = br.ReadInt16();
            mLadderPoint = br.ReadInt32();
            mTeam = br.ReadInt16();
            for (int i = 0; i < Defines.MaxVehicles; ++i)
            {
                mVehicle[i] = br.ReadInt16();
            }
            for (int i = 0; i < Defines.MaxVehicles; ++i)
            {
                mExterior[i] = br.ReadInt16();
            }
            for (int i = 0; i < Defines.MaxSkilltreeActive; ++i)
            {
                mSkilltree[i] = br.ReadInt16();
            }
            for (int i = 0; i < Defines.MaxSkilltreeActive; ++i)
            {
                mSkilltreeLevel[i] = br.ReadInt16();
            }
            for (int i = 0; i < 126; ++i)
            {
                MasteryTankAndVehicle tankAndStaff = new MasteryTankAndVehicle();
                tankAndStaff.Read(br);
                mMasterySkills[i] = tankAndStaff;
            }
            mGold = br.ReadInt64();
            mBlueVip = new BlueVipInfo();
            mBlueVip.Read(br);
        }
    }
}
