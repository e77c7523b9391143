/*
 * Drives the lobby screen's notification badges, bonus buttons and expandable panels. Start
 * subscribes to game events, runs a first Refresh and sets up the buttons. From then on Update
 * does two things each frame: it compares the shared labExpanded flag with its last seen value,
 * and it calls Refresh about once a second. Refresh creates or toggles a badge under each anchor
 * through RefreshInteractableNotification. The utility panel and the reward and platoon hiders are
 * kept in opposite states, and the panel closes on the next click anywhere or when an exclusive UI
 * system begins.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LobbyUserInterface : MonoBehaviour
{
	private const float PrevButtonAdditionalOffset = 80f;
	private const bool defaultIsOffset = false;
	/// <summary>
	/// Static, so code outside this class can set it; TickLabExpansion compares it with
	/// mLabExpanded each frame and reacts only when the two differ.
	/// </summary>
	public static bool labExpanded;
	public float camOffsetAmount;
	public Vector3 uiOffsetAmount;
	public UIRoot uiRoot;
	[Header("lab")]
	public UITable formatting;
	public UIScrollView bottomScroll;
	[Header("notification anchors")]
	public UIGrid utilityButtonGrid;
	public Transform calendarAnchor;
	public Transform questAnchor;
	public Transform labAnchor;
	public Transform mailAnchor;
	public Transform newServerQuestAnchor;
	public Transform tankAnchor;
	public Transform loadoutAnchor;
	public Transform contactAnchor;
	public Transform developGuideAnchor;
	public Transform crewAnchor;
	public Transform sevenDayQuestAnchor;
	public Transform newPlayerBonusAnchor;
	public UIHider nationImageHider;
	[Header("hiders")]
	public UIHider rewardButtonHider;
	public UIHider utilityButtonHider;
	public UIHider platoonButtonHider;
	[Header("lobby buttons")]
	public GameObject sevenDayQuestButton;
	public GameObject firstChargeButton;
	public GameObject buttonCommunity;
	public GameObject communityPanel;
	public GameObject buttonQQHall;
	public GameObject buttonBlueVip;
	public GameObject blueVipTips;
	public UISprite bluevipSprite;
	public GameObject qqhallVFX;
	public GameObject blueVipVFX;
	public GameObject buttonBonus;
	public GameObject bonusMenu;
	[Header("bottom entrance")]
	public UIGrid bottomEntranceGrid;
	public GameObject techtree;
	private GameObject mCalendarEffect;
	private GameObject mQuestDailyEffect;
	private GameObject mQuestEventEffect;
	private GameObject mMailEffect;
	private GameObject mTankEffect;
	private GameObject mLoadoutEffect;
	private GameObject mContactEffect;
	private GameObject mDevelopGuideEffect;
	private GameObject mcrewEffect;
	private GameObject mSevenDayQuestEffect;
	private GameObject mNewPlayerBonusEffect;
	private float mTickTimer;
	private bool mLabExpanded;
	private bool mUtilityPanelOn;
	/// <summary>
	/// Deactivated once in Start when Defines.AgencyVersion is set; nothing in this class turns
	/// them back on.
	/// </summary>
	public List<GameObject> agencyHiddens = new List<GameObject>();
	private void Start()
	{
		utilityButtonHider.gameObject.SetActive(true);
		formatting.Reposition();
		Events.Subscribe(EventEnum.QuestResetDaily, OnDailyQuestReset);
		Events.Subscribe(EventEnum.QuestUpdate, OnDailyQuestUpdate);
		Events.Subscribe(EventEnum.TechtreeUpdate, OnTechtreeUpdate);
		Events.Subscribe(EventEnum.StaffAdd, OnStaffAdd);
		Events.Subscribe<UISystem>(EventEnum.UIExclusiveSystemBegin, OnUIExclusiveSystemBegin);
		Events.Subscribe<UISystem>(EventEnum.UISystemEnd, OnUISystemEnd);
		Events.Subscribe<short, short>(EventEnum.ExperienceUpdate, OnExperienceUpdate);
		// Refresh runs here, before ActiveQQBonus creates the highlight effects, so on this first
		// pass RefreshQQBonus and RefreshBlueVipBonus find null effects and their null checks skip
		// them.
		OnDailyQuestReset();
		Refresh();
		if (Defines.AgencyVersion)
		{
			foreach (GameObject agencyHidden in agencyHiddens)
			{
				agencyHidden.SetActive(false);
			}
		}
		ChatPanel.Show();
		ActiveLobbyButtons();
		RefreshLevelLimit();
		ActiveQQBonus();
	}
	private void OnDisable()
	{
		Coroutines.Clear(base.gameObject, false);
	}
	private void Update()
	{
		TickLabExpansion();
		TickNotifications();
	}
	private void TickNotifications()
	{
		// The timer starts at 0, so the first Update refreshes at once; after that Refresh runs
		// about once per second instead of polling its many data sources every frame.
		mTickTimer -= Time.deltaTime;
		if ((double)mTickTimer < 0.0)
		{
			mTickTimer = 1f;
			Refresh();
		}
	}
	private void TickLabExpansion()
	{
		if (mLabExpanded != labExpanded)
		{
			mLabExpanded = labExpanded;
			// The table is repositioned now, and LabExpansion waits 0.1 s before invalidating the
			// scroll view's bounds and restricting the content to them, so the clamp happens after
			// the new layout.
			formatting.Reposition();
			RefreshMountable();
			Coroutines.Append(bottomScroll.gameObject, LabExpansion(mLabExpanded), "LabExpand", 0);
		}
	}
	private void OnLocalize()
	{
	}
	public void OnToggleUtilityButtonPanel()
	{
		// Opening subscribes OnCloseUtilityPanel to GestureCollector.onClick so the next click
		// anywhere closes the panel; the closing branch goes through OnCloseUtilityPanel, which
		// removes that handler again.
		mUtilityPanelOn = !mUtilityPanelOn;
		if (mUtilityPanelOn)
		{
			// The hider object is activated and hidden before Show so the show starts from a
			// hidden state; while the utility panel is open the reward and platoon hiders stay
			// hidden.
			utilityButtonHider.gameObject.SetActive(true);
			utilityButtonHider.Hide(true);
			utilityButtonHider.Show();
			rewardButtonHider.Hide(false);
			platoonButtonHider.Hide(false);
			GestureCollector.onClick += OnCloseUtilityPanel;
		}
		else
		{
			OnCloseUtilityPanel();
		}
	}
	public void OnCloseUtilityPanel()
	{
		// Removing the handler first means a click-triggered close leaves no subscription behind,
		// so the panel does not keep closing on later clicks.
		GestureCollector.onClick -= OnCloseUtilityPanel;
		mUtilityPanelOn = false;
		utilityButtonHider.Hide(false);
		rewardButtonHider.Show();
		platoonButtonHider.Show();
	}
	private IEnumerable LabExpansion(bool expand)
	{
		yield return CoroutineUtils.Wait(0.1f);
		bottomScroll.InvalidateBounds();
		bottomScroll.RestrictWithinBounds(instant: false);
	}
	/// <summary>
	/// Recomputes every lobby badge. num2 accumulates the new-player bonus count: a redeemable
	/// check-in plus 3 redeemable kind-0 quests gives num2 = 4, so that badge shows "4". The
	/// develop-guide badge sums quest-reward quests, unmarked level rewards and redeemable activity
	/// chests. Each badge shows its count, except the calendar, which shows "1", and the daily
	/// quest badge, which passes no text.
	/// </summary>
	private void Refresh()
	{
		int num = 0;
		int num2 = 0;
		if (LocalRewards.checkInRedeemable)
		{
			num2++;
		}
		mCalendarEffect = RefreshInteractableNotification(mCalendarEffect, calendarAnchor, LocalRewards.checkInRedeemable, "1");
		int num3 = Mathf.Max(LocalQuests.RedeemableCount(QuestTable.Quest.Kind.QuestReward));
		mQuestDailyEffect = RefreshInteractableNotification(mQuestDailyEffect, questAnchor, num3 > 0, string.Empty);
		num = Mathf.Max(LocalQuests.RedeemableCount(0));
		num2 += num;
		mQuestEventEffect = RefreshInteractableNotification(mQuestEventEffect, newServerQuestAnchor, num > 0, Mathf.Max(num).ToString());
		num = Mathf.Max(LocalMail.RedeemableCount());
		mMailEffect = RefreshInteractableNotification(mMailEffect, mailAnchor, num > 0, Mathf.Max(num).ToString());
		num = Mathf.Max(TankPanel.EquipableCount);
		mTankEffect = RefreshInteractableNotification(mTankEffect, tankAnchor, num > 0, Mathf.Max(num).ToString());
		// The loadout badge is a 0/1 flag, showing "1" while GetRecentResearched returns non-zero.
		num = Mathf.Max((LocalSkilltree.GetRecentResearched() != 0) ? 1 : 0);
		mLoadoutEffect = RefreshInteractableNotification(mLoadoutEffect, loadoutAnchor, num > 0, Mathf.Max(num).ToString());
		mContactEffect = RefreshInteractableNotification(mContactEffect, contactAnchor, LocalContacts.hasRequest, Mathf.Max(LocalContacts.numRequested).ToString());
		num3 = Mathf.Max(LocalQuests.RedeemableCount(QuestTable.Quest.Kind.QuestReward) + LocalLvRewardMark.NotMarkedLvCount() + ActivityChest.NumChestCanBeRedeemed());
		mDevelopGuideEffect = RefreshInteractableNotification(mDevelopGuideEffect, developGuideAnchor, num3 > 0, Mathf.Max(num3).ToString());
		num = Mathf.Max(SevenDayQuestPanel.RedeemableCount());
		mSevenDayQuestEffect = RefreshInteractableNotification(mSevenDayQuestEffect, sevenDayQuestAnchor, num > 0, Mathf.Max(num).ToString());
		mNewPlayerBonusEffect = RefreshInteractableNotification(mNewPlayerBonusEffect, newPlayerBonusAnchor, num2 > 0, Mathf.Max(num2).ToString());
		RefreshQQBonus();
		RefreshBlueVipBonus();
	}
	private void RefreshMountable()
	{
	}
	private void OnDailyQuestReset()
	{
	}
	private void OnDailyQuestUpdate()
	{
	}
	private void OnTechtreeUpdate()
	{
	}
	private void OnExperienceUpdate(short oldLv, short lv)
	{
		// Only an actual level change re-checks the tech tree unlock.
		if (oldLv != lv)
		{
			RefreshLevelLimit();
		}
	}
	private void OnStaffAdd()
	{
		TankPanel.CalcTips();
	}
	private void ActiveLobbyButtons()
	{
		// The seven-day button hides once that event has ended; the first-charge button hides once
		// sales id 0 is in the purchased list.
		sevenDayQuestButton.SetActive(!SevenDayQuestPanel.IsEnd());
		firstChargeButton.SetActive(!LocalRewards.SalesPurchasedList.Contains(0));
	}
	/// <summary>
	/// The community, hall and VIP buttons appear only for one publisher value in
	/// Defines.Publisher, and their hover popups start hidden. Two "reward_highlight" effects are
	/// created and placed over the hall and VIP buttons by converting each button's world position
	/// into this transform's local space. They stay hidden until RefreshQQBonus and
	/// RefreshBlueVipBonus enable them.
	/// </summary>
	private void ActiveQQBonus()
	{
		buttonCommunity.gameObject.SetActive(Defines.Publisher == EPublisher.QQ_HALL);
		UIEventListener.Get(buttonCommunity).onHover = OnBtnCommunityHover;
		communityPanel.gameObject.SetActive(false);
		buttonQQHall.gameObject.SetActive(Defines.Publisher == EPublisher.QQ_HALL);
		buttonBlueVip.gameObject.SetActive(Defines.Publisher == EPublisher.QQ_HALL);
		UIEventListener.Get(buttonBlueVip).onHover = OnBtnBlueVipHover;
		blueVipTips.gameObject.SetActive(false);
		blueVipVFX = UIEffect.Play("reward_highlight", false, true);
		blueVipVFX.transform.localPosition = base.transform.InverseTransformPoint(buttonBlueVip.transform.position);
		blueVipVFX.SetActive(false);
		qqhallVFX = UIEffect.Play("reward_highlight", false, true);
		qqhallVFX.transform.localPosition = base.transform.InverseTransformPoint(buttonQQHall.transform.position);
		qqhallVFX.SetActive(false);
		UIEventListener.Get(buttonBonus).onHover = OnBtnBonusHover;
		UIEventListener.Get(buttonBonus).onClick = OnBtnBonusClick;
		bonusMenu.SetActive(false);
	}
	private void RefreshQQBonus()
	{
		if (null != qqhallVFX)
		{
			// Requires that publisher, being in the lobby and the account having the matching
			// bonus; because Refresh runs every second, the highlight follows account state within
			// about a second.
			qqhallVFX.SetActive(Defines.Publisher == EPublisher.QQ_HALL && LobbyFlow.IsInLobby() && LocalAccount.HasQQHallBonus());
		}
	}
	private void RefreshBlueVipBonus()
	{
		if (null != blueVipVFX)
		{
			blueVipVFX.SetActive(Defines.Publisher == EPublisher.QQ_HALL && LobbyFlow.IsInLobby() && LocalAccount.HasBlueVipBonus());
		}
		// The sprite follows the bonus flag whether or not the effect exists.
		bluevipSprite.spriteName = (LocalAccount.HasBlueVipBonus() ? "bluevip_bonus" : "bluevip_bonus_open");
	}

	public void RefreshLevelLimit()
	{
		// The tech tree entry shows once the account level reaches Defines.TechtreeUnlockLevel;
		// repositioning the grid opens or closes the gap it leaves.
		techtree.SetActive(LocalAccount.Data.mLevel >= Defines.TechtreeUnlockLevel);
		bottomEntranceGrid.Reposition();
	}
	private void OnUIExclusiveSystemBegin(UISystem system)
	{
		// Collapses the lab through the static flag, which TickLabExpansion applies on the next
		// frame.
		labExpanded = false;
		if (mUtilityPanelOn)
		{
			OnCloseUtilityPanel();
		}
	}
	private void OnUISystemEnd(UISystem system)
	{
		// A UI system ending refreshes badges at once rather than waiting for the one-second
		// timer.
		Refresh();
		RefreshMountable();
	}
	/// <summary>
	/// Instantiates Templates/Lobby/LobbyInteractable only when a badge is needed (active and none
	/// exists yet), parented at the anchor's origin. An existing badge is only toggled and never
	/// destroyed, and empty text leaves its label unchanged. Callers must store the returned object
	/// back, as Refresh does, or every call would create a new badge.
	/// </summary>
	public static GameObject RefreshInteractableNotification(GameObject effect, Transform anchor, bool active, string text = "")
	{
		if (effect == null && active)
		{
			effect = (UnityEngine.Object.Instantiate(Resources.Load("Templates/Lobby/LobbyInteractable")) as GameObject);
			effect.transform.SetParent(anchor, false);
			effect.transform.localPosition = Vector3.zero;
			if (text != string.Empty)
			{
				UILabel componentInChildren = effect.GetComponentInChildren<UILabel>();
				if ((bool)componentInChildren)
				{
					componentInChildren.text = text;
				}
			}
		}
		if (effect != null)
		{
			if (active != effect.activeSelf)
			{
				effect.SetActive(active);
			}
			if (text != string.Empty)
			{
				UILabel componentInChildren2 = effect.GetComponentInChildren<UILabel>();
				if ((bool)componentInChildren2)
				{
					componentInChildren2.text = text;
				}
			}
		}
		return effect;
	}
	public void OnBtnCommunityHover(GameObject go, bool hover)
	{
		communityPanel.SetActive(hover);
	}
	public void OnBtnBlueVipHover(GameObject go, bool hover)
	{
		blueVipTips.SetActive(hover);
	}
	public void OnBtnBonusHover(GameObject go, bool hover)
	{
		// Hover only opens the bonus menu; moving away does not close it, so closing is left to
		// OnBtnBonusClick's toggle.
		if (hover)
		{
			bonusMenu.SetActive(hover);
		}
	}
	public void OnBtnBonusClick(GameObject go)
	{
		bonusMenu.SetActive(!bonusMenu.activeSelf);
	}
}
