/*
 * Computes the displayed value of one vehicle stat for a given augment type. It starts from the
 * tank and ammo table values and adds percentage modifiers from the skill tree, exterior, staffs
 * and mastery into a multiplier. That multiplier is then converted, per stat, into min, max and
 * base outputs. Calc's baseVal is scaled only by the skill-tree part (base_modify), while min and
 * max use every enabled source. CalcStaffReplace and CalcStaffReinforce preview staff changes,
 * swapping one slot's staff or raising one slot's level. Those two count only staffs and match
 * augment types exactly instead of through Eligible.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AttributeHelp
{

    /// <summary>
    /// A modifier applies when its type equals the attribute type, or when it is the generic Armor
    /// type and the attribute is a directional armor. So an Armor modifier also raises ArmorFront,
    /// but an ArmorFront modifier never raises Armor.
    /// </summary>
    public static bool Eligible(AugmentType modType, AugmentType attrType)
    {
        return (modType == attrType ||
                (modType == AugmentType.Armor && (attrType == AugmentType.ArmorFront ||
                                                  attrType == AugmentType.ArmorRear ||
                                                  attrType == AugmentType.ArmorSide)));
    }

    /// <summary>
    /// Reads the kind, staff slots and exterior from the vehicle, and always passes charge as true.
    /// </summary>
    public static void Calc(AugmentType aType, Instance.Vehicle vehicle, out float min, out float max, out float baseVal,
							bool withStaff = true, bool withExterior = true, bool withSkilltree = true, bool withMastery = true)
    {
		Calc(aType, vehicle.mKind, vehicle.mStaffs, vehicle.mExterior, out min, out max, out baseVal,
			withStaff, withExterior, withSkilltree, true, withMastery);
	}

	/// <summary>
	/// Both multipliers start at 1, meaning 100%, and each source adds a fraction to them. For any
	/// augment type without a branch below, all three outputs stay 0.
	/// </summary>
	public static void Calc(AugmentType aType, short vehicleKind, short[] staffs, short exteriorID, out float min, out float max, out float baseVal,
							bool withStaff = true, bool withExterior = true, bool withSkilltree = true, bool charge = true, bool withMastery = true)
	{
        baseVal = min = max = 0;
		
		TankTable.Data tankData = TankTable.Get(vehicleKind);
		AmmoTable.Data ammoData = AmmoTable.Get(tankData.mAmmo);

		float modify = 1;

		float base_modify = 1;
		// Only passive skills, whose trigger is Nothing, are counted. Each matching augmentation
		// adds mBase + mIncrement * (level - 1), so level 1 gives just mBase; base 0.05, increment
		// 0.02 and level 3 give 0.09. It is added to both multipliers, so baseVal includes the
		// skill tree but nothing else.
		if (withSkilltree)
		{
			List<DataStructure.SkillTree> skilltrees = LocalSkilltree.GetSkills((short)tankData.mClass);
			foreach (DataStructure.SkillTree skilltree in skilltrees)
			{
				SkilltreeTable.Data node_data = SkilltreeTable.Get(skilltree.mKind);
				SkillTable.Data skill_data = SkillTable.Get(node_data.mSkillKind);
				if(skill_data.mTrigger != SkillTrigger.Nothing)
					continue;
					
				foreach (SkillTable.Augmentation aug in skill_data.mAugmentations)
				{
					if (Eligible(aug.mType, aType))
					{
						modify += aug.mBase + aug.mIncrement * (skilltree.mLevel - 1);
						base_modify += aug.mBase + aug.mIncrement * (skilltree.mLevel - 1);
					}
				}
			}
		}

		// Exterior
		if (withExterior)
		{
			// When no exterior is found for the ID, the multiplier is left unchanged.
			Instance.Exterior exterior = LocalInventory.Get<Instance.Exterior>(exteriorID);
			if (exterior != null)
			{
				float exteriorModify = VehicleUtils.CaculateExteriorModify(aType, exterior.mKind);
				modify = modify + exteriorModify;
			}
		}

		// Staffs
		if (withStaff)
		{
			// Staff and staff-skill contributions are summed separately and added to modify once
			// after all slots.
			float staffBaseModify = 0.0f; // Base modify is always additive...
			float staffSkillModify = 0.0f; // Base modify is always additive...
			for (int iSlot = 0; iSlot < Defines.NumStaffSlots; iSlot++)
			{
				Instance.Staff staff = LocalInventory.Get<Instance.Staff>(staffs[iSlot]);
				if (staff != null)
				{
					bool eligible = false;

					StaffTable.Data staffData = StaffTable.Get(staff.mKind);
					if (staffData != null)
					{
						// A staff qualifies if any fixed augmentation matches. It also qualifies
						// through random augment slot k when its level has reached that slot's
						// unlock level and k is below the active count for its rating, looked up
						// at rating - 1.
						for (int iAug = 0; iAug < staffData.mNumAugmentations; ++iAug)
						{
							if (Eligible(staffData.mAugmentations[iAug].mType, aType))
							{
								eligible = true;
							}
						}
						for (int k = 0; k < Defines.NumStaffRandomAugment; k++)
						{
							if (staff.mLevel >= Defines.StaffRandomAugmentUnlockLevel[k] &&
								k < Defines.StaffRandomAugmentActive[staffData.mRating - 1] &&
								Eligible((AugmentType)staff.mAugmentType[k], aType))
							{
								eligible = true;
							}
						}
					}

					if (eligible)
					{
						// The staff modifier is added once per qualifying staff, however many of
						// its augmentations match.
						staffBaseModify += VehicleUtils.CaculateStaffModify(aType, staff.mKind, staff.mLevel,
							staff.mAugmentType, staff.mAugmentLevel);
					}

					// The staff's own skill counts whether or not the staff qualified above. It
					// must be passive and must match aType exactly, not through Eligible, and it
					// scales with the staff's level like skill-tree nodes.
					SkillTable.Data skillData = SkillTable.Get(staff.mSkillKind);
					if (skillData != null)
					{
						if(skillData.mTrigger != SkillTrigger.Nothing)
							continue;
							
						for (int iAug = 0; iAug < skillData.mAugmentations.Length; ++iAug)
						{
							if (skillData.mAugmentations[iAug].mType == aType)
							{
								staffSkillModify += skillData.mAugmentations[iAug].mBase +
												skillData.mAugmentations[iAug].mIncrement * (staff.mLevel - 1);
							}
						}
					}
				}
			}

			modify += staffBaseModify + staffSkillModify;
		}
		
		//	master
		if(withMastery)
		{
			// Mastery adds only mBase, with no level scaling.
			List<SkillTable.Augmentation> auglist = GameUtility.GetVehicleMasteryAugmentation(vehicleKind);
			foreach (SkillTable.Augmentation aug in auglist)
			{
				if (Eligible(aug.mType, aType))
				{
					modify += aug.mBase;
				}
			}
		}
		
        // BegForChargeAttackCof fills endper first and begper second. When charge is false, both
        // are zeroed.
        if (aType == AugmentType.Damage)
        {
			float begper, endper;
			GameUtility.BegForChargeAttackCof(vehicleKind, out endper, out begper);
			
			if(!charge) 
				{begper = endper = 0.0f;}
			
            // For example, min damage 100, max 140, modify 1.2 and endper 0.5 give min 180 and max
            // 252. baseVal is the midpoint, 120 * 1.5, scaled by base_modify.
            min = modify * ammoData.mMinDamage * (1.0f + endper);
            max = modify * ammoData.mMaxDamage * (1.0f + endper);
			baseVal = (ammoData.mMinDamage + ammoData.mMaxDamage) * 0.5f * (1.0f + endper) * base_modify;
        }
        else if (aType == AugmentType.Hitpoint)
        {
			float value = tankData.mMaxHP;
			baseVal = value * base_modify;
			min = max = value * modify;

        }
        else if (aType == AugmentType.Armor)
        {
            // Armor averages the front (index 0) and side (index 1) values. The shown value 100 /
            // (1 + armor) falls as the multiplier grows, through (2 - modify): armor 3 with modify
            // 1.1 gives 25 * 0.9 = 22.5.
            float armor = (tankData.mArmor[0] + tankData.mArmor[1]) * 0.5f;
            baseVal = (100.0f / (1.0f + armor)) * (2.0f - base_modify);
            min = max = (100.0f / (1.0f + armor)) * (2.0f - modify);
        }
        else if (aType == AugmentType.ArmorFront)
        {
            float armor = tankData.mArmor[0];
            baseVal = (100.0f / (1.0f + armor)) * (2.0f - base_modify);
            min = max = (100.0f / (1.0f + armor)) * (2.0f - modify);
        }
        else if (aType == AugmentType.ArmorSide)
        {
            float armor = tankData.mArmor[1];
            baseVal = (100.0f / (1.0f + armor)) * (2.0f - base_modify);
            min = max = (100.0f / (1.0f + armor)) * (2.0f - modify);
        }
        else if (aType == AugmentType.ArmorRear)
        {
            float armor = tankData.mArmor[2];
            baseVal = (100.0f / (1.0f + armor)) * (2.0f - base_modify);
            min = max = (100.0f / (1.0f + armor)) * (2.0f - modify);
        }
        else if (aType == AugmentType.ReloadTime)
        {
			// The time per shot is the reload time times the multiplier. The fire interval is
			// added for magazines over one round, and begper is added when the vehicle has a
			// charge attack (endper > 0). 60 divided by that time gives shots per minute: a 5 s
			// reload alone gives 12.
			float begper, endper;
			GameUtility.BegForChargeAttackCof(vehicleKind, out endper, out begper);
			
			float totalTime = ammoData.mReloadTime;
            baseVal = totalTime * base_modify;
			
			min = totalTime * modify;
			
			if (ammoData.mAmmoPerMagazine > 1) // Fire internal.
			{
				baseVal += ammoData.mFireInterval;
				min += ammoData.mFireInterval;
			}
			if (endper > 0) // charge attack
			{
				baseVal += begper;
				min += begper;
			}
			
			
			
			baseVal = 60.0f / baseVal;
			min = max = 60.0f / min;
        }
		else if (aType == AugmentType.SpeedLimit)
		{
			// 3.6 converts m/s to km/h.
			baseVal = tankData.mMaxForwardSpeed * 3.6f * base_modify;
			min = max = tankData.mMaxForwardSpeed * 3.6f * modify;
		}
        else if (aType == AugmentType.Penetration)
        {
            float pen = ammoData.mPenetration;
            baseVal = pen * base_modify;
            min = max = pen * modify;
        }
		else if(aType == AugmentType.TraversalSpeed)
		{
			float value = tankData.mMaxAngularSpeed;
			baseVal = value * base_modify;
			max = min = value * modify;

		}
		else if(aType == AugmentType.Range)
		{
			float value = tankData.mRange;
			baseVal = value * base_modify;
			max = min = value * modify;
		}
		else if(aType == AugmentType.ShellSpeed)
		{
			float value = ammoData.mDispatchSpeed;
			baseVal = value * base_modify;
			max = min = value * modify;
		}
	}

	/// <summary>
	/// Previews the stats with staffID placed in staffSlot while the other slots keep their current
	/// staff. Only staffs are counted here, and 1 is added at the end instead of being the starting
	/// value.
	/// </summary>
	public static void CalcStaffReplace(AugmentType aType, Instance.Vehicle vehicle, Int16 staffSlot, Int16 staffID, out float min, out float max, out float baseVal)
	{
        baseVal = min = max = 0;

		TankTable.Data tankData = TankTable.Get(vehicle.mKind);
		AmmoTable.Data ammoData = AmmoTable.Get(tankData.mAmmo);

		float modify = 0.0f;
		float fBaseModify = 0.0f; // Base modify is Additive...

		// Staffs
		for (Int16 iSlot = 0; iSlot < Defines.NumStaffSlots; iSlot++)
		{
			Int16 id = vehicle.mStaffs[iSlot];
			if (iSlot == staffSlot) id = staffID;
			Instance.Staff staff = LocalInventory.Get<Instance.Staff>(id);
			if (staff != null)
			{
				Debug.Log(aType);
				bool eligible = false;

				StaffTable.Data staffData = StaffTable.Get(staff.mKind);
				if (staffData != null)
				{
					for (int iAug = 0; iAug < staffData.mNumAugmentations; ++iAug)
					{
						if (staffData.mAugmentations[iAug].mType == aType)
						{
							eligible = true;
						}
					}
					for (int k = 0; k < Defines.NumStaffRandomAugment; k++)
					{
						if (staff.mLevel >= Defines.StaffRandomAugmentUnlockLevel[k] &&
							k < Defines.StaffRandomAugmentActive[staffData.mRating - 1] &&
							staff.mAugmentType[k] == (Int16)aType)
						{
							eligible = true;
						}
					}
				}

				if (eligible)
				{
					modify += VehicleUtils.CaculateStaffModify(aType, staff.mKind, staff.mLevel,
						staff.mAugmentType, staff.mAugmentLevel);
				}

				SkillTable.Data skillData = SkillTable.Get(staff.mSkillKind);
				if (skillData != null)
				{
					if(skillData.mTrigger != SkillTrigger.Nothing)
						continue;
						
					for (int iAug = 0; iAug < skillData.mAugmentations.Length; ++iAug)
					{
						if (skillData.mAugmentations[iAug].mType == aType)
						{
							fBaseModify += skillData.mAugmentations[iAug].mBase +
											skillData.mAugmentations[iAug].mIncrement * (staff.mLevel - 1);
						}
					}
				}
			}
		}
		
		
		// For example, a staff modifier of 0.1 and a skill modifier of 0.05 give modifyAll 1.15.
		float modifyAll = modify + fBaseModify + 1.0f;
		
		if (aType == AugmentType.Damage)
		{
            // Damage here is per magazine, and baseVal ignores every modifier.
            min = modifyAll * ammoData.mMinDamage * ammoData.mAmmoPerMagazine;
            max = modifyAll * ammoData.mMaxDamage * ammoData.mAmmoPerMagazine;
			baseVal = (ammoData.mMinDamage + ammoData.mMaxDamage) * 0.5f * ammoData.mAmmoPerMagazine;
		}
		else if (aType == AugmentType.Hitpoint)
		{
			min = max = modifyAll * tankData.mMaxHP;
			baseVal = tankData.mMaxHP;
		}
		else if (aType == AugmentType.Armor)
		{
			// Armor ignores modifiers in this preview: base, min and max all equal (front + side *
			// 1.2) * 100 + 30, so front 2 and side 1 give 350.
			baseVal = min = max = (tankData.mArmor[0] + tankData.mArmor[1] * 1.2f) * 100.0f + 30.0f;
            min = max = (tankData.mArmor[0] + tankData.mArmor[1] * 1.2f) * 100.0f + 30.0f;
        }
        else if (aType == AugmentType.ReloadTime)
        {
            baseVal = ammoData.mReloadTime;
			
			// Unlike Calc, the reload time is divided by the multiplier: 6 s at modifyAll 1.2
			// gives 5 s.
			min = max = ammoData.mReloadTime / modifyAll;
		}
		else if (aType == AugmentType.SpeedLimit)
		{
			// Convert m/s to km/h
			baseVal = tankData.mMaxForwardSpeed * 3.6f;
			min = max = modifyAll * tankData.mMaxForwardSpeed * 3.6f;
		}
	}

	/// <summary>
	/// Same as CalcStaffReplace with the current staffs, except that the staff in staffSlot is
	/// evaluated one level higher for its staff modifier. Its skill term still uses the current
	/// level.
	/// </summary>
	public static void CalcStaffReinforce(AugmentType aType, Instance.Vehicle vehicle, Int16 staffSlot, out float min, out float max, out float baseVal)
	{
        baseVal = min = max = 0;

		TankTable.Data tankData = TankTable.Get(vehicle.mKind);
		AmmoTable.Data ammoData = AmmoTable.Get(tankData.mAmmo);

		float modify = 0.0f;
		float fBaseModify = 0.0f; // Base modify is Additive...

		for (Int16 iSlot = 0; iSlot < Defines.NumStaffSlots; iSlot++)
		{
			Instance.Staff staff = LocalInventory.Get<Instance.Staff>(vehicle.mStaffs[iSlot]);
			if (staff != null)
			{
				bool eligible = false;

				StaffTable.Data staffData = StaffTable.Get(staff.mKind);
				if (staffData != null)
				{
					for (int iAug = 0; iAug < staffData.mNumAugmentations; ++iAug)
					{
						if (staffData.mAugmentations[iAug].mType == aType)
						{
							eligible = true;
						}
					}
					for (int k = 0; k < Defines.NumStaffRandomAugment; k++)
					{
						if (staff.mLevel >= Defines.StaffRandomAugmentUnlockLevel[k] &&
							k < Defines.StaffRandomAugmentActive[staffData.mRating - 1] &&
							staff.mAugmentType[k] == (Int16)aType)
						{
							eligible = true;
						}
					}
				}

				if (eligible)
				{
					Int16 level = staff.mLevel;
					if (iSlot == staffSlot) ++level;
					modify += VehicleUtils.CaculateStaffModify(aType, staff.mKind, level,
						staff.mAugmentType, staff.mAugmentLevel);
				}

				SkillTable.Data skillData = SkillTable.Get(staff.mSkillKind);
				if (skillData != null)
				{
					if(skillData.mTrigger != SkillTrigger.Nothing)
						continue;
					
					for (int iAug = 0; iAug < skillData.mAugmentations.Length; ++iAug)
					{
						if (skillData.mAugmentations[iAug].mType == aType)
						{
							fBaseModify += skillData.mAugmentations[iAug].mBase +
								skillData.mAugmentations[iAug].mIncrement * (staff.mLevel - 1);
						}
					}
				}
			}
		}

		float modifyAll = modify + fBaseModify + 1.0f;
		
		if (aType == AugmentType.Damage)
		{
			min = modifyAll * ammoData.mMinDamage * ammoData.mAmmoPerMagazine;
			max = modifyAll * ammoData.mMaxDamage * ammoData.mAmmoPerMagazine;
			baseVal = (ammoData.mMinDamage + ammoData.mMaxDamage) * 0.5f * ammoData.mAmmoPerMagazine;
		}
		else if (aType == AugmentType.Hitpoint)
		{
			min = max = modifyAll * tankData.mMaxHP;
			baseVal = tankData.mMaxHP;
		}
		else if (aType == AugmentType.Armor)
		{
			baseVal = min = max = (tankData.mArmor[0] + tankData.mArmor[1] * 1.2f) * 100.0f + 30.0f;
			min = max = (tankData.mArmor[0] + tankData.mArmor[1] * 1.2f) * 100.0f + 30.0f;
		}
		else if (aType == AugmentType.ReloadTime)
		{
			baseVal = ammoData.mReloadTime;
			
			min = max = ammoData.mReloadTime / modifyAll;
		}
		else if (aType == AugmentType.SpeedLimit)
		{
			// Convert m/s to km/h
			baseVal = tankData.mMaxForwardSpeed * 3.6f;
			min = max = modifyAll * tankData.mMaxForwardSpeed * 3.6f;
		}
	}
}
