/*
 * HomingShell launches at an angle tilted away from the line to its destination, then steers back
 * toward it at constant speed and detonates on arrival or overshoot. Create builds and registers
 * the shell's base state. Setup must supply the spread and pull values before Start runs
 * Initialize, which computes the tilted launch direction. After detonation the base Shell
 * lifecycle destroys it with a 0.3 s delay.
 */
using UnityEngine;

public class HomingShell : Shell {
	Vector3 mPosition;
	Vector3 mVelocity;

	Transform mDestination;
	float mPullForce;
	float mSpreadCoeff;
	float mMaxSpread;
	float mAngle;

	//---------------------------------------------------------------------
	protected override float destroyDelay { get { return 0.3f; } }
	protected override float lifetime { get { return 10f; } }

	//---------------------------------------------------------------------
	protected override void Initialize() {
		mPosition = transform.localPosition;
		// Aims at the stored target point, or at the target tank's turret when a target player is
		// set.
		mDirection = targetPos - mPosition ;
		if (target) {
			mDestination = target.tank.turret;
			mDirection = mDestination.position - mPosition;
		}
		float distToDest = mDirection.magnitude;
		if (distToDest > 0.01f) {
			mDirection /= distToDest;
		}

		// The tilt grows with distance and is capped, e.g. distance 20 with coefficient 0.01 gives
		// 0.2 rad unless mMaxSpread is smaller.
		float radAngle = Mathf.Min(distToDest * mSpreadCoeff, mMaxSpread);
		// Builds a direction tilted radAngle away from +z, turned around the z axis by mAngle.
		Vector3 raisedDir = new Vector3(
				Mathf.Sin(radAngle) * Mathf.Sin(mAngle), 
				Mathf.Sin(radAngle) * Mathf.Cos(mAngle), 
				Mathf.Cos(radAngle));

		// 레퍼런스모델은 foward가 z축이므로
		float cosToZ = Vector3.Dot(mDirection, Vector3.forward);
		// Rotates the +z-based direction onto mDirection; when the two are parallel the cross
		// product vanishes, so only the facing-backward case is handled by negation.
		Vector3 rotAxis = Vector3.Cross(-mDirection, Vector3.forward);
		float rotAxisMag = rotAxis.magnitude;
		if (rotAxisMag > 0.001f) {
			rotAxis /= rotAxisMag;
			float rotAngle = Mathf.Acos(cosToZ);
			Quaternion toRotate = Quaternion.AngleAxis(rotAngle * Mathf.Rad2Deg, rotAxis);
			raisedDir = toRotate * raisedDir;
		} else if (cosToZ < 0) {
			raisedDir = -raisedDir;
		}

		mDirection = raisedDir;
		mVelocity = mSpeed * mDirection;
		// The base Initialize runs last so the trail is attached using the final launch direction.
		base.Initialize();
	}

	//---------------------------------------------------------------------
	protected override Vector3 Advance(float dt) {
		// 폭발 체크
		bool bomb = false;
		Vector3 destPos = targetPos;
		if (mDestination != null) {
			destPos = mDestination.position;
		}
		mDirection = destPos - mPosition;
		float distToDest = mDirection.magnitude;
		if (distToDest > 0.5f) {
			mDirection /= distToDest;
		} else {
			bomb = true;
		}

		// 가속력 계산
		Vector3 pullForce = mDirection * mPullForce;

		// 벡터 계산
		mPosition = mPosition + mVelocity * dt;
		// A non-positive dot means the shell is no longer heading toward the destination, which
		// counts as arrival.
		bomb |= (Vector3.Dot(mDirection, mVelocity) <= 0);
		if (bomb) {
			mPosition = destPos;
			mVelocity = Vector3.zero;
			// Setting age to lifetime makes the base Update start destruction on the next frame.
			mAge = lifetime;
		} else {
			mVelocity += pullForce * dt;
			// Pull only turns the velocity; renormalizing keeps the speed at mSpeed.
			mVelocity.Normalize();
			mVelocity *= mSpeed;
		}

		transform.localPosition = mPosition;

		return mPosition;
	}

	//---------------------------------------------------------------------
	public void Setup(float angle, float spreadCoeff, float maxSpread, float pullForce) {
		mPullForce = pullForce;
		mSpreadCoeff = spreadCoeff;
		mMaxSpread = maxSpread;
		mAngle = angle;
	}

	//---------------------------------------------------------------------
	static public HomingShell Create(Player owner, Vector3 position, Transform destination, float speed, short abilityKind) {
		var go = new GameObject("_HomingShell", typeof(HomingShell));
		var shell = go.GetComponent<HomingShell>();
		shell.mPosition = go.transform.position = position;
		shell.mDestination = destination;
		shell.mSpeed = speed;
		shell.mAbilityKind = abilityKind;
		// The id of -1 keeps this shell out of the shared shell registry.
		shell.Set(-1, WeaponType.GrenadeLauncher, position, (destination.position - position).normalized, speed, owner, 0);
		shell.SetTarget(null, destination.position);
		return shell;
	}

}
