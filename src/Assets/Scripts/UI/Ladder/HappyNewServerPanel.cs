/*
 * Shows local quests in three tabs, each keeping the quests whose goal matches it: PurchaseChest,
 * OwnTank or OwnRatingStaff. Show stores the requested tab in a static field and loads the scene
 * additively, and Start then reads that tab and builds its list. Setup destroys and recreates the
 * item objects for the current tab. Refresh re-sorts those same items with an animated move and
 * updates the per-tab badges that count claimable quests; quest update and redeem events only
 * trigger Refresh. Destroying the panel unloads its scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class HappyNewServerPanel : UISystem
{
	private static HappyNewServerPanel	mInstance;
	/// <summary>
	/// Static so the tab chosen in Show is still set when this scene's Start runs.
	/// </summary>
	static  HappyNewServerTabIndex		mTab;

	#region SerializeFields
	public GameObject	itemTemplate;
	public GameObject	interactableTemplate;
	public Transform[]	panels;
	public UIGrid		tabsGrid;
	public UIScrollView[]	scrollviews;
	public UIGrid[]			grids;
	#endregion

	float mItemStartX;
	float mItemStartY;
	float mItemHeight;
	/// <summary>
	/// Row counter shared by Setup and Refresh; each pass resets it to zero and increments it per
	/// placed item, so row n sits at mItemStartY minus n times mItemHeight.
	/// </summary>
	int	  mItemIndex;

	/// <summary>
	/// Colour arguments for the tab name labels: the first entry is for unselected tabs, the second
	/// for the selected one.
	/// </summary>
	string[] mColorDefine =
	{
		"CFCDCCFF",
		"FFFFFFFF",
	};

	System.Collections.Generic.List<HappyNewServerItem> mItems = new System.Collections.Generic.List<HappyNewServerItem>();
	/// <summary>
	/// Badge per tab, indexed like the tab children; a slot stays null until its tab first has
	/// something to claim.
	/// </summary>
	GameObject[] mAnchorEffects = new GameObject[3];
	
	public static HappyNewServerPanel instance
	{
		get { return mInstance; }
	}	
	void Start()
	{
		mInstance = this;
		SetTab (mTab);
		TransitionIn ();

		Events.Subscribe(EventEnum.QuestUpdate, OnQuestUpdate);
		Events.Subscribe(EventEnum.QuestRedeem, OnQuestRedeem);
	}

	void SetTab(HappyNewServerTabIndex tab)
	{
		// Puts every panel and tab into the unselected state, so OnTabChanged starts from a known
		// state.
		foreach (var panel in panels)
			panel.gameObject.SetActive (false);

		var grid = tabsGrid.GetChildList ();
		var index = 0;
		foreach (var toggle in grid)
		{
			toggle.GetChild (0).GetComponent<UISprite> ().enabled = false;
			toggle.GetChild (1).GetComponent<UISprite> ().enabled = true;
			toggle.GetChild (2).GetComponent<UILabel> ().text = string.Format (Localization2.Get ("happynewserver_tab_name_" + index), mColorDefine [0]);
			index++;
		}

		OnTabChanged ((int)tab);
	}

	void OnTabChanged(int tab)
	{
		// mTab still holds the previous tab here, so these lines undo its selection before the new
		// index is stored below.
		panels [(int)mTab].gameObject.SetActive (false);
		panels [tab].gameObject.SetActive (true);

		var grid = tabsGrid.GetChildList ();
		grid [(int)mTab].GetChild (0).GetComponent<UISprite> ().enabled = false;
		grid [(int)mTab].GetChild (1).GetComponent<UISprite> ().enabled = true;
		grid [(int)mTab].GetChild (2).GetComponent<UILabel> ().text = string.Format (Localization2.Get ("happynewserver_tab_name_" + (int)mTab), mColorDefine [0]);
		grid [tab].GetChild (0).GetComponent<UISprite> ().enabled = true;
		grid [tab].GetChild (1).GetComponent<UISprite> ().enabled = false;
		grid [tab].GetChild (2).GetComponent<UILabel> ().text = string.Format (Localization2.Get ("happynewserver_tab_name_" + tab), mColorDefine [1]);

		mTab = (HappyNewServerTabIndex)tab;
		Setup ();
		Refresh ();
	}

	public void OnClickTab()
	{
		var grid = tabsGrid.GetChildList ();

		var index = 0;
		foreach (var toggle in grid)
		{
			if (toggle.GetComponent<UIButton2> () == UIButton2.current)
				break;
			index++;
		}

		OnTabChanged (index);
	}

	public void OnButtonBack()
	{
		Remove ();
	}

	void OnButtonGoTo(QuestGoal type)
	{
		// Only the chest goal has a destination, so other goals do nothing; the panel is destroyed
		// after 0.2 seconds while the store opens.
		if (type == QuestGoal.PurchaseChest) {
			UIHider.Hide(UIHider.Layer.SecondaryContent, false);
			Bokeh.Lift ();
			gameObject.DelayedDestroy (0.2f);

			StorePanel.Show (Merchandise.Chest, true);
		}
	}

	public void Setup()
	{
		mItemStartX  = 0;
		mItemStartY  = grids[(int)mTab].transform.localPosition.y;
		mItemHeight  = grids[(int)mTab].cellHeight;

		// DestroyImmediate removes the old rows now rather than at the end of the frame, before
		// the new ones are built.
		foreach (var item in mItems)
			DestroyImmediate (item.gameObject);
		mItems.Clear ();
		mItemIndex = 0;

        // The three passes set the order: status 0 quests that already meet their requirement,
        // then status 0 quests still in progress, then status 1. Quests with any other status get
        // no row.
        DisplayDailyQuestItem(0, true);
		DisplayDailyQuestItem(0);
		DisplayDailyQuestItem (1);

		scrollviews[(int)mTab].ResetPosition ();
	}

	bool FilterQuests(DataStructure.QuestProgress log)
	{
		QuestTable.Data data = QuestTable.Get (log.mKind);
		if (data == null)
			return false;
			
		bool include = false;
		if (mTab == HappyNewServerTabIndex.Crate)
			include = (data.mCondition == QuestGoal.PurchaseChest);
		else if (mTab == HappyNewServerTabIndex.Tank)
			include = (data.mCondition == QuestGoal.OwnTank);
		else if (mTab == HappyNewServerTabIndex.PhaseTank)
			include = (data.mCondition == QuestGoal.OwnRatingStaff);

		return include;
	}

	void DisplayDailyQuestItem(short status, bool reedemable = false)
	{
		foreach (var log in LocalQuests.list)
		{
			if (log.mData.mType != 0)
				continue;

			if (!FilterQuests (log))
				continue;

			// The reedemable flag splits status 0 into complete and incomplete and is ignored for
			// other statuses; with requirement 5, meta 5 passes only the reedemable pass and meta
			// 3 only the other.
			if (status == 0) {
				if (reedemable && log.mMeta < log.mData.mRequirement)
					continue;
				if (!reedemable && log.mMeta >= log.mData.mRequirement)
					continue;
			}

			if (log.mStatus == status)
			{
				GameObject obj = Instantiate (itemTemplate) as GameObject;
				obj.transform.SetParent (grids[(int)mTab].transform, false);
				// Example: start y 0 and cell height 120 put the third item (index 2) at y -240.
				obj.transform.localPosition = new Vector3(mItemStartX, mItemStartY - mItemHeight * mItemIndex, 0);
				HappyNewServerItem item = obj.GetComponent <HappyNewServerItem>();
				item.goToBtnClicked = OnButtonGoTo;
				item.Setup(log);
				mItems.Add (item);
				mItemIndex++;
			}
		}
	}

	public void Refresh()
	{	
		mItemIndex = 0;
		// Same three-pass order as Setup but judged on current progress, so a quest that just
		// completed moves up; no rows are added or removed here.
		RefreshItemPosition (0, true);
		RefreshItemPosition (0);
		RefreshItemPosition (1);

		ShowAnchorEffect();

		// After 0.3 seconds the current tab's scroll view recomputes its bounds and pulls its
		// content back inside them.
		gameObject.DelayedExecute(0.3f,ScrollviewFit);
	}

	void RefreshItemPosition(short status, bool reedemable = false)
	{
		foreach (var item in mItems)
		{
			var log = item.GetQuestPorgress();
			if (status == 0) {
				if (reedemable && log.mMeta < log.mData.mRequirement)
					continue;
				if (!reedemable && log.mMeta >= log.mData.mRequirement)
					continue;
			}

			if (log.mStatus == status)
			{
				item.Refresh ();
				var position = new Vector3(mItemStartX, mItemStartY - mItemHeight * mItemIndex, 0);
				OscillatePosition.Begin(item.gameObject, position, Vector3.zero);
				mItemIndex++;
			}
		}
	}

	void ScrollviewFit()
	{
		scrollviews[(int)mTab].InvalidateBounds ();
		scrollviews[(int)mTab].RestrictWithinBounds (false, false, true);
	}

	/// <summary>
	/// A badge is created only when it must be shown, otherwise an existing one is toggled and
	/// relabelled; the possibly new object is returned for the caller to store.
	/// </summary>
	GameObject RefreshInteractableNotification(GameObject effect, Transform anchor, bool active, string text="")
	{
		if (effect == null)
		{
			if (active) {
				effect = Instantiate (interactableTemplate) as GameObject;
				effect.transform.SetParent (anchor, false);
				effect.transform.localPosition = Vector3.zero;
				if (text != string.Empty) {
					var e = effect.GetComponentInChildren<UILabel> ();
					if(e)
						e.text = text;
				}
			}
		}

		if (effect != null)
		{
			if (active != effect.activeSelf)
				effect.SetActive (active);
			if (text != string.Empty) {
				var e = effect.GetComponentInChildren<UILabel> ();
				if(e)
					e.text = text;
			}
		}
		return effect;
	}

	int HasRedeemable(QuestGoal type)
	{
		var redeemable = 0;
		var logs = LocalQuests.list;
		foreach (var log in logs)
		{
			// Counts quests that are complete but not yet claimed: status 0, meta at least the
			// requirement, table type 0.
			if (log.mData.mCondition == type && log.mStatus == 0 && log.mMeta >= log.mData.mRequirement && log.mData.mType == 0) {
				redeemable++;
			}
		}
		return redeemable;
	}

	void ShowAnchorEffect()
	{
		var grid = tabsGrid.GetChildList ();
		var index = 0;
		foreach (var toggle in grid)
		{
			// Child 3 of each tab is the badge anchor; two claimable chest quests show the first
			// tab's badge with text 2, and zero hides it.
			var anchor = toggle.GetChild (3);
			var redeemable = 0;
			if( index == 0 ) redeemable = HasRedeemable(QuestGoal.PurchaseChest);
			else if (index == 1) redeemable = HasRedeemable(QuestGoal.OwnTank);
			else if (index == 2) redeemable = HasRedeemable(QuestGoal.OwnRatingStaff);

			mAnchorEffects[index] = RefreshInteractableNotification (mAnchorEffects [index], anchor, redeemable > 0, redeemable.ToString());
			index++;
		}
	}
	
	void OnQuestUpdate()
	{
		Refresh();
	}

	void OnQuestRedeem()
	{
		Refresh();
	}

	void OnDestroy()
	{
		mInstance = null;
		SceneManager.UnloadSceneAsync("HappyNewServer");
	}

	#region static_function
	static public void Show(HappyNewServerTabIndex tab)
    {
		mTab = tab;
		SceneManager.LoadScene ("HappyNewServer", LoadSceneMode.Additive);
    }
	#endregion


	#region api
	protected override void TransitionIn()
	{
		UIHider.Hide(UIHider.Layer.BottomBar, true);
		Bokeh.SetIn();

        UIHider.HideImmediately(UIHider.Layer.SecondaryContent, false);
        UIHider.Show(UIHider.Layer.SecondaryContent, false);
	}

	protected override void TransitionOut()
	{
        UIHider.Hide(UIHider.Layer.SecondaryContent, false);
		UIHider.Show(UIHider.Layer.BottomBar, true);
		Bokeh.Lift();
		gameObject.DelayedDestroy(0.2f);
    }
	#endregion
}
