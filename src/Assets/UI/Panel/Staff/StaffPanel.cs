/*
 * Lets the player pick a staff to put into one slot of a vehicle. The static Show stores the
 * vehicle kind, the slot and the panel to return to, removes any live instance and loads the
 * "Staff" scene additively. Start in that scene sets up the scroll list, subscribes to selection
 * and equip events and calls TransitionIn. TransitionIn reads the vehicle and its slotted staff
 * from LocalInventory, and RefreshListing fills pooled scroll proxies with sorted candidates.
 * Equip sends a server request, and the StaffEquip event then closes the panel and reopens the
 * remembered one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;


public class StaffPanel : UISystem
{
	/// <summary>
	/// Type of the panel alive when Show ran. OnButtonBack reopens TankPanel or StaffTankPanel from
	/// it, and reopens nothing when it holds LobbyFlow.
	/// </summary>
	private static Type LastPanel;
	/// <summary>
	/// Sort key for the candidate list. OnButtonOrder cycles it Score → Rating → Level → Score.
	/// </summary>
	public enum Order
	{
		Score = 0,
		Rating,
		Level,
	};

	/// <summary>
	/// Set in Start and cleared by RemoveInstance. Show uses it to remove a previous panel before
	/// loading the scene again.
	/// </summary>
	private static StaffPanel mInstance = null;
	public static StaffPanel instance
	{
		get
		{
			return mInstance;
		}
	}

	/// <summary>
	/// Static because Show runs before the scene's StaffPanel exists. TransitionIn and OnButtonBack
	/// read them later.
	/// </summary>
	private static short mVehicleKind;
	private static short mSlot;

    // UI
	public UILabel title;
    public UILabel noEquipable;

    [Header("list")]
	public UIScrollView listingScroll;
	public UIWidget listingFitter;
	public GameObject listingTemplate;
	public Transform listGrid;
    
    
    
    [Header("equip")]
    public StaffInformation selectedInfo;
    public StaffInformation equipedInfo;
    
    public UIButton2 buttonEquip;

    // Data
    Instance.Vehicle mVehicle;
    Instance.Staff mStaff;
    Instance.Staff mEquippedStaff;
    Order mOrder = Order.Rating;

    /// <summary>
    /// Pooled proxies let RefreshListing allocate or release only the difference between the old
    /// and new candidate counts.
    /// </summary>
    ObjectPool<ScrollItemProxy<StaffItem>> mTargetPool = new ObjectPool<ScrollItemProxy<StaffItem>>();
    List<ScrollItemProxy<StaffItem>> mTargets = new List<ScrollItemProxy<StaffItem>>();
    ScrollItemHelper<StaffItem> scrollHelper;

    Vector2 mScrollSize;
    /// <summary>
    /// Cell size in UI units, passed to the scroll helper with rowNum and column to lay out a
    /// single column.
    /// </summary>
    Vector2 mItemSize = new Vector2(330, 152);
    const int column = 1;
    const int rowNum = 6;

    long mReinforceGold = 0;
    long mReinforceStack = 0;

    GameObject mRatingEffect;
    GameObject mBoardEffect;

    /// <summary>
    /// Effect objects destroyed in both OnDestroy and OnButtonBack.
    /// </summary>
    List<GameObject> mEffects = new List<GameObject>();

    /// <summary>
    /// Order matters here: the template and scroll helper must exist before TransitionIn calls
    /// RefreshListing, which fills proxies and updates the helper.
    /// </summary>
    void Start()
    {
		mInstance = this;
        
        // prepare listing
        listingScroll.gameObject.SetActive(true);
        mScrollSize = new Vector2(listingScroll.panel.width, listingScroll.panel.height);
        // Momentum scrolling re-runs the helper, so visible items follow the scroll position.
        listingScroll.onMomentumMove = OnScroll;
        scrollHelper = new ScrollItemHelper<StaffItem>(listingScroll);
        StaffItem.SetTemplate(listingTemplate);

        // 선택 처리
        Events.Subscribe<StaffItem>(EventEnum.StaffSelected, OnStaffSelected);
        Events.Subscribe<Instance.Vehicle, Instance.Staff>(EventEnum.StaffEquip, OnStaffEquip);

        // initialize
        TransitionIn();
    }

    /// <summary>
    /// The return path depends on which panel instance is alive at call time, with TankPanel
    /// checked first. Only the vehicle kind is kept, so TransitionIn re-reads the vehicle from
    /// LocalInventory.
    /// </summary>
    public static void Show(Instance.Vehicle vehicle, short slot)
    {
		mVehicleKind = vehicle.mKind;
		mSlot = slot;

        // return path
        if (TankPanel.instance) LastPanel = typeof(TankPanel);
        else if (StaffTankPanel.instance) LastPanel = typeof(StaffTankPanel);
        else LastPanel = typeof(LobbyFlow);

        RemoveInstance();

        SceneManager.LoadScene("Staff", LoadSceneMode.Additive);
    }
    
    /// <summary>
    /// Besides destroying effects, this unloads the additively loaded Staff scene and clears
    /// StaffItem's static selection, so the next opening starts with nothing selected.
    /// </summary>
    void OnDestroy()
    {
        foreach (GameObject effect in mEffects)
        {
            DestroyImmediate(effect);
        }
        mEffects.Clear();

        if (mRatingEffect != null)
        {
            DestroyImmediate(mRatingEffect);
        }
        mRatingEffect = null;

        if (mBoardEffect != null)
        {
            UnityEngine.Object.DestroyImmediate(mBoardEffect);
        }
        mBoardEffect = null;

        SceneManager.UnloadSceneAsync("Staff");

        StaffItem.ClearSelection();
    }

    public static void RemoveInstance()
    {
        if (mInstance) mInstance.Remove();
        mInstance = null;
    }

    /// <summary>
    /// mStaff and mEquippedStaff both start as the staff already in the slot, so RefreshListing
    /// leaves it out of the candidates. With candidates present, the selected card gets null and
    /// the equipped card slides in. With none, RefreshInfomation runs with mStaff equal to
    /// mEquippedStaff, which hides the selected card and the equip button.
    /// </summary>
    protected override void TransitionIn()
    {
        UIHider.Hide(UIHider.Layer.BottomBar);
        UIHider.HideImmediately(transform);
        UIHider.Show(UIHider.Layer.SecondaryTopBar, false);
        UIHider.Show(UIHider.Layer.SecondaryContent1, false);

        
        // prepare data
        mVehicle = LocalInventory.GetVehicleByKind(mVehicleKind);
        if (mVehicle != null)
        {
            mStaff = LocalInventory.Get<Instance.Staff>(mVehicle.mStaffs[mSlot]);
            mEquippedStaff = LocalInventory.Get<Instance.Staff>(mVehicle.mStaffs[mSlot]);

            TankTable.Data tableTankData = TankTable.Get(mVehicle.mKind);
            title.text = string.Format(Localization2.GetBold("tank_staff"), Localization2.Get(tableTankData.mNameKey), Localization2.Get("staff_slot_" + mSlot.ToString()));
        }

        // refresh
        StaffItem.MultiSelect = false;
        
        this.RefreshListing();
        if (mTargets.Count > 0)
        {
            selectedInfo.SetData(mVehicle, null);
            equipedInfo.SetData(mVehicle, mEquippedStaff);
            

            // The tween runs only when the card is active. It fades from alpha 0 to 1 while
            // sliding from x 431 to 290 (141 units left) over 0.3 s.
            if (equipedInfo.gameObject.activeSelf)
            {
                equipedInfo.GetComponent<UIWidget>().alpha = 0;
                equipedInfo.transform.localPosition = EquippedOrginalPosition;
                TweenAlpha.Begin(equipedInfo.gameObject, 0.3f, 1f);
                TweenPosition.Begin(equipedInfo.gameObject, 0.3f, EquippedDesiredPosition);
            }
        }
        else
        {
            this.RefreshInfomation();
        }
    }

    /// <summary>
    /// Destruction is delayed by 0.03 s, and OnDestroy then clears effects and unloads the scene.
    /// </summary>
    protected override void TransitionOut()
    {
        UIHider.Hide(transform);
        UIHider.Show(UIHider.Layer.BottomBar);
        Destroy(gameObject, 0.03f);
    }

    /// <summary>
    /// The previous panel is reopened only for TankPanel or StaffTankPanel. Otherwise the panel
    /// just closes.
    /// </summary>
    public void OnButtonBack()
    {
        Remove();

        foreach (GameObject effect in mEffects)
        {
            DestroyImmediate(effect);
            
        }
        mEffects.Clear();

        if (LastPanel == typeof(TankPanel)) TankPanel.Show(mVehicleKind);
        else if (LastPanel == typeof(StaffTankPanel)) StaffTankPanel.Show(mVehicleKind);
    }

    void OnScroll()
    {
        scrollHelper.Update(mTargets, mItemSize, rowNum, column);
    }

    /// <summary>
    /// Every order change rebuilds and re-sorts the whole list.
    /// </summary>
    void SetOrder(Order order)
    {
        mOrder = order;
        RefreshListing();
    }
    /// <summary>
    /// Each comparer compares the right item against the left, so List.Sort orders descending. This
    /// one sorts by higher score, then higher rating, then higher level. For example, scores 5
    /// (left) and 8 (right) give 8.CompareTo(5) = 1, which puts the right item first.
    /// </summary>
    public int ComparerScore(Instance.Staff litem, Instance.Staff ritem)
    {
        float r1 = VehicleUtils.ScoreOf(litem);
        float r2 = VehicleUtils.ScoreOf(ritem);
        int result = r2.CompareTo(r1);
        if (result == 0)
        {
            result = StaffTable.Get(ritem.mKind).mRating.CompareTo(StaffTable.Get(litem.mKind).mRating);
            if (result == 0)
            {
                result = ritem.mLevel.CompareTo(litem.mLevel);
            }
        }
        return result;
    }

    /// <summary>
    /// Descending by table rating, then by score, then by level.
    /// </summary>
    public int ComparerRating(Instance.Staff litem, Instance.Staff ritem)
    {
        int result = StaffTable.Get(ritem.mKind).mRating.CompareTo(StaffTable.Get(litem.mKind).mRating);
        if (result == 0)
        {
            float r1 = VehicleUtils.ScoreOf(litem);
            float r2 = VehicleUtils.ScoreOf(ritem);
            result = r2.CompareTo(r1);
            if (result == 0)
            {
                result = ritem.mLevel.CompareTo(litem.mLevel);
            }
        }
        return result;
    }

    /// <summary>
    /// Descending by level, then by score, then by rating.
    /// </summary>
    public int ComparerLevel(Instance.Staff litem, Instance.Staff ritem)
    {
        int result = ritem.mLevel.CompareTo(litem.mLevel);
        if (result == 0)
        {
            float r1 = VehicleUtils.ScoreOf(litem);
            float r2 = VehicleUtils.ScoreOf(ritem);
            result = r2.CompareTo(r1);
            if (result == 0)
            {
                result = StaffTable.Get(ritem.mKind).mRating.CompareTo(StaffTable.Get(litem.mKind).mRating);
            }
        }
        return result;
    }
    public void OnButtonOrder()
    {
        if (mOrder == Order.Score)
        {
            this.SetOrder(Order.Rating);
        }
        else if (mOrder == Order.Rating)
        {
            this.SetOrder(Order.Level);
        }
        else if (mOrder == Order.Level)
        {
            this.SetOrder(Order.Score);
        }
    }

    /// <summary>
    /// This only sends the request. The panel closes when the StaffEquip event reaches
    /// OnStaffEquip. The vehicle is looked up again by kind to get its current ID.
    /// </summary>
    public void OnButtonEquip()
    {
        if (mStaff == null)
        {
            Popup.Show(Localization2.Get("tank_staff_no_select"));
            return;
        }
        Instance.Vehicle vehicle = LocalInventory.GetVehicleByKind(mVehicleKind);
        if (vehicle != null)
        {
            SoundEffect.Play(SfxLibrary.Get("gear_equip"));
            ServerUtils.VehicleEquipStaff(vehicle.mID, mStaff.mID);
        }
    }

    
    /// <summary>
    /// A candidate is an owned staff that is not the one held in mStaff, is not equipped on any
    /// vehicle, has a StaffTable entry and whose applicable slot equals mSlot.
    /// </summary>
    void RefreshListing()
    {
        List<Instance.Staff> allowed = new List<Instance.Staff>();
        List<Instance.Staff> havingList = LocalInventory.GetListOf<Instance.Staff>();
        List<short> equipedStaffs = VehicleUtils.GetEquipedStaffs();
        allowed.AddRange(havingList.FindAll(x =>
        {
            if (mStaff!=null&&x.mID == mStaff.mID) return false; // is it selected?
            if (equipedStaffs.Contains(x.mID)) return false;//is it already equiped?
            StaffTable.Data data = StaffTable.Get(x.mKind);
            if (data==null) return false;
            if (data.mApplicableSlot != mSlot) return false;//is it same slot?
            return true;
        }));

        if (mOrder == Order.Score)
        {
            allowed.Sort(ComparerScore);
        }
        else if (mOrder == Order.Rating)
        {
            allowed.Sort(ComparerRating);
        }
        else if (mOrder == Order.Level)
        {
            allowed.Sort(ComparerLevel);
        }
        

        // For example, 7 candidates and 4 proxies give delta 3, so three proxies are allocated. 2
        // candidates and 4 proxies give delta -2, so the first two proxies are released.
        int delta = allowed.Count - mTargets.Count;

        // allocate 
        ScrollItemProxy<StaffItem> proxy = null;
        for (int i = 0; i < delta; i++)
        {
            proxy = mTargetPool.Allocate();
            proxy.Parent = listGrid;
            mTargets.Add(proxy);
        }

        // release
        if (delta < 0)
        {
            for (int i = 0; i < -delta; i++)
            {
                // Each proxy is reset before it goes back to the pool, and removal always takes
                // the front of the list.
                mTargets[0].Reset();
                mTargetPool.Release(mTargets[0]);
                mTargets.RemoveAt(0);
            }
        }
        // After resizing, mTargets.Count equals allowed.Count, so proxy i shows candidate i.
        for (int i = 0; i < mTargets.Count; i++)
            mTargets[i].Data = allowed[i];

        // update scroll list
        scrollHelper.Update(mTargets, mItemSize, rowNum, column, true, true);
        
        // An empty list shows the no-equipable label.
        noEquipable.gameObject.SetActive(mTargets.Count <= 0);
    }

    /// <summary>
    /// The selected card and the equip button show only when the selection differs by reference
    /// from the equipped staff. When shown, the card fades in while sliding from x 1011 to 870.
    /// </summary>
    void RefreshInfomation()
    {
        selectedInfo.SetData(mVehicle, mStaff);
        equipedInfo.SetData(mVehicle, mEquippedStaff);

        selectedInfo.gameObject.SetActive(mEquippedStaff!=mStaff);
        buttonEquip.gameObject.SetActive(mEquippedStaff != mStaff);

        if (selectedInfo.gameObject.activeSelf)
        {
            selectedInfo.GetComponent<UIWidget>().alpha = 0;
            selectedInfo.transform.localPosition = SelectedOrginalPosition;
            TweenAlpha.Begin(selectedInfo.gameObject, 0.3f, 1f);
            TweenPosition.Begin(selectedInfo.gameObject, 0.3f, SelectedDesiredPosition);
        }
    }

    static Color ColorGoldEnable = new Color32(0x2C, 0x8, 0x20, 0xFF);
    static Color ColorGoldEnable1 = new Color32(0x2D, 0x7, 0x1F, 0xFF);
    static Color ColorWidgetEnable = new Color32(0x52, 0xC9, 0x58, 0xFF);
    static Color ColorDisable = new Color32(0xCB, 0x25, 0x25, 0xFF);
    static Vector3 EquippedOrginalPosition = new Vector3(431, -368, 0);
    static Vector3 EquippedDesiredPosition = new Vector3(290, -368, 0);

    static Vector3 SelectedOrginalPosition = new Vector3(1011, -368, 0);
    static Vector3 SelectedDesiredPosition = new Vector3(870, -368, 0);


    
    void OnStaffSelected(StaffItem staffItem)
    {
        mStaff = staffItem.instance;
        RefreshInfomation();
    }

    /// <summary>
    /// Destroys any previous rating effect. It then plays one effect for rating 3 and another for
    /// ratings above 3; ratings below 3 play none.
    /// </summary>
    void SetRatingEffect(Instance.Staff staff)
    {
        if (mRatingEffect != null)
        {
            DestroyImmediate(mRatingEffect);
            mRatingEffect = null;
        }

        StaffTable.Data tableData = StaffTable.Get(staff.mKind);

        if (tableData.mRating >= 3)
        {
            var effect = UIEffect.Play(tableData.mRating != 3 ? "tank_rating_4_s" : "tank_rating_3");
        }
    }

    /// <summary>
    /// Any StaffEquip event closes the panel and returns, whatever its vehicle and staff arguments
    /// are.
    /// </summary>
    void OnStaffEquip(Instance.Vehicle vehicle, Instance.Staff staff)
    {
        OnButtonBack();
    }
}
