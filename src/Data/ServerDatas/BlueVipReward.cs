/*
 * Reads reward-redemption state as 27 bytes: a flag, a 16-bit level and three 64-bit daily values.
 * The first three fields have the same layout as QQHallReward.
 */
using System.IO;

namespace DataStructure
{
    public class BlueVipReward
    {
        public bool mRedeemedNew;
        public short mRedeemedLastLevel;
        public long mRedeemedLastDaily;
        //蓝钻超级vip玩家专属奖励：每日领取
        public long mRedeemedLastDailySuper;
        //蓝钻年费玩家专属奖励：每日领取
        public long mRedeemedLastDailyYear;

        public void Read(BinaryReader br)
        {
            mRedeemedNew = br.ReadBoolean();
            mRedeemedLastLevel = br.ReadInt16();
            mRedeemedLastDaily = br.ReadInt64();
            mRedeemedLastDailySuper = br.ReadInt64();
            mRedeemedLastDailyYear = br.ReadInt64();
        }
    }
}
