/*
 * Panel in the additively loaded "StaffUpgrade" scene that levels up the staff in one vehicle slot
 * by consuming other staff as material. Show stores the vehicle kind, slot and the panel to return
 * to in static fields, closes any open instance and loads the scene; TransitionIn then reads the
 * staff from the local inventory and clicks the first tab, which filters and rebuilds the pooled
 * listing and computes the preview. Toggling material items in StaffItem's shared static selection
 * computes the predicted level and experience bars again. OnButtonUpgrade sends the selected IDs
 * to the server, and the StaffUpgrade event runs the StateUpgrade coroutine, which plays effects,
 * animates the bar one level at a time and refreshes the view.
 */
using ClientServiceProtocol;
using DataStructure;
using Instance;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StaffUpgradePanel : UISystem
{
	private Order mOrder = Order.Rating;
	private FilterOrder mFilter = FilterOrder.All;

	/// <summary>
	/// Type of panel that was open when Show ran; OnButtonBack reopens TankPanel or StaffTankPanel,
	/// and for LobbyFlow it reopens nothing.
	/// </summary>
	private static System.Type LastPanel;

	private static StaffUpgradePanel mInstance;
	public static StaffUpgradePanel instance
	{
		get
		{
			return mInstance;
		}
	}

	/// <summary>
	/// Static so that Show can set them before the scene loads and the new instance can read them
	/// in TransitionIn.
	/// </summary>
	private static short mVehicleKind;
	private static short mSlot;

	private Vehicle mVehicle;
	/// <summary>
	/// Staff being upgraded; OnStaffSelected and OnStaffUpgrade replace it.
	/// </summary>
	private Staff mStaff;
	private Staff mEquippedStaff;

	public UILabel title;
	public UILabel noStaff;

	public StaffShow staffShow;

	[Header("list")]
	public UIScrollView listingScroll;
	public UIWidget listingFitter;
	public GameObject listingTemplate;
	public Transform listGrid;
	public TankTab[] tabs;

	[Header("upgrade")]
	public UIButton2 buttonUpgrade;
	public UILabel level;
	public GameObject improveRoot;
    public UILabel curLv;
    public UILabel targetLv;
    public UILabel expValue;
    public UIProgressBar expBarTarget;
    public UIProgressBar expBarCurrent;
    public GameObject mBackGround;

	private static Color ColorGoldEnable = new Color32(44, 8, 32, 255);
	private static Color ColorGoldEnable1 = new Color32(45, 7, 31, 255);
	private static Color ColorWidgetEnable = new Color32(82, 201, 88, 255);
	private static Color ColorDisable = new Color32(203, 37, 37, 255);

	private long mReinforceGold;
	private long mReinforceStack;

	private List<StaffItem> mItems = new List<StaffItem>();
	private ScrollItemHelper<StaffItem> scrollHelper;
	/// <summary>
	/// Proxies are taken from this pool and returned to it as the listing grows or shrinks, so they
	/// are reused across refreshes.
	/// </summary>
	private ObjectPool<ScrollItemProxy<StaffItem>> mTargetPool = new ObjectPool<ScrollItemProxy<StaffItem>>(0);
	private List<ScrollItemProxy<StaffItem>> mTargets = new List<ScrollItemProxy<StaffItem>>();
	private Vector2 mScrollSize;
	private Vector2 mItemSize = new Vector2(270, 158);
	private const int column = 5;
	private const int rowNum = 6;

	/// <summary>
	/// mCurLv and mCurExp are the level and experience captured by the last RefreshUpgradeProgress,
	/// so StateUpgrade can animate from them to the values of the upgraded staff.
	/// </summary>
	private long   mUpgradeExp;
	private long   mAddEXP;
	private long   mCurExp;
	private int    mTargetLV;
	private int    mCurLv;

	private const float VFXDuration = 1.0f;
	/// <summary>
	/// Level of the staff when the upgrade request was sent; public static so it can be read after
	/// this panel changes.
	/// </summary>
	public static short StaffLevelWhenClick = 0;
	private List<GameObject> mEffects = new List<GameObject>();
	private GameObject mVFXFullScreenFlash = null;

	/// <summary>
	/// Closes this panel, destroys the tracked effects and reopens the panel recorded in LastPanel
	/// for the same vehicle kind.
	/// </summary>
	public void OnButtonBack()
	{
		Remove();
		foreach (var effect in mEffects)
		{
			DestroyImmediate(effect);
		}

		mEffects.Clear();

		if(LastPanel == typeof(TankPanel))
		{
			TankPanel.Show(mVehicleKind, -1, null);
		}
		else if(LastPanel == typeof(StaffTankPanel))
		{
			StaffTankPanel.Show(mVehicleKind);
		}
	}

	private void Start()
	{
		mInstance = this;
		listingScroll.gameObject.SetActive(true);
		mScrollSize = new Vector2(listingScroll.panel.width, listingScroll.panel.height);
		listingScroll.onMomentumMove = OnScroll;
		scrollHelper = new ScrollItemHelper<StaffItem>(listingScroll);
		for (int i = 0; i < tabs.Length; i++)
		{
			// Tab order is reversed against the filter values: with five tabs, tab 0 gets 4 (All)
			// and tab 4 gets 0 (C).
			tabs[i].userdata = tabs.Length - (i+1);
			tabs[i].onClick = OnStaffTabClick;
			tabs[i].TextureType = TankTab.ETextureType.tt2;
		}

		StaffItem.SetTemplate(listingTemplate);
		// Several material items can be selected together; Enough starts false until
		// RefreshUpgradeProgress sets it.
		StaffItem.MultiSelect = true;
		StaffItem.Enough = false;
		Events.Subscribe<StaffItem>(EventEnum.StaffSelected, OnStaffSelected);
		Events.Subscribe<StaffItem, bool>(EventEnum.StaffMultiSelected, OnStaffMultiSelected);
		Events.Subscribe<Staff>(EventEnum.StaffUpgrade, OnStaffUpgrade);
		Events.Subscribe(EventEnum.GoldJumpPage, OnGoldJumpPage);
		TransitionIn();
	}

	/// <summary>
	/// vehicle must not be null, because its kind is read at once.
	/// </summary>
	public static void Show(Vehicle vehicle, short slot)
	{
		mVehicleKind = vehicle.mKind;
		mSlot = slot;

		if(TankPanel.instance != null)
		{
			LastPanel = typeof(TankPanel);
		}
		else if(StaffTankPanel.instance != null)
		{
			LastPanel = typeof(StaffTankPanel);
		}
		else
		{
			LastPanel = typeof(LobbyFlow);
		}

		// Removes an already open instance before the new scene is loaded.
		RemoveInstance();
		SceneManager.LoadScene("StaffUpgrade",LoadSceneMode.Additive);
	}

	private void OnDestroy()
	{
		foreach (var effect in mEffects)
		{
			DestroyImmediate(effect);
		}

		mEffects.Clear();
		if(null != mVFXFullScreenFlash)
		{
			DestroyImmediate(mVFXFullScreenFlash);
		}

		SceneManager.UnloadSceneAsync("StaffUpgrade");
		StaffItem.ClearSelection();
	}

	public static void RemoveInstance()
	{
		// Unity's bool conversion also treats a destroyed panel as false.
		if(mInstance)
		{
			mInstance.Remove();
		}
		mInstance = null;
	}

	protected override void TransitionIn()
	{
		UIHider.Hide(UIHider.Layer.BottomBar);
		UIHider.HideImmediately(transform);
		UIHider.Show(UIHider.Layer.SecondaryTopBar);
		UIHider.Show(UIHider.Layer.SecondaryContent1);
		// If the vehicle is not found, mStaff stays null and the title keeps its old text, but
		// staffShow and the first tab are still set up.
		mVehicle = LocalInventory.GetVehicleByKind(mVehicleKind);
		if(mVehicle != null)
		{
			mStaff = LocalInventory.Get<Staff>(mVehicle.mStaffs[mSlot]);
			mEquippedStaff = LocalInventory.Get<Staff>(mVehicle.mStaffs[mSlot]);
			TankTable.Data data = TankTable.Get(mVehicle.mKind);
			title.text = string.Format(Localization2.GetBold("tank_staff"), Localization2.Get(data.mNameKey), Localization2.Get("staff_slot_" + mSlot));
		}

		staffShow.SetStaff(mVehicle, mStaff);
		// Clicking the first tab runs SetFilter and RefreshUpgradeProgress, which fills the
		// listing and the preview for the first time.
		tabs[0].OnItemClick();
	}

	protected override void TransitionOut()
	{
		UIHider.Hide(transform);
		UIHider.Show(UIHider.Layer.BottomBar);
		Destroy(gameObject, 0.03f);
	}

	private void SetOrder(Order order)
	{
		mOrder = order;
		RefreshListing();
	}

	private void SetFilter(FilterOrder order)
	{
		mFilter = order;
		// The shared selection is emptied before rebuilding, so the new filter starts with nothing
		// selected.
		StaffItem.ClearSelection();
		RefreshListing();
	}

	/// <summary>
	/// Sorts by score, highest first, then by rating and then by level, both highest first.
	/// </summary>
	public int ComparerScore(Staff litem, Staff ritem)
	{
		float lscore = VehicleUtils.ScoreOf(litem);
		float rscore = VehicleUtils.ScoreOf(ritem);
		int score = rscore.CompareTo(lscore);
		if (score == 0)
		{
			score = StaffTable.Get(ritem.mKind).mRating.CompareTo(StaffTable.Get(litem.mKind).mRating);
			if (score == 0)
			{
				score = ritem.mLevel.CompareTo(litem.mLevel);
			}
		}
		return score;
	}

	/// <summary>
	/// Builds a descending comparison and negates it, so the list is ascending: lowest rating
	/// first, then lowest score, then lowest level. For example, ratings 3 and 1 give
	/// 1.CompareTo(3) = -1, returned as 1, so the rating 3 item goes after the rating 1 item.
	/// </summary>
	public int ComparerRating(Staff litem, Staff ritem)
	{
		int score = StaffTable.Get(ritem.mKind).mRating.CompareTo(StaffTable.Get(litem.mKind).mRating);
		if (score == 0)
		{
			float lscore = VehicleUtils.ScoreOf(litem);
			float rscore = VehicleUtils.ScoreOf(ritem);
			
			score = rscore.CompareTo(lscore);
			if (score == 0)
			{
				score = ritem.mLevel.CompareTo(litem.mLevel);
			}
		}
		return -score;
	}

	/// <summary>
	/// Sorts by level, highest first, then by score and then by rating, both highest first.
	/// </summary>
	public int ComparerLevel(Staff litem, Staff ritem)
	{
		int score = ritem.mLevel.CompareTo(litem.mLevel);
		if (score == 0)
		{
			float lscore = VehicleUtils.ScoreOf(litem);
			float rscore = VehicleUtils.ScoreOf(ritem);
			
			score = rscore.CompareTo(lscore);
			if (score == 0)
			{
				score = StaffTable.Get(ritem.mKind).mRating.CompareTo(StaffTable.Get(litem.mKind).mRating);
			}
		}
		return score;
	}

	/// <summary>
	/// At max level only a popup is shown. With an empty selection nothing is sent; otherwise the
	/// selected instance IDs go to the server with the current level recorded.
	/// </summary>
	public void OnButtonUpgrade()
	{
        if(mStaff.mLevel >= Defines.NumStaffLevels)
        {
            Popup.Show(Localization2.Get("tank_upgrade_level_lock"));
            return;
        }

		if (StaffItem.Selection.Count <= 0)
			return;

		short[] ids = new short[StaffItem.Selection.Count];
		for (int i = 0; i < ids.Length; i++)
			ids[i] = StaffItem.Selection[i].instance.mID;
		
		StaffLevelWhenClick = mStaff.mLevel;
		ServerUtils.StaffUpgrade(mStaff.mID, ids);
	}

	public void OnStaffTabClick(TankTab sender)
	{
		FilterOrder order = (FilterOrder)sender.userdata;
		SetFilter(order);
        RefreshUpgradeProgress();
	}

	private void RefreshListing()
	{
		List<Staff> list = new List<Staff>();
		List<Staff> staffCollection = LocalInventory.GetListOf<Staff>();
		List<short> staffEquiped = VehicleUtils.GetEquipedStaffs();
		// Keeps only candidates that are not the staff being upgraded, not equipped on any vehicle
		// and present in StaffTable. With a filter set, rating minus one must equal the filter
		// value, so rating 1 matches C (0) and rating 4 matches S (3).
		list.AddRange(staffCollection.FindAll(delegate(Staff x)
		{
			if (mStaff != null && x.mID == mStaff.mID)
				return false;

			if (staffEquiped.Contains(x.mID))
				return false;

			StaffTable.Data data = StaffTable.Get(x.mKind);

			if (data == null)
				return false;

			if (mFilter != FilterOrder.All && data.mRating - 1 != (short)mFilter)
			{
				return false;
			}

			return true;
		})
		);

		if (mOrder == Order.Score)
		{
			list.Sort(ComparerScore);
		}
		else if (mOrder == Order.Rating)
		{
			list.Sort(ComparerRating);
		}
		else if (mOrder == Order.Level)
		{
			list.Sort(ComparerLevel);
		}

		// Makes the proxy count equal the list size: extra proxies come from the pool, surplus
		// ones are reset and released from the front. For example, 8 proxies and 5 staff give
		// iDiff -3, so three are released and the remaining five get list[0..4].
		int iDiff = list.Count - mTargets.Count;
		ScrollItemProxy<StaffItem> datum = null;
		for (int i = 0; i < iDiff; i++)
		{
			datum = mTargetPool.Allocate();
			datum.Parent = listGrid;
			mTargets.Add(datum);
		}

		if (iDiff < 0)
		{
			for (int i = 0; i < -iDiff; i++)
			{
				mTargets[0].Reset();

				mTargetPool.Release(mTargets[0]);
				mTargets.RemoveAt(0);
			}
		}

		for (int i = 0; i < mTargets.Count; i++)
		{
			mTargets[i].Data = list[i];
		}

		scrollHelper.Update(mTargets, mItemSize, rowNum, column, true, true, true);
		// The empty-list label shows only when no candidate passed the filter.
		noStaff.gameObject.SetActive(mTargets.Count <= 0);
	}

	/// <summary>
	/// Stores the current level's upgrade cost (0 with no table entry) and resets mAddEXP and
	/// mTargetLV, which RefreshUpgradeProgress then computes again.
	/// </summary>
	private void RefreshUpgrade()
	{
		StaffTable.Data data = StaffTable.Get(mStaff.mKind);
		StaffUpgradeTable.Data costData = StaffUpgradeTable.GetCost(mStaff.mLevel,data.mRating);
		mUpgradeExp = (costData == null) ? 0 : costData.mUpgradeExperience;
        mAddEXP = 0;
        mTargetLV = 0;
    }

    private void RefreshUpgradeProgress()
    {
        List<StaffItem> items = StaffItem.Selection;
        // The total starts with the staff's own experience and adds each selected item's material
        // experience for that item's level and rating.
        mAddEXP = mStaff.mExperience;
        for (int i = 0; i < items.Count; i++)
        {
            StaffTable.Data sd = StaffTable.Get(items[i].instance.mKind);
            StaffUpgradeTable.Data sud = StaffUpgradeTable.GetCost(items[i].instance.mLevel,sd.mRating);
            if (sud != null)
                mAddEXP += sud.mMaterialExperience;
        }

        curLv.text = string.Format("[{0}]{1}[-]", GameUtility.GetStaffLevelColor(mStaff.mLevel), string.Format(Localization2.Get("tank_staff_level"), mStaff.mLevel));
        StaffTable.Data staffData = StaffTable.Get(mStaff.mKind);
        mTargetLV = mStaff.mLevel;
        mCurLv = mStaff.mLevel;
        mCurExp = mStaff.mExperience;
        long addExp = mAddEXP;
        long needExp = 0;
        // Goes up from the current level, taking away each level's cost while the rest still
        // covers it. For example, 150 total with costs 100 and then 200: one level is gained, 50
        // is left, and the loop stops with needExp 200. A level with no table entry sets needExp
        // to -1 and the loop goes on.
        for (int i = mStaff.mLevel; i < Defines.NumStaffLevels; i++)
        {
            StaffUpgradeTable.Data sud = StaffUpgradeTable.GetCost((short)i,staffData.mRating);
            if (sud != null)
            {
                needExp = sud.mUpgradeExperience;
                if (addExp >= sud.mUpgradeExperience)
                {
                    mTargetLV = mTargetLV + 1;
                    addExp -= sud.mUpgradeExperience;
                    continue;
                }

                break;
            }
            else
            {
                needExp = -1;
            }
        }

        if (mTargetLV > Defines.NumStaffLevels)
        {
            mTargetLV = Defines.NumStaffLevels;
        }

        targetLv.text = string.Format("[{0}]{1}[-]", GameUtility.GetStaffLevelColor((short)mTargetLV), string.Format(Localization2.Get("tank_staff_level"), mTargetLV));

        float value = 0;
        if (needExp > 0)
        {
            value = (float)addExp / (float)needExp;
        }
        else
        {
            value = 1;
        }

        // If no level is gained, the current bar shows the staff's experience and the target bar
        // shows what remains against the current cost. After a level-up, the current bar is
        // cleared and the target bar shows the leftover against the target level's cost, or is
        // full if that level has no cost.
        StaffUpgradeTable.Data cost = StaffUpgradeTable.GetCost(mStaff.mLevel, staffData.mRating);
        StaffUpgradeTable.Data cost1 = StaffUpgradeTable.GetCost((short)mTargetLV, staffData.mRating);
        if (cost != null)
        {
            expValue.gameObject.SetActive(true);
            // The text shows the whole total, including the staff's own experience, against the
            // current level's cost only.
            expValue.text = string.Format(Localization2.Get("tank_upgrade_exp"), mAddEXP, cost.mUpgradeExperience);
            if (mStaff.mLevel == mTargetLV)
            {
                expBarCurrent.value = mStaff.mExperience / (float)cost.mUpgradeExperience;
                expBarTarget.value = addExp / (float)cost.mUpgradeExperience;
            }
            else if (cost1 != null)
            {
                expBarCurrent.value = 0;
                expBarTarget.value = addExp / (float)cost1.mUpgradeExperience;
            }
            else
            {
                expBarCurrent.value = 0;
                expBarTarget.value = 1;
            }
        }
        else
        {
            expValue.gameObject.SetActive(false);
        }
        

        // With material selected the before/after block replaces the plain level label.
        if (items.Count > 0)
        {
            improveRoot.SetActive(true);
            level.gameObject.SetActive(false);
        }
        else
        {
            improveRoot.SetActive(false);
            level.gameObject.SetActive(true);
            level.text = string.Format("[{0}]{1}[-]", GameUtility.GetStaffLevelColor(mStaff.mLevel), string.Format(Localization2.Get("tank_staff_level"), mStaff.mLevel));
        }

        // The shared flag becomes true once the preview reaches the max level.
        StaffItem.Enough = mTargetLV >= Defines.NumStaffLevels;
        // staffShow gets the number of levels the selection would add.
        staffShow.SetUpgradeLv((short)(mTargetLV - mStaff.mLevel));
    }

	private void OnStaffSelected(StaffItem staffItem)
	{
		// Only replaces the staff; the preview is not computed again here.
		mStaff = staffItem.instance;
	}

	private void OnStaffMultiSelected(StaffItem staffItem, bool selected)
	{
        RefreshUpgradeProgress();
    }

	private void OnScroll()
	{
		scrollHelper.Update(mTargets, mItemSize, rowNum, column, false, false, false);
	}

	/// <summary>
	/// The upgraded staff arrives here; an animation still running on listGrid is cleared so only
	/// the new one plays.
	/// </summary>
	private void OnStaffUpgrade(Staff staff)
	{
		mStaff = staff;
		if (Coroutines.Busy(listGrid.gameObject))
		{
			Coroutines.Clear(listGrid.gameObject);
		}

		Coroutines.Append(listGrid.gameObject, StateUpgrade(), "StateUpgrade");
	}

	/// <summary>
	/// Timeline: fade effects on each selected item, wait 0.5 s, trails to the upgrade button for
	/// VFXDuration, items fade out 0.05 s apart, wait 0.5 s, full-screen flash, then the listing is
	/// rebuilt and the bar animated. The selection list is used before ClearSelection empties it.
	/// </summary>
	private IEnumerable StateUpgrade()
	{
		List<StaffItem> selection = StaffItem.Selection;
		for (int i = 0; i < selection.Count; i++)
			selection[i].ShowFadeOutVFX(mBackGround.transform);

		yield return CoroutineUtils.Wait(0.5f);

		for (int i = 0; i < selection.Count; i++)
			selection[i].ShowTrailVFX(mBackGround.transform, buttonUpgrade.transform, VFXDuration);

		yield return CoroutineUtils.Wait(VFXDuration);

		for (int i = 0; i < selection.Count; i++)
		{
			selection[i].FadeOut(ScrollItem.FadeOutType.left);
			yield return CoroutineUtils.Wait(0.05f);
		}

		yield return CoroutineUtils.Wait(0.5f);

		// The flash effect is created once and later restarted by switching it off and on.
		if (null == mVFXFullScreenFlash)
		{
			mVFXFullScreenFlash = UIEffect.Play("crew_fusion_2");
			mVFXFullScreenFlash.transform.localPosition = mBackGround.transform.InverseTransformPoint(improveRoot.transform.position);
		}
		else
		{
			mVFXFullScreenFlash.SetActive(false);
			mVFXFullScreenFlash.SetActive(true);
		}

        StaffTable.Data staffData = StaffTable.Get(mStaff.mKind); 
        StaffItem.ClearSelection();
		RefreshListing();
        if (Coroutines.Busy(expBarCurrent.gameObject))
        {
            Coroutines.Clear(expBarCurrent.gameObject);
        }

        // Experience shown across the whole animation: minus the starting experience, plus the
        // full cost of each level below the target, plus the new experience at the target. For
        // example, level 2 with 30 exp, cost 100 and 50 exp at level 3 give -30 + 100 + 50 = 120.
        long totaExp = -mCurExp;
        for (int i = mCurLv; i <= mTargetLV; i++)
        {
            StaffUpgradeTable.Data eData = StaffUpgradeTable.GetCost((short)i, staffData.mRating);
            if (eData != null)
            {
                if (i != mTargetLV)
                    totaExp += eData.mUpgradeExperience;
                else
                    totaExp += mStaff.mExperience;
            }
        }

        // Each level stage gets a share of VFXDuration in proportion to its experience: in the
        // example above, level 2 (70 exp) takes 0.583 s and level 3 (50 exp) takes 0.417 s, a
        // total of 1 s. mTargetLV here is the level predicted before the server replied.
        for (int i = mCurLv; i <= mTargetLV; i++)
        {
            StaffUpgradeTable.Data eData = StaffUpgradeTable.GetCost((short)i, staffData.mRating);
            if (eData != null)
            {
                float origRate = 0;
                float targetRate = 1;
                long stageExp;
                if (i != mTargetLV)
                {
                    if (i == mCurLv)
                    {
                        stageExp = eData.mUpgradeExperience - mCurExp;
                        origRate = mCurExp / (float)eData.mUpgradeExperience;
                    }
                    else
                    {
                        stageExp = eData.mUpgradeExperience;
                        origRate = 0;
                    }
                    targetRate = 1;
                }
                else
                {
                    if (i == mCurLv)
                    {
                        stageExp = mStaff.mExperience - mCurExp;
                        origRate = mCurExp / (float)eData.mUpgradeExperience;
                    }
                    else
                    {
                        stageExp = mStaff.mExperience;
                        origRate = 0;
                    }
                    targetRate = mStaff.mExperience / (float)eData.mUpgradeExperience;
                }

                float duration = stageExp * VFXDuration / totaExp;
                expBarCurrent.value = origRate;
                expBarTarget.value = targetRate;
                expBarCurrent.gameObject.Begin(()=> {return expBarCurrent.value;}, (x)=>{ expBarCurrent.value = x; }, targetRate, duration);
                yield return CoroutineUtils.Wait(duration);
            }
        }

        // The view is reset to the new staff; with the selection now empty, RefreshUpgradeProgress
        // shows only the new level.
        staffShow.ShowAttibuteUpgradeVFX();
		staffShow.SetStaff(mVehicle, mStaff);
        RefreshUpgrade();
        RefreshUpgradeProgress();
		SoundEffect.Play(SfxLibrary.Get("upgrade"));
	}

	public enum Order : int
	{
		Score = 0,
		Rating = 1,
		Level = 2,
	}

	/// <summary>
	/// C to S equal a staff rating minus one, as the listing filter checks; All turns the rating
	/// check off.
	/// </summary>
	public enum FilterOrder : int
	{
		C = 0,
		B = 1,
		A = 2,
		S = 3,
		All = 4,
	}

	private void OnGoldJumpPage()
	{
		// Destroyed at once, skipping TransitionOut.
		DestroyImmediate(gameObject);
	}
}
