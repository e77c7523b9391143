/*
 * Drives the garage tank screen, which lives in an additively loaded "Tank" scene. Show stores the
 * requested vehicle, exterior and previous window in static fields, removes any live panel and
 * loads the scene; Start then registers the instance, wires tabs and events and calls
 * TransitionIn. TransitionIn either builds the filtered tank listing and shows the chosen vehicle,
 * or goes straight to the exterior page. Selecting a tank sets mVehicle, which every refresh step
 * (info, mastery, skills, purchase options, expiry, trial card, 3D exhibition) then reads. Leaving
 * restores the lobby, recounts the static mastery tip count and destroys the object, whose
 * OnDestroy unloads the scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class TankPanel : UISystem {
	/// <summary>
	/// Set in Start and cleared by RemoveInstance, so the static instance property returns null
	/// between RemoveInstance and the new panel's Start.
	/// </summary>
	private static TankPanel mInstance           = null;
	private static Type      mPrevWnd            = null;
	/// <summary>
	/// Arguments left at -1 or null keep the default path: vehicle -1 selects kind 1 in
	/// TransitionIn, and exterior -1 opens the listing instead of the exterior page. The statics
	/// must be written before LoadScene because the new panel reads them only when its Start calls
	/// TransitionIn.
	/// </summary>
	public static  void     Show(short vehicle = -1, short exterior = -1, Type prevWnd = null) {
		mShowVehicle  = vehicle;
		mShowExterior = exterior;
		mPrevWnd      = prevWnd;
		RemoveInstance();
		SceneManager.LoadScene("Tank", LoadSceneMode.Additive);
	}
	/// <summary>
	/// Static so they survive the scene load between Show and TransitionIn. OnButtonExitExterior
	/// also rewrites mShowVehicle so that a repeated TransitionIn keeps the current tank.
	/// </summary>
	static short             mShowVehicle;
	static short             mShowExterior;
	enum AttributeMode {
		Bar,
		Radar
	};
	public Transform           listRoot;
	public Transform           filterRoot;
	public Transform           staffRoot;
	
	[Header("list")]
	public UIScrollView listingScroll;
	public UIWidget listingFitter;
	public UIGrid listingGrid;
	public GameObject listingTemplate;
	public Transform listingSelectionBorder;
	public UILabel orderText;
		 
	public TankTab[] tankTabs;

	public  Transform         informationRoot;
	public  UILabel           score;
	public  Transform         powerRoot;
	public  UISprite          classIcon;
	public  UILabel           className;
	public  UILabel           tankName;
	public  Transform         BarAttributeRoot;
	public  Transform         RadarGraphRoot;
	public  TankRadarGraph    RadarGraph;
	public  TankRadarGraph    RadarGraphFinal;
	public  UILabel           labelShow;
	/// <summary>
	/// Persists across tank selections; RefreshAbilityAndMastery reapplies it on every refresh.
	/// </summary>
	AttributeMode             mAttMode           = AttributeMode.Radar;
	const int                 dimensionNum       = 5;
	/// <summary>
	/// One threshold per radar dimension, passed to both radar graphs together with the computed
	/// values, so its length must stay dimensionNum.
	/// </summary>
	float[]                   radarThresholds    = new float[dimensionNum] { 10f, 10f, 10f, 10f, 10f };
	float[]                   radarValues        = new float[dimensionNum];
	float[]                   finalRadarValues   = new float[dimensionNum];
	public  Transform         tankClassTips;
	ExhibitionScene           mExhibition;
	float                     exhibitionCameraDistance       = -16.43f;
	float                     exhibitionCameraSpring;
	float                     exhibitionCameraDistanceFar;
	
	public  Transform         TankPanelRoot;
	public  ExteriorPage      ExteriorPage;
   
	public  TankHandbookPage  tankHandbookPage;
	
	public  Transform         skillsRoot;
	public  UIGrid            skillGride;
	public  TankSkillItem     skillTemplate;
	public  Transform         skillTips;
	public  UILabel           skillTipsName;
	public  UILabel           skillTipsDesc;
	public  UILabel           skillTipsCooldown;
	public  UILabel           skillTipsIntelligence;

	public  MasteryPanel      MasteryRoot;
	public  UISprite          MasterySprite;
	public  UILabel           MasteryLabel;
	public  GameObject        TankMasteryBtn;
	public  UISprite          MasteryNoticeSprite;
	[NonSerialized]
	public  List<TankSkillItem>  skills     = new List<TankSkillItem>();
	/// <summary>
	/// -1 means not yet counted. EquipableCount computes it lazily, and CalcTips overwrites it
	/// whenever the panel closes.
	/// </summary>
	static int mEquipableCount = -1;
	public static int EquipableCount {
		get {
			if (mEquipableCount == -1) {
				CalcTips();
			}
			return mEquipableCount;
		}
	}
	float                     mScore;
	short                     mShowSlot;
	Instance.Vehicle          mVehicle;
	FilterOrder               mFilterOrder;
	GameObject                mBoardEffect;
	List<TankItem2>              mItems                 = new List<TankItem2>();
	/// <summary>
	/// Left offset and width of the list viewport, captured once in Start and used by
	/// UpdateOcculusion to decide which list items stay active.
	/// </summary>
	float                        mScrollOffset;
	float                        mScrollWeight;
	/// <summary>
	/// Requests one forced rebuild of the listing with the All filter shortly after the panel
	/// opens. TransitionIn clears it when the panel opens directly on the exterior page.
	/// </summary>
	bool                         bNeedRefreshTab        =  true;

	public  TankShow2         tankShow;


	public static TankPanel instance { 
		get { 
			return mInstance; 
		} 
	}

	[Header("staff")]
	public StaffSlot[] staffs = new StaffSlot[3];

	[Header("purchase info")]
	public Transform getTankRoot;
	public Transform getByActivity;
	public Transform getByGold;
	public Transform getByDiamond;
	public Transform getByTicket;
	public Transform getLocked;
	public UIButton2 buttonPurchaseByGold;
	public UILabel purchaseLabel;
	public UILabel costGold;
	public UILabel costDiamond;
	public UILabel costTicket;
	public UILabel discountCostTicket;
	public GameObject discountTips;
	static Vector3 OrginalInfoPosition = new Vector3(187, 0, 0);
	static Vector3 DesiredInfoPosition = new Vector3(328, 0, 0);
	/// <summary>
	/// Accumulates frame time so the expiry label is redrawn about once per updateInterval seconds
	/// instead of every frame.
	/// </summary>
	float updateTick = 0f;
	const float updateInterval = 1f;
	public Transform locked;
	public UILabel expireTime;

	[Header("trial card")]
	public Transform trialRoot;
	public UITexture trialTank;
	public UILabel trialCardCount;
	public UILabel trialCardTip;

	/// <summary>
	/// Time since the panel started updating. Update waits until this passes 0.1 seconds before
	/// running the deferred listing rebuild.
	/// </summary>
	float startTime = 0f;

	/// <summary>
	/// Triggers the repository handbook only while handbook entry 1001 is incomplete; the property
	/// itself always returns true.
	/// </summary>
	public override bool CheckHandbook { get { 

			if (!LocalHandbook.Instance.IsComplete(1001)) {
				LocalHandbook.Instance.TouchoffHandbook(LocalHandbook.EHandBookType.handbook_repo);
			}
			return true;
		} }

	void Awake () {
		listingScroll.gameObject.SetActive(true);
	}
	
	void Start () {
		mInstance = this;
		TankPanelRoot.gameObject.SetActive(true);
		ExteriorPage.gameObject.SetActive(false);
		listingScroll.gameObject.SetActive(true);
		// Adds the panel's clip region x, the scroll view's own x position and the current clip
		// offset to get the viewport origin that UpdateOcculusion measures against.
		mScrollOffset = listingScroll.panel.baseClipRegion.x + listingScroll.transform.localPosition.x + listingScroll.panel.clipOffset.x;
		mScrollWeight = listingScroll.panel.width;
		listingScroll.onMomentumMove = OnTankListMomentumMove;
		// Each tab stores its array index as userdata, and OnTankTabClick casts that index to
		// FilterOrder. The tab order in the array must therefore match the enum's order.
		for (int i = 0; i < tankTabs.Length; i ++) {
			tankTabs[i].userdata = i;
			tankTabs[i].onClick = OnTankTabClick;
			
		}

		// These handlers keep the panel in step with purchases, upgrades, staff changes, trial
		// cards and mastery rewards made elsewhere. Mastery updates are routed through the reward
		// handler by tank kind.
		Events.Subscribe(EventEnum.DiamondJumpPage, OnDiamondJumpPage);
		Events.Subscribe<Instance.Vehicle>(EventEnum.TankSelected, OnTankSelected);
		Events.Subscribe<Instance.Vehicle>(EventEnum.TankUpgrade, OnTankUpdate);
		Events.Subscribe<Instance.Vehicle>(EventEnum.StaffDemount, OnStaffDemount);
		Events.Subscribe<short>(EventEnum.TrialCardUpdate, OnTrialCardUpdate);

		Events.Subscribe<short>(EventEnum.VehicleMasteryGetReward, OnVehicleMasteryGetReward);
		Events.Subscribe<Instance.Vehicle>(EventEnum.VehicleMasteryUpdate, v => OnVehicleMasteryGetReward(v.mKind));
		Events.Subscribe(EventEnum.QuestRedeem, OnVehicleAbilityAndMasteryUpdate);
		// Called last so the tab callbacks and event handlers are in place before the first
		// selection refresh.
		TransitionIn();
	}

	/// <summary>
	/// Updates the notice badge only when the reward belongs to the shown tank, but forwards the
	/// kind to every list item so each item can update its own badge.
	/// </summary>
	void OnVehicleMasteryGetReward(short tankKind)
	{
		if (mVehicle.mKind == tankKind)
		{
			MasteryNoticeSprite.gameObject.SetActive(GameUtility.GetVehicleMasteryCouldGet(mVehicle));
		}

		foreach (TankItem2 item in mItems)
		{
			item.OnVehicleMasteryGetReward(tankKind);
		}
	}

	void OnVehicleAbilityAndMasteryUpdate()
	{
		TankTable.Data tankData = TankTable.Get(mVehicle.mKind);
		RefreshAbilityAndMastery(tankData);
	}

	void Update() {
		// The expiry countdown only ticks while its label is visible. RefreshExpireTime hides the
		// label once the rental has ended, which stops the ticking.
		if (expireTime.gameObject.activeSelf) {
			updateTick += UnityEngine.Time.deltaTime;
			if (updateTick > updateInterval) {
				updateTick = 0f;
				RefreshExpireTime();
			}
		}
		startTime += UnityEngine.Time.deltaTime;
		// The forced SetOrder rebuilds the listing once, a little after opening. It keeps the
		// current vehicle selected because the All filter reselects mVehicle.
		if (bNeedRefreshTab && startTime > 0.1f) {
			SetOrder(FilterOrder.All, true);
			bNeedRefreshTab = false;
		}
	}
	 
	/// <summary>
	/// Destroying the panel object unloads the additive scene loaded by Show, so TransitionOut and
	/// OnDiamondJumpPage only need to destroy the game object.
	/// </summary>
	void OnDestroy()
	{
		if (mBoardEffect != null)
			DestroyImmediate(mBoardEffect);
		mBoardEffect = null;

		SceneManager.UnloadSceneAsync("Tank");
	}

	/// <summary>
	/// Counts inventory vehicles for which a mastery reward can be claimed. With no such vehicles
	/// the count is 0, which also stops EquipableCount from recalculating.
	/// </summary>
	public static void CalcTips() {
		mEquipableCount = 0;
		List<Instance.Vehicle> vehicles = LocalInventory.GetListOf<Instance.Vehicle>();
		for (int i = 0; i < vehicles.Count; i ++) {
			if (GameUtility.GetVehicleMasteryCouldGet(vehicles[i])) {
				mEquipableCount++;
			}
		}
	}

	/// <summary>
	/// Calls Remove on the live panel, if there is one, before Show loads another copy of the
	/// scene, and always clears the static reference.
	/// </summary>
	public static void RemoveInstance() {
		if (mInstance) {
			mInstance.Remove();
		}
		mInstance = null;
	}

	protected override void TransitionIn() {

		// Hides the lobby scene root and camera while the tank scene is shown; TransitionOut and
		// OnDiamondJumpPage turn them back on.
		if (GarageExhibition.mLobbySceneRoot != null)
		{
			GarageExhibition.mLobbySceneRoot.SetActive(false);
		}

		if (LobbyFlow.lobbyCamera != null)
		{
			LobbyFlow.lobbyCamera.SetActive(false);
		}


		SceneRoot.Hide();
		VehicleExhibition.SetVisible(false);
		UIHider.Hide(UIHider.Layer.BottomBar, true);
		UIHider.HideImmediately(UIHider.Layer.SecondaryContent, false);
		UIHider.Show(UIHider.Layer.SecondaryContent, false);
		UIHider.HideImmediately(UIHider.Layer.SecondaryContent1, false);
		UIHider.Show(UIHider.Layer.SecondaryContent1, false);
		UIHider.HideImmediately(transform, false);
		UIHider.Show(UIHider.Layer.SecondaryTopBar, false);

		// -1 means no tank was requested, so kind 1 is shown.
		if(mShowVehicle == -1) {
			mVehicle = LocalInventory.GetVehicleByKind(1);
		} else {
			mVehicle = LocalInventory.GetVehicleByKind(mShowVehicle);
		}

		// Listing path: build the list, click the first tab, refresh the details and, when a
		// specific tank was requested, scroll it into view.
		if(mShowExterior == -1) {
			RefreshListing();
			tankTabs[0].OnItemClick();

			Refresh();
			UIHider.Show(listRoot, false);
			UIHider.Show(filterRoot, false);

			if (mShowVehicle != -1)
			{
				ScrollCenterVehicle(mShowVehicle);
			}
		} else {
			// Exterior path: the deferred listing rebuild is cancelled and the 3D effect and main
			// page are hidden. The exterior page receives the vehicle, and an event names the
			// exterior to select.
			bNeedRefreshTab = false;
			tankShow.CloseEffect();
			TankPanelRoot.gameObject.SetActive(false);
			ExteriorPage.gameObject.SetActive(true);
			ExteriorPage.TrasitionIn(mVehicle);
			Events.Invoke(EventEnum.ExteriorSelected, mShowExterior); 
		}

		UIHider.Show(staffRoot, false);
	}

	/// <summary>
	/// Scrolls the list so the item matching tankKind comes into view. Its index i gives an offset
	/// of cellWidth * i minus 850, floored at 0 and capped at the remaining scrollable distance.
	/// For example, with a cell width of 200, the item at i = 7 gives 1400 - 850 = 550, moved left
	/// unless dist is smaller. Items lying within the first 850 units cause no scroll.
	/// </summary>
	private void ScrollCenterVehicle(short tankKind)
	{
		int i = 0;
		foreach (TankItem2 item in mItems)
		{
			if (item.instance.mKind == tankKind)
			{
				float contentWidth = listingScroll.bounds.size.x;
				// The visible width is the clip region width less its soft edge. dist is how far
				// the content can still move before its end reaches the viewport.
				float containerWidth = listingScroll.panel.baseClipRegion.z - listingScroll.panel.clipSoftness.x;
				float dist = contentWidth - containerWidth - listingScroll.transform.localPosition.x;
				float weitghMove = Mathf.Max(0, listingGrid.cellWidth * i - 850f);

				float moveLength = Mathf.Min(weitghMove, dist);
				listingScroll.MoveRelative(new Vector3(-moveLength, 0, 0));
			}
			++i;
		}
	}

	/// <summary>
	/// Rebuilds every detail section for mVehicle and expects both mVehicle and its TankTable row
	/// to exist. It also re-enables the main page, because the exterior page path hides it.
	/// </summary>
	void Refresh () {
		TankPanelRoot.gameObject.SetActive(true);
		ExteriorPage.gameObject.SetActive(false);
		mScore = VehicleUtils.ScoreOf(mVehicle);
		TankTable.Data tankData = TankTable.Get(mVehicle.mKind);
		RefreshAbilityAndMastery(tankData);

		// The sprite name and localisation key are built from the numeric class value, so class 2
		// gives class_2 and vehicle_class_2.
		classIcon.spriteName =  "class_" + ((int)tankData.mClass).ToString();
		className.text = Localization2.GetBold("vehicle_class_" + ((int)tankData.mClass).ToString());
		tankName.text = Localization2.GetBold(tankData.mNameKey);
		score.text = GameUtility.Bold(mScore.ToString("N0"));
		ShowExhibtion(mVehicle);
		tankShow.SetVehicle(mVehicle, true, true, true);
		RefreshPurchaseInfo();
		RefreshExpireTime();
		RefreshTrialCard();
	}

	/// <summary>
	/// Refreshes the mastery icon and label, the attribute radar graphs and the skill row for
	/// mVehicle. It is also called on its own when a quest is redeemed.
	/// </summary>
	void RefreshAbilityAndMastery(TankTable.Data tankData)
	{
		MasteryTable.Data mastery = MasteryTable.GetByVehicleidAndPoint(mVehicle.mKind, mVehicle.mMastery);
		// The last two digits of the mastery kind pick the icon, so kind 203 gives masteryIcon3.
		// No matching mastery falls back to masteryIcon1.
		MasterySprite.spriteName = mastery == null ? "masteryIcon1" : "masteryIcon" + (mastery.mKind % 100).ToString();
		MasterySprite.MakePixelPerfect();
		MasteryNoticeSprite.gameObject.SetActive(GameUtility.GetVehicleMasteryCouldGet(mVehicle));
		TankMasteryBtn.gameObject.SetActive(mVehicle.mOwned);
		string masteryStrKey = "mastery_";
		// The key takes a class digit followed by the mastery digits. A heavy tank with mastery
		// kind 203 reads mastery_2_3, and one with no mastery reads mastery_2_0. A class outside
		// these four cases gets no class digit.
		switch (tankData.mClass)
		{
			case VehicleClass.Light:
				masteryStrKey += "0_";
				break;
			case VehicleClass.Medium:
				masteryStrKey += "1_";
				break;
			case VehicleClass.Heavy:
				masteryStrKey += "2_";
				break;
			case VehicleClass.TankDestroyer:
				masteryStrKey += "3_";
				break;
		}
		if (mastery != null)
			masteryStrKey += (mastery.mKind % 100).ToString();
		else
			masteryStrKey += "0";
		MasteryLabel.text = Localization2.Get(masteryStrKey);

		// Reapplies the current attribute mode so the matching graph root is visible after each
		// refresh.
		SetAttMode(mAttMode);
		
		// The two value sets differ only in the second argument to CalcTankDimensionValus. They
		// feed RadarGraph and RadarGraphFinal respectively, with the shared thresholds.
		radarValues = GameUtility.CalcTankDimensionValus(mVehicle, false, true);
		RadarGraph.SetValue(radarValues, radarThresholds);

		finalRadarValues = GameUtility.CalcTankDimensionValus(mVehicle, true, true);
		RadarGraphFinal.SetValue(finalRadarValues, radarThresholds);

		tankClassTips.gameObject.SetActive(false);

		//setting skills
		for (int i = 0; i < skills.Count; i++)
			DestroyImmediate(skills[i].gameObject);
		// Old skill items are destroyed immediately so that skillGride.Reposition below lays out
		// only the new set.
		skills.Clear();

		// Ability kind 1004 and weapon abilities are not listed. Each remaining item's name ends
		// in a range code: 4000-4999 gives 1, 2000-2999 gives 2, 3000-3999 gives 3, and anything
		// else gives 0.
		int kind = 0;
		List<AbilityBase> abilitList = TankTable.GetAbilities(mVehicle.mKind);
		for (int i = 0; i < abilitList.Count; i++)
		{
			if (abilitList[i].kind == 1004)
				continue;
			if(abilitList[i] is AbilityWeapon)
				continue;
			TankSkillItem item = Instantiate(skillTemplate).GetComponent<TankSkillItem>();
			skills.Add(item);
			item.SetData(mVehicle, abilitList[i], false, true);
			item.onItemClick = OnSkillClick;
			item.transform.SetParent(skillGride.transform);
			item.transform.localScale = Vector3.one;
			kind = 0;
			if (abilitList[i].kind >= 4000 && abilitList[i].kind < 5000)
				kind = 1;
			else if (abilitList[i].kind >= 2000 && abilitList[i].kind < 3000)
				kind = 2;
			else if (abilitList[i].kind >= 3000 && abilitList[i].kind < 4000)
				kind = 3;

			item.name = "TankSkillItem(Clone)" + kind.ToString();
		}

		// Mastery skills are added after the table abilities, but only for rows flagged visible
		// with a skill that resolves. Each is marked locked while its required mastery exceeds the
		// vehicle's current mastery; a requirement of 300 against mastery 250 shows as locked.
		List<MasteryTable.Data> abilityNums = MasteryTable.GetOwnedMasteryList(mVehicle.mKind);
		for (int i = 0; i < abilityNums.Count; i++)
		{
			if (abilityNums[i].mSkillVisiable == 1)
			{
				SkillTable.Data obj = SkillTable.Get(abilityNums[i].mSkillKind);
				if (obj != null)
				{
					AbilityBase abilityBase = SkillTable.GetAbility(obj.mAbility, obj.mAbilityVariant);

					TankSkillItem item = Instantiate(skillTemplate).GetComponent<TankSkillItem>();
					skills.Add(item);
					item.SetData(mVehicle, abilityBase, true, (abilityNums[i].mRequireMent > mVehicle.mMastery));
					item.onItemClick = OnSkillClick;
					item.transform.SetParent(skillGride.transform);
					item.transform.localScale = Vector3.one;
				}
			}
		}
		skillGride.Reposition();
	}

	/// <summary>
	/// Shows the ways to obtain an unowned tank and lays them out in a centred row. An owned tank
	/// hides both the purchase root and the lock overlay, then returns early.
	/// </summary>
	void RefreshPurchaseInfo() {
		if (mVehicle.mOwned) {
			getTankRoot.gameObject.SetActive(false);
			locked.gameObject.SetActive(false);
			return;
		} 
		getTankRoot.gameObject.SetActive(true);
		discountTips.gameObject.SetActive(false);
		TankTable.Data data = TankTable.Get(mVehicle.mKind);
		if (data != null) {
			getByGold.gameObject.SetActive(false);
			getByDiamond.gameObject.SetActive(false);
			getByTicket.gameObject.SetActive(false);
			getByActivity.gameObject.SetActive(false);
			getLocked.gameObject.SetActive(false);
			
			 // The gold option is shown whenever a gold price exists. Its button stays disabled,
			 // with a red unlock-level label, until the account reaches mPurchaseLevel.
			 if (data.mPriceGold > 0) {
				getByGold.gameObject.SetActive(true);
				costGold.text = string.Format(":gold {0}", data.mPriceGold);
				if (LocalAccount.Data.mLevel < data.mPurchaseLevel) {
					buttonPurchaseByGold.isEnabled = false;
					purchaseLabel.text = string.Format(Localization2.GetBold("lobby_unlocklevel"), data.mPurchaseLevel);
					ColorTint.SetGray(purchaseLabel.gameObject, new Color32((byte)240, (byte)58, (byte)58, 255));
				} else {
					buttonPurchaseByGold.isEnabled = true;
					purchaseLabel.text = Localization2.Get("purchase_gold");
					ColorTint.SetGray(purchaseLabel.gameObject, new Color32(255, 255, 255, 255));
				}
			 }
			if (data.mPriceDiamond > 0) {
				getByDiamond.gameObject.SetActive(true);
				costDiamond.text = string.Format(":diamond {0}", data.mPriceDiamond);
			}
			if (data.mPriceTicket > 0)
			{
				getByTicket.gameObject.SetActive(true);
				costTicket.gameObject.SetActive(true);
				discountCostTicket.gameObject.SetActive(false);
				discountTips.gameObject.SetActive(false);
				costTicket.text = string.Format(":tickets {0}", data.mPriceTicket);
				discountCostTicket.text = string.Format("{0}", data.mPriceTicket);
			}
			if (data.mSource != 0) {
				getByActivity.gameObject.SetActive(true);
			}
			// With no price and no source, only the locked marker is shown.
			if (data.mPriceGold == 0 && data.mPriceDiamond == 0 && data.mPriceTicket == 0 && data.mSource == 0) {
				getLocked.gameObject.SetActive(true);
			}
			// l is the total row width: 312 for the activity option, 272 for each price option,
			// and a 28 gap before every option after the first. Starting at -l/2 centres the row.
			// For activity plus gold, l = 312 + 28 + 272 = 612, so activity sits at -306 + 156 =
			// -150 and gold at 34 + 136 = 170. A gold-only tank gives l = 272 and places gold at
			// 0.
			int l = 0;
			if (data.mSource != 0) {
				l += 312;
			}
			if (data.mPriceGold != 0) {
				if (l != 0) {
					l += 28;
				}
				l += 272;
			}
			if (data.mPriceDiamond != 0) {
				if (l != 0) {
					l += 28;
				}
				l += 272;
			}
			if (data.mPriceTicket != 0)
			{
				if (l != 0) {
					l += 28;
				}
				l += 272;
			}
			// Each step advances by option width plus gap (340 = 312 + 28, 300 = 272 + 28) and
			// places the option at its own centre.
			int p = -l/2;
			if (data.mSource != 0) {
				getByActivity.transform.localPosition = new Vector3(p + 156, getByActivity.transform.localPosition.y, getByActivity.transform.localPosition.z);
				p += 340;
			}
			if (data.mPriceGold != 0) {
				getByGold.transform.localPosition = new Vector3(p + 136, getByGold.transform.localPosition.y, getByGold.transform.localPosition.z);
				p += 300;
			}
			if (data.mPriceDiamond != 0) {
				getByDiamond.transform.localPosition = new Vector3(p + 136, getByDiamond.transform.localPosition.y, getByDiamond.transform.localPosition.z);
				p += 300;
			}
			if (data.mPriceTicket != 0) {
				getByTicket.transform.localPosition = new Vector3(p + 136, getByTicket.transform.localPosition.y, getByTicket.transform.localPosition.z);
				p += 300;
			}
		}
		// A tank is available when it is owned, rented with an expiry still ahead of
		// Timer.sysTime, or held as a free tank. Only unavailable tanks show the lock overlay.
		bool avaliable = mVehicle.mOwned || (mVehicle.mExpireTime != 0 && Timer.sysTime < mVehicle.mExpireTime) || LocalFreeTank.HasTank(mVehicle.mKind);
		locked.gameObject.SetActive(!avaliable);
	}

	/// <summary>
	/// Shows remaining rental time only for an unowned tank whose mExpireTime is set and still in
	/// the future. While the label is visible, Update calls this about once per second.
	/// </summary>
	void RefreshExpireTime() {
		if (!mVehicle.mOwned && mVehicle.mExpireTime != 0 && Timer.sysTime < mVehicle.mExpireTime) {
			expireTime.gameObject.SetActive(true);
			string str = GameUtility.TimeString(mVehicle.mExpireTime - Timer.sysTime);
			expireTime.text = string.Format(Localization2.GetBold("tank_expire_time"), str);
		} else {
			expireTime.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the trial card stack for an unowned tank. The icon is greyed and tinted black when
	/// there is no card or its stack is 0. The count label reads X, then the stack, then the days
	/// abbreviation.
	/// </summary>
	void RefreshTrialCard() {
		if (mVehicle.mOwned) {
			trialRoot.gameObject.SetActive(false);
			return;
		}
		trialRoot.gameObject.SetActive(true);

		TankTable.Data data = TankTable.Get(mVehicle.mKind);
		ABM.Bind("ui/icon/tank", data.mNameKey, trialTank);
		long count = 0;
		Instance.TrailCard card = LocalInventory.GetTrialByKind(mVehicle.mKind);
		if (card == null || card.mStack == 0) {
			trialTank.shader = Shader.Find("Unlit/Transparent Colored_grey");
			trialTank.color = Color.black;
		} else {
			trialTank.shader = Shader.Find("Unlit/Transparent Colored");
			trialTank.color = Color.white;
			count = card.mStack;
		}

		trialCardCount.text = string.Format("X{0}", count) + Localization2.Get("days_abbrev");
		trialCardTip.color = count != 0 ? new Color32(57, 125, 159, 255) : new Color32(124, 124, 124, 124);
	}

	/// <summary>
	/// Order matters here. OnParentTrasitionOut closes the exterior page and removes the exhibition
	/// before the lobby is restored. The tip count is recalculated before the object is destroyed,
	/// and that destruction unloads the scene.
	/// </summary>
	protected override void TransitionOut()
	{
		OnParentTrasitionOut();

		if (GarageExhibition.mLobbySceneRoot != null)
		{
			GarageExhibition.mLobbySceneRoot.SetActive(true);
		}

		if (LobbyFlow.lobbyCamera != null)
		{
			LobbyFlow.lobbyCamera.SetActive(true);
		}

		UIHider.Hide(UIHider.Layer.SecondaryContent, false);
		UIHider.Hide(UIHider.Layer.SecondaryContent1, false);
		UIHider.Show(UIHider.Layer.BottomBar, true);
		VehicleExhibition.SetVisible(true);
		SceneRoot.Show();
		UIHider.Hide(transform);
		CalcTips();
		
		Destroy(this.gameObject);
	}
	
	/// <summary>
	/// Closes this panel and, when it was opened from the WP store, reopens that store.
	/// </summary>
	public void OnButtonBack() {
		Remove();
		RestorePanel();
	}

	/// <summary>
	/// Deactivates list items outside the visible window. The window is [min, max], width
	/// mScrollWeight, starting at the clip offset plus mScrollOffset less half the width. An item
	/// is hidden when its right edge, shifted by half the width, lies left of min, or when its left
	/// edge lies right of max.
	/// </summary>
	void UpdateOcculusion() {
		float min = listingScroll.panel.clipOffset.x + mScrollOffset - (mScrollWeight * .5f);
		float max = min + mScrollWeight;
		foreach(TankItem2 item in mItems) {
			bool outOfRange = ((item.transform.localPosition.x + listingGrid.cellWidth * .5f - .5f * mScrollWeight) < min ||
			                   (item.transform.localPosition.x - listingGrid.cellWidth * .5f - .5f * mScrollWeight) > max);
			item.gameObject.SetActive(!outOfRange);
		}
	}

	/// <summary>
	/// Skips the rebuild when the filter is unchanged, unless forced. After rebuilding, it places
	/// the selection border over mVehicle's item, or leaves the border hidden when mVehicle is not
	/// in the filtered list.
	/// </summary>
	void SetOrder(FilterOrder order, bool bForce = false) {
		if (order == mFilterOrder && !bForce) return;
		mFilterOrder = order;
		RefreshListing();
		listingSelectionBorder.gameObject.SetActive(false);
		foreach(TankItem2 item in mItems) {
			if (item.instance == mVehicle) {
				listingSelectionBorder.localPosition = new Vector3(listingGrid.transform.localPosition.x + item.transform.localPosition.x, listingSelectionBorder.localPosition.y, listingSelectionBorder.localPosition.z);
				listingSelectionBorder.gameObject.SetActive(true);
				item.MoveUp();
				break;
			}
		}
	}

	/// <summary>
	/// Sorts by descending score: scores 1200 and 900 return -1, putting the 1200 tank first, and
	/// equal scores return 0.
	/// </summary>
	public int ComparerScore(Instance.Vehicle litem,Instance.Vehicle ritem)
	{
		float left = VehicleUtils.ScoreOf(litem);
		float right = VehicleUtils.ScoreOf(ritem);
		return left == right ? 0 : (left > right ? -1 : 1);
	}

	public void OnTankTabClick(TankTab sender) {
		FilterOrder order = (FilterOrder)sender.userdata;
		SetOrder(order, false);
	}
		
	/// <summary>
	/// Destroys and recreates every list item for the current filter, then selects a tank, which
	/// runs a full Refresh.
	/// </summary>
	void RefreshListing() {
		foreach(TankItem2 item in mItems) {
			DestroyImmediate(item.gameObject);
		}
		mItems.Clear();
		List<Instance.Vehicle> vehicles = LocalInventory.GetListOf<Instance.Vehicle>();
		// Vehicles without a TankTable row are always dropped, and an unrecognised filter value
		// drops every vehicle.
		vehicles = vehicles.FindAll(x =>
		{
			TankTable.Data data = TankTable.Get(x.mKind);
			if (data == null)
			{
				return false;
			}

			if (mFilterOrder == FilterOrder.All)
			{
				return true;
			}
			else if (mFilterOrder == FilterOrder.Heavy)
			{
				return data.mClass == VehicleClass.Heavy;
			}
			else if (mFilterOrder == FilterOrder.Medium)
			{
				return data.mClass == VehicleClass.Medium;
			}
			else if (mFilterOrder == FilterOrder.TD)
			{
				return data.mClass == VehicleClass.TankDestroyer;
			}
			else if (mFilterOrder == FilterOrder.Light)
			{
				return data.mClass == VehicleClass.Light;
			}
			return false;
		});

		// Moves available vehicles ahead of unavailable ones. Vehicles with equal availability
		// compare as 0, and since List.Sort is not stable, their relative order is not fixed.
		vehicles.Sort(
			delegate(Instance.Vehicle left, Instance.Vehicle right)
			{
				bool leftOwn = false, rightOwn = false;
				List<Instance.Vehicle> vehicleList = LocalInventory.GetListOf<Instance.Vehicle>();
				foreach (Instance.Vehicle v in vehicleList)
				{
					if (VehicleUtils.IsAvaliable(left))
					{
						leftOwn = true;
					}
					if (VehicleUtils.IsAvaliable(right))
					{
						rightOwn = true;
					}
				}
				if (leftOwn && !rightOwn)
				{
					return -1;
				}
				else if (!leftOwn && rightOwn)
				{
					return 1;
				}
				return 0;
			}
		);

		// Items are placed by hand at cellWidth * i, so the on-screen order is exactly the
		// availability-sorted order.
		for (int i = 0; i < vehicles.Count; i++) {
			GameObject obj = Instantiate(listingTemplate);
			obj.transform.SetParent(listingGrid.transform, false);
			TankItem2 item = obj.GetComponent<TankItem2>();
			item.Set(vehicles[i], true);
			mItems.Add(item);
			item.transform.localPosition = new Vector3(listingGrid.cellWidth * i, 0f, 0f);
		}

		// This second sort runs after the items exist, so it only changes which vehicle
		// vehicles[0] is: the highest-scoring tank in the filter.
		vehicles.Sort(ComparerScore);
		// Under the All filter a non-null current tank stays selected. Otherwise the
		// highest-scoring filtered tank is chosen, and an empty result keeps mVehicle selected.
		if (mFilterOrder == FilterOrder.All && mVehicle != null)
		{
			OnTankSelected(mVehicle);
		}
		else if (vehicles.Count > 0)
		{
			OnTankSelected(vehicles[0]);
		}
		else
		{
			OnTankSelected(mVehicle);
		}

		listingScroll.ResetPosition();
		// The scroll content is 2048 wide at minimum, otherwise one cell per item plus 36.
		listingFitter.width = System.Math.Max(2048, (int)(listingGrid.transform.childCount * listingGrid.cellWidth + 36f));
	}

	void RefreshListingColor() {
		foreach (TankItem2 item in mItems) {
			item.Refresh();
		}
	}

	/// <summary>
	/// Leaves the panel the way TransitionOut does, but skips its UIHider layer changes.
	/// </summary>
	void OnDiamondJumpPage() {
		OnParentTrasitionOut();

		if (GarageExhibition.mLobbySceneRoot != null)
		{
			GarageExhibition.mLobbySceneRoot.SetActive(true);
		}

		if (LobbyFlow.lobbyCamera != null)
		{
			LobbyFlow.lobbyCamera.SetActive(true);
		}

		VehicleExhibition.SetVisible(true);
		SceneRoot.Show();
		CalcTips();
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Makes vehicle the current tank and refreshes all details. For a non-null vehicle, it then
	/// moves the selection border onto that vehicle's list item, raises the item and fills the
	/// staff slots.
	/// </summary>
	void OnTankSelected(Instance.Vehicle vehicle) {
		skillTips.gameObject.SetActive(false);
		mVehicle = vehicle;
		Refresh();
		if (vehicle == null) {
			mVehicle = null;
			if (mBoardEffect != null)
				DestroyImmediate(mBoardEffect);
		}
		else
		{
			int i = 0;
			foreach (TankItem2 items in mItems)
			{
				i++;
				if (items.instance == vehicle)
				{
					listingSelectionBorder.gameObject.SetActive(true);
					listingSelectionBorder.localPosition = new Vector3(listingGrid.transform.localPosition.x + items.transform.localPosition.x, listingSelectionBorder.localPosition.y, listingSelectionBorder.localPosition.z);
					items.MoveUp();
					SetTankStaff(vehicle);
				}
			}
		}
	}

	/// <summary>
	/// For an owned vehicle, refreshes purchase info and, if it is the shown tank, its exhibition
	/// model. For an unowned vehicle, refreshes only the shown tank's expiry. In every case the
	/// listing is rebuilt, which reselects a tank and refreshes the details again.
	/// </summary>
	void OnTankUpdate(Instance.Vehicle vehicle) {
		if (vehicle.mOwned) {
			RefreshPurchaseInfo();
			if (mVehicle.mKind == vehicle.mKind) {
				ShowExhibtion(vehicle);
			}
		} else {
			if (mVehicle.mKind == vehicle.mKind) {
				RefreshExpireTime();
			}
		}
		
		RefreshListing();
	}

	/// <summary>
	/// Looks up each slot's staff by the id stored in vehicle.mStaffs and hands it, with the slot
	/// index, to the matching StaffSlot.
	/// </summary>
	void SetTankStaff(Instance.Vehicle vehicle) {
		for (short i = 0; i < Defines.NumStaffSlots; ++i) {
			Instance.Staff staff = LocalInventory.Get<Instance.Staff>(vehicle.mStaffs[i]);
			staffs[i].Set(vehicle, staff, i);
		}
	}

	public void OnTankListMomentumMove() {
		UpdateOcculusion();
	}
	   
	/// <summary>
	/// Takes the event's vehicle as the current one, so the staff slots and the model reflect the
	/// demount without a full Refresh.
	/// </summary>
	void OnStaffDemount(Instance.Vehicle vehicle) {
		mVehicle = vehicle;
		SetTankStaff(vehicle);
		tankShow.SetVehicle(mVehicle, true, true, true);
	}

	public void ButtonChangeAttributeModeClick() {
		if (mAttMode == AttributeMode.Bar)
			SetAttMode(AttributeMode.Radar);
		else if (mAttMode == AttributeMode.Radar) {
			SetAttMode(AttributeMode.Bar);
		}
	}

	/// <summary>
	/// Shows exactly one of the bar and radar roots and sets the shared label's text for the chosen
	/// mode.
	/// </summary>
	void SetAttMode(AttributeMode attMode) {
		mAttMode = attMode;
		if (attMode == AttributeMode.Bar) {
			BarAttributeRoot.gameObject.SetActive(true);
			RadarGraphRoot.gameObject.SetActive(false);
			labelShow.text = Localization2.GetBold("tank_show_dimensions");
		} else if (attMode == AttributeMode.Radar) {
			BarAttributeRoot.gameObject.SetActive(false);
			RadarGraphRoot.gameObject.SetActive(true);
			labelShow.text = Localization2.GetBold("tank_show_attributes");
		}
	}

	public void OnTankClassTipsClick() {
		tankClassTips.gameObject.SetActive(!tankClassTips.gameObject.activeSelf);
	}

	public void OnTipsClick() {
		tankClassTips.gameObject.SetActive(false);
	}

	/// <summary>
	/// The model effect is closed while the handbook page is open, and OnButtonCloseHandbook
	/// reopens it.
	/// </summary>
	public void OnButtonHandbook() {
		tankShow.CloseEffect();
		tankHandbookPage.gameObject.SetActive(true);
		tankHandbookPage.Show(mVehicle.mKind);
		UIHider.Show(tankHandbookPage.transform, false);
	}

	public void OnButtonCloseHandbook() {
		tankShow.ShowEffect();
		UIHider.Hide(tankHandbookPage.transform);
	}

	/// <summary>
	/// OnParentTrasitionOut runs while the exterior page is still inactive, so here it only removes
	/// the exhibition. The exterior page then takes over with mVehicle.
	/// </summary>
	public void OnButtonExterior() {
		tankShow.CloseEffect();
		TankPanelRoot.gameObject.SetActive(false);
		OnParentTrasitionOut();
		ExteriorPage.gameObject.SetActive(true);
		ExteriorPage.TrasitionIn(mVehicle);
	}

	/// <summary>
	/// Records the current kind in mShowVehicle so TransitionIn reselects and scrolls to it. When
	/// the panel was opened straight on an exterior, leaving the exterior page goes to RestorePanel
	/// instead.
	/// </summary>
	public void OnButtonExitExterior() {
		tankShow.ShowEffect();
		ExteriorPage.gameObject.SetActive(false);
		ExteriorPage.TrasitionOut();
		mShowVehicle = mVehicle.mKind;
		if(mShowExterior == -1) {
			TransitionIn();
		} else {
			RestorePanel();
		}
	}

	/// <summary>
	/// Does nothing without a trial card stack. Otherwise it asks the server to consume a card,
	/// passing a confirmation text.
	/// </summary>
	public void OnButtonTrialCard() {
		Instance.TrailCard card = LocalInventory.GetTrialByKind(mVehicle.mKind);
		if (card == null || card.mStack == 0) {
			return;
		}
		
		string confirmText = Localization2.Get("trial_consume_confirm");
		ServerUtils.TrialCardConsume(mVehicle.mKind, confirmText);
	}

	/// <summary>
	/// Creates the exhibition scene on first use with pinch zoom off. The model gets the equipped
	/// exterior's kind as its texture id, or 0 when no exterior is equipped or found, and a locked
	/// look when the tank is unavailable. Setting both ends of the pitch range to -28.4 pins the
	/// camera at the pitch set just above.
	/// </summary>
	void ShowExhibtion(Instance.Vehicle vehicle) {
		if (mExhibition == null) {
			mExhibition = ExhibitionScene.Create();
			mExhibition.cameraPinch.enabled = false;
		}

		bool available = vehicle.mOwned || (vehicle.mExpireTime != 0 && Timer.sysTime < vehicle.mExpireTime) || LocalFreeTank.HasTank(vehicle.mKind);
		short textureId = 0;
		if (vehicle.mExterior != -1) {
			Instance.Exterior exterior = LocalInventory.Get<Instance.Exterior>(vehicle.mExterior);
			if (exterior != null) {
				textureId = exterior.mKind;
			}
		}
		mExhibition.SetVehicle(vehicle.mKind, textureId, !available);
		mExhibition.TurnOn();
		mExhibition.SetCameraRotation(138f, -28.4f);
		mExhibition.SetCameraDistance(exhibitionCameraDistance, true, exhibitionCameraSpring);
		mExhibition.controller.FreePitchRange = new Vector2(-28.4f, -28.4f);
	}
	


	/// <summary>
	/// Exits an open exterior page first, then removes the exhibition, so the next ShowExhibtion
	/// creates a fresh one.
	/// </summary>
	public void OnParentTrasitionOut() {
		if (ExteriorPage.gameObject.activeSelf)
			OnButtonExitExterior();

		if (null != mExhibition)
		{
			mExhibition.Remove();
			mExhibition = null;
		}
	}

	/// <summary>
	/// Builds the skill tip. For a mastery skill, each owned mastery whose skill ability matches
	/// the clicked kind appends a get-by-mastery note. The note uses the same key scheme as
	/// RefreshAbilityAndMastery, so a medium tank's mastery kind 102 reads mastery_1_2.
	/// </summary>
	public void OnSkillClick(TankSkillItem Sender)
	{
		string skillName = "[55AFF6FF]" + Sender.GetSkillName();
		if (Sender.bselfFromMastery)
		{
			TankTable.Data tankData = TankTable.Get(mVehicle.mKind);
			List<MasteryTable.Data> skillabilitis = MasteryTable.GetOwnedMasteryList(mVehicle.mKind);
			foreach (MasteryTable.Data data in skillabilitis)
			{
				if (data.mSkillKind != (short)0)
				{
					SkillTable.Data obj = SkillTable.Get(data.mSkillKind);
					if (obj.mAbility == Sender.GetSkillKind())
					{
						string masteryStrKey = "mastery_";
						switch (tankData.mClass)
						{
							case VehicleClass.Light:
								masteryStrKey += "0_";
								break;
							case VehicleClass.Medium:
								masteryStrKey += "1_";
								break;
							case VehicleClass.Heavy:
								masteryStrKey += "2_";
								break;
							case VehicleClass.TankDestroyer:
								masteryStrKey += "3_";
								break;
						}
						masteryStrKey += (data.mKind % 100).ToString();
						skillName += string.Format(Localization2.Get("get_by_mastery"), Localization2.Get(masteryStrKey));
					}
				}
			}			
		} 
		skillTipsName.text = GameUtility.Bold(skillName);
		float dmg;
		float dmgRatio;
		float dmgtime;
		// Damage values are computed from the vehicle kind, staff and exterior, then passed with
		// hitpoints to the skill description.
		AttributeHelp.Calc(AugmentType.Damage, mVehicle.mKind, mVehicle.mStaffs, mVehicle.mExterior,out dmg, out dmgRatio, out dmgtime, true, true, true, false, true);
		float hp;
		AttributeHelp.Calc(AugmentType.Hitpoint, mVehicle.mKind, mVehicle.mStaffs, mVehicle.mExterior,out hp,out hp,out hp, true, true, true, false, true);
		skillTipsDesc.text = GameUtility.Bold(Sender.GetSkillDesc(dmg, dmgRatio, hp));
		float cooldown = Sender.GetSkillCooldown();
		if (cooldown != 0)
		{
			skillTipsCooldown.text = string.Format(Localization2.Get("skill_cooldown"), cooldown.ToString("0.#"));
		}
		else
		{
			skillTipsCooldown.text = string.Empty;
		}
		// Clicking toggles the tip, so a second skill click hides it again.
		skillTips.gameObject.SetActive(!skillTips.gameObject.activeSelf);
		int kind = Sender.GetSkillKind();

		// These kind ranges match the ones used to name skill items. Skills in 2000-2999 also
		// clear the cooldown line.
		if (kind >= 4000 && kind < 5000)
		{
			skillTipsIntelligence.text = Localization2.GetBold("skill_small_intelligence");
		}
		else if (kind >= 2000 && kind < 3000)
		{
			skillTipsIntelligence.text = Localization2.GetBold("skill_big_intelligence");
			skillTipsCooldown.text = string.Empty;
		}
		else if (kind >= 3000 && kind < 4000)
		{
			skillTipsIntelligence.text = Localization2.GetBold("skill_passive_intelligence");
		}
	}

	public void OnSkillTipsClick()
	{
		skillTips.gameObject.SetActive(false);
	}

	public void OnExitExhibition() {
	}


	/// <summary>
	/// Closes this panel before opening the window for the tank's source: 1 opens first charge, 2
	/// opens seven-day quests if they have not ended, 3 opens the store at the Slot merchandise,
	/// and 4 opens the WP store. Any other value opens nothing.
	/// </summary>
	public void OnButtonActivity() {
		TankTable.Data data = TankTable.Get(mVehicle.mKind);
		Remove();
		if (data.mSource == 1) {
			FirstChargePanel.Show();
		} else if (data.mSource == 2) {
			if (!SevenDayQuestPanel.IsEnd()) {
				SevenDayQuestPanel.Show();
			}
		}else if (data.mSource == 3) {
			StorePanel.Show(Merchandise.Slot, true);
		}else if (data.mSource == 4) {
			WPStorePanel.Show(true);
		}
	}

	/// <summary>
	/// All three unlock handlers follow one pattern. With no table row they do nothing; with too
	/// little currency they open the shortage dialog for that currency; otherwise they send the
	/// unlock request with a confirmation naming the tank.
	/// </summary>
	public void OnUnlockByGoldClick() {
		TankTable.Data data = TankTable.Get(mVehicle.mKind);
		if (data == null) {
			return;
		}
		long price = data.mPriceGold;
		if (LocalAccount.Data.mGold < price) {
			CurrencyShortage.Show(CurrencyShortage.CurrencyType.Gold);
			return;
		}
		string confirmText = string.Format(Localization2.Get("garage_unlock_confirm"), Localization2.Get(data.mNameKey));
		ServerUtils.VehicleUnlock(mVehicle.mKind, Currency.Gold, confirmText);

	}

	public void OnUnlockByDiamondClick() {
		TankTable.Data data = TankTable.Get(mVehicle.mKind);
		if (data == null) {
			return;
		}
		long price = data.mPriceDiamond;
		if (LocalAccount.Data.mDiamond < price) {
			CurrencyShortage.Show(CurrencyShortage.CurrencyType.Diamond);
			return;
		}
		string confirmText = string.Format(Localization2.Get("garage_unlock_confirm"), Localization2.Get(data.mNameKey));
		ServerUtils.VehicleUnlock(mVehicle.mKind, Currency.Diamond, confirmText);

	}
	public void OnUnlockByTicketClick()
	{
		TankTable.Data data = TankTable.Get(mVehicle.mKind);
		if (data == null)
		{
			return;
		}
		long price = data.mPriceTicket;
		if (LocalAccount.Data.mTicket < price)
		{
			CurrencyShortage.Show(CurrencyShortage.CurrencyType.Ticket);
			return;
		}
		string confirmText = string.Format(Localization2.Get("garage_unlock_confirm"), Localization2.Get(data.mNameKey));
		ServerUtils.VehicleUnlock(mVehicle.mKind, Currency.Ticket, confirmText);

	}
	/// <summary>
	/// Trial card changes for other tanks are ignored.
	/// </summary>
	void OnTrialCardUpdate(short kind) {
		if (mVehicle.mKind == kind) {
			RefreshTrialCard();
		}
	}

	public void OnMasteryClick()
	{
		MasteryRoot.Show(mVehicle);
	}

	/// <summary>
	/// Reopens the WP store only when the panel was shown from it, and clears mPrevWnd so this
	/// happens once.
	/// </summary>
	void RestorePanel()
	{
		if(mPrevWnd == typeof(WPStorePanel))
		{
			WPStorePanel.Show(false);
			mPrevWnd = null;
		}
	}
}
