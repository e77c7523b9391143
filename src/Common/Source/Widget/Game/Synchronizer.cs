/*
 * Runs the client side of the in-game network exchange. Static setters such as Record, Throttle
 * and Aim fill one shared Input record. While the controlled player is alive and spawned, Update
 * turns that record into a Snapshot message about every 0.1 seconds. SubscribeAll routes server
 * messages to the OnMsg handlers. A server Snapshot carries player states followed by counted
 * lists of shots, hits and damage-over-time entries, all decoded in order from the same reader.
 * Each received snapshot resets a timeout, and the connection is closed once 30 seconds of play
 * pass without one.
 */
using UnityEngine;
using System;
using System.IO;

// Synchronizes data between sever and client.
public class Synchronizer : MonoBehaviour
{
	/// <summary>
	/// Latest local control state. It is filled by the static setters and read by Update when it
	/// builds the outgoing Snapshot.
	/// </summary>
	public class Input
	{
		/// <summary>
		/// Nonzero means the next packet includes mPosition and mRotation. Record sets it to 1, and
		/// Update clears it after sending, so each Record adds the pose to one packet only.
		/// </summary>
		public short				mSyncPose = 0;
		public Vector3				mPosition = Vector3.zero;
		public float				mRotation = 0;
		/// <summary>
		/// Absolute rotation goal, computed by SteerRotationRelative from the last recorded
		/// mRotation.
		/// </summary>
		public float				mSteerTarget = 0.0f;
		public float				mThrottle = 0.0f;
		/// <summary>
		/// Yaw and pitch are stored in degrees and converted to radians only when packed.
		/// </summary>
		public float				mYaw = 0.0f;
		public float				mPitch = 0.0f;
		public Vector3				mAimedCenter = Vector3.zero;
	}

	/// <summary>
	/// Built once per decoded shot in OnMsgShoot. When mWeaponIndex is negative, mMagazine holds
	/// the same ability kind as mAbilityKind.
	/// </summary>
	public class Firing		// Param for firing delegate
	{
		public Player				mPlayer;
		public short				mWeaponIndex; // Main-gun when hitting. If it's ability then new shell from ability which has no factory.
		public short				mMagazine;
		public bool					mIsAbility;
		public short				mAbilityKind;
		/// <summary>
		/// Null when no shell object was created for this shot, for example for the local player's
		/// own trail-drawn shots or a hidden default trail.
		/// </summary>
		public Shell				mShell;
		public Vector3				mPosition;
		public Vector3				mDirection;
	}

	/// <summary>
	/// Seconds between outgoing input packets, so roughly ten packets per second.
	/// </summary>
	private const float				inputInterval = 0.1f;
	private float					mTimer = 0.0f;
	private float					mOutOfSyncDuration = 0.0f;
	/// <summary>
	/// Seconds without a server snapshot before the connection is closed.
	/// </summary>
	private const float				disconnectInterval = 30.0f;
	/// <summary>
	/// Static, so the setters can be called without an instance, and every Synchronizer shares this
	/// one record.
	/// </summary>
	private static Input			mInput = new Input();
	/// <summary>
	/// Used by OnMsgSpawn to create objects for a player who joined after the start.
	/// </summary>
	public GameLoader				gameLoader;

	public static Input				input { get { return mInput; } }

	/// <summary>
	/// Sends input on a fixed cadence and checks the snapshot timeout.
	/// </summary>
	private void	Update()
	{
		if (Matchup.inGame && GameFlow.serverState == GameFlow.ServerState.Playing)
		{
			mTimer += RealTime.deltaTime;
			// The interval is subtracted rather than reset, so leftover time carries over.
			// Example: a 0.25 s frame leaves mTimer at 0.15 after one send, and the next frame
			// sends again. At most one packet goes out per frame, and the interval is used up even
			// when the player is dead and nothing is sent.
			if (mTimer > inputInterval)
			{
				if (Player.controlled.alive && Player.controlled.hasSubstance && Player.controlled.spawned)
				{
					// NOTE: Take my own position from simulation only. Sync pose is an optional thing.
					NetPacket	packet = NetPacket.Create(UserMessage.Snapshot, true);
					// Packet order: pose flag, an optional four-float pose, steer, throttle, yaw
					// and pitch in radians, then the three aim coordinates. The server must read
					// the fields in exactly this order.
					packet.Push(mInput.mSyncPose);
					if (mInput.mSyncPose > 0)
					{
						packet.Push(mInput.mPosition.x);
						packet.Push(mInput.mPosition.y);
						packet.Push(mInput.mPosition.z);
						packet.Push(mInput.mRotation);
					}
					packet.Push(mInput.mSteerTarget);
					packet.Push(mInput.mThrottle);
					packet.Push(mInput.mYaw * Mathf.Deg2Rad);
					packet.Push(mInput.mPitch * Mathf.Deg2Rad);
					packet.Push(mInput.mAimedCenter.x);
					packet.Push(mInput.mAimedCenter.y);
					packet.Push(mInput.mAimedCenter.z);
					Servers.Forward.Send(packet, false);

					mInput.mSyncPose = 0;
				}

				mTimer -= inputInterval;
			}
		}

		if (GameFlow.serverState == GameFlow.ServerState.Playing &&
			Application.isPlaying &&
			Servers.Forward.Connected)
		{
			// This counter grows every frame while connected and playing. It falls back to zero
			// only through OnMsgSnapshot or SetInSync.
			mOutOfSyncDuration += Time.deltaTime;

			if (mOutOfSyncDuration > disconnectInterval)
			{
				Debug.Log("timed out, disconnecting");
				Servers.Forward.Close(true);
			}
		}
	}

	/// <summary>
	/// Decodes one server tick. Each player record is read in full before the player is looked up,
	/// so a missing or rejected player does not shift the reader for the records after it.
	/// </summary>
	private void	OnMsgSnapshot(BinaryReader br)
	{
		mOutOfSyncDuration = 0.0f;

		short	playerCount = br.ReadInt16();
		for (int i = 0; i < playerCount; ++i)
		{
			int		timestamp = br.ReadInt32();
			short	playerID = br.ReadInt16();
			Vector3	position = new Vector3(
				br.ReadSingle(),
				br.ReadSingle(),
				br.ReadSingle()
			);
			float	rotation = br.ReadSingle();
			float	speed = br.ReadSingle();
			short	throttleState = br.ReadInt16();

			short	respawns = br.ReadInt16();
			// A respawn count of zero means no optional block follows. Example: respawns 0 means
			// the next bytes are the next record's timestamp, and yaw and pitch stay at 0.
			bool	hasOptionals = respawns > 0;
			float	optYaw = 0.0f;
			float	optPitch = 0.0f;
			short	optHP = 0;
			short	optEP = 0;
			if (hasOptionals)
			{
				// Angles arrive in radians and are converted to the degrees used locally.
				optYaw = br.ReadSingle() * Mathf.Rad2Deg;
				optPitch = br.ReadSingle() * Mathf.Rad2Deg;
				optHP = br.ReadInt16();
				optEP = br.ReadInt16();
			}

			Player	p = Player.Get(playerID);
			if (p)
			{
				if (p.TimestampVerify(timestamp))
				{
					// A record from a different life than the local copy is dropped whole.
					if (p.numRespawns == respawns)
					{
						// Throttle, speed and HP are applied only when the optional block was
						// present.
						if(p.hasSubstance && hasOptionals)
						{
							Tank	tank = p.GetComponent<Tank>();
							if (tank)
							{
								tank.SetThrottleState(throttleState);
				                tank.SetSpeed(speed);
							}
							p.SetHP(optHP, optEP);
						}

						InterpolateTransform	interpolator = p.GetComponent<InterpolateTransform>();
						if (interpolator)
						{
							// A player who is not spawned yet is placed directly and snapped
							// instead of interpolated. For the local player the camera yaw is
							// aligned to the new heading.
							if (!p.spawned)
							{
								interpolator.Set(p, position, rotation, optYaw, optPitch);
								if (p.isLocalPlayer)
									CameraController.main.SetYaw(p.transform.localEulerAngles.y);
								p.Snap();
							}
							else
								interpolator.Interpolate(p, position, rotation, optYaw, optPitch);
						}
					}
				}
			}
		}

		// Shots, hits, SMG hits and damage-over-time entries follow the player records as
		// count-prefixed lists, in this fixed order.
		short	shootCount = br.ReadInt16();
		for (int i = 0; i < shootCount; ++i)
			OnMsgShoot(br);

		short	hitCount = br.ReadInt16();
		for (int i = 0; i < hitCount; ++i)
			OnMsgHit(br);

		short	smgHitCount = br.ReadInt16();
		for (int i = 0; i < smgHitCount; ++i)
			OnMsgSMGHit(br);

		short	dotHitCount = br.ReadInt16();
		for (int i = 0; i < dotHitCount; ++i)
			OnMsgDot(br);

		// Additional mode-dependent behavior. Use this in case of mode-dependent state transition.
		if (GameMetaBase.current != null)
			GameMetaBase.current.Synchronize(br);

		Events.Invoke(EventEnum.ServerTick);
	}

	/// <summary>
	/// Relays a vehicle choice as an event carrying player id, chassis and wheel.
	/// </summary>
	private void	OnMsgSelect(BinaryReader br)
	{
		short	playerID = br.ReadInt16();
		short	chassis = br.ReadInt16();
		short	wheel = br.ReadInt16();

		Events.Invoke<short, short, short>(EventEnum.SelectVehicle, playerID, chassis, wheel);
	}

	private void	OnMsgSwitch(BinaryReader br)
	{
		short						playerID = br.ReadInt16();
		// The loadout is read even when the player is unknown, which keeps the reader consistent.
		DataStructure.VehicleLoadout	loadout = new DataStructure.VehicleLoadout();
		loadout.Read(br);

		Player	p = Player.Get(playerID);
		if (p)
			p.Switch(loadout);
	}

	private void	OnMsgRespawn(BinaryReader br)
	{
		short	playerID = br.ReadInt16();

		Player	p = Player.Get(playerID);
		if (p)
			p.Respawn();
	}

	/// <summary>
	/// Reads one shot entry from the snapshot. A negative weapon index marks an ability shot, and
	/// the magazine field then carries the ability kind.
	/// </summary>
	private void	OnMsgShoot(BinaryReader br)
	{
		short	playerID = br.ReadInt16();
		short	shellID = br.ReadInt16();
		short	weaponIndex = br.ReadInt16();
		short	magazine = br.ReadInt16();
		short	abilityKind = 0;
		bool	ability = weaponIndex < 0;
		if (ability)
			abilityKind = magazine;
		Vector3	position = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
		// The target id and offset are always present in the entry. The Player.Get result for that
		// id is passed to SetTarget.
		short	optTargetPlayerId = br.ReadInt16();
		Vector3	optTargetOffset = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
		Vector3	direction = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
		float	speed = br.ReadSingle();

		Player				player = Player.Get(playerID);
		if (!player)
			return;
		AbilityBase			abilityObj = null;
		if (abilityKind > 0)
			abilityObj = player.GetAbility(abilityKind);

		Shell	newShell = null;
		{
			bool	isAbilityWithClientTrail = IsAbilityWithClientTrail(abilityObj);
			// IsAbilityWithClientTrail is also true for a null ability, so the local player's
			// ordinary gun shots get no shell here. Remote players' shots always go through
			// DispatchShell.
			if (!(player.isLocalPlayer && isAbilityWithClientTrail))
			{
				newShell = DispatchShell(shellID, player, weaponIndex, abilityObj, position, direction, speed);
				if (newShell != null)
				{
					newShell.SetTarget(Player.Get(optTargetPlayerId), optTargetOffset);
					if (abilityObj != null)
						abilityObj.SetShell(newShell);
				}
			}
		}

		// The Fire event is raised for every decoded shot, even when no shell was made.
		Firing	f = new Firing();
		f.mPlayer = player;
		f.mWeaponIndex = weaponIndex;
		f.mMagazine = magazine;
		f.mIsAbility = weaponIndex < 0;
		f.mAbilityKind = abilityKind;
		f.mShell = newShell;
		f.mPosition = position;
		f.mDirection = direction;

		Events.Invoke<Firing>(EventEnum.Fire, f);
	}

	/// <summary>
	/// Reads one hit entry. The damage record is read completely before the early return on an
	/// unknown dealer, which keeps the snapshot stream aligned.
	/// </summary>
	private void	OnMsgHit(BinaryReader br)
	{
		short	shellID = br.ReadInt16();
		Vector3	position = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());

		DataStructure.ShellDamage	dmg = new DataStructure.ShellDamage();
		dmg.Read(br);
		dmg.mIsDot = false;

		Player	dealer = Player.Get(dmg.mDealerId);
		if (!dealer)
			return;
		AbilityWeapon weaponAbility = dealer.GetWeaponAbility();

        Shell shell = Shell.Get(shellID);
		if (shell)
			shell.Hit(dmg.mTakerId, position);

		// A taker id above zero means a player was hit. Damage then points from the dealer toward
		// the taker. Otherwise the shot counts as a miss.
		if (dmg.mTakerId > 0)
        {
            Player taker = Player.Get(dmg.mTakerId);
            dmg.mType = WeaponType.MainGun;
            dmg.mPosition = position; // Originally set to taker position
            if (taker)
            {
                dmg.mDirection = taker.cachedTransform.position - dealer.cachedTransform.position;
                dmg.mDirection.Normalize();
                taker.ProcessDamage(dmg);
            }
        }
		else
			Events.Invoke<Player>(EventEnum.MissShot, dealer);

		// A hit effect uses the shell's flight direction as its orientation, or world up when no
		// shell object exists.
		Vector3	wrongNormal = shell != null ? shell.direction : Vector3.up;
		// For ability damage a numeric table picks the effect name. A nonempty hitEffect on the
		// dealer's matching ability overrides it, and an empty name plays nothing.
		if (dmg.mSource == DamageSource.Ability)
		{
			string	hitEffectName = "shell_hit_1";
			if (dmg.mSourceData == 4002)			// 멀티 샷.
				hitEffectName = "shell_hit_2"; 
			else if (dmg.mSourceData == 4005)		// 검은 연막탄.
				hitEffectName = "shell_hit_2"; 
			else if (dmg.mSourceData == 4025)
				hitEffectName = string.Empty;
			else if(dmg.mSourceData == 4034)
				hitEffectName = "ability_tagged_shot_hit";

			AbilityBase weaponAbilityNew = dealer.GetAbility(dmg.mSourceData);
			if(weaponAbilityNew != null && !string.IsNullOrEmpty(weaponAbilityNew.hitEffect))
				hitEffectName = weaponAbilityNew.hitEffect;

			if (!string.IsNullOrEmpty(hitEffectName))
				Effects.Play(hitEffectName, position, Quaternion.FromToRotation(Vector3.forward, wrongNormal), 0.7f);
		}
		else if (weaponAbility == null ||(weaponAbility != null && !weaponAbility.noHitBlast))
		{
            if (dealer.tankData != null)
            {
                string hitEffectName = string.Empty;
                if (weaponAbility != null)
                    hitEffectName = weaponAbility.hitBlastEffect;

                // The default sound name is "hit_" followed by the numeric vehicle class. An
                // overriding ability supplies its own clip, or "empty" when it cannot play now.
                // OnPlayHitAudio is called here before the tank-or-ground split, so it also runs
                // on ground hits, where no sound is played.
                string audioName = "hit_" + (short)dealer.tankData.mClass;
                if (weaponAbility != null && weaponAbility.overrideAudio)
                {
                    if (weaponAbility.canPlayHitAudio)
                    {
                        audioName = weaponAbility.hitAudioClip;
                        weaponAbility.OnPlayHitAudio();
                    }
                    else
                        audioName = "empty";
                }


                if (dmg.mTakerId > 0) // Hit a tank
                {
                    AudioClip soundEffect = null;
                    // Only classes at or above VehicleClass.Tank play the hit sound.
                    if (dealer.tankData.mClass >= VehicleClass.Tank)
                        soundEffect = SfxLibrary.Get(audioName);
                    if (soundEffect != null)
                        SoundEffect.Play(soundEffect);

					// Effect priority on a tank hit: the ability's blast effect, then a ricochet
					// for zero damage, then the destroyed effect for a final blow, then the
					// class-based hit. Example: a class value of 2 clamps to 1 and gives
					// "shell_hit_1".
					if (!string.IsNullOrEmpty(hitEffectName))
						Effects.Play(hitEffectName, dmg.mPosition, Quaternion.identity, 0.7f);
                    else if (dmg.mDamage == 0)
                        Effects.Play("UBRES_EFFECT_TH_RICOCHET", dmg.mPosition, Quaternion.FromToRotation(Vector3.forward, dmg.mDirection), 0.5f);
                    else if (dmg.mFinalBlow)
                        Effects.Play("tank_destroyed", dmg.mPosition, Quaternion.identity, 3.0f);
                    else
                        Effects.Play("shell_hit_" + Mathf.Clamp((short)dealer.tankData.mClass, 0, 1), dmg.mPosition, Quaternion.identity, 0.7f);
                }
                else // Ground or Others
                {
					// On ground hits the class value is clamped to 0..2 instead. Tank destroyers
					// use a terrain effect instead.
					if (!string.IsNullOrEmpty(hitEffectName))
						Effects.Play(hitEffectName, position, Quaternion.identity, 0.7f);
					else if (dealer.tankData.mClass != VehicleClass.TankDestroyer)
						Effects.Play("shell_hit_" + Mathf.Clamp((short)dealer.tankData.mClass, 0, 2), position, Quaternion.FromToRotation(Vector3.forward, wrongNormal), 0.7f);
                    else // HWCAT 같은 경우, 터뜨릴 필요가 있음.
                        Effects.Play("hit_terrain_1", position, Quaternion.identity, 1.0f);
                }
            }
		}
	}

    private void OnMsgSMGHit(BinaryReader br)
    {
    }

    /// <summary>
    /// Reads one damage-over-time entry. The damage is applied locally only when the local player
    /// is the dealer, but the Dot event fires for every entry, and its dealer may be null.
    /// </summary>
    private void    OnMsgDot(BinaryReader br)
    {
        DataStructure.ShellDamage   dmg = new DataStructure.ShellDamage();
        dmg.Read(br);
        dmg.mIsDot = true;

        Player  taker = Player.Get(dmg.mTakerId);
        Player  dealer = Player.Get(dmg.mDealerId);
        if (taker)
            dmg.mPosition = taker.transform.localPosition; // Originally set to taker position
        if (dealer && dealer.isLocalPlayer)
        {
            if (taker)
                taker.ProcessDamage(dmg);
        }

        Events.Invoke<Player, DataStructure.ShellDamage>(EventEnum.Dot, dealer, dmg);
    }

	private void	OnMsgMineUpdate(BinaryReader br)
	{
        short	mineID = br.ReadInt16();
        short	state = br.ReadInt16();
        Mine	mine = Mine.Get(mineID);
        if (mine != null)
            mine.SetState(state);
    }

    /// <summary>
    /// Join must add the player to Matchup.players before CheckPlayerLoader runs, because that
    /// method creates objects only for entries not yet in Player.map.
    /// </summary>
    private void OnMsgSpawn(BinaryReader br)
    {
        Matchup.Join(br);
		gameLoader.CheckPlayerLoader();
    }

    private void OnMsgMidGameSync(BinaryReader br)
    {
        Debug.Log("Mid Game Sync");
        short	PlayerCount = br.ReadInt16();
        for (int i = 0; i < PlayerCount; ++i)
        {
        }
    }

    /// <summary>
    /// The index and kind are read only when the player exists, and the rest of the message is
    /// handed to the player to decode.
    /// </summary>
    private void OnMsgAbilityTrigger(BinaryReader br)
    {
        short	playerId = br.ReadInt16();
        Player	player = Player.Get(playerId);
        if (player != null)
        {
            short	index = br.ReadInt16();
			short	abilityKind = br.ReadInt16();
            player.TriggerAbilityOnServer(index, abilityKind, br);
        }
    }

	/// <summary>
	/// The obtainable decodes its own payload from the reader.
	/// </summary>
	private void	OnMsgObtainableSync(BinaryReader br)
	{
		short			obtainableID = br.ReadInt16();
		Obtainable		obtainable = Obtainable.Get(obtainableID);
		if (obtainable)
			obtainable.Sync(br);
	}

	private void	OnMsgObtainableGrab(BinaryReader br)
	{
		short			obtainableID = br.ReadInt16();
		Obtainable		obtainable = Obtainable.Get(obtainableID);
		if (obtainable)
			obtainable.Grabbed(br);
	}

    /// <summary>
    /// Shows a notification panel only when both the staff and the skill ids resolve. A new panel
    /// is instantiated from Resources for every message.
    /// </summary>
    private void OnMsgPassiveActivation(BinaryReader br)
    {
        short selfStaffId = br.ReadInt16();
        short targetSkillId = br.ReadInt16();
        Debug.Log("Passive Activation " + selfStaffId);
        StaffTable.Data staff = StaffTable.Get(selfStaffId);
        if(staff == null)
            return;
        SkillTable.Data skill = SkillTable.Get(targetSkillId);
        if(skill == null)
            return;
        GameObject notifier = Instantiate(Resources.Load<GameObject>("Templates/Game/PassiveActivationNotifyPanel"));
        PassiveActivationNotifyPanel script = notifier.GetComponent<PassiveActivationNotifyPanel>();
        script.Setup(staff, skill);
    }

	// Additional
	private static GameObject	mShellTemplate = null;
	private static GameObject	mGrenadeTemplate = null;

	/// <summary>
	/// Loaded from Resources on first use and cached in a static field shared by all instances.
	/// </summary>
	private static GameObject	shellTemplate
	{
		get
		{
			if (mShellTemplate == null)
				mShellTemplate = Resources.Load("Templates/Game/Shell") as GameObject;
			return mShellTemplate;
		}
	}

	private static GameObject	grenadeTemplate
	{
		get
		{
			if (mGrenadeTemplate == null)
				mGrenadeTemplate = Resources.Load("Templates/Game/Grenade") as GameObject;
			return mGrenadeTemplate;
		}
	}

	private void	Start()
	{
		SubscribeAll();
	}

	/// <summary>
	/// Shot, hit and damage-over-time data have no subscription here because they arrive inside
	/// Snapshot messages.
	/// </summary>
	public void	SubscribeAll()
	{
		Servers.Forward.Subscribe(UserMessage.Snapshot, OnMsgSnapshot);
		Servers.Forward.Subscribe(UserMessage.Select, OnMsgSelect);
		Servers.Forward.Subscribe(UserMessage.Switch, OnMsgSwitch);
		Servers.Forward.Subscribe(UserMessage.Respawn, OnMsgRespawn);
		Servers.Forward.Subscribe(UserMessage.Spawn, OnMsgSpawn);
		Servers.Forward.Subscribe(UserMessage.MineUpdate, OnMsgMineUpdate);
		Servers.Forward.Subscribe(UserMessage.MidGameSync, OnMsgMidGameSync);
		Servers.Forward.Subscribe(UserMessage.AbilityTrigger, OnMsgAbilityTrigger);
		Servers.Forward.Subscribe(UserMessage.ObtainableSync, OnMsgObtainableSync);
		Servers.Forward.Subscribe(UserMessage.ObtainableGrab, OnMsgObtainableGrab);
        Servers.Forward.Subscribe(UserMessage.PassiveActivation, OnMsgPassiveActivation);
	}

	/// <summary>
	/// Restarts the timeout count without a snapshot.
	/// </summary>
	public void	SetInSync()
	{
		mOutOfSyncDuration = 0.0f;
	}

	/// <summary>
	/// Flags the pose for the next packet. Its rotation also becomes the base that
	/// SteerRotationRelative adds to.
	/// </summary>
	public static void Record(Vector3 position, float rotation)
	{
		mInput.mSyncPose = 1;
		mInput.mPosition = position;
		mInput.mRotation = rotation;
	}

	/// <summary>
	/// Example: a recorded rotation of 90 and a value of 15 give a steer target of 105. Nothing
	/// changes unless the controlled player is spawned and has substance.
	/// </summary>
	public static void SteerRotationRelative(float value)
	{
		Player	p = Player.controlled;
		if (p != null && p.hasSubstance && p.spawned)
		{
			float	rotation = mInput.mRotation;
			mInput.mSteerTarget = (rotation + value);
		}
	}

	public static void Throttle(float value)
	{
		mInput.mThrottle = value;
	}

	public static void Aim(float yaw, float pitch)
	{
		mInput.mYaw = yaw;
		mInput.mPitch = pitch;
	}

	/// <summary>
	/// Creates and sets up a shell for one shot. Gun shots take their type from the player's ammo
	/// entry, and ability shots take defaultType. MainGun and Piercing use the shell template,
	/// GrenadeLauncher uses the grenade template. It returns null when the weapon ability hides the
	/// default trail.
	/// </summary>
	public static Shell	DispatchShell(short shellID, Player player, short weaponIndex, AbilityBase ability, Vector3 position, Vector3 direction, float speed, WeaponType defaultType = WeaponType.MainGun)
	{
		WeaponType	type = WeaponType.MainGun;
		AbilityWeapon	weaponAbility = null;

		if (player)
		{
			if(weaponIndex >= 0) // If it's not an ability
			{
                AmmoTable.Data ammoData = player.weapons[(int)weaponIndex];
				if (ammoData != null)
					type = ammoData.mType;
				weaponAbility = player.GetWeaponAbility();
			}
			else
			{
				type = defaultType;
			}
		}

		GameObject	template = null;
		switch (type)
		{
		case WeaponType.MainGun:
		case WeaponType.Piercing:
			template = shellTemplate;
			break;
			
		case WeaponType.GrenadeLauncher:
			template = grenadeTemplate;
			break;
		}
		
		Shell	shell = null;

		if (weaponAbility == null || !weaponAbility.hideDefaultTrail)
		{
			if (ability != null)
			{
				// An ability can supply its own shell object. The template is instantiated only
				// when it returns none.
				shell = ability.ApplySpecialShellMovement();
			}
			if (shell == null)
				shell = (Instantiate(template) as GameObject).GetComponent<Shell>();

			short	abilityKind = 0;
			if (ability != null)
				abilityKind = ability.kind;

            // Heavy vehicles start the shell 6 direction-lengths ahead. Example: position (0,0,0)
            // and direction (0,0,1) spawn it at (0,0,6).
            float heavyLoad = 0.0f;         // Spawning position is adjusted by the type of tank
            if(player.tankData.mClass == VehicleClass.Heavy)
                heavyLoad = 6.0f;

			shell.Set(shellID, type, position + direction * heavyLoad, direction, speed, player, abilityKind);
			if (weaponAbility != null)
				weaponAbility.SetShell(shell);
		}

		return shell;
	}

	/// <summary>
	/// Returns false for the seven ability types checked below and true for null or any other
	/// ability. OnMsgShoot skips server shells for the local player when this is true.
	/// </summary>
	private static bool	IsAbilityWithClientTrail(AbilityBase ability)
	{
		if (ability == null)
			return true;

		if (ability is AbilityShotgun)
			return false;

		if (ability is AbilitySureHitMinor)
			return false;

        if (ability is AbilityTimedBomb)
            return false;

        if (ability is AbilitySlaughterZone)
            return false;

        if (ability is AbilityConeBarrage)
            return false;

        if (ability is AbilityDroneAttack)
            return false;

        if (ability is AbilityBind)
            return false;

		return true;
	}
}
