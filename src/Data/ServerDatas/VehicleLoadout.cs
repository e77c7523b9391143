/*
 * Reads a vehicle's loadout, including per-slot staff data, as a fixed 66-byte block. The stream
 * order differs from the field order: vehicle kind comes first, then three-entry arrays of staff
 * skill kinds, kinds and levels, then two 3 by 3 augment grids, and only then exterior kind and
 * mastery: 2 + 18 + 36 + 2 + 8 = 66.
 */
using System.IO;

namespace DataStructure
{
    public class VehicleLoadout
    {
        public short mVehicleKind;
        public short mExteriorKind;
        public long mMastery;
        public short[] mStaffSkillKind = new short[Defines.NumStaffSlots];
        public short[] mStaffKind = new short[Defines.NumStaffSlots];
        public short[] mStaffLevel = new short[Defines.NumStaffSlots];
        public short[,] mStaffAugmentType = new short[Defines.NumStaffSlots, Defines.NumStaffRandomAugment];
        public short[,] mStaffAugmentLevel = new short[Defines.NumStaffSlots, Defines.NumStaffRandomAugment];

        public void Read(BinaryReader br)
        {
            mVehicleKind = br.ReadInt16();
            for (int i = 0; i < Defines.NumStaffSlots; ++i)
            {
                mStaffSkillKind[i] = br.ReadInt16();
            }
            for (int i = 0; i < Defines.NumStaffSlots; ++i)
            {
                mStaffKind[i] = br.ReadInt16();
            }
            for (int i = 0; i < Defines.NumStaffSlots; ++i)
            {
                mStaffLevel[i] = br.ReadInt16();
            }
            // The first index is the slot, so the stream gives all three augment types of slot 0
            // before those of slot 1; the level grid below follows the same order.
            for (int i = 0; i < Defines.NumStaffSlots; ++i)
            {
                for (int j = 0; j < Defines.NumStaffRandomAugment; ++j)
                {
                    mStaffAugmentType[i, j] = br.ReadInt16();
                }
            }
            for (int i = 0; i < Defines.NumStaffSlots; ++i)
            {
                for (int j = 0; j < Defines.NumStaffRandomAugment; ++j)
                {
                    mStaffAugmentLevel[i, j] = br.ReadInt16();
                }
            }
            // Exterior and mastery come last in the stream, even though mExteriorKind is declared
            // near the top of the class.
            mExteriorKind = br.ReadInt16();
            mMastery = br.ReadInt64();
        }
    }
}
