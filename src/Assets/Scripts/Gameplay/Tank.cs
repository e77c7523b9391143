/*
 * Drives one player's tank presentation: model transforms, turret aim, engine sounds, fire and
 * miss audio, and destroyed looks. Awake subscribes to global game events. Handlers that take a
 * player ignore events for other players. When the vehicle appears, the control transforms are
 * looked up by path and their offsets are cached, and each Update rebuilds the turret, cannon and
 * SMG positions from those offsets. Most setters, and Update, do nothing until
 * OnSwitchVehicleAppeared sets mVehicleAppeared; OnRespawn clears it again. Death swaps materials
 * for copies using destroyedShader, and the respawn coroutine restores the cached originals after
 * the player has spawned.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Tank : MonoBehaviour
{
	/// <summary>
	/// The shield effect lasts this many seconds after a respawn.
	/// </summary>
	private const float invincibleDuration = 5f;

	private Transform mHull;
	private Transform mTurret;
	private Transform mCannon;
	private Transform mLeftTrack;
	private Transform mRightTrack;
	private Transform mTip;
	private Transform mEngine;

	private Player mPlayer;

	private float mYaw;
	private float mPitch;
	/// <summary>
	/// The previous frame's hull yaw in degrees, used to derive mRotatingSpeed.
	/// </summary>
	private float mLastRotation;
	private float mSpeed;
	private float mRotatingSpeed;
	private float mImpulse;
	/// <summary>
	/// Index into throttleAnimations of the last animation played. It starts at 0, so a first
	/// request for state 0 plays nothing.
	/// </summary>
	private short mThrottleState;

	public float AngularSlowdownRange = 10f;
	public float AngularSpring = 40f;
	public float AngularMaxSpeed = 90f;

	public Shader destroyedShader;
	public AudioSource sfxSource;
	public AudioSource smgSfxSource;
	public AudioSource loop0;
	public AudioSource loop1;
	/// <summary>
	/// Scales the idle loop's volume, which is loudest when the speed is zero.
	/// </summary>
	public float idleLoopFalloff;

	private bool mVisible = true;

	/// <summary>
	/// mRenderers serves SetVisible. mReplaceMaterials owns the material copies made on death.
	/// mCachedRenderers and mCachedMaterials are parallel lists: index i in one matches index i in
	/// the other.
	/// </summary>
	private List<Renderer> mRenderers = new List<Renderer>();
	private List<Material> mReplaceMaterials = new List<Material>();
	private List<Renderer> mCachedRenderers = new List<Renderer>();
	private List<Material[]> mCachedMaterials = new List<Material[]>();
	/// <summary>
	/// The speed magnitude at which the tread loop fully replaces the idle loop. For example, a
	/// speed of 7.5 gives a blend of 0.5.
	/// </summary>
	private const float loopTransition = 15f;
	/// <summary>
	/// Seconds the SMG loop keeps playing after the last LoopSMGSfx call.
	/// </summary>
	private float mSmgSfxDelay = 0.1f;

	private Vector3 mTurretPosition;
	private Vector3 mCannonPosition;
	private Vector3 mSMGPosition;
	private Vector3 mCannonDirection;
	/// <summary>
	/// The turret's and cannon's offsets, stored in hull-local space when the vehicle appears.
	/// </summary>
	private Vector3 mTurretExtension;
	private Vector3 mCannonExtension;

	private GameObject mDestroyedEffect;
	/// <summary>
	/// While positive, Update counts this down each frame with the tracks hidden, and it shows them
	/// again on reaching zero.
	/// </summary>
	private int mSkipTrackAnimationFrames;
	private bool mLoopingSmgSfx;
	private float mSmgSfxTimer;
	
	private Animation mAnimation;

	/// <summary>
	/// The SMG's offset from the turret, rotated by the hull rotation and the turret yaw.
	/// </summary>
	private static readonly Vector3 smgExtension = new Vector3(0.5f, 0.5f, 1.0f);
	/// <summary>
	/// Indexed by throttle state: 0 stop, 1 forward, 2 back.
	/// </summary>
	private static readonly string[] throttleAnimations = new string[] {"stop_move_forward", "start_move_forward", "start_move_back"};
	
	/// <summary>
	/// These flags start true and are cleared from the weapon ability's settings when the vehicle
	/// appears.
	/// </summary>
	private bool mHasFireAnimation = true;
	private bool mHasGunBurst = true;
	private bool mHasHitBlast = true;

	private bool mVehicleAppeared;

	public Transform hull { get { return mHull; } }
	public Transform turret { get { return mTurret; } }
	public Transform cannon { get { return mCannon; } }
	public Transform leftTrack { get { return mLeftTrack; } }
	public Transform rightTrack { get { return mRightTrack; } }
	public Transform tip { get { return mTip; } }

	public UnityEngine.Vector3 turretPosition { get { return mTurretPosition; } }
	public UnityEngine.Vector3 cannonPosition { get { return mCannonPosition; } }
	public UnityEngine.Vector3 smgPosition { get { return mSMGPosition; } }
	public UnityEngine.Vector3 cannonDirection { get { return mCannonDirection; } }
	/// <summary>
	/// The turret position lowered by 0.1 on the world y axis.
	/// </summary>
	public UnityEngine.Vector3 centerPosition { get { var result = mTurretPosition; result.y -= 0.1f; return result; } }
	public UnityEngine.Quaternion cannonRotation
	{
		get
		{
			// The getter also writes the turret's local rotation. Pitch turns about -X, so a
			// positive mPitch raises the barrel.
			var yawRotation = Quaternion.AngleAxis(mYaw, new Vector3(0.0f, 1.0f, 0.0f));
			mTurret.localRotation = yawRotation;

			var pitchRotation = Quaternion.AngleAxis(mPitch, new Vector3(-1.0f, 0.0f, 0.0f));
			return transform.rotation * yawRotation * pitchRotation;
		}
	}
	
	public Player player { get { return mPlayer; } }

	public Animation anim
	{
		get { return mAnimation; }
	}

	/// <summary>
	/// Events are global, so each handler that receives a player checks it against mPlayer.
	/// </summary>
	void Awake()
	{
		mPlayer = GetComponent<Player>();

		Events.Subscribe<Player, short>(EventEnum.SwitchVehicleAppeared, OnSwitchVehicleAppeared);
		Events.Subscribe<Synchronizer.Firing>(EventEnum.Fire, OnFire);
		Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.HitTaken, OnHitTaken);
		Events.Subscribe<Player>(EventEnum.MissShot, OnMissShot);
		Events.Subscribe<Player>(EventEnum.Death, OnDeath);
		Events.Subscribe<Player>(EventEnum.Respawn, OnRespawn);
		Events.Subscribe(EventEnum.GameEnd, OnGameEnd);
	}

	void Update()
	{
		if (!mPlayer.hasSubstance)
			return;

		if (!mVehicleAppeared)
			return;
			
		// The yaw change since the last frame, over the frame time, gives degrees per second. For
		// example, 3 degrees in 0.02 s gives 150.
		var rotation = transform.localEulerAngles.y;
		MathU.Angle.Fit(ref rotation, ref mLastRotation);
		mRotatingSpeed = (rotation - mLastRotation) / RealTime.deltaTime;
		mLastRotation = rotation;

		if (mTurret != null && mCannon != null)
		{
			// NOTE client should not be controlling pitch
			mPitch = -0.75f;
			var yawRotation = Quaternion.AngleAxis(mYaw, new Vector3(0.0f, 1.0f, 0.0f));
			mTurret.localRotation = yawRotation;
			var pitchRotation = Quaternion.AngleAxis(mPitch, new Vector3(-1.0f, 0.0f, 0.0f));
			mCannon.localRotation = pitchRotation;

			// Positions come from the cached offsets and the current rotations rather than from
			// the child transforms. The cannon direction is local forward after hull, yaw and
			// pitch.
			mTurretPosition = transform.position + transform.rotation * mTurretExtension;
			mCannonPosition = mTurretPosition + transform.rotation * yawRotation * mCannonExtension;
			mSMGPosition = mTurretPosition + transform.rotation * yawRotation * smgExtension;
			mCannonDirection = transform.rotation * yawRotation * pitchRotation * new Vector3(0.0f, 0.0f, 1.0f);
		}

		{
			// The idle loop follows the blend at once. The tread loop eases toward its target at a
			// rate of deltaTime per frame, so it fades over about a second.
			var volumeControl = Mathf.Clamp01(Mathf.Abs(mSpeed) / loopTransition);
			loop0.volume = (1.0f - volumeControl) * idleLoopFalloff * 0.8f;
			loop1.volume = Mathf.Lerp(loop1.volume, volumeControl * 0.8f, Time.deltaTime * 1f);

			if (mSkipTrackAnimationFrames > 0)
			{
				--mSkipTrackAnimationFrames;
				if (mSkipTrackAnimationFrames == 0)
				{
					mLeftTrack.gameObject.SetActive(true);
					mRightTrack.gameObject.SetActive(true);
				}
				else if (mLeftTrack.gameObject.activeSelf)
				{
					mLeftTrack.gameObject.SetActive(false);
					mRightTrack.gameObject.SetActive(false);
				}
			}

			// Each LoopSMGSfx call rearms the timer, so the loop keeps playing only while calls
			// keep arriving within mSmgSfxDelay.
			if (mLoopingSmgSfx)
			{
				mSmgSfxTimer -= Time.deltaTime;
				if (mSmgSfxTimer < 0)
					mLoopingSmgSfx = false;
			}
			if (mLoopingSmgSfx && !smgSfxSource.isPlaying)
				smgSfxSource.Play();
			else if (!mLoopingSmgSfx && smgSfxSource.isPlaying)
				smgSfxSource.Stop();
		}
	}

	/// <summary>
	/// The destroyed-look material copies belong to this component and are freed here.
	/// </summary>
	void OnDestroy()
	{
		foreach (var element in mReplaceMaterials)
			Material.DestroyImmediate(element);
		mReplaceMaterials.Clear();
	}

	void OnGameLoaded()
	{
	}
	
	void OnGameEnd()
	{
		// SetSpeed ignores the call if the vehicle has not appeared.
		SetSpeed(0.0f);
	}
	
	void OnSwitchVehicleAppeared(Player player, short kind)
	{
		if (player != mPlayer)
			return;

		mVehicleAppeared = true;

		// The model hierarchy is found by fixed paths. A missing node returns null, and the next
		// Find on it throws.
		var model = transform.Find("Model");
		var anim = model.Find("Dummy_Animation_Tank");
		mHull = anim.Find("Dummy_Control_Hull_0/Dummy_Animation_Hull/Dummy_Control_Hull_1");
		
		mEngine = mHull.Find("Dummy_Control_Engine");
		mTurret = mHull.Find("Dummy_Control_Turret");
		mCannon = mTurret.Find("Dummy_Control_Gun");
		mTip = mCannon.Find("Dummy_Animation_Gun/Dummy_Control_Muzzle");
		mLeftTrack = anim.Find("Dummy_Control_Track_0");
		mRightTrack = anim.Find("Dummy_Control_Track_1");

		mAnimation = transform.Find("Model").GetComponent<Animation>();

		// Checks up to two exhaust points, suffixes 0 and 1, and skips missing ones.
		for (int i = 0; i < 2; ++i)
		{
			var exhaust = mHull.Find("Dummy_Control_Exhaust_" + i.ToString());
			if (exhaust)
			{
				var effect = Effects.Instantiate("UBRES_EFFECT_TH_EXHAUST");
				if (!!effect)
				{
					effect.transform.parent = exhaust;
					effect.transform.localPosition = Vector3.zero;
					effect.transform.localRotation = Quaternion.identity;
				}
			}
		}

		// The offsets are kept in hull-local space so Update can rebuild world positions as the
		// hull moves.
		mTurretExtension = transform.InverseTransformDirection(mTurret.position - transform.position);
		mCannonExtension = transform.InverseTransformDirection(mCannon.position - mTurret.position);
		mLastRotation = transform.localEulerAngles.y;

		var table = TankTable.Get(kind);
		// The clip suffix is 2 minus the numeric class, clamped to 0..2. For example, class 0
		// gives 2, and class 3 gives -1, which clamps to 0.
		loop0.clip = SfxLibrary.Get("vehicle_idle_" + Mathf.Clamp(2 - (short)table.mClass, 0, 2));
		loop1.clip = SfxLibrary.Get("vehicle_treads_" + Mathf.Clamp(2 - (short)table.mClass, 0, 2));
		loop0.loop = true;
		loop1.loop = true;
		loop0.volume = idleLoopFalloff;
		loop1.volume = 0f;

		// Clearing the caches makes the renderers and materials be collected again from the new
		// model on first use.
		mRenderers.Clear();
		mReplaceMaterials.Clear();
		mCachedMaterials.Clear();
		mCachedRenderers.Clear();

		// This runs after mVehicleAppeared is set, so the reset takes effect.
		SetYawPitch(0f, 0f);

		// Without an ability, the three flags keep their previous values.
		var ability = player.GetWeaponAbility();
		if (!!ability)
		{
			mHasFireAnimation = !ability.noFiringAnimation;
			mHasGunBurst = !ability.noGunBurst;
			mHasHitBlast = !ability.noHitBlast;
		}
	}
	
	/// <summary>
	/// Plays the fire animation, then, for the four listed classes only, a fire sound with
	/// randomised pitch and volume. Other classes stay silent.
	/// </summary>
	void OnFire(Synchronizer.Firing firing)
	{
		if (mPlayer == firing.mPlayer)
		{
			if (mHasFireAnimation && mAnimation != null)
			{
				mAnimation.Play("fire");
			}
			
			if (mPlayer.hasSubstance)
			{
				var table = TankTable.Get(mPlayer.currentVehicleKind);
				if (table != null)
				{
					if (mHasGunBurst)
					{
						switch (table.mClass)
						{
							case VehicleClass.Light:
							case VehicleClass.Medium:
							case VehicleClass.Heavy:
							case VehicleClass.TankDestroyer:
							{
								string fireSfxClip = "fire_" + (short)table.mClass;
								// An ability's audio override applies only to normal shots;
								// ability shots keep the class clip.
								if (!firing.mIsAbility && mPlayer.GetWeaponAbility() && mPlayer.GetWeaponAbility().overrideAudio)
									fireSfxClip = mPlayer.GetWeaponAbility().fireAudioClip;
								var clip = SfxLibrary.Get(fireSfxClip);
								if (clip != null)
								{
									var volume = 1.0f;
									if (table.mClass == VehicleClass.Medium)
									{
										volume = UnityEngine.Random.Range(0.5f, 1.4f);
									}
									else
									{
										volume = UnityEngine.Random.Range(0.8f, 1.1f);
									}

									sfxSource.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
									sfxSource.PlayOneShot(clip, volume);
								}
								break;
							}
						}
					}
				}
			}
		}
	}

	void OnHitTaken(Player player, DataStructure.ShellDamage damage)
	{
		if (!mVehicleAppeared)
			return;

		if (mPlayer != player)
			return;
	}
	
	/// <summary>
	/// Plays the class hit clip, or the ability's override, for this player's missed shot. A clip
	/// is loaded only when the numeric class is at least 2, though OnPlayHitAudio runs regardless.
	/// </summary>
	void OnMissShot(Player player)
	{
		if (player != mPlayer)
			return;

		AudioClip clip = null;
		if (mPlayer.hasSubstance)
		{
			var table = TankTable.Get(mPlayer.currentVehicleKind);
			if (table != null)
			{
				var hitSfxClip = "hit_" + (short)table.mClass;
				if (mPlayer.GetWeaponAbility() && mPlayer.GetWeaponAbility().overrideAudio)
				{
					if(!mPlayer.GetWeaponAbility().canPlayHitAudio)
						hitSfxClip = "empty";		// don't play any sound when during rev-up
					else
					{
						hitSfxClip = mPlayer.GetWeaponAbility().hitAudioClip;
						mPlayer.GetWeaponAbility().OnPlayHitAudio();
					}
				}
				
				if ((int)table.mClass >= 2)
					clip = SfxLibrary.Get(hitSfxClip);
			}
			
			if (clip != null)
			{
				sfxSource.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
				sfxSource.PlayOneShot(clip);
			}
		}
	}

	void OnRespawn(Player player)
	{
		if (mPlayer == player)
		{
			// Clearing the flag makes setters ignore calls until the next vehicle appears; the
			// restore work is queued as a coroutine.
			mVehicleAppeared = false;
			mYaw = mPitch = 0f;
			Coroutines.Append(this.gameObject, OnRespawnImpl(), "Respawn", 0);
		}
	}

	/// <summary>
	/// Parents a shield effect to the tank and destroys it after duration seconds.
	/// </summary>
	public void SetInvincibleEffect(float duration)
	{
		// Apply shield effect to indicate invincibility
		GameObject shield = Effects.Instantiate("ability_shield1");
		if (!!shield)
		{
			shield.transform.SetParent(transform, false);
			Destroy(shield, duration);
		}
	}

	IEnumerable OnRespawnImpl()
	{
		// Yields once per frame until the player is spawned.
		while (!mPlayer.spawned)
			yield return 0;

		loop0.enabled = true;
		loop1.enabled = true;
		loop0.Play();
		loop1.Play();

		List<ParticleSystem> ps = new List<ParticleSystem>();
		GameUtility.CollectComponents(transform, ps);
		foreach (var component in ps)
			component.gameObject.SetActive(true);
		if (mDestroyedEffect != null)
			GameObject.Destroy(mDestroyedEffect);
		mDestroyedEffect = null;
		// This restores the original materials only if the vehicle has appeared by now.
		SetDestroyedMaterials(false);

		// Wait for actor to spawn then add invincible effect for a duration of 5 seconds
		if (!mPlayer.atFirstVehicle)
			SetInvincibleEffect(invincibleDuration);
	}

	void OnDeath(Player player)
	{
		if (player == mPlayer)
		{
			if (!mVehicleAppeared)
				return;

			// Silences the engine loops, disables the particle objects, attaches the wreck effect
			// to the engine and applies the destroyed materials.
			loop0.enabled = false;
			loop1.enabled = false;

			List<ParticleSystem> ps= new List<ParticleSystem>();
			GameUtility.CollectComponents(transform, ps);
			foreach (var component in ps)
				component.gameObject.SetActive(false);

			mDestroyedEffect = Effects.Instantiate("UBRES_EFFECT_TH_DESTROYED");
			if (mDestroyedEffect != null)
				mDestroyedEffect.transform.SetParent(mEngine, false);
			
			SetDestroyedMaterials(true);
		}
	}

	/// <summary>
	/// The cache is collected once, lazily. Setting it gives each cached renderer fresh material
	/// copies using destroyedShader, except renderers whose first material name contains "Badge".
	/// Clearing it puts back the arrays stored at the same index in mCachedMaterials.
	/// </summary>
	void SetDestroyedMaterials(bool set)
	{
		if (!mVehicleAppeared)
			return;
		
		if (mCachedRenderers.Count == 0)
			CollectMaterials(transform);

		for (int i = 0; i < mCachedRenderers.Count; ++i)
		{
			var renderer = mCachedRenderers[i];
			// The Equals(null) check also catches renderers whose Unity object has been destroyed.
			if (renderer == null || renderer.Equals(null))
				continue;

			if (set)
			{
				var materials = renderer.sharedMaterials;
				if (materials != null && !materials[0].name.Contains("Badge"))
				{
					var newMaterials = new Material[materials.Length];
					for (int j = 0; j < materials.Length; ++j)
					{
						newMaterials[j] = new Material(materials[j]);
						newMaterials[j].hideFlags = HideFlags.HideInHierarchy | HideFlags.NotEditable | HideFlags.DontSave;
						newMaterials[j].shader = destroyedShader;
						mReplaceMaterials.Add(newMaterials[j]);
					}
					renderer.sharedMaterials = newMaterials;
				}
			}
			else
				renderer.sharedMaterials = mCachedMaterials[i];
		}
	}

	public float GetSpeed()
	{
		return mSpeed;
	}

	public void SetSpeed(float speed)
	{
		if (!mVehicleAppeared)
			return;

		// Speed is clamped to ±100. Only a reversal past ±0.1 moves the tracks. For example, going
		// from 5 to -3 sets each track's local z to +|z|, and going from -3 to 5 sets it to -|z|.
		speed = Mathf.Clamp(speed, -100.0f, 100.0f);
		if (mSpeed > 0.1f && speed < -0.1f)
		{
			var leftPos = mLeftTrack.localPosition;
			leftPos.z = Mathf.Abs(leftPos.z);
			mLeftTrack.localPosition = leftPos;
			var rightPos = mRightTrack.localPosition;
			rightPos.z = Mathf.Abs(rightPos.z);
			mRightTrack.localPosition = rightPos;
		}
		else if (mSpeed < -0.1f && speed > 0.1f)
		{
			var leftPos = mLeftTrack.localPosition;
			leftPos.z = -Mathf.Abs(leftPos.z);
			mLeftTrack.localPosition = leftPos;
			var rightPos = mRightTrack.localPosition;
			rightPos.z = -Mathf.Abs(rightPos.z);
			mRightTrack.localPosition = rightPos;
		}
		mSpeed = speed;
	}

	public float GetRotatingSpeed()
	{
		return mRotatingSpeed;
	}

	public float GetYaw()
	{
		return mYaw;
	}

	public float GetPitch()
	{
		return mPitch;
	}

	/// <summary>
	/// Only the yaw is applied to the turret; the pitch is just stored.
	/// </summary>
	public void SetYawPitch(float yaw, float pitch)
	{
		if (!mVehicleAppeared)
			return;

		mYaw = yaw;
		mPitch = pitch;
		if (mTurret != null && mCannon != null)
		{
			var yawRotation = Quaternion.AngleAxis(mYaw, new Vector3(0.0f, 1.0f, 0.0f));
			mTurret.localRotation = yawRotation;
		}
	}

	public void SetThrottleState(short state)
	{
		if (!mVehicleAppeared)
			return;

		// An animation plays only for a state within 0..2, with the player's model active, and
		// when the state differs from the last one.
		if (state >= 0 && state < throttleAnimations.Length && mPlayer && mPlayer.model && mPlayer.model.activeSelf && mThrottleState != state)
		{
			mThrottleState = state;
			if (mAnimation)
				mAnimation.Play(throttleAnimations[state]);
		}
	}
	
	public void SetImpulse(float impulse)
	{
		mImpulse = impulse;
	}

	public float GetImpulse()
	{
		return mImpulse;
	}

	/// <summary>
	/// The renderers are collected once; later calls reuse that list.
	/// </summary>
	public void SetVisible(bool set)
	{
		mVisible = set;
		if (mRenderers.Count == 0)
			CollectRenderers(transform);
		foreach (var renderer in mRenderers)
		{
			// renderer sometimes became null
			if (renderer != null && !renderer.Equals(null))
				renderer.enabled = mVisible;
		}
	}

	/// <summary>
	/// Walks the hierarchy depth-first and keeps only renderers that are enabled, active and have a
	/// material at the time of collection.
	/// </summary>
	void CollectRenderers(Transform t)
    {
        var renderer = t.GetComponent<Renderer>();

		if (!!renderer && renderer.sharedMaterial && renderer.enabled && renderer.gameObject.activeSelf)
			mRenderers.Add(renderer);
        
		foreach (Transform child in t)
			CollectRenderers(child);
    }

	void CollectMaterials(Transform t)
    {
        var renderer = t.GetComponent<Renderer>();

		// Particle renderers are excluded. Names are lowercased, so "Tank", "Exterior" and
		// "Object" also match.
		if (renderer != null && renderer.sharedMaterial && renderer.enabled && renderer.gameObject.activeSelf && !(renderer is ParticleSystemRenderer))
		{
			var name = renderer.sharedMaterial.name.ToLower();
			if (name.Contains("tank") || name.Contains("exterior") || name.Contains("object"))
			{
				mCachedRenderers.Add(renderer);
				mCachedMaterials.Add(renderer.sharedMaterials);
			}
		}

		foreach (Transform child in t)
			CollectMaterials(child);
    }

	/// <summary>
	/// Uses the same sfxSource as the one-shot sounds; passing false stops it.
	/// </summary>
	public void LoopSfx(bool state, AudioClip clip = null)
    {
        if (state)
        {
            sfxSource.clip = clip;
            sfxSource.loop = true;
            sfxSource.Play();
        }
        else
        {
            sfxSource.Stop();
        }
    }

	public void LoopSMGSfx()
	{
		mLoopingSmgSfx = true;
		mSmgSfxTimer = mSmgSfxDelay;
	}

	/// <summary>
	/// Works in hull-local space, ignoring height. |x| must be under 2.04 and |z| under 2.55, so
	/// the footprint is 4.08 by 5.1 units.
	/// </summary>
	public bool OverlapTest(UnityEngine.Vector3 position)
	{
		position = transform.worldToLocalMatrix.MultiplyPoint(position);
		position.x /= 4.0f;
		position.z /= 5.0f;
		return Mathf.Abs(position.x) < 0.51f && Mathf.Abs(position.z) < 0.51f;
	}
}
