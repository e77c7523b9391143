/*
 * Keeps one shared aiming spread for the controlled player. Static setters record movement,
 * rotation, firing and hits, and each Update turns them into a target spread from the first
 * weapon's attributes after the player's augment modifiers. Spread rises to a higher target at
 * once. It shrinks toward a lower target only at the aim speed, and only after more than half a
 * second of server time has passed since the last shot. Update clears the fired and hit inputs it
 * consumes, and it computes nothing unless the server is in the Playing state.
 */
using UnityEngine;

public class Spreading : MonoBehaviour
{
	const float moveSpreadDuration = 3f;
	const float rotateSpreadDuration = 5f;
	const float timeTillStartAiming = 0.5f;

	/// <summary>
	/// Holds the largest damage ratio reported since the last Update, which resets it to zero.
	/// </summary>
	static float mHitTaken;
	/// <summary>
	/// A value of -1 means not moving; otherwise this is the RealTime at which movement started.
	/// mRotateStartTime uses the same sentinel for rotation.
	/// </summary>
	static float mMoveStartTime = -1f;
	static float mRotateStartTime = -1f;
	static bool mFired;
	static float mSpread;
	static float mAppliedSpreadCoeff = 1f;

	float mMinSpread;
	float mMaxSpread;
	float mFireSpread;
	float mFireSpread2;
	float mMoveSpread;
	float mRotateSpread;
	float mHitTakenSpread;
	float mAimSpeed;
	float mSpreadCoeff;

	bool mInitialized;
	/// <summary>
	/// Counts shots fired less than 0.3 s apart; each extra rapid shot adds mFireSpread2 more
	/// spread.
	/// </summary>
	int mConsecutiveShots;
	float mLastShotTime;

	Player mControlledPlayerCache;

	public static float spread { get { return mSpread * mAppliedSpreadCoeff; } }

	void Initialize()
	{
		mControlledPlayerCache = Player.controlled;
		mSpread = mMinSpread;
		mInitialized = true;
	}

	void Update()
	{
		if (!mInitialized)
			Initialize();

		if (GameFlow.serverState != GameFlow.ServerState.Playing)
			return;
		if (!mControlledPlayerCache.hasSubstance)
			return;
		var weaponData = mControlledPlayerCache.weapons[0];

		UpdateSpreadAttributes(weaponData);

		float targetSpread = mMinSpread;

		// The movement spread ramps linearly over moveSpreadDuration. For example, with min 1 and
		// move 4, after 1.5 s the target is 1 + 3 × 0.5 = 2.5.
		if (mMoveStartTime > 0f)
			targetSpread = Mathf.Max(targetSpread, mMinSpread + (mMoveSpread - mMinSpread) * Mathf.Clamp01((RealTime.time - mMoveStartTime) / moveSpreadDuration));
		if (mRotateStartTime > 0f)
			targetSpread = Mathf.Max(targetSpread, mMinSpread + (mRotateSpread - mMinSpread) * Mathf.Clamp01((RealTime.time - mRotateStartTime) / rotateSpreadDuration));

		if (mFired)
		{
			float currentTime = RealTime.time;
			// A gap longer than 0.3 s starts a new burst, so the count restarts at zero.
			if (currentTime - mLastShotTime > 0.3f)
				mConsecutiveShots = 0;
			mLastShotTime = currentTime;
			// Fire spread builds on the current spread, not on the minimum. For example, spread 2,
			// fire 1, fire2 0.5 and count 2 give 2 + 1 + 1 = 4, capped at mMaxSpread.
			targetSpread = Mathf.Min(mMaxSpread, Mathf.Max(targetSpread, mSpread + mFireSpread + (float)mConsecutiveShots * mFireSpread2));
			mFired = false;
			++mConsecutiveShots;
		}

		if (mHitTaken > 0.01f)
		{
			// The hit spread scales with the damage ratio. For example, a hit spread of 5 and a
			// ratio of 0.4 add 2.
			targetSpread = Mathf.Min(mMaxSpread, Mathf.Max(targetSpread, mSpread + mHitTakenSpread * mHitTaken));
			mHitTaken = 0f;
		}

		if (targetSpread > mSpread)
			mSpread = targetSpread;
		else
		{
			// Recovery waits until more than timeTillStartAiming has passed since the player's
			// last shot, measured in server time.
			var timeFromLastShot = (float)Timer.gameServerTime - mControlledPlayerCache.lastShotTime[0];
			if (timeFromLastShot > timeTillStartAiming)
			{
				mSpread -= mAimSpeed * Time.deltaTime;
				if (mSpread < targetSpread)
					mSpread = targetSpread;
			}
		}

		// The coefficient is applied only when spread is read, so mSpread itself stays in weapon
		// units.
		mAppliedSpreadCoeff = mSpreadCoeff;
	}

	void UpdateSpreadAttributes(AmmoTable.Data weaponData)
	{
		mMinSpread = mControlledPlayerCache.modifier.ModifyAttribute(AugmentType.MinSpread, weaponData.mMinSpread);
		mMaxSpread = mControlledPlayerCache.modifier.ModifyAttribute(AugmentType.MaxSpread, weaponData.mMaxSpread);
		mFireSpread = mControlledPlayerCache.modifier.ModifyAttribute(AugmentType.MaxSpread, weaponData.mFireSpread);
		mFireSpread2 = mControlledPlayerCache.modifier.ModifyAttribute(AugmentType.MaxSpread, weaponData.mFireSpread2);
		mMoveSpread = mControlledPlayerCache.modifier.ModifyAttribute(AugmentType.MaxSpread, weaponData.mMoveSpread);
		mRotateSpread = mControlledPlayerCache.modifier.ModifyAttribute(AugmentType.MaxSpread, weaponData.mRotateSpread);
		mHitTakenSpread = mControlledPlayerCache.modifier.ModifyAttribute(AugmentType.MaxSpread, weaponData.mHitTakenSpread);
		mAimSpeed = mControlledPlayerCache.modifier.ModifyAttribute(AugmentType.AimSpeed, weaponData.mAimSpeed);
		mSpreadCoeff = mControlledPlayerCache.modifier.ModifyAttribute(AugmentType.Spread, 1f);
	}

	/// <summary>
	/// While value stays true, the first start time is kept, so the movement ramp is not restarted.
	/// Passing false clears it.
	/// </summary>
	public static void SetMoving(bool value)
	{
		if (value)
		{
			if (mMoveStartTime < 0f)
				mMoveStartTime = RealTime.time;
		}
		else
			mMoveStartTime = -1f;
	}

	public static void SetRotating(bool value)
	{
		if (value)
		{
			if (mRotateStartTime < 0f)
				mRotateStartTime = RealTime.time;
		}
		else
			mRotateStartTime = -1f;
	}

	public static void SetFired()
	{
		mFired = true;
	}

	/// <summary>
	/// Several hits before one Update keep only the largest ratio.
	/// </summary>
	public static void SetHitTaken(float damageRatio)
	{
		mHitTaken = Mathf.Max(mHitTaken, damageRatio);
	}
}
