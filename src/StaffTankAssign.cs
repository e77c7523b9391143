/*
 * Shows the player's vehicles in a pooled scrolling list. For the selected vehicle it shows the
 * staff slots, the summed staff augment bonuses and the total staff level. Setup waits for
 * OnEnable with a nonzero vehicle kind from SetShowVehicle; it then fills the list, subscribes to
 * the selection and demount events, and preselects and scrolls to that vehicle.
 * OnStaffTankSelected stores mVehicle, which the attribute refresh, demount-all and demount
 * handlers read later. If the chosen item has no live instance yet, Update applies the highlight
 * once the scroll helper creates it.
 */
using UnityEngine;
using System.Collections.Generic;

public class StaffTankAssign : MonoBehaviour
{
    public StaffInformation[] staffs = new StaffInformation[3];
    public GameObject template;
    public UIScrollView scrollview;
    public Transform hightlight;
    public UIGrid attributeGrid;
    public GameObject attributeTemplate;
    public UILabel totalLevel;

    /// <summary>
    /// Proxies are taken from this pool and returned to it as the vehicle count changes, so
    /// mTargets holds one proxy per listed vehicle in sorted order.
    /// </summary>
    private ObjectPool<ScrollItemProxy<StaffTankItem>> mTargetPool = new ObjectPool<ScrollItemProxy<StaffTankItem>>();
    private ScrollItemHelper<StaffTankItem> scrollHelper;
    private List<ScrollItemProxy<StaffTankItem>> mTargets = new List<ScrollItemProxy<StaffTankItem>>();
    private const int mCol = 1;
    private const int mRow = 15;
    private Vector2 mItemSize = new Vector2(300.0f, 140.0f);
    private Instance.Vehicle mVehicle;
    /// <summary>
    /// Holds a proxy whose item had no instance when it was selected; UpdateOnProxyInstance polls
    /// it each frame and clears it once the highlight is applied.
    /// </summary>
    private ScrollItemProxy<StaffTankItem> onInstanceProxy;
    private bool mInitialized;
    private short mShowVehicle;

    /// <summary>
    /// Runs setup at most once, and only after a nonzero kind was set; an enable while the kind is
    /// still zero leaves mInitialized false, so a later enable tries again. StaffTankPanel.Start
    /// sets the kind and then reactivates this object through SetTab, which triggers this method
    /// again.
    /// </summary>
    private void OnEnable()
    {
        if (!mInitialized && mShowVehicle != 0)
        {
            Initialize();
            mInitialized = true;
        }
    }

    public void SetShowVehicle(short showVehicle)
    {
        mShowVehicle = showVehicle;
    }

    private void Initialize()
    {
        StaffTankItem.SetTemplate(template);

        scrollHelper = new ScrollItemHelper<StaffTankItem>(scrollview);
        scrollview.onMomentumMove = OnScroll;

        Events.Subscribe< Instance.Vehicle>(EventEnum.StaffTankSelected, OnStaffTankSelected);
		Events.Subscribe<Instance.Vehicle>(EventEnum.StaffDemount, OnStaffDemount);

        hightlight.gameObject.SetActive(false);

        // The list must be filled before the preselection below, because OnStaffTankSelected
        // searches mTargets for the vehicle.
        RefreshTankList();

        if (mShowVehicle != 0)
        {
            Instance.Vehicle vehicle = LocalInventory.GetVehicleByKind(mShowVehicle);
            OnStaffTankSelected(vehicle);
            int nIndex = 0;
            foreach (var item in mTargets)
            {
                if (item.Data == mVehicle)
                {
                    // The distance to move is the item's top offset minus 305, clamped to the
                    // scroll room left between the content height and the visible clip height.
                    // Example: index 5 gives 5 × 140 − 305 = 395; with only 300 left to scroll, it
                    // moves 300. Indices 0 to 2 give at most 280 − 305, which clamps to 0, so
                    // there is no move.
                    float fSize = scrollview.bounds.size.y;
                    float fBoundsY = scrollview.panel.baseClipRegion.w - scrollview.panel.clipSoftness.y;
                    float fDeltaVisibleHeight = fSize - fBoundsY - scrollview.transform.localPosition.y;
                    float fHeightNotShowItem = Mathf.Max(0, mItemSize.y * nIndex - 305f);
                    float fDelta = Mathf.Min(fHeightNotShowItem, fDeltaVisibleHeight);

                    scrollview.MoveRelative(new Vector3(0f, fDelta, 0f));
                    break;
                }

                ++nIndex;
            }
        }
    }

    void Update()
    {
        UpdateOnProxyInstance();
    }

    private void OnScroll()
    {
        scrollHelper.Update(mTargets, mItemSize, mRow, mCol, false, false, false);
    }

    private void RefreshTankList()
    {
        List<Instance.Vehicle> vehiclelist = LocalInventory.GetListOf<Instance.Vehicle>();
        // Vehicles that VehicleUtils.IsAvaliable accepts go ahead of those it rejects; within a
        // group the comparer returns 0, and List.Sort is not stable, so the order inside each
        // group is not kept.
        vehiclelist.Sort((left, right) =>
        {
            bool bFindL = false;
            bool bFindR = false;
            List<Instance.Vehicle> listV = LocalInventory.GetListOf<Instance.Vehicle>();
            foreach (var vehicle in listV)
            {
                if (VehicleUtils.IsAvaliable(left))
                {
                    bFindL = true;
                }

                if (VehicleUtils.IsAvaliable(right))
                {
                    bFindR = true;
                }
            }

            if (bFindL && !bFindR)
            {
                return -1;
            }
            else if (!bFindL && bFindR)
            {
                return 1;
            }

            return 0;
        });
        // Grows or shrinks the proxy list to match the vehicle count. Example: 10 vehicles and 12
        // proxies give n = −2, so the first two proxies are reset and returned to the pool,
        // leaving 10.
        int n = vehiclelist.Count - mTargets.Count;
        for (int i = 0; i < n; ++i)
        {
            ScrollItemProxy<StaffTankItem> item = mTargetPool.Allocate();
            item.Parent = scrollview.transform;
            mTargets.Add(item);
        }

        if (n < 0)
        {
            for (int i = 0; i < -n; ++i)
            {
                mTargets[0].Reset();
                mTargetPool.Release(mTargets[0]);
                mTargets.RemoveAt(0);
            }
        }

        int iCount = mTargets.Count;
        for (int i = 0; i < iCount; ++i)
        {
            mTargets[i].Data = vehiclelist[i];
        }

        scrollHelper.Update(mTargets, mItemSize, mRow, mCol, true, true, true);
    }

    /// <summary>
    /// Handles both the StaffTankSelected event and the preselection in Initialize. If no proxy
    /// holds the vehicle, the staff widgets stay hidden and attributes are not refreshed, but
    /// mVehicle still changes.
    /// </summary>
    private void OnStaffTankSelected(Instance.Vehicle vehicle)
    {
        for (int i = 0; i < 3; ++i)
        {
            staffs[i].gameObject.SetActive(false);
        }

        mVehicle = vehicle;
        hightlight.gameObject.SetActive(false);
        foreach (var item in mTargets)
        {
            if (item.Data == mVehicle)
            {
                StaffTankItem tankItem = item.Instance;
                if (tankItem != null)
                {
                    tankItem.MoveUp();
                    hightlight.localPosition = tankItem.transform.localPosition;
                    hightlight.gameObject.SetActive(true);
                }
                else
                {
                    onInstanceProxy = item;
                }

                for(short i = 0; i < Defines.NumStaffSlots; ++i)
                {
                    Instance.Staff staff = LocalInventory.Get<Instance.Staff>(mVehicle.mStaffs[i]);
                    staffs[i].SetData(mVehicle, staff);
                    if (staff == null)
                    {
                        staffs[i].SetSlot(i);
                    }
                    staffs[i].gameObject.SetActive(true);
                }

                RefreshAttribute();
                
                break;
            }
        }
    }

    private void UpdateOnProxyInstance()
    {
        if (onInstanceProxy != null && onInstanceProxy.Instance != null)
        {
            StaffTankItem item = onInstanceProxy.Instance;
            item.MoveUp();
            hightlight.localPosition = item.transform.localPosition;
            hightlight.gameObject.SetActive(true);
            onInstanceProxy = null;
        }
    }

    /// <summary>
    /// Sums the bonuses of every staff on mVehicle per augment type. Each staff adds up to three
    /// fixed augmentations from StaffTable, plus each random augmentation that is active for its
    /// rating and unlocked at its level. The attribute rows are then rebuilt from that map.
    /// </summary>
    private void RefreshAttribute()
    {
        Dictionary<short, float> modifyMap = new Dictionary<short, float>();
        int totalLevel = 0;
        for (short i = 0; i < Defines.NumStaffSlots; ++i )
        {
            Instance.Staff staff = LocalInventory.Get<Instance.Staff>(mVehicle.mStaffs[i]);
            if (staff != null)
            {
                totalLevel += staff.mLevel;

                StaffTable.Data staffData = StaffTable.Get(staff.mKind);

                for (int j = 0; j < 3 && j < staffData.mNumAugmentations; ++j)
                {
                    float val;
                    AugmentType type;
                    GameUtility.CalcStaffAugmentModifier(staff, (short)j, out val, out type);

                    if (modifyMap.ContainsKey((short)staffData.mAugmentations[j].mType))
                    {
                        modifyMap[(short)staffData.mAugmentations[j].mType] += val;
                    }
                    else
                    {
                        modifyMap.Add((short)staffData.mAugmentations[j].mType, val);
                    }
                }

                for (int j = 0; j < staff.mAugmentType.Length; ++j)
                {
                    // The rating is a 1-based index into StaffRandomAugmentActive. Example: if
                    // that entry is 2, only random slots 0 and 1 can count, and each also needs
                    // the staff's level to reach StaffRandomAugmentUnlockLevel for that slot.
                    if (j >= Defines.StaffRandomAugmentActive[staffData.mRating - 1] ||
                        staff.mLevel < Defines.StaffRandomAugmentUnlockLevel[j])
                    {
                        continue;
                    }

                    StaffRandomAugmentTable.Data staffAugData = StaffRandomAugmentTable.Get(staff.mAugmentType[j]);
                    if (modifyMap.ContainsKey(staff.mAugmentType[j]))
                    {
                        modifyMap[staff.mAugmentType[j]] += staffAugData.mData[staff.mAugmentLevel[j]];
                    }
                    else
                    {
                        modifyMap.Add(staff.mAugmentType[j], staffAugData.mData[staff.mAugmentLevel[j]]);
                    }
                }
            }
        }

        List<Transform> attrs = attributeGrid.GetChildList();
        foreach (Transform child in attrs)
        {
            // DestroyImmediate removes the old rows now, so the Reposition calls below lay out
            // only the new rows in this same frame.
            DestroyImmediate(child.gameObject);
        }

        foreach (var item in modifyMap)
        {
            StaffTankAttribute attr = ((GameObject)Instantiate(attributeTemplate)).GetComponent<StaffTankAttribute>();
            attr.SetAttribute(item.Key, item.Value);
            attr.gameObject.transform.SetParent(attributeGrid.transform, false);
            attributeGrid.Reposition();
        }

        this.totalLevel.text = string.Format(Localization2.GetBold("staff_total_level"), totalLevel);
    }

    /// <summary>
    /// Only sends one server request per mounted staff; the widgets and attributes change later,
    /// when the StaffDemount event reaches OnStaffDemount.
    /// </summary>
    public void OnButtonDemountAll()
    {
        for(short i = 0; i < Defines.NumStaffSlots; ++i)
        {
            Instance.Staff staff = LocalInventory.Get<Instance.Staff>(mVehicle.mStaffs[i]);
            if (staff != null)
            {
                ServerUtils.VehicleDemountStaff( mVehicle.mID, staff.mID);
            }
        }
    }
	
	public void OnButtonGetMore()
	{
		ChestDisplay.Show();
	}

    /// <summary>
    /// Ignores demounts on any vehicle instance other than the one shown. Slots that are now empty
    /// get cleared data, while slots still holding staff keep their widgets; SetSlot is not called
    /// here.
    /// </summary>
    private void OnStaffDemount(Instance.Vehicle vehicle)
    {
        if (object.ReferenceEquals(mVehicle, vehicle))
        {
            for (short i = 0; i < Defines.NumStaffSlots; ++i)
            {
                Instance.Staff staff = LocalInventory.Get<Instance.Staff>(vehicle.mStaffs[i]);
                if (staff == null)
                {
                    staffs[i].SetData(mVehicle, null);
                }
            }

            RefreshAttribute();
        }
    }
}
