/*
 * Freezer is a thrown field that flies in a straight line toward a target point, then sits still
 * for a fixed time, slowing and finally freezing enemy players inside its radius. Setup supplies
 * the path and tuning values that Update reads, and SetTrail hands over a trail object that is
 * destroyed when the flight ends. While spinning, mInvolvedPlayers holds one record per enemy
 * currently inside. Each record carries the speed modifier handle and effect that must be undone
 * when that player leaves or the field expires. All timing uses unscaled delta time.
 */
using UnityEngine;
using System.Collections.Generic;

public class Freezer : MonoBehaviour {
	const float dispatchSpeed = 50f;
	/// <summary>
	/// Per-enemy bookkeeping: mMark is a per-frame "still inside" flag, mTime is time spent inside
	/// toward mFreezeDelay, and mFreezed makes the freeze happen once per stay.
	/// </summary>
	class InvolvedPlayer {
	    public short mPlayerID;
		public Player mPlayer;
		public AttributeModifier.TemporaryModifier mModifierHandle;
		public bool mMark;
		public GameObject mEffect;
		public bool mFreezed;
		public float mTime;
	}

	enum State {
		Dispatching,
		Spinning,
		Off
	}

	State mState;
	Player mOwner;
	Vector3 mPosition;
	Vector3 mTargetPosition;
	Vector3 mDirection;
	float mDuration;
	float mRadiusSq;
	float mSlowing;
	float mFreezeDelay;
	float mFreezeDuration;

	float mTimer;
	Dictionary<short, InvolvedPlayer> mInvolvedPlayers = new Dictionary<short, InvolvedPlayer>();

	GameObject mTrail;

	//---------------------------------------------------------------------
	void Update() {
		float dt = Time.unscaledDeltaTime;

		switch (mState) {
			case State.Dispatching: {
				bool stop = false;
				// Each frame moves a fixed distance, e.g. dt 0.02 at speed 50 gives a 1 unit step.
				float dist = dt * dispatchSpeed;
				Vector3 movedPos = mPosition + dist * mDirection;

				RaycastHit hitInfo;
				// The ray only covers this frame's step, so terrain hit within the step becomes
				// the stopping point.
				if (Physics.Raycast(mPosition, mDirection, out hitInfo, dist, Layers.terrainLayerMask)) {
					movedPos = hitInfo.point;
					stop = true;
				}

				// A negative dot means the step went past the target, e.g. direction +x, target
				// x=10, moved to x=10.5 gives -0.5, so the position snaps back to the target.
				if (Vector3.Dot(mDirection, mTargetPosition - movedPos) < 0f) {
					movedPos = mTargetPosition;
					stop = true;
				}

				mPosition = movedPos;
		        transform.position = movedPos;

				if (stop) {
					mState = State.Spinning;
					// The spin timer starts only once the field has landed, so mDuration counts
					// from landing rather than launch.
					mTimer = mDuration;

					SoundCue.Play("ability_zero_movement", mPosition, false, 7f);

					GameObject effectTemplate = ABM.Load<GameObject>("effects", "ability_zero_movement_1");
					if (effectTemplate) {
						GameObject newEffect = (GameObject)GameObject.Instantiate(effectTemplate);
						newEffect.transform.SetParent(this.transform, false);
					}

					if (mTrail != null) {
						DestroyImmediate(mTrail);
					}
					mTrail = null;
				}
			} break;
			case State.Spinning: {
				mTimer -= dt;
				// On expiry every tracked player's modifier and effect are removed before the
				// object is destroyed, so no slow outlives the field.
				if (mTimer < 0) {
					mState = State.Off;
					foreach (var ip in mInvolvedPlayers.Values) {
						ip.mPlayer.modifier.RemoveTemporaryModifier(ip.mModifierHandle);
						if (ip.mEffect != null) {
							DestroyImmediate(ip.mEffect);
						}
						ip.mEffect = null;
					}
					mInvolvedPlayers.Clear();
					GameObject.Destroy(gameObject);
					return;
				}

				// Marks are cleared each frame; any record not re-marked below has left the
				// radius, died or joined the owner's team, and is dropped at the end.
				foreach (var ip in mInvolvedPlayers.Values) {
					ip.mMark = false;
				}

				foreach (var op in Player.map.Values) {
					if (op.generalInfo.mTeam == mOwner.generalInfo.mTeam) {
						continue;
					}
					if (!op.alive) {
						continue;
					}

					var dif = op.cachedTransform.position - mPosition;
					float sqrDist = dif.sqrMagnitude;
					// Distances are compared squared against mRadiusSq from Setup, avoiding a
					// square root per player.
					if (sqrDist < mRadiusSq) {
						// 처음 들어온 플레이어
						if (!mInvolvedPlayers.ContainsKey(op.playerID)) {
						    var iplayer = new InvolvedPlayer();
						    iplayer.mPlayerID = op.playerID;
						    iplayer.mPlayer = op;
							// The modifier is created with 0 and then given mSlowing after the
							// record is stored. mTime starts at 0.1 and no dt is added on the
							// entry frame.
							iplayer.mModifierHandle = op.modifier.AddTemporaryModifier(AugmentType.SpeedLimit, 0f, -1f);
							iplayer.mMark = true;
							iplayer.mFreezed = false;
							iplayer.mTime = 0.1f;

							GameObject effectTemplate = ABM.Load<GameObject>("effects", "ability_whirlpool_1");
							if (effectTemplate) {
								iplayer.mEffect = (GameObject)GameObject.Instantiate(effectTemplate, iplayer.mPlayer.model.transform, false);
							}

						    mInvolvedPlayers.Add(iplayer.mPlayerID, iplayer);
							iplayer.mModifierHandle.mValue = mSlowing;
						} else {
							var iplayer = mInvolvedPlayers[op.playerID];
							iplayer.mMark = true;
							iplayer.mModifierHandle.mValue = mSlowing;
							// With mFreezeDelay 1 and a start of 0.1, the freeze fires after about
							// 0.9 s of later frames. A player who leaves and re-enters gets a new
							// record and can be frozen again.
							if (!iplayer.mFreezed) {
								iplayer.mTime += dt;
								if (iplayer.mTime >= mFreezeDelay) {
							    	SoundCue.Play("ability_zero_movement_frozen", op.tank.centerPosition, false, 3f);
								    iplayer.mFreezed = true;
									// The three ailments share mFreezeDuration and use the Compare
									// apply method.
									iplayer.mPlayer.ApplyAilment(AilmentType.Planted, mFreezeDuration, Player.AilmentApplyMethod.Compare);
									iplayer.mPlayer.ApplyAilment(AilmentType.CantRotate, mFreezeDuration, Player.AilmentApplyMethod.Compare);
									iplayer.mPlayer.ApplyAilment(AilmentType.CantAttack, mFreezeDuration, Player.AilmentApplyMethod.Compare);

									GameObject effectTemplate = ABM.Load<GameObject>("effects", "ability_zero_movement");
									if (effectTemplate) {
										GameObject newEffect = (GameObject)GameObject.Instantiate(effectTemplate);
										newEffect.transform.SetParent(iplayer.mPlayer.model.transform, false);
										// The freeze effect is timed to vanish when the freeze
										// ends.
										GameObject.Destroy(newEffect, mFreezeDuration);
									}
								}
							}
						}
					}
				}

				// 이펙트가 있는데 플레이어가 없는 경우 플레이어 삭제
				var toRemove = new List<short>();
				foreach (var ip in mInvolvedPlayers.Values) {
					if (!ip.mMark) {
						ip.mPlayer.modifier.RemoveTemporaryModifier(ip.mModifierHandle);
						if (ip.mEffect != null) {
							DestroyImmediate(ip.mEffect);
						}
						ip.mEffect = null;
						toRemove.Add(ip.mPlayerID);
					}
				}
				// Removal runs in a second loop because a Dictionary cannot be modified while it
				// is being enumerated.
				foreach (var pid in toRemove) {
					mInvolvedPlayers.Remove(pid);
				}
			} break;
		}
	}

	//---------------------------------------------------------------------
	public void Setup(Player owner, Vector3 dispatchPos, Vector3 targetPos, float duration, float radius, float slowing, float freezeDelay, float freezeDuration) {
		mOwner = owner;
		mPosition = dispatchPos;
		mTargetPosition = targetPos;
		mDirection = (mTargetPosition - mPosition).normalized;
		mDuration = duration;
		// Squared once here so Update can compare with sqrMagnitude.
		mRadiusSq = radius * radius;
		mSlowing = slowing;
		mFreezeDelay = freezeDelay;
		mFreezeDuration = freezeDuration;

		// The object faces its flight direction, with world up as the up vector.
		transform.rotation = Quaternion.LookRotation((mTargetPosition - mPosition).normalized, Vector3.up);

		mState = State.Dispatching;
	}

	//---------------------------------------------------------------------
	public void SetTrail(GameObject trail) {
		// The trail is only stored here; Update destroys it when the flight stops.
		mTrail = trail;
	}
}
