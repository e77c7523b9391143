/*
 * Smooths the networked pose of a tank between server updates. Set must run first: it records
 * whether the tank belongs to the local account and fills the snapshot ring, and until then
 * FixedUpdate does nothing. Each Interpolate call stores a new target and starts a blend from the
 * pose currently shown. FixedUpdate then blends toward that target over the time measured between
 * the last two updates. Remote tanks are moved directly, while the local player is only snapped
 * back when it drifts too far.
 */
using UnityEngine;

public class InterpolateTransform : MonoBehaviour {
	
	public Transform testPose;
	public float snapDistance = 0.1f;
	public float snapAngle = 0.5f;
	public float interpolateSpring = 10f;
	public float interpolateAngularSpring = 10f;
	public float yawpitchSpring = 10f;
    public float threshold = 100f;
	
	public class Snapshot
	{
		public Vector3 mPosition;
		public float mRotation;
		public float mYaw;
		public float mPitch;
		public float mDeltaTime;
	}
		
	/// <summary>
	/// Ring of 10 snapshots; only the slot at mInsert is read.
	/// </summary>
	Snapshot[] mSnapshots = new Snapshot[stamps];
	int mInsert;
	float mTimer;
	Snapshot mCurrent = new Snapshot();
	Vector3 mLastPos;
	float mLastRot;
	float mLastYaw;
	float mLastPitch;
	float mLastTime;
	
	Tank mTank;
	
	Tank tank {
		get {
			if (mTank == null)
			{
				mTank = GetComponent<Tank>();
			}
			return mTank;
		}
	}
	
	public Snapshot current {
		get {
			return mCurrent;
		}
	}
	
	const int stamps = 10;
	
	void Start () 
	{	
	}
	
	void FixedUpdate()
	{		
		// The snapshots stay null until Set fills them.
		if (tank == null || mSnapshots[mInsert] == null)
			return;
		
		float deltaTime = Time.deltaTime;
		mTimer += deltaTime;
		
		float ratio = 1;
		// For example, a 0.1 s interval with 0.05 s elapsed gives 0.5; a zero interval jumps
		// straight to the target.
		if (mSnapshots[mInsert].mDeltaTime > 0)
			ratio = Mathf.Clamp01(mTimer / mSnapshots[mInsert].mDeltaTime);
		
		mCurrent.mPosition = Vector3.Lerp(mLastPos, mSnapshots[mInsert].mPosition, ratio);
		
		float prev = mLastRot, next = mSnapshots[mInsert].mRotation;
		// Both ends are passed by reference so they can be adjusted before the linear blend.
		MathU.Angle.Fit(ref prev, ref next);
		mCurrent.mRotation = Mathf.Lerp(prev, next, ratio);
        
  		// LerpAngle takes the shortest way around 360 degrees.
  		mCurrent.mYaw = Mathf.LerpAngle(mLastYaw, mSnapshots[mInsert].mYaw, ratio);
        mCurrent.mPitch = Mathf.LerpAngle(mLastPitch, mSnapshots[mInsert].mPitch, ratio);
        
        if (!mIsLocalPlayer)
        {
            transform.localPosition = mCurrent.mPosition;
            transform.localRotation = Quaternion.AngleAxis(mCurrent.mRotation, Vector3.up);
            tank.SetYawPitch(mCurrent.mYaw, mCurrent.mPitch);
        } else {
            // For example, an interval of 0.1 and an rtt of 100 give a delay of 0.4 and a distance
            // of 10. It is squared to 100 to compare with sqrMagnitude.
            float totalDelay = mSnapshots[mInsert].mDeltaTime * 2 + Servers.Forward.rtt / 500f;
            float threshold = 25 * totalDelay;
            threshold *= threshold;
            if ((transform.localPosition - mCurrent.mPosition).sqrMagnitude > threshold)
            {
                transform.localPosition = mCurrent.mPosition;
                LocalPlayerMovement.Reset();
            }
        }
        
        if (testPose)
        {
        	testPose.localPosition = mCurrent.mPosition;
			testPose.localRotation = Quaternion.AngleAxis(mCurrent.mRotation, Vector3.up);
        }
	}
		
	public void Interpolate(Player player, Vector3 position, float rotation, float yaw, float pitch)
	{
		// Advances before writing, wrapping after slot 9 back to slot 0.
		mInsert++;
		mInsert %= stamps;
	
		float currentTime = RealTime.time;
		
		mSnapshots[mInsert].mPosition = position;
		mSnapshots[mInsert].mRotation = rotation;
		mSnapshots[mInsert].mYaw = yaw;
		mSnapshots[mInsert].mPitch = pitch;
		// The time between arrivals becomes the blend duration for this snapshot.
		mSnapshots[mInsert].mDeltaTime = currentTime - mLastTime;
		
		mLastTime = currentTime;
		
		// Starting from the displayed pose instead of the previous target avoids a jump when an
		// update arrives mid-blend.
		mLastPos = mCurrent.mPosition;
		mLastRot = mCurrent.mRotation;
		mLastYaw = mCurrent.mYaw;
		mLastPitch = mCurrent.mPitch;
		
		mTimer = 0;
	}
	
	bool mIsLocalPlayer;
	
	public void Set(Player player, Vector3 position, float rotation, float yaw, float pitch)
	{
		mIsLocalPlayer = (player.generalInfo.mAccountID == LocalAccount.Data.mAccountID);

		transform.localPosition = mLastPos = position;
		mLastRot = rotation;
		transform.localRotation = Quaternion.AngleAxis(rotation, Vector3.up);
		mLastYaw = yaw;
		mLastPitch = pitch;
		
		mCurrent.mPosition = position;
		mCurrent.mRotation = rotation;
		mCurrent.mYaw = yaw;
		mCurrent.mPitch = pitch;
		
		if (!mIsLocalPlayer)
		{
        	tank.SetYawPitch(yaw, pitch);
		}
		
		// Every slot gets the same pose with zero delta, so the first FixedUpdate holds this pose.
		for (int i = 0; i < stamps; ++i)
		{
			if (mSnapshots[i] == null)
			{
				mSnapshots[i] = new Snapshot();
			}
			mSnapshots[i].mPosition = position;
			mSnapshots[i].mRotation = rotation;
			mSnapshots[i].mYaw = yaw;
			mSnapshots[i].mPitch = pitch;
			mSnapshots[i].mDeltaTime = 0;
		}
		
		mLastTime = RealTime.time;
		
	}
}
