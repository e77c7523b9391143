/*
 * Exercises the lobby's reward panels: daily quests, the development guide, seven-day quests and
 * login, welfare, online time, new-server quests, first charge and the QQ Hall and Blue VIP
 * bonuses. Each UI test builds a host with a state edit, logs in, opens a panel through host
 * commands, redeems, reads the rewards popup through Page and closes it through Continue. It then
 * checks both client-side stores and the server State. The last two tests call the static counters
 * directly on client data and clear the shared static lists in finally, so tests after them start
 * empty.
 */
using System.Linq;
using DataStructure;
using UnityEngine;
using Xunit;

public class RewardsTests
{
	// no start-up popup applies: today's login and check-in rewards are taken
	static void Quiet(GameServer.State s) { s.passive.loginRedeemedToday = s.passive.checkInRedeemedToday = true; }

	/// <summary>
	/// LINQ First throws when no live object matches, so a missing row fails the test at once.
	/// </summary>
	static T Find<T>(System.Func<T, bool> f) where T : Object { return Object.FindObjectsOfType<T>().First(f); }

	/// <summary>
	/// Reads the object's own active flag, not whether its parents are active.
	/// </summary>
	static bool On(Component c) { return c.gameObject.activeSelf; }

	/// <summary>
	/// Waits for the rewards popup's static instance, then returns its dump for Contains checks.
	/// </summary>
	static string Page(TestHost t)
	{
		t.Until(() => ShowRewards.instance != null);
		return t.Run("show ShowRewards");
	}

	/// <summary>
	/// Builds a badge's dump line, e.g. Badge("lvUp", 4) gives lvUp +
	/// Anchor/interactableTemplate(Clone): label "4".
	/// </summary>
	static string Badge(string a, int n) { return a + "Anchor/interactableTemplate(Clone): label \"" + n + "\""; }

	/// <summary>
	/// Closes the current rewards popup and waits before the next check; a queued reward popup can
	/// show next.
	/// </summary>
	static void Continue(TestHost t)
	{
		t.Run("call ShowRewards.OnButtonContinueClicked");
		t.Host.Wait(0.7f);
	}

	[Fact]
	public void DailyQuestsListRedeemableFirstAndRedeemingShowsTheirRewards()
	{
		using (TestHost t = new TestHost("Default", Quiet))
		{
			t.LoginAs("Tester");
			t.Run("call LobbyFlow.OnButtonDailyQuest");
			t.Until(() => DailyQuestPanel.instance != null);
			t.Host.Wait(0.5f);
			// Sorted top to bottom by local y, so each index is the row's place in the list.
			DailyQuestItem1[] items = Object.FindObjectsOfType<DailyQuestItem1>().OrderByDescending(i => i.transform.localPosition.y).ToArray();
			Assert.Equal(new short[] { 101, 102, 302, 301 }, items.Select(i => i.GetQuestProgress().mKind));
			// Row 0 can be redeemed, row 1 is unfinished and row 3 is already redeemed.
			Assert.True(On(items[0].buttonRedeem) && On(items[1].undoLabel) && On(items[3].getRewardedLabel));
			// The redeemed row's alpha is kept to compare after the refresh.
			float dimmed = items[3].GetComponent<UISprite>().color.a;

			items[0].OnButtonRedeem();
			Assert.Contains("icon_activity", Page(t));
			// The server's quest 101 moves to status 1 once redeemed.
			Assert.Equal(1, t.Host.Server.State.quests.Find(q => q.kind == 101).status);
			Assert.Equal(50300, LocalAccount.Data.mGold);   // the quest row's 300 gold and 30 activity are credited
			Assert.Equal(70, LocalAccount.Data.mActivity);
			Continue(t);
			Assert.Null(ShowRewards.instance);
			Assert.NotNull(DailyQuestPanel.instance);
			Assert.True(On(items[0].getRewardedLabel) && !On(items[0].buttonRedeem));
			Assert.Equal(dimmed, items[3].GetComponent<UISprite>().color.a);   // a redeemed row dims once, not again on each refresh

			t.Run("call DailyPanel.Show");
			t.Until(() => Object.FindObjectsOfType<DailyItem>().Length == 12);
			DailyItem row = Object.FindObjectOfType<DailyItem>();
			// Reward icons before the reset, counted to compare after it.
			int icons = row.rewardGrid.transform.childCount;
			// Fires the daily reset event on the client directly.
			Events.Invoke(EventEnum.QuestResetDaily);
			Assert.Equal(12, Object.FindObjectsOfType<DailyItem>().Length);   // the reset sets the rows up again, it adds none
			t.Until(() => row.rewardGrid.transform.childCount == icons);      // the old icons go at the frame's end
		}
	}

	[Fact]
	public void DevelopGuideRedeemsLevelRewardsAndChestsPageByPageAndGoesToBattle()
	{
		using (TestHost t = new TestHost("Default", Quiet))
		{
			t.LoginAs("Tester");
			t.Run("call LobbyFlow.OnButtonDevelopGuide");
			t.Until(() => DevelopGuidePanel.instance != null);
			t.Host.Wait(0.5f);
			string ui = t.Run("show DevelopGuidePanel");
			// Four level rewards and two quest rewards are badged at the start.
			Assert.Contains(Badge("lvUp", 4), ui);
			Assert.Contains(Badge("questReward", 2), ui);
			// Kinds are sorted before comparing, since FindObjectsOfType returns objects in no set
			// order.
			Assert.Equal(new short[] { 101, 102, 301, 302 }, Object.FindObjectsOfType<DevelopQuestItem>().Select(i => i.getQuestProgress().mKind).OrderBy(k => k));

			// The chest at activity 30 gives X200.
			Find<ActivityChestItem>(i => i.pActivityNum.text == "30").OnButtonClicked();
			Assert.Contains("X200", Page(t));
			// Tab button 20 switches to level rewards.
			t.Run("click /DevelopGuidePanel/tabsGrid/UIButton20");
			t.Host.Wait(0.5f);
			Find<LvUpItem>(i => i.pLv.text == "LV.2").OnButtonRedeemClicked();
			t.Until(() => LocalLvRewardMark.Marks.Contains(2));
			// The chest's X200 popup is still open here; closing it shows the level-2 reward as
			// its own X500 popup, which must not list X200.
			Continue(t);
			string second = t.Run("show ShowRewards");
			Assert.Contains("X500", second);
			Assert.DoesNotContain("X200", second);
			Continue(t);
			Assert.Contains((short)2, t.Host.Server.State.lvRewardMarks);
			// With level 2 marked on the server, the level badge drops from 4 to 3.
			Assert.Contains(Badge("lvUp", 3), t.Run("show DevelopGuidePanel"));

			// Tab button 21 lists the quest rewards.
			t.Run("click /DevelopGuidePanel/tabsGrid/UIButton21");
			t.Host.Wait(0.5f);
			Find<DevelopQuestItem>(i => i.getQuestProgress().mKind == 101).OnButtonRedeemClicked();
			Page(t);
			Continue(t);
			Assert.Contains(Badge("questReward", 1), t.Run("show DevelopGuidePanel"));   // no quest left to redeem, but the 60 chest is
			DevelopQuestItem kills = Find<DevelopQuestItem>(i => i.getQuestProgress().mKind == 102);
			// Quest 102 is unfinished, so it offers a go-to button that closes the guide and opens
			// mode selection.
			Assert.True(On(kills.gotoBtn));
			kills.OnButtonGotoClicked();
			t.Until(() => Object.FindObjectOfType<ModeSelection>() != null && DevelopGuidePanel.instance == null);
		}
	}

	[Fact]
	public void SevenDayQuestsUnlockDaysByAccountAgeAndGiveTheFinalRewardOnceEnoughAreDone()
	{
		// Quest 202 starts with meta and status 1, so one seven-day quest counts as done before
		// login.
		using (TestHost t = new TestHost("Default", s => { Quiet(s); GameServer.ItemState q = s.quests.Find(x => x.kind == 202); q.meta = q.status = 1; }))
		{
			t.LoginAs("Tester");
			t.Run("call LobbyFlow.OnButtonSevenDayQuest");
			t.Until(() => SevenDayQuestPanel.instance != null);
			t.Host.Wait(0.5f);
			Assert.Equal(2, SDQAllDayQuests.Today());
			// Today() is 2 for the default account, and that day's item is the one selected.
			Assert.True(On(Find<SDQDayItem>(d => d.GetDay() == 2).pSelectBg));

			t.Run("click /SevenDayQuestPanel/pAllDayQuests/pDays/pGrid/SDQDayItem2");
			t.Host.Wait(0.5f);
			SDQQuestItem future = Object.FindObjectOfType<SDQQuestItem>();
			// The day item named 2 shows quest 204, not yet reached, so its go-to button is
			// disabled.
			Assert.Equal(204, future.GetQuestPorgress().mKind);
			Assert.False(future.gotoBtn.isEnabled);

			SDQFinalReward final = Object.FindObjectOfType<SDQFinalReward>();
			// 1/2 is one done quest of the two the final reward needs; redeeming now leaves quest
			// 203 at status 0 on the server.
			Assert.Equal("1/2", final.pProgress.text);
			final.OnButtonRedeemClicked();
			t.Host.Wait(1);
			Assert.Equal(0, t.Host.Server.State.quests.Find(q => q.kind == 203).status);

			t.Run("click /SevenDayQuestPanel/pAllDayQuests/pDays/pGrid/SDQDayItem0");
			t.Host.Wait(0.5f);
			SDQQuestItem first = Object.FindObjectOfType<SDQQuestItem>();
			// The first day's quest can be redeemed; doing so takes the final reward's progress to
			// 2/2.
			Assert.True(first.redeemBtn.isEnabled && On(first.redeemBtn));
			first.OnButtonRedeemClicked();
			Assert.Contains("X500", Page(t));
			Continue(t);
			Assert.Equal("2/2", final.pProgress.text);
			final.OnButtonRedeemClicked();
			// Now the final reward redeems and its button is disabled.
			t.Until(() => On(final.pRedeemed));
			Assert.False(final.pRedeemButton.isEnabled);
		}
	}

	[Fact]
	public void SevenDayLoginRedeemsTodayAndItsPopupLeadsToTheMonthlyCheckIn()
	{
		// Default state: today's login and check-in are both open, so the seven-day login panel
		// comes up after login.
		using (TestHost t = new TestHost())
		{
			t.LoginAs("Tester");
			t.Until(() => SevenDayLoginPanel.instance != null);
			t.Host.Wait(0.5f);
			t.Run("call SevenDayLoginPanel.OnButtonNoHintClicked");
			// The no-hint toggle saves 1 under mIsNoHintKey in PlayerPrefs.
			Assert.Equal(1, PlayerPrefs.GetInt(SevenDayLoginPanel.mIsNoHintKey));
			Assert.True(On(Object.FindObjectOfType<SevenDayNoHintBtn>().pNoHintSprite));

			t.Run("call SevenDayLoginPanel.OnButtonRedeemClicked");
			Assert.Contains("X500", Page(t));
			Assert.Equal(1, LocalRewards.loginLastRedeemed);
			Assert.True(On(Find<SevenDayRewardItem>(i => i.pDay.text == "1").pRewardItemRewardedLabels));
			// Closing the login reward popup leads into the monthly check-in panel.
			Continue(t);
			t.Until(() => CheckInPanel2.instance != null);
			t.Host.Wait(0.5f);
			Assert.Equal("Sign in", CheckInPanel2.instance.pSignBtn.pTitle.text);

			t.Run("call CheckInPanel2.OnButtonSign");
			Assert.Contains("X300", Page(t));
			Assert.Equal(1, t.Host.Server.State.passive.checkInRedeemed);
			Continue(t);
			t.Until(() => CheckInPanel2.instance == null);
			// Both redeemable flags are cleared after the two redeems.
			Assert.False(LocalRewards.checkInRedeemable || LocalRewards.loginRedeemable);
		}
	}

	[Fact]
	public void WelfarePagesRedeemTheSignInChestLoginAndLevelRewards()
	{
		// Two logins: the day-1 login reward can be redeemed, day 3 cannot.
		using (TestHost t = new TestHost("Default", s => s.passive.logins = 2))
		{
			// Today's timestamp and the no-hint flag are set before login so the check-in panel,
			// not the seven-day login panel, comes up first.
			PlayerPrefs.SetString(SevenDayLoginPanel.mTimeStampKey, Timer.sysTime.ToString());
			PlayerPrefs.SetInt(SevenDayLoginPanel.mIsNoHintKey, 1);
			t.LoginAs("Tester");
			t.Until(() => CheckInPanel2.instance != null);
			t.Run("call CheckInPanel2.OnButtonClose");
			t.Run("call LobbyFlow.OnButtonBenefits");
			t.Until(() => Object.FindObjectOfType<WelfarePanel>() != null);
			t.Host.Wait(0.5f);
			t.Run("call WelfarePanel.OnRedeemSigninRewardClick");
			Assert.Contains("X300", Page(t));
			Continue(t);

			// The tab under tabs1 shows the login rewards, and the one under tabs2 below shows the
			// level rewards.
			t.Run("click /WelfarePanel/tabs1/button");
			t.Host.Wait(0.5f);
			WelfareLoginRewardItem day1 = Find<WelfareLoginRewardItem>(i => i.loginDays.text == "1");
			Assert.True(On(day1.btnRedeem) && !On(Find<WelfareLoginRewardItem>(i => i.loginDays.text == "3").btnRedeem));
			day1.OnRedeemClick();
			Assert.Contains("X500", Page(t));
			Continue(t);
			Assert.False(On(Find<WelfareLoginRewardItem>(i => i.loginDays.text == "1").btnRedeem));

			t.Run("click /WelfarePanel/tabs2/button");
			t.Host.Wait(0.5f);
			WelfareLevelupRewardItem lv5 = Find<WelfareLevelupRewardItem>(i => i.level.text == "5");
			Assert.True(On(lv5.btnRedeem));
			lv5.OnRedeemClick();
			// levelupLastRedeemed reaching 5 marks the server's reply.
			t.Until(() => LocalRewards.levelupLastRedeemed == 5);
			t.Host.Wait(0.5f);
			Assert.False(On(Find<WelfareLevelupRewardItem>(i => i.level.text == "5").btnRedeem));
		}
	}

	[Fact]
	public void LobbyBonusesOnlineTimeNewServerAndFirstChargeRedeem()
	{
		using (TestHost t = new TestHost("Default", s => { Quiet(s); s.account.moneySpent = 6; }))
		{
			t.LoginAs("Tester");
			t.Until(() => LocalRewards.onlineRewardRedeemable);
			t.Run("call OnlineRewardInterface.OnButtonOnlineReward");
			t.Until(() => LocalRewards.onlineRewardTier == 1);
			t.Host.Wait(1.2f);
			// Redeeming tier 1 credits gold up to 55000 and starts the next tier's clock near 300
			// seconds, shown as 00:0 then the minutes.
			Assert.Contains("00:0", t.Run("show OnlineRewardInterface"));
			Assert.InRange(LocalRewards.onlineRewardRemainingSeconds, 295, 301);   // both clocks count whole seconds
			Assert.Equal(55000, LocalAccount.Data.mGold);
			ServerUtils.OnlineRewardRedeem();   // the next tier before its time online: refused (the quest's reply below comes after)

			t.Run("call LobbyFlow.OnButtonNewServerQuest");
			t.Until(() => HappyNewServerPanel.instance != null && Object.FindObjectOfType<HappyNewServerItem>() != null);
			Assert.True(On(Object.FindObjectOfType<HappyNewServerItem>().goToButton));   // the crate quest, unfinished: its way to the store
			// Tab button 22 lists the staff-rating quest.
			t.Run("click /HappyNewServerPanel/tabsGrid/UIButton22");
			t.Host.Wait(0.5f);
			HappyNewServerItem staff = Object.FindObjectOfType<HappyNewServerItem>();
			Assert.Equal(QuestGoal.OwnRatingStaff, staff.GetQuestPorgress().mData.mCondition);
			staff.OnButtonReward();
			Assert.Contains("icon_chest_1", Page(t));
			// The staff quest's chest leaves gold at 55000 and the tier at 1, which also shows the
			// early online-reward request above was refused.
			Assert.Equal(55000, LocalAccount.Data.mGold);
			Assert.Equal(1, LocalRewards.onlineRewardTier);
			Continue(t);
			Assert.True(On(staff.getRewardedLabel));
			t.Run("call HappyNewServerPanel.OnButtonBack");

			t.Run("call LobbyFlow.OnButtonFirstCharge");
			t.Until(() => Object.FindObjectOfType<FirstChargePanel>() != null);
			t.Host.Wait(0.5f);
			t.Run("call FirstChargePanel.OnChargeButtonClicked");
			// First charge gives two popups: one with IS-2, then, after Continue, one with X100.
			Assert.Contains("IS-2", Page(t));
			Continue(t);
			Assert.Contains("X100", t.Run("show ShowRewards"));
			Assert.Contains((int)SaleID.FirstCharge, LocalRewards.SalesPurchasedList);
		}
	}

	[Fact]
	public void QQHallAndBlueVipBonusesRedeemOnceAndOnlyForMembers()
	{
		// superVip is set but yearly membership is not, so the daily super bonus pays and the
		// yearly one is refused.
		using (TestHost t = new TestHost("Default", s => { Quiet(s); s.account.blueVip.superVip = true; }))
		{
			t.LoginAs("Tester");
			t.Run("call LobbyFlow.OnButtonQQHallBonus");
			t.Until(() => Object.FindObjectOfType<QQHallBonusPanel>() != null);
			t.Run("call QQHallBonusPanel.OnFetchNewClick");
			Assert.Contains("X1000", Page(t));
			Continue(t);
			t.Run("call QQHallBonusPanel.OnFetchLevelClick");
			Assert.Contains("X500", Page(t));
			Continue(t);
			// Level bonus 1 is recorded as redeemed and the panel moves on to level 2.
			Assert.Equal(1, LocalQQHall.Instance.QQHallRewardInfo.mRedeemedLastLevel);
			Assert.Contains("Reach level 2", t.Run("show QQHallBonusPanel"));
			t.Run("call QQHallBonusPanel.OnButtonBack");

			t.Run("call LobbyFlow.OnButtonBlueVIPBonus");
			t.Until(() => Object.FindObjectOfType<BlueVipBonusPanel>() != null);
			t.Run("call BlueVipBonusPanel.OnFetchDailySuperClick");
			Assert.Contains("X400", Page(t));
			Continue(t);
			t.Run("call BlueVipBonusPanel.OnFetchDailyYearClick");
			t.Host.Wait(1);
			// The yearly bonus opens no rewards popup; its refusal shows as text.
			Assert.Null(ShowRewards.instance);
			Assert.Contains("Only for yearly Blue VIP members.", t.Run("show"));
			Assert.Equal(0, GameUtility.IsToday(LocalQQHall.Instance.BlueVipRewardInfo.mRedeemedLastDailySuper));
		}
	}

	[Fact]
	public void SevenDayCountsFollowAccountAgeAndTheFinalQuota()
	{
		// Builds a seven-day quest at meta 1 of requirement 1, so it is complete, unlocking on the
		// given day: day 1 at 0 s and day 3 at 172800 s after creation.
		QuestProgress Q(QuestGoal goal, int day) { return new QuestProgress { mMeta = 1, mData = new QuestTable.Data { mType = QuestType.SevenDaysQuest, mCondition = goal, mRequirement = 1, mStartTime = (day - 1) * 86400L } }; }
		try
		{
			// Created one day and ten minutes ago, so today is day 2 and the day-3 Kills quest is
			// still locked.
			LocalAccount.Data.mCreateTime = Timer.sysTime - 86400 - 600;
			LocalQuests.list.AddRange(new[] { Q(QuestGoal.Battle, 1), Q(QuestGoal.Kills, 3), Q(QuestGoal.SevenDayQuestFinished, 1) });
			Assert.Equal(2, SDQAllDayQuests.Today());
			// Only one of the three quests counts as redeemable while the day-3 quest is locked.
			Assert.Equal(1, SevenDayQuestPanel.RedeemableCount());
			// Setting the Battle quest to status 1 makes the final reward redeemable and leaves
			// the count at 1.
			LocalQuests.list[0].mStatus = 1;
			Assert.True(SDQFinalReward.IsRedeemable());
			Assert.Equal(1, SevenDayQuestPanel.RedeemableCount());
			Assert.False(SevenDayQuestPanel.IsEnd());
			// Thirteen more days back puts the account 14 days and ten minutes past creation,
			// beyond the seven days.
			LocalAccount.Data.mCreateTime -= 13 * 86400;
			Assert.True(SevenDayQuestPanel.IsEnd());
		}
		finally { LocalQuests.list.Clear(); }
	}

	[Fact]
	public void GuideBadgesCountUnmarkedLevelsReachedChestsAndFinishedDailyQuests()
	{
		try
		{
			// Level 5 with levels 2 and 3 marked leaves 2 unmarked.
			LocalAccount.Data.mLevel = 5;
			// Activity 65 passes the 30 and 60 chests; the first received flag is set, leaving 1
			// to redeem.
			LocalAccount.Data.mActivity = 65;
			LocalAccount.Data.mActivityRrewardReceived = new[] { true, false, false, false, false };
			LocalLvRewardMark.Marks.AddRange(new short[] { 2, 3 });
			Assert.Equal(2, LocalLvRewardMark.NotMarkedLvCount());
			Assert.Equal(1, ActivityChest.NumChestCanBeRedeemed());
			LocalQuests.list.Add(new QuestProgress { mKind = 1, mMeta = 3, mData = new QuestTable.Data { mType = QuestTable.Quest.Kind.QuestReward, mRequirement = 3 } });
			LocalQuests.list.Add(new QuestProgress { mKind = 2, mMeta = 3, mStatus = 1, mData = new QuestTable.Data { mType = QuestTable.Quest.Kind.QuestReward, mRequirement = 3 } });
			// Both quests meet requirement 3; the one already at status 1 is not counted.
			Assert.Equal(1, LocalQuests.RedeemableCount(QuestTable.Quest.Kind.QuestReward));
		}
		finally { LocalQuests.list.Clear(); LocalLvRewardMark.Marks.Clear(); }
	}
}
