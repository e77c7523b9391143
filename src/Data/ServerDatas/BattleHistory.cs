/*
 * Reads one battle record as 32 bytes in field order: a 32-bit account ID, 16-bit record ID and
 * result, a 64-bit start time, a 16-bit MVP value and game mode, then three 32-bit counters.
 */
using System.IO;

namespace DataStructure
{
    public class BattleHistory
    {
        public int mAccountID;
        public short mRecordId;
        public short mResult;
        public long mStartTime;
        public short mIsMvp;
        public GameMode mMode;
        public int mEliminations;
        public int mKills;
        public int mDestroyed;

        public void Read(BinaryReader br)
        {
            // Use 32-bits for legacy configuration.
            mAccountID = br.ReadInt32();
            mRecordId = br.ReadInt16();
            mResult = br.ReadInt16();
            mStartTime = br.ReadInt64();
            mIsMvp = br.ReadInt16();
            // Cast from a short with no range check.
            mMode = (GameMode)br.ReadInt16();
            mEliminations = br.ReadInt32();
            mKills = br.ReadInt32();
            mDestroyed = br.ReadInt32();
        }
    }
}
