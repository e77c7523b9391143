/*
 * KamikazeBomb slides horizontally toward a target point at 50 units per second of unscaled time.
 * It stops at terrain or at the target, and when the duration from Setup runs out it spawns a
 * blast effect and sound and destroys itself. The countdown runs from Setup regardless of whether
 * the bomb is still moving.
 */
using UnityEngine;

public class KamikazeBomb : MonoBehaviour
{
	const float dispatchSpeed = 50f;
	Player mOwner;
	Vector3 mPosition;
	Vector3 mTargetPosition;
	Vector3 mDirection;
	float mDuration;
	float mTimer;
	bool mStoppedMoving;

	//---------------------------------------------------------------------
	void Update() {
		if (!mStoppedMoving) {
			float dt = Time.unscaledDeltaTime;
			float dist = dt * dispatchSpeed;
			Vector3 movedPos = mPosition + dist * mDirection;

			RaycastHit hitInfo;
			if (Physics.Raycast(mPosition, mDirection, out hitInfo, (float)dist, Layers.terrainLayerMask)) {
				movedPos = hitInfo.point;
				mStoppedMoving = true;
			}

			// Overshoot check as in the ray step above: a negative dot means the target was
			// passed, so the bomb snaps to it.
			if (Vector3.Dot(mDirection, mTargetPosition - movedPos) < 0f) {
				movedPos = mTargetPosition;
				mStoppedMoving = true;
			}

			mPosition = movedPos;
			transform.position = movedPos;
		}

		mTimer -= Time.unscaledDeltaTime;
		if (mTimer < 0f) {
			GameObject effectTemplate = ABM.Load<GameObject>("effects", "ability_kamikaze");
			if (effectTemplate) {
				var newEffect = (GameObject)Instantiate(effectTemplate);
				newEffect.transform.position = mPosition;
				Destroy(newEffect, 1f);
			}
			SoundCue.Play("ability_kamikaze", transform.position, false, 3f);
			Destroy(gameObject);
		}
	}

	//---------------------------------------------------------------------
	public void Setup(Player owner, Vector3 dispatchPos, Vector3 targetPos, float duration) {
		mOwner = owner;
		mPosition = dispatchPos;
		// Both endpoints are flattened to height 1 so the path stays horizontal.
		mPosition.y = 1f;
		mTargetPosition = targetPos;
		mTargetPosition.y = 1f;
		mDirection = (mTargetPosition - mPosition).normalized;
		mDuration = duration;
		mTimer = duration;

		transform.position = mPosition;
		// Turns the model's +z to face the travel direction.
		transform.localRotation = Quaternion.FromToRotation(Vector3.forward, mDirection);
	}
}
