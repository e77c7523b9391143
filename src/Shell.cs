/*
 * Shell is the base projectile that later subclasses reshape through Advance, Initialize, lifetime
 * and destroyDelay. Set records the shot and registers non-negative ids in a static dictionary,
 * and Start calls Initialize to attach a trail. Each Update moves the shell through Advance,
 * breaks Destructable objects along the step, and ends flight on range, terrain or a player hit
 * via Hit. Hit freezes the shell and pushes its age near lifetime. Once age exceeds lifetime, the
 * trail and sound are detached and the object is destroyed after destroyDelay.
 */
using UnityEngine;
using System.Collections.Generic;

public class Shell : MonoBehaviour
{
	
	private GameObject mTrailEffect;
	
	private short mID;
	private WeaponType mType;
	private Player mOwner;
	private Player mTarget;
	private GameObject mTrailTemplate;

	private Vector3 mTargetPos = Vector3.zero;
	protected Vector3 mDirection = Vector3.zero;
	protected Vector3 mHitPosition;
	protected bool mHit = false;
	protected float mRange = 500f;
	protected float mSpeed;
	protected float mAge;
	protected short mAbilityKind;
	protected ShellTrail mTrail;
	private ShellSfx mSfx;
	private bool mDestroyed;
	private float mTotalTraveled;

	/// <summary>
	/// Keyed by shell id; entries are removed in OnDestroy.
	/// </summary>
	static private Dictionary<short, Shell> mShells = new Dictionary<short, Shell>();
	static public Dictionary<short, Shell> collection { get { return mShells; } }

	//---------------------------------------------------------------------
	public ShellSfx sfx { 
		get { 
			if (mSfx == null) {
				// The sound component is attached on first access, using the current direction.
				mSfx = ShellSfx.Attach(transform, mDirection);
			}
			return mSfx; 
		} 
	}

	//---------------------------------------------------------------------
	protected virtual float destroyDelay { get { return 0f; } }
	protected virtual float lifetime { get { return 2f; } }
	public WeaponType weaponType { get { return mType; } }
	public Player owner { get { return mOwner; } }
	public Player target { get { return mTarget; } }
	public Vector3 targetPos { get { return mTargetPos; } }
	public Vector3 direction { get { return mDirection; } }
	//---------------------------------------------------------------------
	void Start() {
		Initialize();
	}

	//---------------------------------------------------------------------
	void OnDestroy() {
		mShells.Remove(mID);
		Release();
	}

	//---------------------------------------------------------------------
	void Update() {
		mAge += Time.deltaTime;
		if (mAge > lifetime) {
			// mDestroyed makes the detach-and-destroy step run once even though Update keeps
			// firing until the object is gone.
			if(!mDestroyed) {
				if (mTrail) {
					ShellTrail.Detach(mTrail);
					mTrail = null;
				}
				if (mSfx) {
					ShellSfx.Detach(mSfx);
					mSfx = null;
				}
				Destroy(gameObject, destroyDelay);
				mDestroyed = true;
			}
		} else {
			Vector3 prev = transform.localPosition;
			// Travel is measured from Advance's result, so subclasses with curved paths still get
			// correct distances and ray segments.
			Vector3 moved = Advance(Time.deltaTime);
			Vector3 dir = moved - prev;
			float dist = dir.magnitude;
			mTotalTraveled += dist;

			// Guards the normalize against a zero-length step.
			if (dist > 0f) {
				dir /= dist;
			}

			RaycastHit hitInfo;

			// Breakable 오브젝트 체크
			if (Physics.Raycast(prev, dir, out hitInfo, dist, 4)) {
				Destructable destructable = hitInfo.collider.GetComponent<Destructable>();
				if (destructable) {
					destructable.Destruct();					
				}
			}
			
			if (!mHit) {
				// Range에 의한 종료		
				bool rangeEnd = false;
				Vector3 rangeEndPos = moved;
				// The end point is clamped to exactly mRange, e.g. range 500, 495 traveled before
				// a 10 unit step gives prev + dir*5.
				if(mTotalTraveled > mRange) {
					rangeEnd = true;
					rangeEndPos = prev + dir * (mRange - (mTotalTraveled - dist));
				}

				// Rays reach 1 unit past the step to catch contacts just ahead; a terrain hit
				// overrides the range end point.
				if (Physics.Raycast(prev, dir, out hitInfo, dist+1f, Layers.terrainLayerMask)) {
					rangeEnd = true;
					rangeEndPos = hitInfo.point;
				}
				// Piercing shells skip the player check and pass through players.
				if (!rangeEnd && mType != WeaponType.Piercing && Physics.Raycast(prev, dir, out hitInfo, dist+1f, Layers.playerLayerMask)) {
					rangeEnd = true;
					rangeEndPos = hitInfo.point;
				}
					

				if (rangeEnd) {
					// Player id 0 makes Hit stop the shell regardless of weapon type.
					Hit(0, rangeEndPos);
				}
			}
		}
	}

	public void SetTrailTemplate(GameObject trailTemplate) {
		mTrailTemplate = trailTemplate;
	}
	public void SetTrailEffect(GameObject effect) {
		mTrailEffect = effect;
	}

	//---------------------------------------------------------------------
	protected virtual void Initialize() {
		mTrail = null;
		if (owner != null) {
			// No trail is made for the local controlled player while zoomed or for owners without
			// substance. Otherwise it prefers an existing effect, then a template, then one
			// derived from the tank and ammo tables.
			if (owner != Player.controlled || !CameraController.zoomed) {
					if (owner.hasSubstance) {
						if(mTrailEffect != null) {
							mTrail = ShellTrail.AttachExisted(mTrailEffect, transform, mDirection);
						} else if (mTrailTemplate != null) {
							mTrail = ShellTrail.Attach(mTrailTemplate, transform, mDirection);
						} else {
							var kind = TankTable.Get(owner.currentLoadout.mVehicleKind);
							var ammo = AmmoTable.Get(kind.mAmmo);
								mTrail = ShellTrail.Attach(owner.GetWeaponAbility(), (short)kind.mClass, ammo.mType, transform, mDirection, mAbilityKind, owner.currentLoadout.mVehicleKind);
						}
					}
				
			}
		}
	}

	//---------------------------------------------------------------------
	protected virtual Vector3 Advance(float dt) {
		if (mHit) {
			transform.localPosition = mHitPosition;
			return mHitPosition;
		}

			Vector3 prevPos = transform.localPosition;

			// d = vt + 1/2 * a * t^2
			float a = 0.001f * mSpeed * mSpeed;		
			float subDist = (mSpeed * dt) - (0.5f * dt * dt * a);
			// v = v + at
			Vector3 newPos = prevPos + (subDist * mDirection);
			mSpeed -= a * dt;

			transform.localPosition = newPos;
			return newPos;
	}

	//---------------------------------------------------------------------
	protected virtual void Release() {
	}

	//---------------------------------------------------------------------
	public void Set(short id, WeaponType type, Vector3 position, Vector3 direction, float speed, Player owner, short abilityKind) {
		mID = id;
		mType = type;
		transform.localPosition = position;
		mDirection = direction;
		mSpeed = speed;
		this.mOwner = owner;
		mAbilityKind = abilityKind;

		// A duplicate id keeps the first registered shell.
		if (id >= 0 && !mShells.ContainsKey(mID)) {
			mShells.Add(mID, this);
		}
	}

	//---------------------------------------------------------------------
	public void SetTarget(Player target, Vector3 targetPos) {
		mTarget = target;
		mTargetPos = targetPos;

		// Only the local owner's grenades are re-aimed. The elevation comes from CalcGrenadeAngle
		// through its out parameter, so the π/4 start value is replaced, and the yaw is kept from
		// the current direction.
		if (mType == WeaponType.GrenadeLauncher && mOwner.isLocalPlayer) {
			Vector3 pos = transform.localPosition;
			double radAngle = Mathf.PI / 4f;
			MathU.CalcGrenadeAngle(pos.x, pos.y, pos.z, targetPos.x, targetPos.y, targetPos.z, Grenade.gravity, mSpeed, out radAngle);

			float yRot = Mathf.Atan2(mDirection.x, mDirection.z);
			mDirection = new Vector3(
				Mathf.Sin(yRot) * Mathf.Cos((float)radAngle), 
				Mathf.Sin((float)radAngle), 
				Mathf.Cos(yRot) * Mathf.Cos((float)radAngle));
		}
	}

	//---------------------------------------------------------------------
	public void SetRange(float range) {
		mRange = range;
	}
	
	//---------------------------------------------------------------------
	public void Hit(short hitPlayerID, Vector3 position) {
	    if (mHit) {
	        return;
	    }

		// A piercing shell ignores hits on players (non-zero id) and keeps flying.
		if (hitPlayerID == 0 || mType != WeaponType.Piercing) {
			mHit = true;
			mHitPosition = transform.localPosition = position;
			// The shell lingers about 0.1 s at the hit point before Update starts destruction.
			mAge = lifetime - 0.1f;
		}
	}

	//---------------------------------------------------------------------
	static public Shell Get(short id) {
		Shell ret = null;
		// Returns null when the id is not registered.
		mShells.TryGetValue(id, out ret);
		return ret;
	}
}
