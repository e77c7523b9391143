/*
 * Represents one participant in a match and keeps a static registry of all players keyed by player
 * ID, from which the local player is found by matching account ID. Set registers the player and
 * subscribes it to game events. Switch records a chosen vehicle loadout, and Respawn then rebuilds
 * attributes, abilities, weapons and reload state from the latest loadout. Each frame, Update
 * advances reload progress, counts down how long enemies stay visible and clears per-frame mark
 * and outline flags. Fire, damage, kill and ailment events update HP, magazines and timed status
 * effects, all measured in game server time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

public class Player : MonoBehaviour {
	private int mPacketLost;
	/// <summary>
	/// Starts at -1, so the first stamp of 0 or more passes TimestampVerify.
	/// </summary>
	private int mTimestamp = -1;
	/// <summary>
	/// Seconds used in FireRPC: if the local player's predicted shot is older than this when the
	/// server echo arrives, reload progress is restarted from the echo.
	/// </summary>
	private const float slowConnectionThreshold = 0.2f;

	/// <summary>
	/// Filled by Set and emptied by OnDestroy; Set uses Add, so registering a second player with
	/// the same ID throws.
	/// </summary>
	private static Dictionary<short, Player> mPlayers = new Dictionary<short, Player>();
	/// <summary>
	/// Filled lazily by the controlled getter; it is only searched for while it is null.
	/// </summary>
	private static Player mControlled = null;

	private short mPlayerID;
	private DataStructure.GamePlayer mGeneralInfo;
	private DataStructure.PlayerAttributes mAttributes;
	private AttributeModifier mAttributeModifier;
	private List<AbilityBase> mAbilities = new List<AbilityBase>();
	private GameObject mModel;
	[NonSerialized] private OutlineRenderer.Object mOutline;
	/// <summary>
	/// Two weapon slots, indexed 0 and 1; Respawn fills slot 0 from the tank table.
	/// </summary>
	private AmmoTable.Data[] mWeapons = new AmmoTable.Data[2];
	private Tank mTank;
	private bool mIsGrounded;
	private TankTable.Data mTankData;
	
	private short mNumRespawns;
	/// <summary>
	/// Gets one entry per Switch call, repeats included; HasVehicleAvailable stops offering
	/// vehicles once it holds three.
	/// </summary>
	private List<short> mVehiclePicks = new List<short>();
	/// <summary>
	/// The last entry is the current loadout; Respawn and LoadAttributes read it, so at least one
	/// Switch must come before Respawn.
	/// </summary>
	private List<DataStructure.VehicleLoadout> mVehicleLoadouts = new List<DataStructure.VehicleLoadout>();
	private short mCurrentVehicleKind;
	private short mCurrentExteriorKind;

	/// <summary>
	/// Maps a dealer's player ID to the server time of that dealer's latest positive, non-teammate
	/// damage; ProcessDamage uses it to grant eliminations on a final blow.
	/// </summary>
	private Dictionary<short, float> mDamageRecords = new Dictionary<short, float>();

	private List<AilmentEffect> mAilments = new List<AilmentEffect>();
	/// <summary>
	/// ApplyAilment keeps at most one entry per type; expired entries stay in the list until
	/// Respawn clears it, and mEndTime is in game server seconds.
	/// </summary>
	private class AilmentEffect {
		public AilmentType mType;
		public float mEndTime;
	}
	
	public static Dictionary<short, Player> map {
		get { return mPlayers; }
	}
	
	public static Player Get(short id) {
		Player ret = null;
		mPlayers.TryGetValue(id, out ret);
		return ret;
	}
	
	/// <summary>
	/// Scans every registered player for the local account ID; if several match, the last one
	/// enumerated wins. While none matches, it returns null and searches again on the next call.
	/// </summary>
	public static Player controlled {
		get {
			if (mControlled == null) {
				foreach (Player player in mPlayers.Values) {
					if (player.mGeneralInfo.mAccountID == LocalAccount.Data.mAccountID) {
						mControlled = player;
					}
				}
			}
			return mControlled;
		}
	}
	
	public static DataStructure.PlayerAttributes localAttributes {
		get {
			if (controlled != null) {
				return controlled.mAttributes;
			}
			return null;
		}
	}
	
	public int timestamp {
		get { return mTimestamp; }
	}
	
	public int packetLost {
		get { return mPacketLost; }
	}
	
	public bool isLocalPlayer {
		get { return this == controlled; }
	}
	
	public bool isEnemy {
		// False while no local player is registered, so nothing counts as an enemy before then.
		get { return controlled != null && mGeneralInfo.mTeam != controlled.mGeneralInfo.mTeam; }
	}

	public short playerID {
		get { return mPlayerID; }
	}
	
	public DataStructure.GamePlayer generalInfo {
		get { return mGeneralInfo; }
	}
	
	public DataStructure.PlayerAttributes attributes {
		get { return mAttributes; }
	}
	
	public AttributeModifier modifier {
		get { return mAttributeModifier; }
	}
	
	/// <summary>
	/// The old outline is removed before a new one is added, so a model never carries two outlines.
	/// The local player gets none; others get one colour for the local player's team and another
	/// for the rest. Non-local players read controlled here, so the local player must already be
	/// registered.
	/// </summary>
	public GameObject model {
		get { return mModel; }
		set {
			mModel = value;
			if (mOutline != null)
				OutlineRenderer.Remove(mOutline);
			mOutline = null;
			if (mModel != null && !isLocalPlayer) {
				if (mGeneralInfo.mTeam == controlled.generalInfo.mTeam)
					mOutline = OutlineRenderer.Add(mModel.transform, new Color(0.12f, 0.7f, 0.3f, 1.0f));
				else
					mOutline = OutlineRenderer.Add(mModel.transform, new Color(1.0f, 0.05f, 0.01f, 1.0f));
			}
		}
	}
	
	public OutlineRenderer.Object outline {
		get { return mOutline; }
	}

	public Tank tank {
		get { return mTank; }
	}
	
	public bool isGrounded {
		get { return mIsGrounded; }
	}
	
	public TankTable.Data tankData {
		get { return mTankData; }
	}

	public AmmoTable.Data[] weapons {
		get { return mWeapons; }
	}

	/// <summary>
	/// Null until the first Switch; the most recently switched loadout wins.
	/// </summary>
	public DataStructure.VehicleLoadout currentLoadout {
		get {
			if (mVehicleLoadouts.Count > 0)
				return mVehicleLoadouts[mVehicleLoadouts.Count - 1];
			return null;
		}
	}

	public short numRespawns {
		get { return mNumRespawns; }
	}

	public short currentVehicleKind {
		get { return mCurrentVehicleKind; }
	}

	public short currentExteriorKind {
		get { return mCurrentExteriorKind; }
	}
	
	public short lastVehicleKind {
		// Reflects the latest Switch, which may not have been applied yet; currentVehicleKind
		// changes only on Respawn.
		get { return currentLoadout != null ? currentLoadout.mVehicleKind : (short)0; }
	}
	
	public short lastExteriorKind {
		get { return currentLoadout != null ? currentLoadout.mExteriorKind : (short)0; }
	}
	
	/// <summary>
	/// True with zero or one recorded picks.
	/// </summary>
	public bool atFirstVehicle {
		get { return mVehiclePicks.Count <= 1; }
	}

	private Transform mCachedTransform;
	public Transform cachedTransform {
		get {
			// Unity's bool conversion also treats a destroyed Transform as missing, so the cache
			// is refilled in that case.
			if (!mCachedTransform)
				mCachedTransform = transform;
			return mCachedTransform;
		}
	}

	private int mHP;
	private int mShield;
	private bool mAlive;
	private bool mSpawned;
	private bool mHasSubstance;
	private float mSpawnTime;
	private float mVisibility;
	private bool mForceInvisible;
	private bool mForceInvisibleAll;
	private bool mReachableByLocalPlayer;
	private int mKills;
	
	public int hp {
		get { return mHP; }
	}

	public int shield {
		get { return mShield; }
	}
	
	public bool alive {
		get { return mAlive; }
	}

	public bool spawned {
		get { return mSpawned; }
		// Recording the spawn time here makes lifetime measure real time since the last Snap,
		// which sets this to true.
		set {
			mSpawned = value;
			if (mSpawned)
				mSpawnTime = RealTime.time;
		}
	}
	
	public bool hasSubstance {
		get { return mHasSubstance; }
	}

	public float lifetime {
		get { return RealTime.time - mSpawnTime; }
	}
	
	public string playerName {
		get {
			// Account ID 0 marks a bot, whose name comes from BotName by player ID instead of from
			// generalInfo.
			if (generalInfo.mAccountID == 0)
				return BotName.Get(playerID);
			return generalInfo.mName;
		}
	}
	
	public bool visibleByLocalPlayer {
		// Visible while the timer is positive and the player is not hidden from everyone;
		// forceInvisible hides the player only from the other team.
		get { return mVisibility > 0.0f && !mForceInvisibleAll && (!mForceInvisible || generalInfo.mTeam == controlled.generalInfo.mTeam); }
		set {
			if (value) {
				// Gives three seconds of visibility that Update counts down; with no refresh, an
				// enemy model is hidden once the timer drops below zero.
				mVisibility = 3.0f;
				// Only reactivates a model that has spawned and is not hidden from everyone.
				if (mModel != null && !mModel.activeSelf && spawned && !mForceInvisibleAll) {
					if (!mForceInvisible || generalInfo.mTeam == controlled.generalInfo.mTeam)
						mModel.SetActive(true);
				}
			} else {
				// -1 makes the next Update on a non-local player hide an enemy model at once.
				mVisibility = -1.0f;
			}
		}
	}

	/// <summary>
	/// Takes effect only on non-local players; setting it hides an enemy model at once, and
	/// clearing it reactivates the model only if the visibility timer is still running.
	/// </summary>
	public bool forceInvisible {
		set {
			mForceInvisible = value;
			if (!isLocalPlayer) {
				if (value) {
					if (mModel != null && generalInfo.mTeam != controlled.generalInfo.mTeam)
						mModel.SetActive(false);
				} else if (mModel != null && !mModel.activeSelf && spawned && mVisibility > 0.0f && !mForceInvisibleAll) {
					mModel.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// Goes straight to Tank.SetVisible, so Set must have run to find the Tank component first.
	/// </summary>
	public bool forceInvisibleAll {
		set {
			mForceInvisibleAll = value;
			if (value)
				tank.SetVisible(false);
			else
				tank.SetVisible(true);
		}
	}
	
	public bool reachableByLocalPlayer {
		get { return mReachableByLocalPlayer; }
		set { mReachableByLocalPlayer = value; }
	}

	public int kills {
		get { return mKills; }
	}
	
	/// <summary>
	/// -1 means no override; ReloadTime uses an entry only when it is above zero.
	/// </summary>
	private float[] mOverridenReloadTime = new float[] { -1.0f, -1.0f };
	/// <summary>
	/// Per slot progress of loading the next round, from 0 to 1; UpdateReloading writes 1.01 once a
	/// load completes.
	/// </summary>
	private float[] mReloadRatio = new float[2];
	private int[] mMagazineSize = new int[2];
	private int[] mMagazineActive = new int[2];
	private float[] mLastShotTime = new float[2];
	private bool[] mLongReload = new bool[2];

	public float[] reloadRatio {
		get { return mReloadRatio; }
	}

	public int[] magazine {
		get { return mMagazineActive; }
	}
	
	public int[] magazineSize {
		get { return mMagazineSize; }
	}
	
	public float[] lastShotTime {
		get { return mLastShotTime; }
	}
	
	public bool[] longReload {
		get { return mLongReload; }
	}
	
	private float mLastHitTakenTime = 0.0f;
	private const float eliminationValidDuration = 10.0f;
	private const float visibleDuration = 3.0f;

	private bool mMarked = false;
	/// <summary>
	/// Worked out at most once per frame, since Update sets mMarkStatusFramed again. Teammates of
	/// the local player are always marked; enemies stay marked for three seconds after their last
	/// hit, e.g. hit at 100.0, still marked at 102.5, not at 103.0.
	/// </summary>
	public bool marked {
		get {
			if (mMarkStatusFramed) {
				if (controlled.mGeneralInfo.mTeam == mGeneralInfo.mTeam)
					mMarked = true;
				else
					mMarked = Timer.gameServerTime - mLastHitTakenTime < visibleDuration;

				mMarkStatusFramed = false;
			}
			return mMarked;
		}
	}
	
	private bool mMarkStatusFramed = true;
	/// <summary>
	/// Seconds until a slot may fire again; UpdateReloading counts it down and adds no reload
	/// progress while it is above zero.
	/// </summary>
	private float[] mWeaponDownTime = new[] {-1.0f, -1.0f};
	public const float respawnDuration = 10.0f;
	private const float UltimateLegacyConversion = 0.0f;

	private void OnDestroy() {
		mPlayers.Remove(mPlayerID);
	}
	
	private void Update() {
		UpdateReloading();
		
		// The visibility timer runs only for other players, since the local player never hides its
		// own model.
		if (!isLocalPlayer) {
			mVisibility -= RealTime.deltaTime;
			// Only enemy models are hidden; teammates stay visible when their timer runs out.
			if (mVisibility < 0.0f || mForceInvisible) {
				if (mModel != null && mModel.activeSelf && generalInfo.mTeam != controlled.generalInfo.mTeam) {
					mModel.SetActive(false);
				}
			}
		}
		if (mOutline != null) {
			// Cleared every frame, so the outline stays off unless something sets it again within
			// the frame.
			mOutline.mEffective = false;
		}
		mMarkStatusFramed = true;
	}
	
	/// <summary>
	/// Accepts only strictly newer stamps, e.g. 5, 5, 4, 6 give true, false, false, true.
	/// </summary>
	public bool TimestampVerify(int stamp) {
		if (stamp > mTimestamp) {
			mTimestamp = stamp;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only records the choice; the vehicle is applied on the next Respawn.
	/// </summary>
	public void Switch(DataStructure.VehicleLoadout loadout) {
		mVehicleLoadouts.Add(loadout);
		mVehiclePicks.Add(loadout.mVehicleKind);
		Events.Invoke<Player, short, short>(EventEnum.SwitchVehicle, this, currentLoadout.mVehicleKind, currentLoadout.mExteriorKind);
	}
	
	/// <summary>
	/// Needs a loadout from Switch and a registered local player. The player stays unspawned until
	/// Snap.
	/// </summary>
	public void Respawn() {
		spawned = false;
		mAlive = true;
		mForceInvisible = false;
		if (generalInfo.mTeam != controlled.generalInfo.mTeam)
			visibleByLocalPlayer = false;
		// When the local player respawns, every player on the other team loses visibility.
		if (isLocalPlayer) {
			foreach (Player player in map.Values) {
				if (player.generalInfo.mTeam != generalInfo.mTeam) {
					player.visibleByLocalPlayer = false;
				}
			}
		}

		DataStructure.VehicleLoadout loadout = currentLoadout;
		mCurrentVehicleKind = loadout.mVehicleKind;		
		mCurrentExteriorKind = loadout.mExteriorKind;
		mNumRespawns++;

		// The model swap runs as a queued coroutine, while mHasSubstance is set at once.
		Coroutines.Append(gameObject, GameLoader.SwitchVehicleModelForPlayer(gameObject, this, mCurrentVehicleKind, mCurrentExteriorKind), "Switch", 1);
		mHasSubstance = true;
		
		// Reset tank's specification
		mTankData = TankTable.Get(mCurrentVehicleKind);
		mWeapons[0] = AmmoTable.Get(mTankData.mAmmo);
		mForceInvisible = false;
		
		// Order matters: the attributes reset the modifier before ResetAbilities reads mastery
		// abilities from it, the reticle depends on the new abilities and on weapon slot 0, and
		// reloading reads the new weapons.
		LoadAttributes();
		ResetAbilities();
		if (isLocalPlayer)
			SetupReticle();
		ResetReloading();
		
		mAilments.Clear();
		
		if (isLocalPlayer) {
			CameraController.focus = transform;
		}
		if (isLocalPlayer && GameFlow.serverState == GameFlow.ServerState.Playing) {
			CameraController.interpolatePosition = false;
			if (Defines.EnablePostProcess)
				GrayscaleImage.Unapply();
			else
				Camera.main.GetComponent<GrayscaleEffect>().enabled = false;
			SetSpottedAtServer(false);
			
			foreach (Player enemy in map.Values) {
				if (enemy.isEnemy) {
					enemy.mVisibility = -1.0f;
				}
			}
		}
		
		// Leaves the respawned player hidden from the other team until something marks it visible
		// again.
		mVisibility = -1.0f;
		Events.Invoke(EventEnum.Respawn, this);
	}
	
	public void Snap() {
		spawned = true;
		
		// Shows the model only if the visibility rules already allow it.
		if (visibleByLocalPlayer && mModel && !mModel.activeSelf) {
			mModel.SetActive(true);
		}
		
		Events.Invoke(EventEnum.Snap, this);
	}
	
	/// <summary>
	/// Must run once before other use: it registers the ID (a duplicate throws), creates the
	/// AttributeModifier and subscribes the handlers.
	/// </summary>
	public void Set(short playerID, DataStructure.GamePlayer data) {
		mPlayerID = playerID;
		mGeneralInfo = data;
		// Uses the preset attributes object itself, so later LoadAttributes writes change the
		// preset.
		if (data.mPreset != null)
			mAttributes = data.mPreset;
		else
			mAttributes = new DataStructure.PlayerAttributes();
		mAttributeModifier = gameObject.AddComponent<AttributeModifier>();
		mAttributeModifier.Setup(this);
        mPlayers.Add(mPlayerID, this);

		mTank = GetComponent<Tank>();

		Events.Subscribe(EventEnum.Kickoff, OnKickoff);
		Events.Subscribe<Synchronizer.Firing>(EventEnum.Fire, OnFire);
		Events.Subscribe<Player, Player>(EventEnum.Kill, OnKill);
		Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.HitTaken, OnHitTaken);
        Events.Subscribe(EventEnum.ServerTick, OnServerTick);
	}

	/// <summary>
	/// Copies the base stats from the tank table and the mass from the appearance table, then runs
	/// only max HP through the modifier. HP is refilled to the modified maximum and the shield is
	/// set to 0.
	/// </summary>
	private void LoadAttributes() {
		// Add vehicle's own attributes
		DataStructure.VehicleLoadout loadout = mVehicleLoadouts[mVehicleLoadouts.Count - 1];
		TankTable.Data tankData = TankTable.Get(loadout.mVehicleKind);
		AppearanceTable.Data skinData = AppearanceTable.GetByTankKind(loadout.mVehicleKind, loadout.mExteriorKind);
		
		mAttributes.mMaxHP = tankData.mMaxHP;
		mAttributes.mRange = tankData.mRange;
		mAttributes.mViewRange = tankData.mViewRange;
		mAttributes.mMass = skinData.mMass;
		mAttributes.mMaxForwardSpeed = tankData.mMaxForwardSpeed;
		mAttributes.mMaxBackwardSpeed = tankData.mMaxBackwardSpeed;
		mAttributes.mAcceleration = tankData.mAcceleration;
		mAttributes.mSpeedLostRotation = tankData.mSpeedLostRotation;
		mAttributes.mPowerTransferRate = tankData.mPowerTransferRate;
		mAttributes.mPowerTransferRateBack = tankData.mPowerTransferRateBack;
		mAttributes.mAngularPower = tankData.mMaxAngularSpeed;
		mAttributes.mYawConstraint = tankData.mYawConstraint;
		mAttributes.mPitchConstraintLower = tankData.mPitchConstraintLower;
		mAttributes.mPitchConstraintHigher = tankData.mPitchConstraintHigher;
		mAttributes.mTurretYawSpeed = tankData.mTurretYawSpeed;
		mAttributes.mCannonPitchSpeed = tankData.mCannonPitchSpeed;
		mAttributes.mScopeFov = tankData.mScopeFov;
		
		// Six armor values are copied by index.
		for (int i = 0; i < 6; ++i) {
			mAttributes.mArmor[i] = tankData.mArmor[i];
		}
		
		// Apply bonuses to vehicles
		mAttributeModifier.Reset();
		mAttributes.mMaxHP = mAttributeModifier.ModifyAttribute(AugmentType.Hitpoint, mAttributes.mMaxHP);
		
		mHP = mAttributes.mMaxHP;
		mShield = 0;
	}
	
	public void AddAbility(AbilityBase ability) {
		mAbilities.Add(ability);
    }
	
	/// <summary>
	/// Takes the ability out of the list first, then releases its UI for the local player,
	/// deactivates it and destroys the component.
	/// </summary>
	public void RemoveAbility(AbilityBase ability) {
		mAbilities.Remove(ability);
        if (isLocalPlayer) ability.ReleaseUI();
		ability.Deactivate();
		DestroyImmediate(ability);
		AbilityControl.DeactivateUnpossessed();
	}
	
	/// <summary>
	/// Returns the first ability of that kind, or null.
	/// </summary>
	public AbilityBase GetAbility(short abilityKind) {
		foreach (AbilityBase ability in mAbilities) {
			if (ability.kind == abilityKind)
				return ability;
		}
		return null;
	}
	
	public AbilityUltimate GetUltimate() {
		foreach (AbilityBase ability in mAbilities) {
            AbilityUltimate ultimate = ability as AbilityUltimate;
            if (ultimate != null)
                return ultimate;
		}
        return null;
	}

	public AbilityWeapon GetWeaponAbility() {
		foreach	(AbilityBase ability in mAbilities) {
			AbilityWeapon wability = ability as AbilityWeapon;
			if (wability != null)
				return wability;
		}
		return null;
	}
	
	public void TriggerAbilityOnServer(short abilityKind, short abilityVariant, BinaryReader br) {
		foreach (AbilityBase ability in mAbilities) {
			// && binds tighter than ||: a negative variant matches a tank ability of the kind, any
			// other variant must match exactly. E.g. kind 5 with variant -1 triggers the first
			// tank ability of kind 5. Only the first match runs.
			if (ability.kind == abilityKind && (abilityVariant < 0 && ability.isTankAbility || ability.variant == abilityVariant)) {
				ability.TriggerRPC(br);
				break;
			}
		}
	}

	/// <summary>
	/// Rebuilds every ability in order: release old UI, destroy the old abilities while keeping the
	/// ultimate's derived cooldown, then load character, staff-slot, skill tree and mastery
	/// abilities, and finally pre-activate them all.
	/// </summary>
	private void ResetAbilities() {
		DataStructure.VehicleLoadout loadout = currentLoadout;

        if (isLocalPlayer) {
            foreach (AbilityBase ability in mAbilities) {
                ability.ReleaseUI();
            }
        }

		float ultimateLegacyCoolTime = 0.0f;
		
		// Abilities are destroyed while iterating, which is allowed because the list is only
		// cleared after the loop.
		foreach (AbilityBase ability in mAbilities) {
			AbilityUltimate ultimate = ability as AbilityUltimate;
			if (ultimate) {
				ultimateLegacyCoolTime = ultimate.GetCooldownLegacy() * UltimateLegacyConversion;
			}
			DestroyImmediate(ability);
		}
		mAbilities.Clear();

		TankTable.Data tankData = TankTable.Get(loadout.mVehicleKind);
		{
			// Find character specific ability, search from tanktable
			UnityEngine.Object charPrefab = ABM.Load<TextAsset>("characters", tankData.mNameKey);
			// Character abilities load only when a "characters" text asset exists for the tank's
			// name key.
			if (charPrefab != null) {
				List<AbilityBase> abilities = AbilityBase.LoadCharacter(tankData, gameObject, this);
				foreach (AbilityBase ability in abilities) {
					AddAbility(ability);
					ability.SetTank(tankData);
				}
			}
		}
		
		// Load all the abilities and set their levels
		for (int i = 0; i < Defines.NumStaffSlots; ++i) {
			StaffTable.Data staffData = StaffTable.Get(loadout.mStaffKind[i]);
			// A slot with no staff or no skill entry is skipped; the staff level comes from the
			// loadout, while the skill level is fixed at 1.
			if (staffData == null) continue;
			
			SkillTable.Data skillData = SkillTable.Get(loadout.mStaffSkillKind[i]);
			if (skillData == null) continue;
			
			AbilityBase staffAbility = AbilityBase.TryLoadEquipable(skillData.mAbility, skillData.mAbilityVariant, gameObject, this);
			if (staffAbility != null) {
				AddAbility(staffAbility);
				staffAbility.SetTank(tankData);
				staffAbility.SetStaff(staffData, loadout.mStaffLevel[i]);
				staffAbility.SetSkill(skillData, 1);
			}
		}
		
		for (int i = 0; i < Defines.MaxSkilltreeActive; ++i) {
			short kind = generalInfo.mSkilltree[i];
			// Kind 0 marks an empty skill tree slot.
			if (kind == 0)
				continue;
			
			SkilltreeTable.Data skilltreeData = SkilltreeTable.Get(kind);
			SkillTable.Data skillData = SkillTable.Get(skilltreeData.mSkillKind);
			if (skillData == null) continue;
			
			// A skill tree ability loads only if it fits all classes or the tank's own class.
			if (skilltreeData.mApplicableClass == (short)TankTable.GeneralClass.All || skilltreeData.mApplicableClass == (short)tankData.mClass) {
				AbilityBase skilltreeAbility = AbilityBase.TryLoadEquipable(skillData.mAbility, skillData.mAbilityVariant, gameObject, this);
				if (skilltreeAbility != null) {
					AddAbility(skilltreeAbility);
					skilltreeAbility.SetTank(tankData);
					skilltreeAbility.SetSkill(skillData, generalInfo.mSkilltreeLevel[i]);
				}
			}
		}
		
		{
			List<short> masterySkilltree = mAttributeModifier.GetMasteryAbilityList();
			foreach (short skillKind in masterySkilltree) {
				SkillTable.Data skillData = SkillTable.Get(skillKind);
				if (skillData == null) continue;
				
				AbilityBase skilltreeAbility = AbilityBase.TryLoadEquipable(skillData.mAbility, skillData.mAbilityVariant, gameObject, this);
				if (skilltreeAbility != null) {
					AddAbility(skilltreeAbility);
					skilltreeAbility.SetTank(tankData);
					// Mastery abilities always load at skill level 1.
					skilltreeAbility.SetSkill(skillData, 1);
				}
			}

			foreach (AbilityBase ability in mAbilities) {
				AbilityUltimate ultimate = ability as AbilityUltimate;
				if (ultimate) {
					ultimate.SetCooldownDerived(ultimateLegacyCoolTime);
				}
				ability.PreActivate();
			}
			if (isLocalPlayer)
				AbilityControl.DeactivateUnpossessed();
		}
	}
	
	private void SetupReticle() {
        GameObject reticle = null;
        // Picks a reticle by the first matching ability kind in this order, otherwise by magazine
        // size: 30 rounds gives the machine gun reticle, 15 gives the default.
        if (GetAbility(1004) != null) {
            reticle = Instantiate(Resources.Load("Templates/Game/Reticles/WithCharge")) as GameObject;
        } else if (GetAbility(1007) != null) {
            reticle = Instantiate(Resources.Load("Templates/Game/Reticles/ParticleCannon")) as GameObject;
        } else if (GetAbility(1008) != null) {
            reticle = Instantiate(Resources.Load("Templates/Game/Reticles/Flamethrower")) as GameObject;
        } else if (mWeapons[0].mAmmoPerMagazine > 15) {
            reticle = Instantiate(Resources.Load("Templates/Game/Reticles/MachineGun")) as GameObject;
        } else {
            reticle = Instantiate(Resources.Load("Templates/Game/Reticles/Default")) as GameObject;
        }

        if (reticle != null) {
        }
	}
	
	public void SetHP(int hp, int shield) {
		// A negative delta is damage; e.g. max HP 1000 going from 800 to 650 gives a ratio of 0.15
		// for the spread.
		int deltaHP = hp - mHP;
		if (deltaHP < 0 && isLocalPlayer) {
			float damageRatio = -(float)deltaHP / (float)mAttributes.mMaxHP;
			Spreading.SetHitTaken(damageRatio);
		}
		mHP = hp;
		mShield = shield;
		// Death is handled only on the change from alive to dead, so later HP updates at or below
		// zero do not raise Death again.
		if (hp <= 0 && mAlive) {
			mAlive = false;

            if (isLocalPlayer) {
                GameHandles.Hide(0);
				CameraController.zoomed = false;

				if (Matchup.inGame) {
					if (Defines.EnablePostProcess)
						GrayscaleImage.Apply(0.75f);
					else
						NGUITools.AddMissingComponent<GrayscaleEffect>(Camera.main.gameObject).enabled = true;
				}
			}

			foreach (AbilityBase ability in mAbilities) {
				ability.Deactivate();
			}

			// Zeroing the last hit time makes a dead enemy unmarked, since the server time is by
			// then more than three seconds past it.
			mLastHitTakenTime = 0.0f;

			if (mOutline != null) {
				mOutline.mEffective = false;
			}
			Events.Invoke(EventEnum.Death, this);
		}
    }
	
	/// <summary>
	/// At most three picks; otherwise true if any deployable tank the player owns has not been
	/// picked yet.
	/// </summary>
	public bool HasVehicleAvailable() {
		if (mVehiclePicks.Count >= 3)
			return false;
		
		foreach (TankTable.Data tankData in TankTable.deployables) {
			if (Array.IndexOf(mGeneralInfo.mVehicle, tankData.mKind) >= 0) {
				if (!mVehiclePicks.Contains(tankData.mKind))
					return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Checks only earlier picks, not ownership or the three-pick limit.
	/// </summary>
	public bool VehicleAvailable(short kind) {
		return !mVehiclePicks.Contains(kind);
	}
	
	/// <summary>
	/// Teams are 1 and 2, so a team 1 player gets the team 2 mask; a team number outside that range
	/// gets both masks.
	/// </summary>
	public int OpponentLayerMask() {
		int mask = 0;
		for (int teamID = 1; teamID <= 2; ++teamID) {
			if (mGeneralInfo.mTeam != teamID)
				mask |= Layers.GetTeamLayerMask(teamID);
		}
		return mask;
	}
	
	public int AllyLayerMask() {
		return Layers.GetTeamLayerMask(mGeneralInfo.mTeam);
	}
	
	/// <summary>
	/// Both team layers plus terrain and bit 1, which is Unity's layer 0.
	/// </summary>
	public static int CollisionLayerMask() {
		int mask = 0;
		for (int teamID = 1; teamID <= 2; ++teamID) {
			mask |= Layers.GetTeamLayerMask(teamID);
		}
		mask |= Layers.terrainLayerMask;
		mask |= 1;
		return mask;
	}
	
	public static int MapLayerMask() {
		int mask = 0;
		mask |= Layers.terrainLayerMask;
		mask |= 1;
		return mask;
	}
	
	public int LivingEnemies() {
		int result = 0;
		foreach (Player player in map.Values) {
			if (player.mGeneralInfo.mTeam != mGeneralInfo.mTeam && player.alive)
				++result;
		}
		return result;
	}
	
	private void OnKickoff() {
		SetSpottedAtServer(false);
	}
	
	/// <summary>
	/// Every player receives each Fire event and handles only its own.
	/// </summary>
	private void OnFire(Synchronizer.Firing firing) {
		if (firing.mPlayer == this)
			FireRPC(firing);
	}
	
	private void OnHitTaken(Player player, DataStructure.ShellDamage damage) {
		if (player == this) {
			mLastHitTakenTime = (float)Timer.gameServerTime;
	
			// Floating damage numbers show only for hits dealt by the local player.
			if (damage.mDealerId == controlled.playerID) {
				FloatDisplay.DisplayDamage(this, damage);
			}
		
			if (player.isLocalPlayer) {
				// Hit indication is throttled: the same dealer is ignored for 1.8 seconds, while a
				// new dealer always shows.
				if (damage.mDealerId != mLastHitIndicationFromPlayer || Time.unscaledTime - mLastHitIndicationTime > hitIndicationInterval) {
					mLastHitIndicationFromPlayer = damage.mDealerId;
					mLastHitIndicationTime = Time.unscaledTime;

					// The camera shakes only when a hit takes more than 10% of max HP, e.g. over
					// 100 with max HP 1000.
					if (damage.mDamage > (int)(mAttributes.mMaxHP * 0.1f))
						CameraAnimation.Hit();
					HitIndicator.from = damage;
				}
			}
		}
	}
	
	private short mLastHitIndicationFromPlayer = -1;
	private float mLastHitIndicationTime = 0;
	private const float hitIndicationInterval = 1.8f;

	private void OnKill(Player dealer, Player taker) {
		if (dealer == this)
			++mKills;
		
		// Only the local player's own death starts the death camera.
		if (taker == this && isLocalPlayer) {
			Coroutines.Append(gameObject, DeathCamera(dealer), "DeathCamera", 0);
		}
	}
	
	private IEnumerable DeathCamera(Player killer) {
		// Waits 1.6 s, moves to the killer with interpolation for 0.5 s, holds 6.5 s, then
		// returns; nothing moves if the match has ended by the first wait.
		yield return CoroutineUtils.Wait(1.6f);
		if (GameFlow.serverState != GameFlow.ServerState.Ended) {
			CameraController.interpolatePosition = true;
			CameraController.focus = killer.transform;
			yield return CoroutineUtils.Wait(0.5f);
			CameraController.interpolatePosition = false;
			yield return CoroutineUtils.Wait(6.5f);
			CameraController.focus = transform;
		}
	}

    private void OnServerTick() {
        if (isLocalPlayer) {
		}
	}
	
	public void SetSpottedAtServer(bool value) {}
	public void SyncSpottedWithServer() {}
	public void BlockSpotStatus(bool value) {}
	
	public float penetration {
		get {
			// Uses slot 0's ammo penetration after modifiers.
			return modifier.ModifyAttribute(AugmentType.Penetration, weapons[0].mPenetration);
		}
	}
	
	private void UpdateReloading() {
		// Reloading advances only while the match is playing and this player is alive.
		if (GameFlow.serverState != GameFlow.ServerState.Playing)
			return;
	    if (!mAlive) {
			return;
		}

	    for (int i = 0; i < 2; ++i) {
			mWeaponDownTime[i] -= RealTime.deltaTime;
			
			// Reload progress waits for the down time after a shot to run out, and a slot with no
			// weapon is skipped.
			if (mWeaponDownTime[i] <= 0.0f && mWeapons[i] != null) {
				float reloadTime = ReloadTime(i);
				// Progress is stored as a ratio and turned back into seconds, so a change in
				// reload time keeps the ratio rather than the seconds; e.g. 0.5 of 2.08 s is 1.04
				// s.
				float elapsed = mReloadRatio[i] * reloadTime;
				if (elapsed < reloadTime) {
					// Malfunctioning freezes the progress without resetting it.
					if (!HasAilment(AilmentType.Malfunctioning)) {
						elapsed += RealTime.deltaTime;
						mReloadRatio[i] = elapsed / reloadTime;
					}
				} else {
					// Completion adds one round; if the magazine is still not full the ratio
					// restarts at 0, so rounds load one per reload time. 1.01 keeps the next
					// frames in this branch.
					mReloadRatio[i] = 1.01f;
					if (mMagazineActive[i] < mMagazineSize[i]) {
						mMagazineActive[i] = Mathf.Min(mMagazineActive[i] + 1, mMagazineSize[i]);
						
						Events.Invoke(EventEnum.ReloadComplete, this);
					
						if (mMagazineActive[i] == mMagazineSize[i]) {
							if (isLocalPlayer && mTankData != null && mTankData.mClass != VehicleClass.TankDestroyer) {
                                SoundEffect.Play(SfxLibrary.Get("weapon_reload"));
							}
						} else {
							mReloadRatio[i] = 0.0f;
						}
					}
				}
			}
		}
	}
	
	private void ResetReloading() {
		for (int i = 0; i < 2; ++i) {
			mReloadRatio[i] = 0.0f;
			if (mWeapons[i] != null) {
				mMagazineSize[i] = mWeapons[i].mAmmoPerMagazine;
				// The magazine starts empty after a reset and fills round by round; the first load
				// waits one fire interval. A reload over 1.1 s is flagged as long.
				mWeaponDownTime[i] = mWeapons[i].mFireInterval;
				mLongReload[i] = mWeapons[i].mReloadTime > 1.1f;
			}
			mMagazineActive[i] = 0;
		}
	}
	
	/// <summary>
	/// An override is used as is; otherwise the modified time is raised to at least 0.1 s. Both get
	/// 0.08 s added, e.g. 3.0 modified to 2.7 gives 2.78, and 0.05 gives 0.18.
	/// </summary>
	public float ReloadTime(int weaponIndex) {
		if (mOverridenReloadTime[weaponIndex] > 0.0f) {
			return mOverridenReloadTime[weaponIndex] + 0.08f;
		}
		return Mathf.Max(modifier.ModifyAttribute(AugmentType.ReloadTime, mWeapons[weaponIndex].mReloadTime), 0.1f) + 0.08f;
	}
	
	public bool WeaponInDowntime(int weaponIndex) {
		return mWeaponDownTime[weaponIndex] > 0.0f;
	}
	
	/// <summary>
	/// Client-side prediction of a shot: a full magazine's ratio is 1.01 and must restart at 0, and
	/// the down time is at least 0.1 s plus 0.03.
	/// </summary>
	public void FireOnClient(int weaponIndex) {
		if (mMagazineActive[weaponIndex] == mMagazineSize[weaponIndex]) {
			mReloadRatio[weaponIndex] = 0.0f;
		}
		mLastShotTime[weaponIndex] = (float)Timer.gameServerTime;
		mMagazineActive[weaponIndex]--;
		mWeaponDownTime[weaponIndex] = Mathf.Max(weapons[weaponIndex].mFireInterval, 0.1f) + 0.03f;
		PlayFireEffect((int)mTankData.mClass);
	}
	
	private void FireRPC(Synchronizer.Firing firing) {
		if (isLocalPlayer) {
			if (!firing.mIsAbility) {
				AmmoTable.Data ammo = mWeapons[firing.mWeaponIndex];
				if (ammo != null) {
					WeaponType weaponType = ammo.mType;
					// For these weapon types the camera kicks only when the server reports an
					// empty magazine, while the spread grows on every shot.
					if (weaponType == WeaponType.HighExplosive || weaponType == WeaponType.Piercing || weaponType == WeaponType.GrenadeLauncher) {
						if (firing.mMagazine == 0)
							CameraAnimation.Fire();

						Spreading.SetFired();
					}
				}
			} else {
				CameraAnimation.Fire();
				Spreading.SetFired();
			}
		} else {
			// Remote players get the muzzle effect at the reported position; ability shots use
			// effect index 2.
			if (firing.mIsAbility) {
				PlayFireEffect(2, firing.mPosition, firing.mDirection);
			} else if (mTankData != null) {
				PlayFireEffect((int)mTankData.mClass, firing.mPosition, firing.mDirection);
			}
		}

		if (!firing.mIsAbility) {
			// The server's magazine count replaces any predicted count.
			this.mMagazineActive[firing.mWeaponIndex] = firing.mMagazine;
			
			float currentTime = (float)Timer.gameServerTime;
			// Parsed as (local and older than 0.2 s) or remote; e.g. a local prediction at 50.00
			// with the echo at 50.15 keeps its progress, while an echo at 50.30 restarts it.
			if (isLocalPlayer && currentTime - mLastShotTime[firing.mWeaponIndex] > slowConnectionThreshold || !isLocalPlayer) {
				mReloadRatio[firing.mWeaponIndex] = 0.0f;
				if (weapons[firing.mWeaponIndex] != null) {
					mWeaponDownTime[firing.mWeaponIndex] = weapons[firing.mWeaponIndex].mFireInterval;
				}
			}
			mLastShotTime[firing.mWeaponIndex] = currentTime;
		}
	}
	
	public void PlayerAbilityFireEffect(short abilityKind) {
		PlayFireEffect(2);
	}
	
	public void PlayFireEffect(int index) {
		PlayFireEffect(index, mTank.tip.position, mTank.cannonDirection);
	}
	
	public void PlayFireEffect(int index, Vector3 position, Vector3 direction) {
		AbilityWeapon weapon = GetWeaponAbility();
		// Weapon abilities with noGunBurst play no muzzle effect.
		if (weapon != null && weapon.noGunBurst)
			return;

		// Clamps to 0..2 and reverses it: 0 becomes 2, 1 stays 1, and 2 or more becomes 0.
		index = 2 - Mathf.Clamp(index, 0, 2);		
		if (mTank != null && mTankData != null && mTank.tip != null) {
			GameObject blast = Effects.Play("UBRES_EFFECT_TH_FIRE_" + index.ToString(), position, Quaternion.FromToRotation(Vector3.forward, direction), 0.5f);
			// Attached to the turret so it follows turret movement, keeping its world position.
			blast.transform.SetParent(mTank.turret, true);
		}
	}
	
	public void SetCompletelyReloaded(int weaponIndex) {
		mReloadRatio[weaponIndex] = 1.0f;
	}
	
	public void ProcessDamage(DataStructure.ShellDamage damage) {
		// The dealer must be registered, because its team is read straight away.
		Player dealer = Get(damage.mDealerId);
		bool isTeamMate = dealer.generalInfo.mTeam == this.mGeneralInfo.mTeam;
		
		float currentTimestamp = (float)Timer.gameServerTime;
		// Only positive damage from the other team counts toward elimination credit.
		if (damage.mDamage > 0 && !isTeamMate) {
			mDamageRecords[damage.mDealerId] = currentTimestamp;
		}
		
		// Effect & Event
		if (!isTeamMate) {
			if (damage.mSource == DamageSource.Weapon && damage.mHitPart == VehiclePart.Armor) {
				AbilityWeapon landmine = dealer.GetWeaponAbility();
				if (landmine == null || !landmine.noHitBlast) {
					GameObject effect = Effects.Play("damage_reduced", damage.mPosition, Quaternion.FromToRotation(Vector3.forward, -damage.mDirection), 1.0f);
					if (effect != null) 
						effect.transform.SetParent(cachedTransform);
				}
			}
			
			// Damage over time doesn't trigger a hit Crosshair effect
			if (!damage.mIsDot) { 
				// Only direct hits raise Hit for the dealer; HitTaken below is raised for damage
				// over time too, and reaches OnHitTaken on every player.
				Events.Invoke<Player, DataStructure.ShellDamage>(EventEnum.Hit, dealer, damage);
			}
			
			// Damage over time will trigger a Hit Taken flow as usual
			Events.Invoke<Player, DataStructure.ShellDamage>(EventEnum.HitTaken, this, damage);
		}
		
		// Team damage raises no effects but a final blow still counts. Every damager recorded
		// within 10 s gets Eliminate before Kill; e.g. with a death at 58, a last hit at 55 counts
		// and one at 40 does not.
		if (damage.mFinalBlow) { 
			foreach (var record in mDamageRecords) {
				Player damager = Get(record.Key);
				if (damager != null && currentTimestamp - record.Value < eliminationValidDuration) {
					Events.Invoke<Player, Player>(EventEnum.Eliminate, damager, this);
				}
			}
			mDamageRecords.Clear();
			Events.Invoke<Player, Player>(EventEnum.Kill, dealer, this);
		}
	}
	
	public enum AilmentApplyMethod {
		Compare,
		Override,
		Extend
	}
	
	/// <summary>
	/// End times are the server time plus duration. Compare keeps the later end and returns 0 when
	/// the new one is not later. Override always replaces it. Extend adds the duration to the
	/// stored end, but returns now plus duration: now 100, stored 103, duration 5 stores 108 and
	/// returns 105.
	/// </summary>
	public float ApplyAilment(AilmentType type, float duration, AilmentApplyMethod method = AilmentApplyMethod.Compare) {
		bool found = false;
		bool effective = true;
		float endTime = (float)(duration + Timer.gameServerTime);
		
		foreach (AilmentEffect ailment in mAilments) {
			if (ailment.mType == type) {
				switch (method) {
				case AilmentApplyMethod.Compare:
					effective = endTime > ailment.mEndTime;
					ailment.mEndTime = Mathf.Max(ailment.mEndTime, endTime);
					break;
				case AilmentApplyMethod.Override:
					ailment.mEndTime = endTime;
					break;
				case AilmentApplyMethod.Extend:
					ailment.mEndTime = Mathf.Max(ailment.mEndTime + duration, endTime);
					break;
				}
				found = true;
				break;
			}
		}
		if (!found) {
			mAilments.Add(new AilmentEffect { mType = type, mEndTime = endTime });
		}
		return effective ? endTime : 0.0f;
	}
	
	/// <summary>
	/// Expires only the entry whose end still matches the given time, such as a value returned by
	/// ApplyAilment, so an ailment extended since then stays active.
	/// </summary>
	public void RemoveAilment(AilmentType type, float endTime) {
		foreach (AilmentEffect ailment in mAilments) {
			if (ailment.mType == type && Mathf.Approximately(ailment.mEndTime, endTime)) {
				// Setting the end to now makes it inactive at once, because HasAilment needs a
				// strictly later end.
				ailment.mEndTime = (float)Timer.gameServerTime;
			}
		}
	}
	
	/// <summary>
	/// Expires the type whatever its end time.
	/// </summary>
	public void RemoveAilment(AilmentType type) {
		foreach (AilmentEffect ailment in mAilments) {
			if (ailment.mType == type) {
				ailment.mEndTime = (float)Timer.gameServerTime;
			}
		}
	}
	
	public bool HasAilment(AilmentType type) {
		foreach (AilmentEffect ailment in mAilments) {
			if (ailment.mType == type && ailment.mEndTime > Timer.gameServerTime)
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns the longest remaining time in seconds among entries of the type, or 0 if none is
	/// active.
	/// </summary>
	public float AilmentDuration(AilmentType type) {
		float minEndTime = 0.0f;
		foreach (AilmentEffect ailment in mAilments) {
			float duration = (float)(ailment.mEndTime - Timer.gameServerTime);
			if (ailment.mType == type && duration > minEndTime)
				minEndTime = duration;
		}
		return minEndTime;
	}
}
