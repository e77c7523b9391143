/*
 * Keeps the client's copy of the player's inventory in one static map from Int16 item id to item,
 * shared by staff, vehicles, crews, chests, trial cards and exteriors. Start registers a handler
 * per server message. An InventoryLoad sequence rebuilds the map: phase 0 clears it, phase 1 adds
 * a batch of one item type, and phase 2 refreshes LocalPlayer. The other handlers add, patch or
 * remove single entries and raise Events so listeners can redraw, while the static query methods
 * scan the map by id, type or kind, and OnDestroy empties it. Each handler must read its fields in
 * exactly the order the server writes them, or every later field in that message is misread.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
///  本地库存管理
/// </summary>
public class LocalInventory : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// 组队数量
    /// </summary>
    public static int crewSize { get { return mCrewSize; } }

    /// <summary>
    /// Each subscription routes one UserMessage to a handler that parses its payload from the
    /// BinaryReader it is given; the handlers are only registered once Unity calls Start on this
    /// component.
    /// </summary>
    void Start()
    {
        Servers.Forward.Subscribe(UserMessage.InventoryLoad, OnMsgInventoryLoad);
        Servers.Forward.Subscribe(UserMessage.VehicleUpgrade, OnMsgVehicleUpgrade);
        Servers.Forward.Subscribe(UserMessage.VehicleEquipStaff, OnMsgVehicleEquipStaff);
        Servers.Forward.Subscribe(UserMessage.VehicleDemountStaff, OnMsgVehicleDemountStaff);
        Servers.Forward.Subscribe(UserMessage.StaffAdd, OnMsgStaffAdd);
        Servers.Forward.Subscribe(UserMessage.StaffUpgrade, OnMsgStaffUpgrade);

        Servers.Forward.Subscribe(UserMessage.CrewRecruit, OnMsgCrewRecruit);
        Servers.Forward.Subscribe(UserMessage.CrewAdd, OnMsgCrewAdd);
        Servers.Forward.Subscribe(UserMessage.CrewFusion, OnMsgCrewFusion);
        Servers.Forward.Subscribe(UserMessage.CrewEvolve, OnMsgCrewEvolve);

        Servers.Forward.Subscribe(UserMessage.ChestAdd, OnMsgChestAdd);
        Servers.Forward.Subscribe(UserMessage.ChestUpdate, OnMsgChestUpdate);
        Servers.Forward.Subscribe(UserMessage.ChestOpen, OnMsgChestOpen);

        Servers.Forward.Subscribe(UserMessage.WPChestOpen, OnMsgWPChestOpen);
        Servers.Forward.Subscribe(UserMessage.WPStorePurchase, OnMsgWPStorePurchase);

        Servers.Forward.Subscribe(UserMessage.TrialCardAdd, OnMsgTrialCardAdd);
        Servers.Forward.Subscribe(UserMessage.TrialCardUpdate, OnMsgTrialCardUpdate);

        Servers.Forward.Subscribe(UserMessage.SpeakerUpdate, OnMsgSpeakerUpdate);

        Servers.Forward.Subscribe(UserMessage.ExteriorAdd, OnExteriorAdd);
        Servers.Forward.Subscribe(UserMessage.VehicleEquipExterior, OnVehicleEquipExterior);
        Servers.Forward.Subscribe(UserMessage.VehicleMasteryUpdate, OnVehicleMasteryUpdate);
    }

    void OnMsgCrewRecruit(BinaryReader br)
    {
        // type later indexes mRecruitEnsure and kind indexes Defines.RecruitBatch. The payload
        // carries no crew count, so the number of ids read comes from the local table: if
        // RecruitBatch[kind] is 10, ten Int16 ids follow, and a table that disagrees with the
        // server shifts the recruit time and ensure fields.
        Int16 type = br.ReadInt16();
        Int16 kind = br.ReadInt16();
        List<long> crews = new List<long>();
        for (int crew = 0; crew < Defines.RecruitBatch[kind]; crew++)
            crews.Add(br.ReadInt16());

        // Update recruit info.
        LocalAccount.Data.mFreeRecruitTime = br.ReadInt64();
        LocalAccount.Data.mRecruitEnsure[type] = br.ReadInt16();

        // The event carries only the recruited ids, widened to long; no crew is added to mItems
        // here.
        Events.Invoke(EventEnum.CrewRecruit, crews);
    }

    void OnMsgCrewEvolve(BinaryReader br)
    {
        // The evolved crew arrives as a full record and replaces whatever entry had its id, then
        // the crews used up are removed.
        Instance.Crew crew = new Instance.Crew();
        crew.Read(br);
        mItems[crew.mID] = crew;

        // Remove food items..
        Int16 foodCount = br.ReadInt16();
        // Dictionary.Remove does nothing for an id that is not in the map, so an unknown food id
        // is passed over without error.
        for (int idx = 0; idx < foodCount; idx++)
        {
            Int16 foodID = br.ReadInt16();
            mItems.Remove(foodID);
        }

        Events.Invoke(EventEnum.CrewEvolved, crew); 
    }

    void OnMsgCrewFusion(BinaryReader br)
    {
        // Same payload shape and map update as OnMsgCrewEvolve: the resulting crew first, then an
        // Int16 count and the ids of the crews consumed.
        Instance.Crew crew = new Instance.Crew();
        crew.Read(br);
        mItems[crew.mID] = crew;

        // Remove food items..
        Int16 foodCount = br.ReadInt16();
        for (int idx = 0; idx < foodCount; idx++)
        {
            Int16 foodID = br.ReadInt16();
            mItems.Remove(foodID);
        }

        Events.Invoke(EventEnum.CrewFusioned, crew);
    }

    void OnDestroy()
    {
        // mItems is static and outlives this component, so clearing it here stops a later instance
        // or static query from seeing the old inventory.
        mItems.Clear();
    }

    void OnMsgInventoryLoad(BinaryReader br)
    {
        // The first Int16 is the load phase: 0 starts a reload, 1 carries one batch, 2 ends it;
        // any other value does nothing.
        switch (br.ReadInt16())
        {
            case 0:
                // Load begin.
                mItems.Clear();
                break;
            case 1:
                // Loading inventory items.
                InventoryType type = (InventoryType)br.ReadInt16();
                // Each batch is one type's Int16 count followed by that many records; the indexer
                // overwrites a repeated id instead of throwing, and a type not listed here leaves
                // its batch unread.
                switch (type)
                {
                    case InventoryType.Staff:
                        {
                            Int16 count = br.ReadInt16();
                            for (Int16 i = 0; i < count; i++)
                            {
                                Instance.Staff staff = new Instance.Staff();
                                staff.Read(br);
                                mItems[staff.mID] = staff;
                            }
                        }
                        break;
                    case InventoryType.Vehicle:
                        {
                            Int16 count = br.ReadInt16();
                            for (Int16 i = 0; i < count; i++)
                            {
                                Instance.Vehicle vehicle = new Instance.Vehicle();
                                vehicle.Read(br);
                                mItems[vehicle.mID] = vehicle;
                            }
                        }
                        break;
                    case InventoryType.Crew:
                        {
                            Int16 count = br.ReadInt16();
                            for (Int16 i = 0; i < count; ++i)
                            {
                                Instance.Crew crew = new Instance.Crew();
                                crew.Read(br);

                                mItems[crew.mID] = crew;
                            }
                            // crewSize is set to this batch's count rather than added to, so it
                            // reflects only the latest Crew batch.
                            mCrewSize = count;
                        }
                        break;
                    case InventoryType.Chest:
                        {
                            Int16 count = br.ReadInt16();
                            for (Int16 i = 0; i < count; i++)
                            {
                                Instance.Chest chest = new Instance.Chest();
                                chest.Read(br);
                                mItems[chest.mID] = chest;
                            }
                        }
                        break;
                    case InventoryType.TrialCard:
                        {
                            Int16 count = br.ReadInt16();
                            for (Int16 i = 0; i < count; i++)
                            {
                                Instance.TrailCard instance = new Instance.TrailCard();
                                instance.Read(br);
                                mItems[instance.mID] = instance;
                            }
                        }
                        break;
                    case InventoryType.Exterior:
                        {
                            Int16 count = br.ReadInt16();
                            for (Int16 i = 0; i < count; i++)
                            {
                                Instance.Exterior instance = new Instance.Exterior();
                                instance.Read(br);
                                mItems[instance.mID] = instance;
                            }
                        }
                        break;
                }
                break;
            case 2:
                // Load end.
                LocalPlayer.Refresh();
                break;
        }
    }

    void OnMsgVehicleUpgrade(BinaryReader br)
    {
        // Only ownership and expiry are copied from the incoming record onto the stored vehicle,
        // so references held elsewhere see the change; a vehicle id not in the map is ignored and
        // no event fires.
        Instance.Vehicle rec = new Instance.Vehicle();
        rec.Read(br);

        Instance.Vehicle instance = Get<Instance.Vehicle>(rec.mID);
        if (instance != null)
        {
            bool showTank = false;
            // The tank reward display and garage reset run only when mOwned goes from false in the
            // stored vehicle to true in the message, not on every upgrade.
            if (!instance.mOwned && rec.mOwned)
            {
                showTank = true;
            }

            instance.mOwned = rec.mOwned;
            instance.mExpireTime = rec.mExpireTime;

            if (showTank)
            {
                ShowRewards.ShowTank(rec.mKind, 0);
                GarageExhibition.Reset();
            }
            Events.Invoke(EventEnum.TankUpgrade, instance);
        }
    }

    void OnMsgVehicleEquipStaff(BinaryReader br)
    {
        // demounted is the id of the vehicle that previously held this staff's slot, or -1 when
        // none did.
        Int16 vID = br.ReadInt16();
        Int16 sID = br.ReadInt16();
        Int16 demounted = br.ReadInt16();

        Instance.Vehicle vehicle = Get<Instance.Vehicle>(vID);
        Instance.Staff staff = Get<Instance.Staff>(sID);

        // The slot comes from the staff's table entry (mApplicableSlot), so the message never
        // names it.
        StaffTable.Data sdata = StaffTable.Get(staff.mKind);

        // If there is previous staff equiped with this staff slot, demount it.
        if (demounted != -1)
        {
            Instance.Vehicle prev = Get<Instance.Vehicle>(demounted);
            // The previous vehicle is cleared before the new one is set, so if both ids name the
            // same vehicle the staff still ends up equipped.
            prev.mStaffs[(int)sdata.mApplicableSlot] = -1;
        }
        vehicle.mStaffs[(int)sdata.mApplicableSlot] = staff.mID;

        Events.Invoke(EventEnum.StaffEquip, vehicle, staff);
    }

    void OnMsgVehicleDemountStaff(BinaryReader br)
    {
        Int16 vID = br.ReadInt16();
        Int16 sloti = br.ReadInt16();

        Instance.Vehicle vehicle = Get<Instance.Vehicle>(vID);
        // Here the slot index comes straight from the message, and -1 is the same empty marker the
        // equip handler writes.
        vehicle.mStaffs[(int)sloti] = -1;

        Events.Invoke(EventEnum.StaffDemount, vehicle);
    }

    void OnMsgStaffAdd(BinaryReader br)
    {
        Instance.Staff staff = new Instance.Staff();
        staff.Read(br);

        // The indexer replaces any staff already stored under this id.
        mItems[staff.mID] = staff;
        Events.Invoke(EventEnum.StaffAdd);
    }

    void OnMsgStaffUpgrade(BinaryReader br)
    {
        Instance.Staff src = new Instance.Staff();
        src.Read(br);

        // The staff consumed by the upgrade are removed before the upgraded staff is looked up.
        Int16 count = br.ReadInt16();
        for (Int16 i = 0; i < count; i++)
        {
            Int16 id = br.ReadInt16();
            mItems.Remove(id);
        }

        // Level, augment level, augment type and experience are copied onto the stored object; an
        // unknown id gets no update and no event.
        Instance.Staff staff = Get<Instance.Staff>(src.mID);
        if (staff != null)
        {
            staff.mLevel = src.mLevel;
            staff.mAugmentLevel = src.mAugmentLevel;
            staff.mAugmentType = src.mAugmentType;
            staff.mExperience = src.mExperience;

            Events.Invoke(EventEnum.StaffUpgrade, staff);
        }
    }

    void OnMsgCrewAdd(BinaryReader br)
    {
        Instance.Crew crew = new Instance.Crew();
        crew.Read(br);

        // A repeated id is logged and the stored crew kept, and mCrewSize is incremented in both
        // branches.
        if (!mItems.ContainsKey(crew.mID))
        {
            mItems.Add(crew.mID, crew);
        }
        else
        {
            Debug.LogError("Attempting to insert a crew with reoccuring id:" + crew.mID);
        }
        mCrewSize++;
    }

    void OnMsgChestAdd(BinaryReader br)
    {
        Instance.Chest instance = new Instance.Chest();
        instance.Read(br);

        // ChestUpdate fires only when a new chest was actually inserted.
        if (!mItems.ContainsKey(instance.mID))
        {
            mItems.Add(instance.mID, instance);
            Events.Invoke(EventEnum.ChestUpdate);
        }
        else
        {
            Debug.LogError("Attempting to insert a chest with reoccuring id:" + instance.mID);
        }
    }

    void OnMsgChestUpdate(BinaryReader br)
    {
        Instance.Chest instance = new Instance.Chest();
        instance.Read(br);

        // Only kind and stack are copied into the stored chest; an unknown id is logged and no
        // event fires.
        Instance.Chest chest = Get<Instance.Chest>(instance.mID);
        if (chest != null)
        {
            chest.mKind = instance.mKind;
            chest.mStack = instance.mStack;

            Events.Invoke(EventEnum.ChestUpdate);
        }
        else
        {
            Debug.LogError("Attempting to update a non existing chest with id:" + instance.mID);
        }
    }

    void OnMsgChestOpen(BinaryReader br)
    {
        // Payload order: chest id, a UInt16 count of reward ids, the ids, then this chest's new
        // open counter and the next free open time.
        List<Int16> ids = new List<Int16>();

        Int16 chestID = br.ReadInt16();
        UInt16 count = br.ReadUInt16();
        for (int id = 0; id < count; id++)
        {
            Int16 rwID = br.ReadInt16();
            ids.Add(rwID);
        }

        // mChestOpenTimes is indexed by the chest id read at the start of the payload.
        LocalAccount.Data.mChestOpenTimes[chestID] = br.ReadInt16();
        LocalAccount.Data.mFreeChestOpenTime = br.ReadInt64();

        Events.Invoke(EventEnum.ChestOpen);
        ChestStaffPanel.Show(chestID, ids);

        // 检查是否开启手册
        LocalHandbook.Instance.TouchoffHandbook(LocalHandbook.EHandBookType.handbook_staff);
    }

    void OnMsgWPChestOpen(BinaryReader br)
    {
        // Payload order: an Int32 count of rewards and the rewards, then an Int32 count of Int64
        // time offsets and the offsets.
        Int32 rewardSize = br.ReadInt32();
        List<DataStructure.Reward> rewards = new List<DataStructure.Reward>();
        for (int i = 0; i < rewardSize; i++)
        {
            DataStructure.Reward data = new DataStructure.Reward();
            data.Read(br);
            rewards.Add(data);
        }

        // 用于战车雷达的展示逻辑
        Int32 offsetSize = br.ReadInt32();

        List<long> rewardTimeoffset = new List<long>();
        for (int i = 0; i < offsetSize; i++)
        {
            long offset = br.ReadInt64();
            rewardTimeoffset.Add(offset);
        }

        for (int i = 0; i < rewards.Count; i++)
        {
			// Offsets pair with rewards by index and default to 0 when there are fewer offsets: 3
			// rewards and 1 offset give rewards 1 and 2 an offset of 0. Only tank and exterior
			// rewards get this display, while every reward goes to the panel.
			long offset = i >= rewardTimeoffset.Count ? 0 : rewardTimeoffset [i];
			if (rewards [i].IsTank) {
				ShowRewards.ShowTank (rewards [i].mShortParam, offset);
			}
			else if (rewards [i].IsExterior) {
				ShowRewards.ShowExterior (rewards [i].mShortParam, offset);
			}
        }

        WPChestDisplayPanel.Show(rewards);
        Events.Invoke(EventEnum.WPChestOpen);
    }

    void OnMsgWPStorePurchase(BinaryReader br)
    {
        Int32 success = br.ReadInt32();
        // Any non-zero result shows nothing and raises no event.
        if (success == 0) // Purchase succeed.
        {
            Popup.Show(Localization2.Get("wpstore_purchase_success"));
            Events.Invoke(EventEnum.WPStorePurchase);
        }
    }

    void OnMsgTrialCardAdd(BinaryReader br)
    {
        Instance.TrailCard instance = new Instance.TrailCard();
        instance.Read(br);

        // A repeated trial card id is dropped with no log and no event.
        if (!mItems.ContainsKey(instance.mID))
        {
            mItems.Add(instance.mID, instance);
            Events.Invoke(EventEnum.TrialCardUpdate, instance.mKind);
        }
    }

    void OnMsgTrialCardUpdate(BinaryReader br)
    {
        Instance.TrailCard instance = new Instance.TrailCard();
        instance.Read(br);

        // Kind and stack are copied onto the stored card, and the event passes the card's kind,
        // not its id.
        Instance.TrailCard trial = Get<Instance.TrailCard>(instance.mID);
        if (trial != null)
        {
            trial.mKind = instance.mKind;
            trial.mStack = instance.mStack;

            Events.Invoke(EventEnum.TrialCardUpdate, trial.mKind);
        }
    }

    void OnMsgSpeakerUpdate(BinaryReader br)
    {
        Int16 id = br.ReadInt16();
        // The speaker id is kept in the account data, not in mItems.
        LocalAccount.Data.mSpeaker = id;
        Events.Invoke(EventEnum.SpeakerUpdate);
    }

    void OnExteriorAdd(BinaryReader br)
    {
        Instance.Exterior instance = new Instance.Exterior();
        instance.Read(br);
        // Only a newly inserted exterior is shown, with offset 0; a repeated id is dropped.
        if (!mItems.ContainsKey(instance.mID))
        {
            mItems.Add(instance.mID, instance);
            ShowRewards.ShowExterior(instance.mKind, 0);
        }
    }

    void OnVehicleEquipExterior(BinaryReader br)
    {
        Int16 vehicleId = br.ReadInt16();
        Int16 exteriorId = br.ReadInt16();

        Instance.Vehicle vehicle = Get<Instance.Vehicle>(vehicleId);
        if (vehicle != null)
        {
            // The exterior id is stored as sent, without a lookup in mItems.
            vehicle.mExterior = exteriorId;
            Events.Invoke(EventEnum.ExteriorEquip, vehicle);
        }
    }

    void OnVehicleMasteryUpdate(BinaryReader br)
    {
        Int16 vehicleId = br.ReadInt16();
        // Mastery arrives as an Int64 and replaces the stored value.
        long mastery = br.ReadInt64();

        Instance.Vehicle vehicle = Get<Instance.Vehicle>(vehicleId);
        if (vehicle != null)
        {
            vehicle.mMastery = mastery;
            Events.Invoke(EventEnum.VehicleMasteryUpdate, vehicle);
        }
    }

    public static List<T> GetListOf<T>() where T : Instance.Item
    {
        // Linear scan of the whole map; results follow Dictionary enumeration order, which is not
        // sorted by id.
        List<T> cols = new List<T>();
        foreach (Instance.Item item in mItems.Values)
        {
            if (item is T)
            {
                cols.Add(item as T);
            }
        }

        return cols;
    }

    public static T GetFirstOf<T>() where T : Instance.Item
    {
        // Returns whichever matching item the enumeration reaches first, or null when none match.
        foreach (Instance.Item item in mItems.Values)
        {
            if (item is T)
            {
                return item as T;
            }
        }
        return null;
    }

    public static T Get<T>(Int16 id) where T : Instance.Item
    {
        // Gives null both when the id is missing and when the item stored there is not a T,
        // because as yields null on a type mismatch.
        Instance.Item item = null;
        mItems.TryGetValue(id, out item);
        return item as T;
    }

    public static Instance.Vehicle GetVehicleByKind(Int16 kind)
    {
        // If more than one vehicle has this kind, the first found in enumeration order is
        // returned; null when none does.
        foreach (Instance.Item item in mItems.Values)
        {
            Instance.Vehicle vehicle = item as Instance.Vehicle;

            if (vehicle != null && vehicle.mKind == kind)
            {
                return vehicle;
            }
        }
        return null;
    }

    public static Instance.TrailCard GetTrialByKind(Int16 kind)
    {
        foreach (Instance.Item item in mItems.Values)
        {
            Instance.TrailCard card = item as Instance.TrailCard;

            if (card != null && card.mKind == kind)
            {
                return card;
            }
        }
        return null;
    }

    public static Instance.Staff GetStaffByKind(Int16 kind)
    {
        // Staff of one kind can be held more than once (see GetStaffCountByKind), so this returns
        // only the first match.
        foreach (Instance.Item item in mItems.Values)
        {
            Instance.Staff card = item as Instance.Staff;

            if (card != null && card.mKind == kind)
            {
                return card;
            }
        }
        return null;
    }

    public static Instance.Chest GetChestByKind(Int16 kind)
    {
        foreach (Instance.Item item in mItems.Values)
        {
            Instance.Chest chest = item as Instance.Chest;
            if (chest != null && chest.mKind == kind)
            {
                return chest;
            }
        }
        return null;
    }

    public static Instance.Exterior GetExteriorByKind(Int16 kind)
    {
        foreach (Instance.Item item in mItems.Values)
        {
            Instance.Exterior cosmetics = item as Instance.Exterior;
            if (cosmetics != null && cosmetics.mKind == kind)
            {
                return cosmetics;
            }
        }
        return null;
    }

    public static Int32 GetStaffCountByKind(Int16 kind)
    {
        // Counts every staff of this kind, e.g. three copies of kind 5 give 3; 0 when none are
        // held.
        Int32 num = 0;

        foreach (Instance.Item item in mItems.Values)
        {
            Instance.Staff card = item as Instance.Staff;

            if (card != null && card.mKind == kind)
            {
                ++num;
            }
        }

        return num;
    }

    public static List<Instance.Vehicle> GetAvaliableVehicles()
    {
        List<Instance.Vehicle> vehicles = new List<Instance.Vehicle>();
        foreach (Instance.Item item in mItems.Values)
        {
            Instance.Vehicle vehicle = item as Instance.Vehicle;
            if (vehicle != null)
            {
                // A vehicle is listed if owned, or if it has a nonzero expiry later than
                // Timer.sysTime, or if LocalFreeTank has its kind; an unowned vehicle with
                // mExpireTime 0 can only get in through the last check.
                if (vehicle.mOwned)
                {
                    vehicles.Add(vehicle);
                }
                // 限时抢先试玩，只要不超过试玩时限也显示在战车库
                else if (vehicle.mExpireTime != 0 && Timer.sysTime < vehicle.mExpireTime)
                {
                    vehicles.Add(vehicle);
                }
                else if(LocalFreeTank.HasTank(vehicle.mKind))
                {
                    vehicles.Add(vehicle);
                }
            }
        }
        return vehicles;
    }

    public static List<Instance.Staff> GetStaffOn(Instance.Vehicle v)
    {
        List<Instance.Staff> staffs = new List<Instance.Staff>();
        // v.mStaffs needs at least Defines.NumStaffSlots entries; a slot id with no matching Staff
        // in the map is skipped, so the result lists equipped staff in slot order.
        for (int slot = 0; slot < Defines.NumStaffSlots; slot++)
        {
            Instance.Staff staff = Get<Instance.Staff>(v.mStaffs[slot]);
            if (staff != null) { staffs.Add(staff); }
        }
        return staffs;
    }

    public static void SwitchBattleTankByOffset(int offset, int minGrade = 0)
    {
        
    }

#region  宝箱检查

	/// <summary>
	///  检查是否有可开启的宝箱
	/// </summary>
	public static bool HasOpenableChest()
	{
        // Returns true at the first chest with a positive stack; an empty inventory gives false.
        foreach ( Instance.Item item in mItems.Values )
        {
            Instance.Chest chest = item as Instance.Chest;
            if ( null != chest && chest.mStack > 0 )
                return true;
        }
		
		return false;
	}
#endregion
#region 战车尖兵组合
	/// <summary>
	/// 获得战车尖兵组合加成
	/// </summary>
	public static List<string> GetCrewAugmentationsByCrewSetTableData(CrewSetTable.Data data)
	{
		// Builds display lines: one per set member, coloured if a qualifying battle crew exists
		// and grey otherwise, then, for each of the two skill tiers, a header with its required
		// count followed by one line per augmentation.
		List<string> result = new List<string>();

		for ( int i=0; i<Defines.NumCrewSetMembers; ++i ) 
        {
            bool bHaveCrew = false;
            // Battle crew slots holding -1 are empty and skipped; a crew qualifies only if its
            // group is this member and its rating is at least Defines.MinCrewSetActiveRating.
            for( int j = 0; j < LocalAccount.Data.mBattleCrews.Length; ++j )
            {
                if( LocalAccount.Data.mBattleCrews[j] == -1 )
                    continue;
                Instance.Crew crew = LocalInventory.Get<Instance.Crew>( LocalAccount.Data.mBattleCrews[j] );
                if( crew.data.mGroup == data.mMembers[i] && crew.data.mRating >= Defines.MinCrewSetActiveRating )
                {
                    bHaveCrew = true;
                    continue;
                }
            }

			if ( bHaveCrew )
			{
				string nameKey = CrewTable.GetNameKeyByGroupId(data.mMembers[i]);	
				// The member's name key is matched against LocalPlayer.crew to pick a colour tag
				// from that crew's rating; ratings outside 1 to 5 get no tag, and each matching
				// crew adds its own line.
				for( int j = 0; j < LocalPlayer.crew.Length; ++j )
				{
					if( LocalPlayer.crew[j] != null && LocalPlayer.crew[j].data.mNameKey == nameKey )
					{
						string strPlus = string.Empty;
						switch( LocalPlayer.crew[j].data.mRating )
						{
						case 1: strPlus = "[FFFFFF]";break;
						case 2: strPlus = "[76DF80]";break;
						case 3: strPlus = "[52caff]";break;
						case 4: strPlus = "[9071f6]";break;
						case 5: strPlus = "[f2a65b]";break;
						}
						strPlus = strPlus + Localization2.Get( CrewTable.GetNameKeyByGroupId(data.mMembers[i]) );
						result.Add( strPlus );
					}
				}
			}
			else
			{
				string str = "[383838FF]" + Localization2.Get( CrewTable.GetNameKeyByGroupId(data.mMembers[i]) );
				result.Add( str );
			}
		}

		int havecrewcnt = LocalInventory.GetHaveCrewCnt(data);
		// Exactly two tiers are read, so Defines.CrewSetSKillCondition and data.mAugmentations
		// need at least two entries; a tier's header uses the active colour when havecrewcnt meets
		// its condition, and both branches list the same augmentation lines.
		for ( int i=0; i<2; ++i )
		{
			if ( havecrewcnt >= Defines.CrewSetSKillCondition[i] )
			{
				string npcname = "[52BF42FF](" + Defines.CrewSetSKillCondition[i] + ")" + Localization2.Get("crew_group");
				result.Add( npcname );
				for( int j = 0; j < data.mAugmentations[i].Count; ++j )
				{
					// mData is a fraction shown as a whole percent: 0.15 becomes Round(15) = 15
					// and shows +15%, and Abs turns -0.1 into +10%.
					string str = GameUtility.AugmentTypeToString(data.mAugmentations[i][j].mType) + "+" + Mathf.Abs(Mathf.Round(data.mAugmentations[i][j].mData * 100)).ToString() + "%";
					result.Add( str );
				}
			}
			else
			{
				string npcname = "[383838FF](" + Defines.CrewSetSKillCondition[i] + ")" + Localization2.Get("crew_group");
				result.Add( npcname );
				for( int j = 0; j < data.mAugmentations[i].Count; ++j )
				{
					string str = GameUtility.AugmentTypeToString(data.mAugmentations[i][j].mType) + "+" + Mathf.Abs(Mathf.Round(data.mAugmentations[i][j].mData * 100)).ToString() + "%";
					result.Add( str );
				}
			}
		}
		return result;
	}

	/// <summary>
	/// 擁有此组合中指定数量的“傳奇”及以上级别的NPC
	/// </summary>
	public static int GetHaveCrewCnt(CrewSetTable.Data data)
	{
		// Counts battle crews, not set members: each non-empty slot whose crew meets the rating
		// floor adds 1 if its group is any member of the set, and break keeps one crew from adding
		// twice, so two battle crews of the same group add 2.
		int ret = 0;
		for( int i = 0; i < LocalAccount.Data.mBattleCrews.Length; ++i )
		{
            if( LocalAccount.Data.mBattleCrews[i] == -1 )
                continue;
            Instance.Crew crew = LocalInventory.Get<Instance.Crew>( LocalAccount.Data.mBattleCrews[i] );
            if( crew.data.mRating < Defines.MinCrewSetActiveRating )
                continue;
			for( int j = 0; j < Defines.NumCrewSetMembers; ++j )
			{
				if( crew.data.mGroup == data.mMembers[j] )
				{
					ret ++;
					break;
				}
			}
		}

		return ret;
	}
#endregion

    /// <summary>
    /// Set from the latest Crew load batch and raised by one per CrewAdd message; read through
    /// crewSize.
    /// </summary>
    static Int32 mCrewSize = 0;
    /// <summary>
    /// The single store for every item type, keyed by item id; being static, it is shared by all
    /// LocalInventory instances and the static queries.
    /// </summary>
    static Dictionary<Int16, Instance.Item> mItems = new Dictionary<Int16, Instance.Item>();
}
