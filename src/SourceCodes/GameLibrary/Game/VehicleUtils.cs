/*
 * Static helpers for vehicles: loading vehicle and decal prefabs, computing power scores, checking
 * whether spare staff can fill a vehicle's slots, formatting stats for display, summing augment
 * bonuses and deciding whether a vehicle can be used. The loaders are iterator methods meant to be
 * stepped like coroutines. They yield 0 while the asset request is pending and yield the created
 * GameObject, or null, as their last item. GetEquipableCount and HasEquiableGear treat a slot id
 * below 0 as empty, while GetEquipedStaffs counts only ids above 0 as equipped.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class VehicleUtils 
{
	/// <summary>
	/// Yields the sequence returned by Instantiate as one item rather than yielding its steps. The
	/// caller therefore gets a nested IEnumerable and has to run it to obtain the GameObject.
	/// </summary>
	public static IEnumerable InstantiateByTankKind(short tankKind, short exteriorKind, bool setactive = true, bool dynamic = false) 
    {
        AppearanceTable.Data appearance = AppearanceTable.GetByTankKind(tankKind, exteriorKind);
        yield return Instantiate(appearance.mKind, setactive, dynamic);
    }

    public static IEnumerable Instantiate(short appearanceKind, bool setactive = true, bool dynamic = false)
    {
        AppearanceTable.Data appearance = AppearanceTable.Get(appearanceKind);

        // An unknown appearance kind ends the sequence without yielding anything, so the caller
        // sees neither a GameObject nor null as a final item.
        if (appearance != null)
        {
            ABM.Request request = ABM.Prepare("vehicles/" + appearance.mPrototype, "Imported");

            // Yielding 0 on each pass lets a coroutine runner wait a frame at a time until the
            // bundle request completes.
            while (!request.finished)
                yield return 0;

            if (request.asset != null)
            {
                var go = GameObject.Instantiate(request.asset) as GameObject;
                // The prefab is scaled uniformly by the table's scale factor; for example, 1.2
                // gives (1.2, 1.2, 1.2).
                go.transform.localScale = appearance.mScale * Vector3.one;
                go.SetActive(setactive);

                var ta = go.GetComponent<TankAnimation>();

                if (ta)
                {
                    // TankAnimation is disabled on every created vehicle that has one. For
                    // non-dynamic vehicles, the wheels are handed to a WheelBatcher on a new child
                    // named _Wheels, and its Build runs once here.
                    ta.enabled = false;

                    if (!dynamic)
                    {
                        var go2 = new GameObject("_Wheels", typeof(WheelBatcher));
                        go2.transform.SetParent(go.transform, false);
                        var wb = go2.GetComponent<WheelBatcher>();

                        wb.SetWheels(ta.leftWheels, ta.rightWheels);
                        wb.Build();
                    }
                }

                // This is the last item yielded, and callers take the final yielded value as the
                // result.
                yield return go;
            }
            else
            {
                yield return null;
            }
        }
    }

    public static IEnumerable InstantiateDecalAOByTankKind(short tankKind, short exteriorKind, bool scaleWithModel, bool setactive = true)
    {
        AppearanceTable.Data appearance = AppearanceTable.GetByTankKind(tankKind, exteriorKind);
        yield return InstantiateDecalAO(appearance.mKind, scaleWithModel, setactive);
    }

    public static IEnumerable InstantiateDecalAO(short appearanceKind, bool scaleWithModel, bool setactive = true)
    {
        AppearanceTable.Data appearance = AppearanceTable.Get(appearanceKind);

        if (appearance != null)
        {
            ABM.Request request = ABM.Prepare("vehicles/" + appearance.mPrototype, "DecalAO");

            if (request != null)
            {
                while (!request.finished)
                    yield return 0;

                if (request.asset != null)
                {
                    var go = GameObject.Instantiate(request.asset) as GameObject;
                    
                    // When the decal is not meant to follow the model's scale, it receives the
                    // appearance scale itself. This path needs a DecalAO component on the prefab.
                    if(!scaleWithModel)
                        go.GetComponent<DecalAO>().SetScale(appearance.mScale);
                    
                    go.SetActive(setactive);
                    
                    yield return go;
                }
                else
                {
                    yield return null;
                }
            }
            else
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Returns an empty string for kinds missing from the tank table.
    /// </summary>
    public static string NameOf(short kind)
    {
        var tankData = TankTable.Get(kind);

        if (tankData != null)
        {
            return Localization2.Get(tankData.mNameKey);
        }

        return string.Empty;
    }

    /// <summary>
    /// Kinds missing from the tank table report Light.
    /// </summary>
    public static VehicleClass ClassOf(short kind)
    {
        var tankData = TankTable.Get(kind);

        if (tankData != null)
        {
            return tankData.mClass;
        }

        return VehicleClass.Light;
    }

    /// <summary>
    /// Adds the vehicle's own score to the scores of the staff in its first three slots. A slot
    /// whose id resolves to no staff in the inventory adds nothing, and mStaffs must hold at least
    /// three entries.
    /// </summary>
    public static float ScoreOf(Instance.Vehicle vehicle)
    {
        float score = ScoreOfVehicle(vehicle.mKind);

        for (int s = 0; s < 3; ++s)
        {
            var staff = LocalInventory.Get<Instance.Staff>(vehicle.mStaffs[s]);

            if (staff != null)
                score += ScoreOf(staff);
        }

        return score;
    }

    public static float ScoreOf(Instance.Staff staff)
    {
        var staffData = StaffTable.Get(staff.mKind);
        return ScoreOfStaff(staff.mKind, staff.mLevel, staffData.mRating);
    }

    public static float ScoreOf(DataStructure.PlatoonMember platoonMember)
    {
        float score = 0f;

        return score;
    }

    static float ScoreOfVehicle(short kind)
    {
        float score = 0;        

        return score;
    }

    /// <summary>
    /// Rating is 1-based and indexes StaffPower at rating - 1. Each level adds StaffPowerDelta
    /// times that base; for example, a table value of 100 with a delta of 0.1 at level 3 gives 100
    /// * 1.3 = 130.
    /// </summary>
    public static float ScoreOfStaff(short kind, short level, short rating)
    {        
        return Defines.StaffPower[rating - 1] * (1f + Defines.StaffPowerDelta * level);
    }

    /// <summary>
    /// Counts the empty slots (id below 0) for which at least one staff not equipped on any vehicle
    /// targets that slot index. Each slot counts at most once; for example, two empty slots with
    /// spare staff only for slot 1 give 1.
    /// </summary>
    public static int GetEquipableCount(Instance.Vehicle vehicle)
    {
        if (vehicle == null) return 0;
        
        int equipableCount = 0;
        var allStaffs = LocalInventory.GetListOf<Instance.Staff>();
        List<short> equipedStaffs = GetEquipedStaffs();
        // Drops every staff whose id appears in any vehicle's slots, including this vehicle's.
        allStaffs.RemoveAll(x => equipedStaffs.Exists(y => x.mID == y));
        
        for (int i = 0; i < vehicle.mStaffs.Length; i++)
        {
            if (vehicle.mStaffs[i] < 0)
            {
                var staff = allStaffs.Find(x =>
                {
                    var data = StaffTable.Get(x.mKind);
                    if ((data != null) && (data.mApplicableSlot == i))
                        return true;
                    return false;
                });
                if (staff != null)
                    equipableCount++;
            }
        }   

        return equipableCount;
    }

    /// <summary>
    /// Collects ids above 0 from every vehicle in the inventory and keeps duplicates.
    /// </summary>
    public static List<short> GetEquipedStaffs()
    {
        List<short> equipedStaffs = new List<short>();
        List<Instance.Vehicle> tanks = LocalInventory.GetListOf<Instance.Vehicle>();
        for (int i = 0; i < tanks.Count; i++)
            for (int j = 0; j < tanks[i].mStaffs.Length; j++)
                if (tanks[i].mStaffs[j] > 0)
                    equipedStaffs.Add(tanks[i].mStaffs[j]);
        return equipedStaffs;
    }

    /// <summary>
    /// True when some staff fits a slot that is empty on this vehicle and is not equipped anywhere.
    /// Each staff's applicable slot is used as an index into this vehicle's slots, so it must lie
    /// within their length.
    /// </summary>
    public static bool HasEquiableGear(Instance.Vehicle vehicle)
    {
        if (vehicle == null) return false;
        
        var allStaffs = LocalInventory.GetListOf<Instance.Staff>();

        var unequipedStaffs = allStaffs.FindAll(x =>
        {
            var data = StaffTable.Get(x.mKind);
            if ((data != null) && (vehicle.mStaffs[data.mApplicableSlot] < 0))
                return true;
            return false;
        });

        if (unequipedStaffs.Count <= 0)
            return false;

        List<short> equipedStaffs = GetEquipedStaffs();
        
        for (int j = 0; j < unequipedStaffs.Count; j++)
        {
            if (!equipedStaffs.Contains(unequipedStaffs[j].mID))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Unlike HasEquiableGear, this ignores whether the vehicle's slot is empty. It returns true as
    /// soon as one staff for the given slot is found in no vehicle's slots.
    /// </summary>
    public static bool HasEquiableStaff(Instance.Vehicle vehicle, int slot)
    {
        if (vehicle == null) return false;

        var allStaffs = LocalInventory.GetListOf<Instance.Staff>();
        var unequipedStaffs = allStaffs.FindAll(x =>
        {
            var data = StaffTable.Get(x.mKind);
            if ((data != null) && (data.mApplicableSlot == slot))
                return true;
            return false;
        });

        if (unequipedStaffs.Count <= 0)
            return false;

        List<Instance.Vehicle> tanks = LocalInventory.GetListOf<Instance.Vehicle>();

        for (int i = 0; i < unequipedStaffs.Count; i++)
        {
            bool equiped = false;

            for (int j = 0; j < tanks.Count; j++)
            {
                for (int k = 0; k < tanks[j].mStaffs.Length; k++)
                {
                    if (tanks[j].mStaffs[k] == unequipedStaffs[i].mID)
                    {
                        equiped = true;
                        break;
                    }
                }

                if(equiped)
                    break;
            }

            if (!equiped)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Maps attribute keys to the case numbers used below. The map is built on first use and shared
    /// by all later calls.
    /// </summary>
    static Dictionary<string, int> mc;

    public static string AttributeToString(TankTable.Data tankData, string key)
    {
        var ammoData = AmmoTable.Get(tankData.mAmmo);
        string str = string.Empty;

        // A null key, or one missing from the map, gives an empty string.
        if (key != null)
        {
            if(mc == null)
            {
                mc = new Dictionary<string, int>(18);
                mc.Add("attr_damage", 0);
                mc.Add("attr_reload_time", 1);
                mc.Add("attr_penetration", 2);
                mc.Add("attr_critical", 3);
                mc.Add("attr_min_spread", 4);
                mc.Add("attr_max_spread", 5);
                mc.Add("attr_aiming_speed", 6);
                mc.Add("attr_hp", 7);
                mc.Add("attr_armor_turret", 8);
                mc.Add("attr_armor_hull", 9);
                mc.Add("attr_turret_traverse_speed", 10);
                mc.Add("attr_traverse_speed", 11);
                mc.Add("attr_flexibility", 12);
                mc.Add("attr_speed_limit", 13);
                mc.Add("attr_acceleration", 14);
                mc.Add("attr_view_range", 15);

                mc.Add("attr_exp_bonus", 16);
                mc.Add("attr_silver_bonus", 17);
            }

            int s2;
            if(mc.TryGetValue(key, out s2))
            {
                switch (s2)
                {
                    case 0:
                        // Damage is shown as a range; for example, min 100 and max 150 give
                        // "100~150".
                        str = ammoData.mMinDamage.ToString() + "~" + ammoData.mMaxDamage.ToString();
                        break;
                    case 1:
                        str = ammoData.mReloadTime.ToString("0.00") + Localization2.Get("unit_second");
                        break;
                    case 2:
                        str = ammoData.mPenetration.ToString();
                        break;
                    case 3:
                        // Critical is stored as a fraction; for example, 0.125 becomes "12.5%".
                        float percentageCritical = 100f* ammoData.mCritical;
                        str = percentageCritical.ToString("0.0") + "%";
                        break;
                    case 4:
                        str = ammoData.mMinSpread.ToString("0.00");
                        break;
                    case 5:
                        str = ammoData.mFireSpread.ToString("0.00");
                        break;
                    case 6:
                        str = ammoData.mAimSpeed.ToString("0.00");
                        break;
                    case 7:
                        str = tankData.mMaxHP.ToString();
                        break;
                    case 8:
                        // Armor is listed as front/sides/rear, for the turret here and for the
                        // hull in the next case.
                        str = tankData.mArmor[(int)TankArmorType.TurretFront].ToString() + "/" + tankData.mArmor[(int)TankArmorType.TurretLR].ToString() + "/" + tankData.mArmor[(int)TankArmorType.TurretRear].ToString();
                        break;
                    case 9:
                        str = tankData.mArmor[(int)TankArmorType.HullFront].ToString() + "/" + tankData.mArmor[(int)TankArmorType.HullLR].ToString() + "/" + tankData.mArmor[(int)TankArmorType.HullRear].ToString();
                        break;
                    case 10:
                        str = tankData.mTurretYawSpeed.ToString("0.0");
                        break;
                    case 11:
                        str = tankData.mMaxAngularSpeed.ToString("0.0");
                        break;
                    case 12:
                        str = "50.3";
                        break;
                    case 13:
                        // The stored forward speed is multiplied by 3.6 before formatting; for
                        // example, 10 becomes "36.0".
                        str = (tankData.mMaxForwardSpeed * 3.6f).ToString("0.0"); 
                        break;
                    case 14:
                        str = tankData.mAcceleration.ToString("0.0");
                        break;
                    case 15:
                        str = tankData.mViewRange.ToString("0.0");
                        break;
                    case 16:
                    case 17:
                        str = "0%";
                        break;
                    default:
                        break;
                }
            }            
        }

        return str;
    }

    /// <summary>
    /// Reads only the low four bits, one per class index 0 to 3. With all four set, the localized
    /// any-class label is returned. Otherwise the set classes are joined with "/"; for example,
    /// flag 5 (bits 0 and 2) gives the names for tank_class_0 and tank_class_2, and flag 0 gives an
    /// empty string.
    /// </summary>
    public static string ClassFlagToString(short flag)
    {
        string str = string.Empty;

        bool isAll = true;

        for (int s = 0; s < 4; s++)
        {
            if ((flag & (1 << s)) == 0)
            {
                isAll = false;
            }
        }

        if (isAll)
        {
            str = Localization2.Get("tank_class_any");
        }
        else
        {
            for (int s = 0; s < 4; s++)
            {
                if ((flag & (1 << s)) > 0)
                {
                    if (str.Length > 0) str += "/";
                    str += Localization2.Get("tank_class_" + s.ToString());
                }
            }
        }

        return str;
    }

    public static float CaculateStaffModify(AugmentType augType, short staffKind, short targetLv, short[] randomAugments, short[] augmentLvs)
    {
        float result = 0f;

        var staffData = StaffTable.Get(staffKind);

        if (staffData == null)
        {
            return result;
        }

        // Each eligible fixed augmentation replaces the result rather than adding to it, so the
        // last eligible one wins. Its value grows linearly with level; for example, base 2 and
        // delta 0.5 at level 4 give 4.
        for (int i = 0; i < staffData.mNumAugmentations; i++)
        {
            if (AttributeHelp.Eligible(staffData.mAugmentations[i].mType, augType))
            {
                result = staffData.mAugmentations[i].mBaseData + targetLv * staffData.mAugmentations[i].mDeltaData;
            }
        }

        // Random augment i counts only when the target level reaches its unlock level and i is
        // below the number of random augments active for the staff's rating. Eligible ones add the
        // table value at that augment's level, so randomAugments and augmentLvs need an entry for
        // every active index.
        for (int i = 0; i < 3; i++)
        {
            if (targetLv >= Defines.StaffRandomAugmentUnlockLevel[i] &&
                i < Defines.StaffRandomAugmentActive[staffData.mRating - 1])
            {
                if (AttributeHelp.Eligible((AugmentType)randomAugments[i], augType))
                {
                    var augmentData = StaffRandomAugmentTable.Get(randomAugments[i]);
                    if (augmentData != null)
                    {
                        result += augmentData.mData[augmentLvs[i]];
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the exterior's augment value when its type is eligible, and 0 otherwise, including
    /// for unknown exteriors.
    /// </summary>
    public static float CaculateExteriorModify(AugmentType augType, short exteriorKind)
    {
        float result = 0f;
        ExteriorTable.Data exteriorData = ExteriorTable.Get(exteriorKind);

        if (exteriorData == null)
        {
            return result;
        }

        if (AttributeHelp.Eligible(exteriorData.mAugmentType, augType))
        {
            result = exteriorData.mAugmentData;
        }

        return result;
    }

    public static bool IsAvaliable(short tank)
    {
        var v = LocalInventory.GetVehicleByKind(tank);
        return IsAvaliable(v);
    }

    /// <summary>
    /// A vehicle is usable when it is owned, when it has a non-zero expiry still later than
    /// Timer.sysTime, or when its kind is listed as a free tank. A null vehicle is not usable.
    /// </summary>
    public static bool IsAvaliable(Instance.Vehicle v)
    {
        if (v != null)
        {
            if (v.mOwned)
                return true;

            if (v.mExpireTime != 0 && Timer.sysTime < v.mExpireTime)
                return true;

            if (LocalFreeTank.HasTank(v.mKind))
                return true;
        }
        return false;
    }
}
