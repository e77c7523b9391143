/*
 * Reads one pair of 16-bit kinds, 4 bytes; GamePlayer reads 126 of these in a row.
 */
using System.IO;

namespace DataStructure
{
    public class MasteryTankAndVehicle
    {
        public short mTankKind;
        public short mSkillKind;
        public void Read(BinaryReader br)
        {
            mTankKind = br.ReadInt16();
            mSkillKind = br.ReadInt16();
        }
    }
}
