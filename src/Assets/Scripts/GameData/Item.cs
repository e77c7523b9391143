/*
 * Client-side item records, each filling itself from a BinaryReader in a fixed field order. Item
 * reads the 16-bit mID, and every subclass calls base.Read before reading its own fields, so each
 * record's bytes start with the ID and continue with the subclass layout. Crew also resolves its
 * table row lazily through CrewTable, checks its membership against LocalPlayer.crew, and supplies
 * two static comparators that order crews by rating and then by kind. Skilltree does not derive
 * from Item, so it reads no ID.
 */
using System.IO;

namespace Instance
{
    public class Item
    {
        public short mID;

        public virtual void Read(BinaryReader br)
        {
            mID = br.ReadInt16();
        }

        /// <summary>
        /// The base value is 0, and no subclass here overrides it.
        /// </summary>
        public virtual long SellingValue()
        {
            return 0;
        }
    }

    public class Staff : Item
    {
        public short mKind;
        public short[] mAugmentType = new short[Defines.NumStaffRandomAugment];
        public short[] mAugmentLevel = new short[Defines.NumStaffRandomAugment];
        public short mLevel;
        public long mExperience;
        public short mSkillKind;
        public bool mGenerated;

        /// <summary>
        /// Reads all three augment types before the three augment levels, so the stream holds them
        /// as two blocks rather than as interleaved pairs.
        /// </summary>
        public override void Read(BinaryReader br)
        {
            base.Read(br);

            mKind = br.ReadInt16();
            mLevel = br.ReadInt16();
            mExperience = br.ReadInt64();

            for (int i = 0; i<Defines.NumStaffRandomAugment; ++i)
            {
                mAugmentType[i] = br.ReadInt16();
            }
            for (int i = 0; i < Defines.NumStaffRandomAugment; ++i)
            {
                mAugmentLevel[i] = br.ReadInt16();
            }
            mSkillKind = br.ReadInt16();
            mGenerated = br.ReadBoolean();
        }
    }

    public class Vehicle : Item
    {
        public short mKind;
        public bool mOwned;
        public long mExpireTime;
        public short[] mStaffs = new short[Defines.NumStaffSlots];
        public short mExterior;
        public long mMastery;
        public long mMasteryRedeemRecord;

        /// <summary>
        /// Reads the NumStaffSlots (3) staff entries between the expiry time and the exterior.
        /// </summary>
        public override void Read(BinaryReader br)
        {
            base.Read(br);

            mKind = br.ReadInt16();
            mOwned = br.ReadBoolean();
            mExpireTime = br.ReadInt64();
            for (short i = 0; i < Defines.NumStaffSlots; ++i)
            {
                mStaffs[i] = br.ReadInt16();
            }
            mExterior = br.ReadInt16();
            mMastery = br.ReadInt64();
            mMasteryRedeemRecord = br.ReadInt64();
        }
    }

    public class Crew : Item
    {
        public short mKind;
        public short mLevel;
        public long mExperience;

        /// <summary>
        /// Cached CrewTable row. The getter fills it from mKind on first use, so if mKind changes
        /// later the old row stays until data is set; setting it to null makes the next get look
        /// the row up again.
        /// </summary>
        private CrewTable.Data mData;
        public CrewTable.Data data
        {
            get
            {
                if(mData == null)
                {
                    mData = CrewTable.Get(mKind);
                }
                return mData;
            }
            set
            {
                mData = value;
            }
        }

        public override void Read(BinaryReader br)
        { 
            base.Read(br);

            mKind = br.ReadInt16();
            mLevel = br.ReadInt16();
            mExperience = br.ReadInt64();
        }

        /// <summary>
        /// Uses == on Crew, which declares no operator overload here, so it compares references
        /// against the first NumCrewSetMembers + 1 = 4 entries of LocalPlayer.crew; a different
        /// Crew object holding the same values does not match.
        /// </summary>
        public bool Assigned()
        {
            for (short i = 0; i < Defines.NumCrewSetMembers + 1; ++i)
            {
                if (LocalPlayer.crew[i] == this)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Comparison for sorting that puts higher mRating first and, on equal rating, lower mKind
        /// first. Example: with lhs rating 5 and rhs rating 3, 3 - 5 = -2, so lhs sorts earlier.
        /// Reading data may trigger a CrewTable lookup.
        /// </summary>
        public static int RatingDescension(Crew lhs, Crew rhs)
        {
            return rhs.data.mRating == lhs.data.mRating ? lhs.data.mKind - rhs.data.mKind : rhs.data.mRating - lhs.data.mRating;
        }

        /// <summary>
        /// Uses the same mKind tie-break, but puts the lower rating first.
        /// </summary>
        public static int RatingAscension(Crew lhs, Crew rhs)
        {
            return rhs.data.mRating == lhs.data.mRating ? lhs.data.mKind - rhs.data.mKind : lhs.data.mRating - rhs.data.mRating;
        }
    }

    public class Chest : Item
    {
        public short mKind;
        public long mStack;

        /// <summary>
        /// Not part of the stream; Read leaves it unchanged.
        /// </summary>
        public bool mEffectSwitchOn;

        public override void Read(BinaryReader br)
        {
            base.Read(br);

            mKind = br.ReadInt16();
            mStack = br.ReadInt64();
        }
    }

    public class TrailCard : Item
    {
        public short mKind;
        public long mStack;

        public override void Read(BinaryReader br)
        {
            base.Read(br);
            mKind = br.ReadInt16();
            mStack = br.ReadInt64();
        }
    }

    public class Exterior : Item
    {
        public short mKind;

        public override void Read(BinaryReader br)
        {
            base.Read(br);
            mKind = br.ReadInt16();
        }
    }

    public class Skilltree
    {
        public short mKind;
        public short mLevel;
        public long mUnlockTime;

        public void Read(BinaryReader br)
        {
            mKind = br.ReadInt16();
            mLevel = br.ReadInt16();
            mUnlockTime = br.ReadInt64();
        }
    }
}
