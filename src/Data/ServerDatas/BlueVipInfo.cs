/*
 * Reads three flags and a 16-bit level, 5 bytes, embedded in the account, brief, other-player and
 * game-player records.
 */
using System.IO;

namespace DataStructure
{
    public class BlueVipInfo
    {
        public bool isBlueVip;
        public bool isBlueSuperVip;
        public bool isBlueYearVip;
        public short blueVipLevel;
        public void Read(BinaryReader br)
        {
            isBlueVip = br.ReadBoolean();
            isBlueSuperVip = br.ReadBoolean();
            isBlueYearVip = br.ReadBoolean();
            blueVipLevel = br.ReadInt16();
        }
        /// <summary>
        /// True for a regular or a super membership; isBlueYearVip alone does not make it true.
        /// </summary>
        public bool IsVipValid()
        {
            return isBlueVip || isBlueSuperVip;
        }
    }
}
