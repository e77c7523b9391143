/*
 * Reads three redemption fields as 11 bytes: a flag, a 16-bit level and a 64-bit daily value, the
 * same leading layout as BlueVipReward.
 */
using System.IO;

namespace DataStructure
{
    public class QQHallReward
    {
        public bool mRedeemedNew;
        public short mRedeemedLastLevel;
        public long mRedeemedLastDaily;

        public void Read(BinaryReader br)
        {
            mRedeemedNew = br.ReadBoolean();
            mRedeemedLastLevel = br.ReadInt16();
            mRedeemedLastDaily = br.ReadInt64();
        }
    }
}
