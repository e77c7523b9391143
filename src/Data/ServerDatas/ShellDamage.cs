using System.IO;
using UnityEngine;

namespace DataStructure
{
    // Damage caused by shell.
    public partial class ShellDamage
    {
        // Who cause the damage.
        public short mDealerId;

        // Who take the damage.
        public short mTakerId;

        // The damage source.
        public DamageSource mSource;

        // The damage source data, for example if the source is bullet, this is the bullet id.
        public short mSourceData;

        public bool mUltimate;

        public VehiclePart mHitPart;
        public bool mCritical;
        public int mDamage;
        public bool mFinalBlow;

        /// <summary>
        /// Read does not set mType, mPosition, mDirection or mIsDot.
        /// </summary>
        public WeaponType mType;
        public Vector3 mPosition;
        public Vector3 mDirection;
        public bool mIsDot = false;

        public void Read(BinaryReader br)
        {
            mDealerId = br.ReadInt16();
            mTakerId = br.ReadInt16();
            mSource = (DamageSource)br.ReadInt16();
            mSourceData = br.ReadInt16();
            // When mTakerId is 0 or negative, the record is only 8 bytes and the remaining fields
            // keep whatever values they already had.
            if (mTakerId > 0)
            {
                mUltimate = br.ReadBoolean();
                mHitPart = (VehiclePart)br.ReadInt16();
                mCritical = br.ReadBoolean();
                mDamage = br.ReadInt32();
                mFinalBlow = br.ReadBoolean();
            }
        }
    }
}
