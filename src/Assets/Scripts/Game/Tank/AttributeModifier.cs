/*
 * Works out percentage modifiers for one player's tank attributes from four sources: the staff in
 * the loadout, the exterior, skills and temporary modifiers. Setup stores the player and
 * subscribes to game events, and it must run before Reset because Reset reads mPlayer. Reset
 * rebuilds the skills and the flat modifier arrays from the loadout. Event handlers pass trigger
 * values to TryTriggerSkill, which turns matching skills on or off and has ApplySkill recompute
 * their effect values. GetModifierOfType sums every source for one type, and ModifyAttribute
 * applies that sum to a base value.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttributeModifier : MonoBehaviour 
{
	bool mInvulnerable;
	Player mPlayer;
	/// <summary>
	/// Indexed by (int)AugmentType; both arrays are zeroed and refilled by Reset.
	/// </summary>
	float[] mStaffModifier = new float[(int)AugmentType.NumOfAugmentType];
	float[] mExteriorModifier = new float[(int)AugmentType.NumOfAugmentType];
	List<Skill> mSkills = new List<Skill>();
	List<short> mMasteryAbilityList = new List<short>();
	List<TemporaryModifier> mTempModifiers = new List<TemporaryModifier>();
	
	public List<Skill> skills {
		get {
			return mSkills;  
		}
	}
	
	/// <summary>
	/// mEffects holds one value per augmentation slot of mData, written by ApplySkill;
	/// GetModifierOfType reads it only while mActivated is true.
	/// </summary>
	public class Skill 
	{
		public SkillTable.Data mData;
		public short mLevel;
		public bool mActivated;
		public float mStockpile;
		public float[] mEffects = new float[Defines.NumSkillAugmentations];
	}
	
	/// <summary>
	/// mDeadline is compared with Timer.gameServerTime only when mOnTimer is set.
	/// </summary>
	public class TemporaryModifier
	{
		public bool mActive;
		public AugmentType mType;
		public float mValue;
		public float mDeadline;
		public bool mOnTimer;
	}
	
	void Update()
	{
		
	}
	
	public void Setup(Player player)
	{
		mPlayer = player;
		Events.Subscribe<Player, Player>(EventEnum.Kill, OnKill);
		Events.Subscribe<Synchronizer.Firing>(EventEnum.Fire, OnFire);
		Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.Hit, OnHit);
		Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.HitTaken, OnHitTaken);
		Events.Subscribe<Player>(EventEnum.MissShot, OnMissShot);
		Events.Subscribe<Player>(EventEnum.ReloadComplete, OnReloadComplete);
	}
	
	void OnKill(Player killer, Player victim)
	{
		if (mPlayer == killer)
		{
			// A positive valueI adds one to the stockpile of KillStockpile skills.
			TryTriggerSkill(SkillTrigger.KillStockpile, 0, 1);
		}
	}
	
	void OnFire(Synchronizer.Firing firing)
	{
		if (mPlayer == firing.mPlayer && firing.mIsAbility == false)
		{
			// Passes the magazine count, so LastFewBullets skills turn on while 1 to cap rounds
			// are left.
			TryTriggerSkill(SkillTrigger.LastFewBullets, 0, firing.mMagazine);
		}
	}
		
	void OnHit(Player player, DataStructure.ShellDamage damage)
	{
		if (player == mPlayer && damage.mSource == DamageType.Regular)
		{
			TryTriggerSkill(SkillTrigger.HitStockpile, 0, 1);
		}
	}
	
	void OnHitTaken(Player player, DataStructure.ShellDamage damage)
	{
		if (player == mPlayer)
		{
			// For example, 300 of 1000 HP gives 0.3, which is checked against each HP trigger's
			// cap.
			float hpRatio = (float)player.hp / (float)player.attributes.mMaxHP;
			TryTriggerSkill(SkillTrigger.HitpointAbove, hpRatio, 0);
			TryTriggerSkill(SkillTrigger.HitpointAboveWithSturdy, hpRatio, 0);
			TryTriggerSkill(SkillTrigger.HitpointBelow, hpRatio, 0);
		}
	}
	
	void OnMissShot(Player player)
	{
		if (player == mPlayer)
		{
			// A valueI of 0 clears the stockpile of HitStockpile skills and deactivates them.
			TryTriggerSkill(SkillTrigger.HitStockpile, 0, 0);
		}
	}
	
	void OnReloadComplete(Player player)
	{
		if (mPlayer.isLocalPlayer && player == mPlayer)
		{
			// A valueI of 0 deactivates LastFewBullets skills once the magazine is refilled.
			TryTriggerSkill(SkillTrigger.LastFewBullets, 0, 0);
		}
	}

	/// <summary>
	/// A timer of zero or less leaves mOnTimer false, so the modifier never expires and stays until
	/// RemoveTemporaryModifier is called with the returned handle.
	/// </summary>
	public TemporaryModifier AddTemporaryModifier(AugmentType type, float value = 0, float timer = -1)
	{
		TemporaryModifier mod = new TemporaryModifier();
		mod.mActive = true;
		mod.mType = type;
		mod.mValue = value;
		mod.mDeadline = (float)(Timer.gameServerTime + timer);
		mod.mOnTimer = (timer > 0);
		
		mTempModifiers.Add(mod);
		
		return mod;
	}
	
	public void RemoveTemporaryModifier(TemporaryModifier mod)
	{
		mTempModifiers.Remove(mod);
	}

	public void SetInvulnerable(bool value)
	{
		mInvulnerable = value;
	}
	
	public bool Invulnerable()
	{
		return mInvulnerable;
	}
	
	/// <summary>
	/// Clears all state first and then adds modifiers in this order: skilltree skills, staff,
	/// exterior, mastery skills. After that it runs the initial trigger checks.
	/// </summary>
	public void Reset()
	{
		mSkills.Clear();
		mMasteryAbilityList.Clear();
		DataStructure.VehicleLoadout loadout = mPlayer.currentLoadout;
		TankTable.Data tank = TankTable.Get(loadout.mVehicleKind);
		
		for (int t = 0; t < (int)AugmentType.NumOfAugmentType; ++t)
		{
			mStaffModifier[t] = 0;
			mExteriorModifier[t] = 0;
		}
		
		mTempModifiers.Clear();
		
		mInvulnerable = false;
		
		for (int s = 0; s < Defines.MaxSkilltreeActive; ++s)
		{
			short skilltreeKind = mPlayer.generalInfo.mSkilltree[s];
			// A kind of 0 marks an empty skilltree slot.
			if (skilltreeKind == 0)
			{
				continue;
			}
			
			SkilltreeTable.Data skilltree = SkilltreeTable.Get(skilltreeKind);
						
			SkillTable.Data skill = SkillTable.Get(skilltree.mSkillKind);
			if (skill != null)
			{
				// A skilltree skill is added only if it applies to all classes or to this tank's
				// class.
				if (skilltree.mApplicableClass == (short)TankTable.GeneralClass.All ||
				    skilltree.mApplicableClass == (short)tank.mClass)
				{
					Skill sk = UpdateSkill(skilltree.mSkillKind, false);
					sk.mLevel = mPlayer.generalInfo.mSkilltreeLevel[s];
				}
			}
		}
		
		for (int i = 0; i < Defines.NumStaffSlots; ++i)
		{
			short staffSkillKind = loadout.mStaffSkillKind[i];			
			short staffKind = loadout.mStaffKind[i];
			short staffLevel = loadout.mStaffLevel[i];
			
			StaffTable.Data staff = StaffTable.Get(staffKind);
			if (staff != null)
			{
				for (int aug = 0; aug < staff.mNumAugmentations; ++aug)
				{
					// For example, base 0.05, delta 0.01 and staff level 3 add 0.08 to that
					// augment type.
					mStaffModifier[(int)staff.mAugmentations[aug].mType] += staff.mAugmentations[aug].mBaseData + 
																			staffLevel * staff.mAugmentations[aug].mDeltaData;
				}
				
				for (int a = 0; a < Defines.NumStaffRandomAugment; ++a)
				{
					// A random augment slot counts only once the staff level reaches that slot's
					// unlock level and the slot index is within the number allowed for the staff's
					// rating. The rating is used 1-based.
					if (staffLevel >= Defines.StaffRandomAugmentUnlockLevel[a] && a < Defines.StaffRandomAugmentActive[staff.mRating - 1])
					{
						short staffAugmentType = loadout.mStaffAugmentType[i,a];
						short staffAugmentLevel = loadout.mStaffAugmentLevel[i,a];
						
						StaffRandomAugmentTable.Data ra = StaffRandomAugmentTable.Get(staffAugmentType);
						if (ra != null)
						{
							// staffAugmentType is used directly as the AugmentType index, and the
							// augment level indexes the table's data.
							mStaffModifier[staffAugmentType] += ra.mData[staffAugmentLevel];
						}
					}
				}
				
				if (staffSkillKind != (short)SkillTable.Kind.Null)
				{
					SkillTable.Data skill = SkillTable.Get(staffSkillKind);
					if (skill != null)
					{
						Skill sk = UpdateSkill(staffSkillKind, false);
						sk.mLevel = staffLevel;
					}
				}
			}
		}
			
		short exteriorKind = loadout.mExteriorKind;
		ExteriorTable.Data exterior = ExteriorTable.Get(exteriorKind);
		if (exterior != null)
		{
			mExteriorModifier[(int)exterior.mAugmentType] += exterior.mAugmentData;
		}

        for (int shipIndex = 0; shipIndex < mPlayer.generalInfo.mMasterySkills.Length; ++shipIndex)
		{
			if (mPlayer.generalInfo.mMasterySkills[shipIndex].mTankKind == loadout.mVehicleKind &&
			    mPlayer.generalInfo.mMasterySkills[shipIndex].mSkillKind != 0)
			{
                SkillTable.Data sk = SkillTable.Get(mPlayer.generalInfo.mMasterySkills[shipIndex].mSkillKind);
				// A skill with no ability becomes a passive skill; otherwise only its kind is kept
				// for GetMasteryAbilityList.
				if (sk.mAbility == 0)
					UpdateSkill(mPlayer.generalInfo.mMasterySkills[shipIndex].mSkillKind, false);
				else
					mMasteryAbilityList.Add(sk.mKind);
				
			}
		}
		
		// Skills with the Nothing trigger turn on at once, and HP-based skills are checked at a
		// full ratio of 1.
		TryTriggerSkill(SkillTrigger.Nothing, 0, 0);
		TryTriggerSkill(SkillTrigger.HitpointAbove, 1, 0);
		TryTriggerSkill(SkillTrigger.HitpointAboveWithSturdy, 1, 0);
		TryTriggerSkill(SkillTrigger.HitpointBelow, 1, 0);
	}
		
	/// <summary>
	/// Always appends a new Skill without looking for an existing entry of that kind, so duplicate
	/// kinds each add their own effects.
	/// </summary>
	public Skill UpdateSkill(short skillKind, bool activated)
	{
		Skill sk = null;

		sk = new Skill();
		sk.mData = SkillTable.Get(skillKind);
		sk.mActivated = activated;
		mSkills.Add(sk);
		
		return sk;
	}
	
	public float ModifyAttribute(AugmentType type, float baseValue)
	{
		float modifier = GetModifierOfType(type);
		
		// For example, a modifier of 0.2 on base 100 returns 120.
		float delta = modifier * baseValue;
		return baseValue + delta;
	}
	
	public int ModifyAttribute(AugmentType type, int baseValue)
	{
		float modifier = GetModifierOfType(type);
		// Min and max damage also receive the general Damage modifier.
		if (type == AugmentType.MinDamage || type == AugmentType.MaxDamage)
			modifier += GetModifierOfType(AugmentType.Damage);
		
		// The delta is clamped at 0, so a negative modifier never lowers an integer attribute. The
		// small epsilon makes a product just under a whole number, such as 2.99999, truncate to 3.
		int delta = Mathf.Max(0, (int)(modifier * baseValue + 0.00001f));
		return baseValue + delta;
	}
	
	public int ModifyMasteryAttribute()
	{
		return 1;
	}
	
	/// <summary>
	/// For these types, GetModifierOfType combines bonuses and penalties by ratio instead of adding
	/// them.
	/// </summary>
	static readonly List<AugmentType> MultiplyingAttributes = new List<AugmentType>() {
		AugmentType.DamageReduction,
		AugmentType.ReloadTime,
		AugmentType.SpeedLimit,		
		AugmentType.Armor,
		AugmentType.ArmorFront,
		AugmentType.ArmorSide,
		AugmentType.ArmorRear,				
		AugmentType.UltimateCharge,
		AugmentType.AbilityCooldown
	};
	
	/// <summary>
	/// totalModifier[0] collects positive values and totalModifier[1] collects zero or negative
	/// ones. An expired timed modifier is marked inactive here but stays in the list.
	/// </summary>
	public float GetModifierOfType(AugmentType type)
	{
		float[] totalModifier = new float[2];
		
		AccumulateModifier(mExteriorModifier[(int)type], totalModifier);
		AccumulateModifier(mStaffModifier[(int)type], totalModifier);
		
		foreach (Skill skill in this.mSkills)
		{
			if (skill.mActivated == false)
				continue;
				
			for (int aug = 0; aug < Defines.NumSkillAugmentations; ++aug)
			{
				if (skill.mData.mAugmentations[aug].mType == type)
				{
					AccumulateModifier(skill.mEffects[aug], totalModifier);
				}
			}
		}
		
		foreach (TemporaryModifier mod in mTempModifiers)
		{
			if (mod.mActive == false)
			{
				continue;
			}

			if (mod.mType != type)
			{
				continue;
			}
			
			if (mod.mOnTimer && mod.mDeadline < Timer.gameServerTime)
			{
				mod.mActive = false;
				continue;
			}
			
			AccumulateModifier(mod.mValue, totalModifier);
		}
		
		if (IsMultiplierAugment(type))
		{
			// The denominator is at least 1, so there is no division by zero. For example, +0.2
			// and -0.25 give 1.2/1.25-1 = -0.04, where plain addition would give -0.05.
			return (1f + totalModifier[0]) / (1f - totalModifier[1]) - 1f;
		}
		
		return totalModifier[0] + totalModifier[1];
	}
		
	public List<short> GetMasteryAbilityList()
	{
		return mMasteryAbilityList;
	}
	
	/// <summary>
	/// Only skills whose trigger matches are touched. Each one's activation is overwritten by this
	/// check and its effects are recomputed.
	/// </summary>
	void TryTriggerSkill(SkillTrigger trigger, float valueF, int valueI)
	{
		foreach (Skill sk in mSkills)
		{
			if (sk.mData.mTrigger != trigger)
				continue;
				
			// The cap grows with skill level; for example, cap 0.5, diff 0.1 and level 3 give 0.7.
			float triggerCap = sk.mData.mTriggerCap + (sk.mLevel-1) * sk.mData.mTriggerCapDiff;
			// Integer form for bullet counts; each table value is truncated before the arithmetic.
			int triggerCapInt = (int)sk.mData.mTriggerCap + (sk.mLevel-1) * (int)sk.mData.mTriggerCapDiff;
			
			bool willTrigger = false;
						
			switch (trigger)
			{
			case SkillTrigger.Nothing:
				willTrigger = true;
				break;
			
			case SkillTrigger.HitpointAbove:
				if (valueF > triggerCap)
				{
					willTrigger = true;
				}
				break;
			
			case SkillTrigger.HitpointAboveWithSturdy:
				if (valueF > triggerCap)
				{
					willTrigger = true;
				}
				break;
			
			case SkillTrigger.HitpointBelow:
				if (valueF < triggerCap)
				{
					willTrigger = true;
				}
				break;
			
			case SkillTrigger.KillStockpile:
				if (valueI > 0)
				{
					willTrigger = true;
					sk.mStockpile++;
					// The stockpile never exceeds the level-scaled cap.
					if (sk.mStockpile > triggerCap)
					{
						sk.mStockpile = triggerCap;
					}
				}
				else
				{
					willTrigger = false;
					sk.mStockpile = 0;
				}
				break;
			
			case SkillTrigger.HitStockpile:
				if (valueI > 0)
				{
					willTrigger = true;
					sk.mStockpile++;
					if (sk.mStockpile > triggerCap)
					{
						sk.mStockpile = triggerCap;
					}
				}
				else
				{
					willTrigger = false;
					sk.mStockpile = 0;
				}
				break;
			
			// No handler in this class raises OpeningPeriod.
			case SkillTrigger.OpeningPeriod:
				if (valueF < triggerCap)
				{
					willTrigger = true;
				}
				break;
			
			case SkillTrigger.LastFewBullets:
				if (valueI > 0 && valueI <= triggerCapInt)
				{
					willTrigger = true;
				}
				else
				{
					willTrigger = false;
				}
				break;
			}
			
			sk.mActivated = willTrigger;
			
			ApplySkill(sk);
		}
	}
	
	/// <summary>
	/// Each effect is base + increment*(level-1), multiplied by the stockpile for stockpile
	/// triggers. For example, base 0.02, increment 0.01, level 2 and stockpile 3 give 0.09.
	/// </summary>
	void ApplySkill(Skill skill)
	{
		bool stockpileTrigger = skill.mData.mTrigger == SkillTrigger.HitStockpile || skill.mData.mTrigger == SkillTrigger.KillStockpile;
		bool stockpileEffect = false;
						
		for (int a = 0; a < Defines.NumSkillAugmentations; ++a)
		{
			// An inactive skill has all its effects zeroed, so its last values cannot linger.
			if (skill.mActivated == false)
			{
				skill.mEffects[a] = 0;
				continue;
			}
			
			SkillTable.Augmentation aug = skill.mData.mAugmentations[a];
			float aa = aug.mBase + aug.mIncrement * (skill.mLevel-1);
			
			if (stockpileEffect)
			{
				aa = Mathf.Min(aa, skill.mStockpile);
			}
			else if (stockpileTrigger)
			{
				aa *= skill.mStockpile;
			}
			
			skill.mEffects[a] = aa;
		}
	}
	
	bool IsMultiplierAugment(AugmentType type)
	{
		return MultiplyingAttributes.Contains(type);
	}
	
	void AccumulateModifier(float value, float[] total)
	{
		// A value of zero goes to the negative total, which leaves both combining formulas
		// unchanged.
		if (value > 0)
		{
			total[0] += value;
		}
		else
		{
			total[1] += value;
		}
	}
}
