/*
 * Builds the VIP screen in Awake by finding named children with a case-insensitive search. It
 * fills them with localized text, wires the click and toggle handlers, and subscribes to the
 * VIP-update and recharge events. The normal tab shows the account's VIP level, progress toward
 * the next level from VIPTable, and a page of per-level bonuses that the prev/next buttons browse
 * within 1..mMaxLv. The month tab shows the monthly bonus text, the price and, via Update every
 * frame, the premium expiry countdown. A rule panel lists the points each level needs. Show loads
 * the "VIP" scene additively; TransitionOut animates out, then destroys the panel and unloads the
 * scene after 0.2 s.
 */
using System;
using UnityEngine;

public class VIPPanel : UISystem
{
	/// <summary>
	/// Assigned in Awake.
	/// </summary>
	public static VIPPanel mInstance;

	private GameObject mRoot;

	private GameObject mMask;

	private UILabel mTitle;

	private UIToggle mTabNormal;

	private UILabel mTabNormalLabel;

	private UIToggle mTabMonth;

	private UILabel mTabMonthLabel;

	private UILabel mExpireTime;

	private GameObject mNormalPanel;

	private GameObject mMonthPanel;

	private UILabel mRank;

	private UIProgressBar mExpBar;

	private UILabel mExp;

	private UILabel mExpTips;

	private UIButton2 mBtnRecharge;

	private UIButton2 mBtnPrev;

	private UIButton2 mBtnNext;

	private UILabel mNormalBonusTitle;

	private UILabel mNormalBonus;

	private UIButton2 mBtnTips;

	private UILabel mMonthBonus;

	private UIButton2 mBtnPurchase;

	/// <summary>
	/// Four reward slots bound to children "reward1" to "reward4"; RefreshLevelBonus shows at most
	/// four bonuses.
	/// </summary>
	private VIPPanel.RewardItem[] mRewards = new VIPPanel.RewardItem[4];

	/// <summary>
	/// Highest level that can be browsed, and the number of "lv" rows filled in the rule panel.
	/// </summary>
	private int mMaxLv = 10;

	/// <summary>
	/// Level whose bonuses are on display; after prev/next it no longer follows the account's
	/// level.
	/// </summary>
	private int mDisplayLv;

	private GameObject mRulePanel;

	private UILabel mRule;

	private void Awake()
	{
		VIPPanel.mInstance = this;
		// Control also searches inactive children, so panels that start hidden, such as the rule
		// panel, are still found.
		this.mRoot = VIPPanel.Control(base.gameObject, "root", true);
		this.mMask = VIPPanel.Control(base.gameObject, "mask", true);
		this.mTitle = VIPPanel.Control(this.mRoot, "title", true).GetComponent<UILabel>();
		this.mTitle.text = Localization2.GetBold("vip_title");
		UIEventListener.Get(VIPPanel.Control(this.mRoot, "btnClose", true)).onClick += new UIEventListener.VoidDelegate(this.OnBtnCloseClick);
		GameObject gameObject = VIPPanel.Control(this.mRoot, "leftPanel", true);
		GameObject gameObject2 = VIPPanel.Control(gameObject, "normal", true);
		this.mTabNormal = VIPPanel.Control(gameObject2, "toggle", true).GetComponent<UIToggle>();
		this.mTabNormal.onChange.Add(new EventDelegate(new EventDelegate.Callback(this.OnTabNormalChange)));
		this.mTabNormalLabel = VIPPanel.Control(gameObject2, "label", true).GetComponent<UILabel>();
		this.mTabNormalLabel.text = Localization2.GetBold("vip_normal");
		GameObject gameObject3 = VIPPanel.Control(gameObject, "Month", true);
		this.mTabMonth = VIPPanel.Control(gameObject3, "toggle", true).GetComponent<UIToggle>();
		this.mTabMonth.onChange.Add(new EventDelegate(new EventDelegate.Callback(this.OnTabMonthChange)));
		this.mTabMonthLabel = VIPPanel.Control(gameObject3, "label", true).GetComponent<UILabel>();
		this.mTabMonthLabel.text = Localization2.GetBold("vip_month");
		this.mExpireTime = VIPPanel.Control(gameObject3, "expireTime", true).GetComponent<UILabel>();
		this.mNormalPanel = VIPPanel.Control(this.mRoot, "NormalPanel", true);
		this.mRank = VIPPanel.Control(this.mNormalPanel, "rank", true).GetComponent<UILabel>();
		this.mExpBar = VIPPanel.Control(this.mNormalPanel, "exp", true).GetComponent<UIProgressBar>();
		this.mExp = VIPPanel.Control(this.mExpBar.gameObject, "val", true).GetComponent<UILabel>();
		this.mExpTips = VIPPanel.Control(this.mNormalPanel, "expTips", true).GetComponent<UILabel>();
		this.mBtnRecharge = VIPPanel.Control(this.mNormalPanel, "btnRecharge", true).GetComponent<UIButton2>();
		UIEventListener.Get(this.mBtnRecharge.gameObject).onClick += new UIEventListener.VoidDelegate(this.OnBtnRechargeClick);
		UILabel component = VIPPanel.Control(this.mBtnRecharge.gameObject, "Label", true).GetComponent<UILabel>();
		component.text = Localization2.GetBold("vip_button_recharge");
		this.mBtnPrev = VIPPanel.Control(this.mNormalPanel, "btnPrev", true).GetComponent<UIButton2>();
		UIEventListener.Get(this.mBtnPrev.gameObject).onClick += new UIEventListener.VoidDelegate(this.OnBtnPrevClick);
		this.mBtnNext = VIPPanel.Control(this.mNormalPanel, "btnNext", true).GetComponent<UIButton2>();
		UIEventListener.Get(this.mBtnNext.gameObject).onClick += new UIEventListener.VoidDelegate(this.OnBtnNextClick);
		UILabel component2 = VIPPanel.Control(this.mNormalPanel, "label_reward", true).GetComponent<UILabel>();
		component2.text = Localization2.GetBold("vip_sub_title_3");
		GameObject gameObject4 = VIPPanel.Control(this.mNormalPanel, "rewards", true);
		for (int i = 0; i < this.mRewards.Length; i++)
		{
			this.mRewards[i] = new VIPPanel.RewardItem(VIPPanel.Control(gameObject4, "reward" + (i + 1), true));
		}
		this.mNormalBonusTitle = VIPPanel.Control(this.mNormalPanel, "label_bonus", true).GetComponent<UILabel>();
		this.mNormalBonus = VIPPanel.Control(this.mNormalPanel, "bonus", true).GetComponent<UILabel>();
		this.mBtnTips = VIPPanel.Control(this.mNormalPanel, "btnTips", true).GetComponent<UIButton2>();
		UIEventListener.Get(this.mBtnTips.gameObject).onClick += new UIEventListener.VoidDelegate(this.OnBtnTipsClick);
		this.mMonthPanel = VIPPanel.Control(this.mRoot, "monthPanel", true);
		UILabel component3 = VIPPanel.Control(this.mMonthPanel, "title", true).GetComponent<UILabel>();
		component3.text = Localization2.Get("vip_sub_title_1");
		this.mMonthBonus = VIPPanel.Control(this.mMonthPanel, "bonus", true).GetComponent<UILabel>();
		this.mMonthBonus.text = string.Format("{0}\n{1}\n{2}\n\n{3}", new object[]
		{
			Localization2.Get("vip_bonus_month_1"),
			Localization2.Get("vip_bonus_month_2"),
			Localization2.Get("vip_bonus_month_3"),
			Localization2.Get("vip_bonus_month_4")
		});
		UILabel component4 = VIPPanel.Control(this.mMonthPanel, "price", true).GetComponent<UILabel>();
		// The localized price template is formatted with the number 30.
		component4.text = string.Format(Localization2.Get("vip_month_price"), 30);
		this.mBtnPurchase = VIPPanel.Control(this.mMonthPanel, "btnBuy", true).GetComponent<UIButton2>();
		UIEventListener.Get(this.mBtnPurchase.gameObject).onClick += new UIEventListener.VoidDelegate(this.OnBtnPurchaseClick);
		UILabel component5 = VIPPanel.Control(this.mBtnPurchase.gameObject, "text", true).GetComponent<UILabel>();
		component5.text = Localization2.GetBold("vip_button_buy_month");
		this.mRulePanel = VIPPanel.Control(this.mRoot, "RulePanel", true);
		UIButton2 component6 = VIPPanel.Control(this.mRulePanel, "btnClose", true).GetComponent<UIButton2>();
		component6.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnBtnRuleCloseClick)));
		UILabel component7 = VIPPanel.Control(this.mRulePanel, "title", true).GetComponent<UILabel>();
		component7.text = Localization2.GetBold("vip_rule_title");
		this.mRule = VIPPanel.Control(this.mRulePanel, "rule", true).GetComponent<UILabel>();
		this.mRule.text = string.Format("{0}\n{1}\n{2}", Localization2.Get("vip_rule_line_1"), Localization2.Get("vip_rule_line_2"), Localization2.Get("vip_rule_line_3"));
		UILabel component8 = VIPPanel.Control(this.mRulePanel, "Subtitle", true).GetComponent<UILabel>();
		component8.text = Localization2.GetBold("vip_point_title");
		GameObject gameObject5 = VIPPanel.Control(this.mRulePanel, "points", true);
		// Fills rows lv1 to lv10 from VIPTable. "{0,-10}" left-pads the level name to ten
		// characters, followed by the exp and the gold text. A missing table row logs an error and
		// leaves that label as it is.
		for (int j = 0; j < this.mMaxLv; j++)
		{
			UILabel componentInChildren = VIPPanel.Control(gameObject5, "lv" + (j + 1), true).GetComponentInChildren<UILabel>();
			VIPTable.Data data = VIPTable.Get((short)(j + 1));
			if (data != null)
			{
				componentInChildren.text = string.Format("{0, -10}{1}{2}", Localization2.Get("vip_normal") + (j + 1), data.mExp, Localization2.Get("gold"));
			}
			else
			{
				Debug.LogError(string.Format("vip table error, line {0}", j));
			}
		}
		Events.Subscribe(EventEnum.VIPUpdate, new Events.HandlerImpl0.Method(this.OnRefreshVip));
		Events.Subscribe<int, int>(EventEnum.Recharge, new Events.HandlerImpl2<int, int>.Method(this.OnRecharge));
		// Browsing starts at the account's level, capped at mMaxLv; for example, level 12 shows
		// level 10.
		this.mDisplayLv = Mathf.Min(LocalAccount.GetVipLv(), this.mMaxLv);
		this.OnRefreshVip();
		this.RefreshLevelBonus();
	}

	private void Update()
	{
		// Seconds remaining are the expiry time minus Timer.sysTime, floored at 0; the label is
		// visible only while time remains, with "{0}" replaced by the formatted duration.
		int num = Mathf.Max((int)(LocalAccount.Data.mPremiumExpireTime - Timer.sysTime), 0);
		if (num > 0)
		{
			this.mExpireTime.text = Localization2.Get("vip_expire_time").Replace("{0}", GameUtility.TimeString(num));
			this.mExpireTime.gameObject.SetActive(true);
		}
		else
		{
			this.mExpireTime.gameObject.SetActive(false);
		}
	}

	private void OnRefreshVip()
	{
		int vipLv = LocalAccount.GetVipLv();
		this.mRank.text = string.Format("{0}\n" + Localization2.Get("vip"), vipLv);
		// The row for the next level supplies the threshold. For example, 300 points against a
		// next-level mExp of 500 gives a bar of 0.6, the text "300/500", and tips with 200 and
		// level + 1. With no next row, the bar is full and only the points are shown.
		VIPTable.Data data = VIPTable.Get((short)(vipLv + 1));
		if (data != null)
		{
			// Casting to float first makes this a fractional ratio rather than integer division.
			this.mExpBar.value = (float)LocalAccount.Data.mPremiumPoint / data.mExp;
			this.mExp.text = string.Format("[b]{0}/{1}[/b]", LocalAccount.Data.mPremiumPoint, data.mExp);
			this.mExpTips.text = string.Format(Localization2.Get("vip_exp_tips"), data.mExp - LocalAccount.Data.mPremiumPoint, vipLv + 1);
		}
		else
		{
			this.mExpBar.value = 1f;
			this.mExp.text = LocalAccount.Data.mPremiumPoint.ToString();
			this.mExpTips.text = Localization2.Get(string.Empty);
		}
	}

	private void RefreshLevelBonus()
	{
		VIPTable.Data data = VIPTable.Get((short)this.mDisplayLv);
		if (data != null)
		{
			this.mNormalBonusTitle.text = string.Format(Localization2.GetBold("vip_sub_title_2"), this.mDisplayLv);
			this.mNormalBonus.text = string.Format("{0}\n{1}", string.Format(Localization2.Get("vip_bonus_1"), data.mCrewPurchaseTimes), string.Format(Localization2.Get("vip_bonus_2"), data.mCrewPackageCells));
			// Slots at or beyond mBonusCount get null and hide themselves; with mBonusCount 2,
			// slots 0 and 1 show and slots 2 and 3 hide.
			for (int i = 0; i < 4; i++)
			{
				this.mRewards[i].SetData((i < data.mBonusCount) ? data.mBonus[i] : null);
			}
		}
		else
		{
			Debug.LogError(string.Format("Can not get bonus data, vip lv is {0}.", this.mDisplayLv));
		}
		// Button states mirror the 1..mMaxLv clamps in OnBtnPrevClick and OnBtnNextClick.
		this.mBtnPrev.isEnabled = (this.mDisplayLv > 1);
		this.mBtnNext.isEnabled = (this.mDisplayLv < this.mMaxLv);
	}

	/// <summary>
	/// Returns the first object named target, ignoring case, in GetComponentsInChildren order,
	/// which includes parent itself, or null when nothing matches.
	/// </summary>
	private static GameObject Control(GameObject parent, string target, bool IncludeInactive = true)
	{
		Transform[] componentsInChildren = parent.GetComponentsInChildren<Transform>(IncludeInactive);
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			if (string.Compare(componentsInChildren[i].name, target, true) == 0)
			{
				return componentsInChildren[i].gameObject;
			}
		}
		return null;
	}

	protected override void TransitionIn()
	{
		UIAnimation.FadeInIfNecessary(this.mMask.gameObject, 0.3f, 0.7f);
		UIAnimation.DropIn(this.mRoot.gameObject);
	}

	protected override void TransitionOut()
	{
		UIAnimation.FadeOutIfNecessary(this.mMask.gameObject, false, 0.2f);
		UIAnimation.DropOut(this.mRoot.gameObject);
		// The delay matches the 0.2 s fade-out passed above.
		base.gameObject.DelayedExecute(0.2f, new Delegates.Void(this.DumpScene));
	}

	private void DumpScene()
	{
		// Destroys the panel, then unloads the additive scene that Show loaded.
		UnityEngine.Object.DestroyImmediate(base.gameObject);
		UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("VIP");
	}

	public static void Show()
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene("VIP", UnityEngine.SceneManagement.LoadSceneMode.Additive);
	}

	private void OnBtnCloseClick(GameObject Sender)
	{
		this.Remove();
	}

	private void OnBtnRechargeClick(GameObject Sender)
	{
		StorePanel.Show(Merchandise.Diamond, true);
	}

	private void OnBtnPrevClick(GameObject Sender)
	{
		this.mDisplayLv = Mathf.Max(this.mDisplayLv - 1, 1);
		this.RefreshLevelBonus();
	}

	private void OnBtnNextClick(GameObject Sender)
	{
		this.mDisplayLv = Mathf.Min(this.mDisplayLv + 1, this.mMaxLv);
		this.RefreshLevelBonus();
	}

	private void OnBtnTipsClick(GameObject Sender)
	{
		// The tips button toggles the rule panel; the panel's own close button only hides it.
		this.mRulePanel.SetActive(!this.mRulePanel.activeSelf);
	}

	private void OnBtnPurchaseClick(GameObject Sender)
	{
	}

	private void OnTabNormalChange()
	{
		// When its toggle is on, the tab shows its panel and gives its label white text with a
		// faint dark outline; when off, the label turns dark with a greyish outline.
		this.mNormalPanel.gameObject.SetActive(this.mTabNormal.value);
		if (this.mTabNormal.value)
		{
			this.mTabNormalLabel.color = Color.white;
			this.mTabNormalLabel.effectColor = new Color32(0, 0, 0, 33);
		}
		else
		{
			this.mTabNormalLabel.color = new Color32(32, 32, 44, 255);
			this.mTabNormalLabel.effectColor = new Color32(99, 99, 116, 33);
		}
	}

	private void OnTabMonthChange()
	{
		this.mMonthPanel.gameObject.SetActive(this.mTabMonth.value);
		if (this.mTabMonth.value)
		{
			this.mTabMonthLabel.color = Color.white;
			this.mTabMonthLabel.effectColor = new Color32(0, 0, 0, 33);
			// The month tab also recolors the expiry label, which sits under the "Month" tab
			// object.
			this.mExpireTime.color = Color.white;
			this.mExpireTime.effectColor = new Color32(0, 0, 0, 33);
		}
		else
		{
			this.mTabMonthLabel.color = new Color32(32, 32, 44, 255);
			this.mTabMonthLabel.effectColor = new Color32(99, 99, 116, 33);
			this.mExpireTime.color = new Color32(32, 32, 44, 255);
			this.mExpireTime.effectColor = new Color32(99, 99, 116, 33);
		}
	}

	private void OnBtnRuleCloseClick()
	{
		this.mRulePanel.SetActive(false);
	}

	public void OnRecharge(int goodsType, int amount)
	{
		// amount is treated as days of 86400 s; for example, 30 gives 2,592,000 s. The popup
		// appears only for goodsType 1.
		int time = amount * 86400;
		if (goodsType == 1)
		{
			Popup.Show(Localization2.Get("recharge_success_vip30").Replace("{0}", GameUtility.TimeString(time)));
		}
	}

	/// <summary>
	/// Holds one reward slot's root, icon sprite and count label, all found by name under the slot
	/// root.
	/// </summary>
	private class RewardItem
	{
		public RewardItem(GameObject root)
		{
			this.mRoot = root;
			this.mIcon = VIPPanel.Control(this.mRoot, "icon", true).GetComponent<UISprite>();
			this.mCount = VIPPanel.Control(this.mRoot, "count", true).GetComponent<UILabel>();
		}

		public void SetData(VIPTable.Data.Bonus bonus)
		{
			if (bonus == null)
			{
				this.mRoot.SetActive(false);
				return;
			}
			this.mRoot.SetActive(true);
			// Count reads "X" plus mLongParam, e.g. "X5"; for Exterior bonuses this text is
			// replaced below.
			this.mCount.text = string.Format("X{0}", bonus.mLongParam);
			// Tank, Module and SubWeapon build the sprite name from mShortParam, so a Tank with 3
			// gives "icon_tank_3". Crew and Exterior leave the sprite unchanged.
			if (bonus.mType == VIPTable.Data.Bonus.EBonusType.Tank)
			{
				this.mIcon.spriteName = string.Format("icon_tank_{0}", bonus.mShortParam);
			}
			else if (bonus.mType == VIPTable.Data.Bonus.EBonusType.Module)
			{
				this.mIcon.spriteName = string.Format("icon_gear_{0}", bonus.mShortParam);
			}
			else if (bonus.mType == VIPTable.Data.Bonus.EBonusType.SubWeapon)
			{
				this.mIcon.spriteName = string.Format("icon_subweapon_{0}", bonus.mShortParam);
			}
			else if (bonus.mType != VIPTable.Data.Bonus.EBonusType.Crew)
			{
				if (bonus.mType == VIPTable.Data.Bonus.EBonusType.Gold)
				{
					this.mIcon.spriteName = "icon_gold";
				}
				else if (bonus.mType == VIPTable.Data.Bonus.EBonusType.Silver)
				{
					this.mIcon.spriteName = "icon_silver";
				}
				else if (bonus.mType == VIPTable.Data.Bonus.EBonusType.Ticket)
				{
					this.mIcon.spriteName = "icon_ticket";
				}
				else if (bonus.mType == VIPTable.Data.Bonus.EBonusType.Exterior)
				{
					// An Exterior mLongParam of 0 shows the "permanent" text; any other value is
					// shown as a duration.
					if (bonus.mLongParam == 0L)
					{
						this.mCount.text = Localization2.Get("permanent");
					}
					else
					{
						this.mCount.text = GameUtility.TimeString(bonus.mLongParam);
					}
				}
				else if (bonus.mType == VIPTable.Data.Bonus.EBonusType.CrewRaffle_Normal)
				{
					this.mIcon.spriteName = "icon_recruit_1";
				}
				else if (bonus.mType == VIPTable.Data.Bonus.EBonusType.CrewRaffle_Medium)
				{
					this.mIcon.spriteName = "icon_recruit_2";
				}
				else if (bonus.mType == VIPTable.Data.Bonus.EBonusType.CrewRaffle_Advance)
				{
					this.mIcon.spriteName = "icon_recruit_3";
				}
			}
		}

		public GameObject mRoot;

		public UISprite mIcon;

		public UILabel mCount;
	}
}
