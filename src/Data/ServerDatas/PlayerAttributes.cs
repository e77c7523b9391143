/*
 * Reads a vehicle's combat and handling attributes as 88 bytes: a 32-bit max HP, fifteen 32-bit
 * floats in field order, then six armor values.
 */
using System.IO;

namespace DataStructure
{
    // Player attributes.
    public class PlayerAttributes
    {
        public int mMaxHP;
        public float mRange;
        public float mViewRange;
        public float mMass;
        public float mMaxForwardSpeed;
        public float mMaxBackwardSpeed;
        public float mAcceleration;
        public float mSpeedLostRotation;
        public float mPowerTransferRate;
        public float mPowerTransferRateBack;
        public float mAngularPower;
        public float mYawConstraint;
        public float mPitchConstraintLower;
        public float mPitchConstraintHigher;
        public float mTurretYawSpeed;
        public float mCannonPitchSpeed;
        public float mScopeFov;

        // Base armor.
        public float[] mArmor = new float[6];

        public void Read(BinaryReader br)
        {
            // Use 32-bits for legacy configuration.
            mMaxHP = br.ReadInt32();
            mRange = br.ReadSingle();
            mViewRange = br.ReadSingle();
            mMass = br.ReadSingle();
            mMaxForwardSpeed = br.ReadSingle();
            mMaxBackwardSpeed = br.ReadSingle();
            mAcceleration = br.ReadSingle();
            mSpeedLostRotation = br.ReadSingle();
            mPowerTransferRate = br.ReadSingle();
            mPowerTransferRateBack = br.ReadSingle();
            mAngularPower = br.ReadSingle();
            mYawConstraint = br.ReadSingle();
            mPitchConstraintLower = br.ReadSingle();
            mPitchConstraintHigher = br.ReadSingle();
            mTurretYawSpeed = br.ReadSingle();
            mCannonPitchSpeed = br.ReadSingle();
            // Each armor value arrives as a 32-bit integer and is converted to float, so only
            // whole numbers appear, and magnitudes above 16,777,216 (2^24) can round.
            for (int i = 0; i < 6; ++i)
            {
                mArmor[i] = br.ReadInt32();
            }
        }
    }
}
