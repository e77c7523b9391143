/*
 * Travels from a dispatch point toward a target, then slows enemies around where it stops. Setup
 * must run first to set the owner, path, duration, radius and slowing. While Dispatching it moves
 * 50 units per second and stops at terrain or past the target. While Spinning it tracks living
 * enemies inside the radius each frame, adding a SpeedLimit modifier and effects on entry and
 * removing them on exit. At timeout it clears all of them and destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;
using static MathU;

public class Whirlpool : MonoBehaviour
{
	private enum State
	{
		Dispatching,
		Spinning,
		Off,
	}

    const float dispatchSpeed = 50f;

	State mState;

	Player mOwner;
	Vector3 mPosition;
	Vector3 mTargetPosition;
	Vector3 mDirection;
	float mDuration;
	float mRadiusSq;
	float mSlowing;	
	float mTimer;

	class InvolvedPlayer
	{
		public short mPlayerID;
		public Player mPlayer;		
		public AttributeModifier.TemporaryModifier mModifierHandle;
		public bool mMark;
		public GameObject mEffect;
		public GameObject mEffect2;
	}

	Dictionary<short, InvolvedPlayer> mInvolvedPlayers = new Dictionary<short, InvolvedPlayer>();

	void Update()
	{
		// Unscaled time, so travel and duration ignore Time.timeScale.
		float dt = Time.unscaledDeltaTime;
		switch(mState)
		{
			case State.Dispatching:
			{
			 	bool collided = false;
			 	float distance = dt * dispatchSpeed;
			 	Vector3 next   = mPosition + distance * mDirection;
			 	
			 	RaycastHit terrainHit;
				if(Physics.Raycast(mPosition, mDirection, out terrainHit, distance, Layers.terrainLayerMask))
				{
					next = terrainHit.point;
					collided = true;
				}				
				// A negative dot means next has passed the target along the direction, so it snaps
				// onto the target.
				if(Vector3.Dot(mDirection, mTargetPosition - next) < 0f)
				{
					next      = mTargetPosition;
					collided = true;
				}

				mPosition       = next;
				transform.position = next;

				if(collided)
				{
					mState = State.Spinning;
					mTimer = mDuration;

					SoundCue.Play("ability_whirlpool", mPosition, false, 8f);
				}
				break;
			}

			case State.Spinning:
			{
				mTimer -= dt;
				if(mTimer < 0f)
				{
					mState = State.Off;
					foreach(var kv in mInvolvedPlayers)
					{
						kv.Value.mPlayer.modifier.RemoveTemporaryModifier(kv.Value.mModifierHandle);
						if(kv.Value.mEffect != null)
						{
							DestroyImmediate(kv.Value.mEffect);
						}
						kv.Value.mEffect = null;
						if(kv.Value.mEffect2 != null)
						{
							DestroyImmediate(kv.Value.mEffect2);
						}
						kv.Value.mEffect2 = null;
					}
					mInvolvedPlayers.Clear();
					Destroy(gameObject);
				}
				else
				{
					// Marks are cleared, set again for each enemy still in range, and unmarked
					// entries are removed below, so leaving the radius ends the slow.
					foreach(var kv in mInvolvedPlayers)
					{
						kv.Value.mMark = false;
					}

					foreach(var kv in Player.map)
					{
						Player player = kv.Value;

						// same team, ignore
						if(player.generalInfo.mTeam == mOwner.generalInfo.mTeam) continue;
						if(!player.alive) continue;

						float distSq = (player.cachedTransform.position - mPosition).sqrMagnitude;
						// Compares squared 3D distance with the squared radius, avoiding a square
						// root.
						if(distSq < mRadiusSq) 
						{
							/// applying slow anyway 
							player.ApplyAilment(AilmentType.Slowed, 0.2f);

							if(!mInvolvedPlayers.ContainsKey(player.playerID))
							{								
								InvolvedPlayer info = new InvolvedPlayer();
								info.mPlayerID = player.playerID;
								info.mPlayer = player;
								
								// The handle starts at 0 and gets mSlowing once stored; later
								// frames reuse it and reset it to mSlowing.
								info.mModifierHandle = player.modifier.AddTemporaryModifier(AugmentType.SpeedLimit, 0f);
								info.mMark = true;

								{
									GameObject prefab0 = ABM.Load<GameObject>("effects", "ability_whirlpool_1");
									if(prefab0)
									{
										info.mEffect = Instantiate(prefab0, info.mPlayer.model.transform, false);
										info.mEffect.transform.localPosition = new Vector3(0f, 2f, 0f); 
									}
								}
								
								{
									GameObject prefab = ABM.Load<GameObject>("effects", "ability_slowing");
									if(prefab)
									{
										info.mEffect2 = Instantiate(prefab, info.mPlayer.model.transform, false);									
									}
								}
								
								mInvolvedPlayers.Add(info.mPlayerID, info);
								info.mModifierHandle.mValue = mSlowing;

							}
							else
							{
								InvolvedPlayer info = mInvolvedPlayers[player.playerID];
								info.mMark = true;
								info.mModifierHandle.mValue = mSlowing;
							}
						}
					}
					{
						// Ids are gathered first because the dictionary cannot change while it is
						// enumerated.
						List<short> remove = new List<short>();
						foreach(var kv in mInvolvedPlayers)
						{
							if(!kv.Value.mMark)
							{
								kv.Value.mPlayer.modifier.RemoveTemporaryModifier(kv.Value.mModifierHandle);
								
								if(kv.Value.mEffect != null)
								{
									DestroyImmediate(kv.Value.mEffect);
								}
								kv.Value.mEffect = null;
								if(kv.Value.mEffect2 != null)
								{
									DestroyImmediate(kv.Value.mEffect2);
								}
								kv.Value.mEffect2 = null;							
								remove.Add(kv.Value.mPlayerID);
							}
						}
						foreach(short playerID in remove)
						{
							mInvolvedPlayers.Remove(playerID);
						}
					}
				}
				break;
			}
		}
	}

    public void Setup(Player owner, Vector3 dispatchPos, Vector3 targetPos, float duration, float radius, float slowing)
    {
    	mOwner 			= owner;
    	mPosition      	= dispatchPos;
    	mTargetPosition = targetPos;
    	mDirection     	= (mTargetPosition - mPosition).normalized;
    	mDuration      	= duration;
    	mRadiusSq       = radius * radius;
    	mSlowing        = slowing;
    	mState         	= State.Dispatching;
    }
}
