/*
 * Checks the lobby: startup popups that open one after another, the hub buttons and their panels,
 * account widgets, daily victories, the announcement ticker, settings and quitting, renaming from
 * the guide, recovery after a dropped connection, and the tank exhibition. Most tests seed the
 * server through Quiet so no popup gets in the way, log in, and read widgets through "show" output
 * or public fields. Private static and instance state is read or reset by reflection, for example
 * to act as if the process had restarted.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class LobbyTests
{
	/// <summary>
	/// Static is included here, unlike in the guide tests, because the settings, language and
	/// announcement list are held in static fields.
	/// </summary>
	const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

	// no start-up popup applies: today's login and check-in rewards are taken
	static void Quiet(GameServer.State s) { s.passive.loginRedeemedToday = s.passive.checkInRedeemedToday = true; }

	/// <summary>
	/// Resources.FindObjectsOfTypeAll also returns inactive objects, so a hidden account bar can
	/// still be found and its alpha read.
	/// </summary>
	static T Any<T>() where T : Object { T[] a = Resources.FindObjectsOfTypeAll<T>(); return a.Length > 0 ? a[0] : null; }

	/// <summary>
	/// The component must exist and be active in the hierarchy, so a panel that exists but is
	/// hidden counts as closed.
	/// </summary>
	static bool Open<T>() where T : Component { T c = Object.FindObjectOfType<T>(); return c != null && c.gameObject.activeInHierarchy; }

	[Fact]
	public void StartupPopupsOpenInTurnWhileTheLobbyBarsHideBehindBokeh()
	{
		// This host is started without Quiet, so the seven-day login, check-in and event popups
		// all apply.
		using (TestHost t = new TestHost("Default", s => s.account.level = 6))
		{
			t.LoginAs("Tester");
			t.Until(() => SevenDayLoginPanel.instance != null);
			bool ran = false;
			// The queued action runs only after every startup popup has closed.
			LobbyFlow.QueueEvent(() => ran = true, LobbyStartupEvent.QueueUp);
			t.Host.Wait(1.5f);
			Assert.Null(CheckInPanel2.instance);
			Assert.False(ran);
			// While the popups are open, the account bar is fully transparent and the bokeh fully
			// shown.
			Assert.Equal(0f, Any<AccountInfo>().GetComponent<UIPanel>().alpha);
			Assert.Equal(1f, Any<Bokeh>().texture.alpha);

			t.Run("call SevenDayLoginPanel.OnButtonCloseClicked");
			t.Until(() => CheckInPanel2.instance != null);
			t.Run("call CheckInPanel2.OnButtonClose");
			t.Until(Open<NewEventPanel>);
			Assert.False(ran);
			t.Run("call NewEventPanel.OnCloseButtonClicked");
			t.Until(() => ran);
			t.Host.Wait(1);
			// After the last popup has closed, the bar and the bokeh swap back.
			Assert.Equal(1f, Any<AccountInfo>().GetComponent<UIPanel>().alpha);
			Assert.Equal(0f, Any<Bokeh>().texture.alpha);
		}
	}

	[Fact]
	public void HubButtonsOpenTheProfileVehicleStatsAndRankPanels()
	{
		using (TestHost t = new TestHost("Default", Quiet))
		{
			t.LoginAs("Tester");
			t.Run("call LobbyFlow.OnButtonMyProfile");
			t.Until(Open<UserInfoPanel>);
			t.Host.Wait(0.5f);
			Assert.Contains("[b]Tester[/b]", t.Run("show UserInfoPanel"));
			t.Run("call LobbyFlow.OnButtonVehicleStats");
			t.Until(Open<MyProfilePanel>);
			t.Run("call LobbyFlow.OnButtonRanking");
			t.Until(Open<RankPanel>);
			t.Host.Wait(0.5f);
			// Opening the rank panel closes the vehicle stats panel.
			Assert.False(Open<MyProfilePanel>());
			Assert.Contains("12/20", t.Run("show RankPanel"));
		}
	}

	[Fact]
	public void NoHintTodaySkipsTheSevenDayLoginForTheCheckIn()
	{
		using (TestHost t = new TestHost())
		{
			// Today's timestamp and the no-hint flag are set before login so the seven-day popup
			// is skipped.
			PlayerPrefs.SetString(SevenDayLoginPanel.mTimeStampKey, Timer.sysTime.ToString());
			PlayerPrefs.SetInt(SevenDayLoginPanel.mIsNoHintKey, 1);
			t.LoginAs("Tester");
			t.Until(() => CheckInPanel2.instance != null);
			Assert.Null(SevenDayLoginPanel.instance);
		}
	}

	[Fact]
	public void AccountWidgetsShowTheServersValuesAndFollowItsUpdates()
	{
		// The last game was 60 s ago, so the three victories count as today's; compare with the
		// test below, where the last game was two days ago.
		using (TestHost t = new TestHost("Default", s => { Quiet(s); s.account.dailyVictories = 3; s.account.lastGame = -60; s.account.premiumPoint = 150000; }))
		{
			t.LoginAs("Tester");
			t.Host.Wait(1);
			string ui = t.Run("show");
			foreach (string s in new[] { "[b]Tester[/b]", "LV.5", "VIP10", "rank_1", "50,000", "\"300\"", "\"100\"", "Daily victories 3/3" }) Assert.Contains(s, ui);

			t.Run("call LobbyDailyVictories.OnButtonClick");
			// One redeem raises the receive count to 1, and the counter restarts at 0 against a
			// target of 5.
			t.Until(() => LocalAccount.Data.mDailyVictoriesReveiveTimes == 1);
			Assert.Contains("Daily victories 0/5", t.Run("show LobbyDailyVictories"));
			Assert.Equal(3, LocalInventory.Get<Instance.Chest>(40).mStack);

			GameServer.StandInServer sv = t.Host.Server;
			// The server pushes each change unasked, and the widgets must follow within the wait.
			sv.UpdateGold(61000); sv.UpdateDiamond(450); sv.UpdateTicket(90); sv.UpdateExperience(6, 120);
			t.Host.Wait(3);
			ui = t.Run("show AccountInfo") + t.Run("show ResourceBar");
			foreach (string s in new[] { "LV.6", "bar 0.2", "61,000", "\"450\"", "\"90\"" }) Assert.Contains(s, ui);
		}
	}

	[Fact]
	public void DailyVictoriesCountOnlyTodayAndRedeemNeedsEnough()
	{
		using (TestHost t = new TestHost("Default", s => { Quiet(s); s.account.dailyVictories = 5; s.account.lastGame = -2 * 86400; }))
		{
			t.LoginAs("Tester");
			t.Host.Wait(1);
			Assert.Contains("Daily victories 0/3", t.Run("show LobbyDailyVictories"));
			t.Run("call LobbyDailyVictories.OnButtonClick");
			t.Host.Wait(1);
			Assert.Contains("Not enough victories yet today.", t.Run("show"));
			Assert.Equal(0, LocalAccount.Data.mDailyVictoriesReveiveTimes);
		}
	}

	/// <summary>
	/// Returns the ticker label's text, or null when no Announcement exists.
	/// </summary>
	static string Ticker() { Announcement a = Object.FindObjectOfType<Announcement>(); return a == null ? null : ((UILabel)typeof(Announcement).GetField("content", Hidden).GetValue(a)).text; }

	static bool Held(uint id, string text = null)
	{
		// Reads LocalAnnouncement's static list of held announcements; a null text matches any
		// content for that id.
		return ((List<DataStructure.Pronouncement>)typeof(LocalAnnouncement).GetField("mAllPronounces", Hidden).GetValue(null)).Exists(p => p.mID == id && (text == null || p.mContent == text));
	}

	[Fact]
	public void AnnouncementsScrollAsTheServerAddsUpdatesAndCancelsThem()
	{
		using (TestHost t = new TestHost("Default", Quiet))
		{
			t.LoginAs("Tester");
			ServerUtils.AnnouncementSync();
			// The initial sync must put the server's welcome announcement on the ticker.
			t.Until(() => Ticker() == "Welcome to the local server.", 60);
			Assert.False(Held(1));
			t.Run("server AnnouncementAdd 9 \"Double gold this weekend\" true 600");
			t.Until(() => Ticker() == "Double gold this weekend", 90);
			Assert.True(Held(9));
			t.Run("server AnnouncementUpdate 9 \"Double gold all week\" true 600");
			t.Until(() => Held(9, "Double gold all week"));
			t.Run("server AnnouncementCancel 9");
			t.Until(() => !Held(9));
			t.Until(() => !Announcement.IsPlaying, 30);
			Assert.Equal("", Ticker());
			Timer.SetServerSysTime((Timer.sysTime + 1000) / 128 * 128 + 40);   // 40 s past a multiple of 128, the step of epoch seconds as floats
			t.Run("server AnnouncementAdd 10 \"Repair crews on duty\" true 60");
			// Holds the looping announcements by id, each with its last play time; it is an
			// instance field, so the live component is passed.
			var loops = (Dictionary<uint, LocalAnnouncement.PronounceStatu>)typeof(LocalAnnouncement).GetField("mLoopPronouncements", Hidden).GetValue(Object.FindObjectOfType<LocalAnnouncement>());
			t.Until(() => loops.ContainsKey(10));
			long played = loops[10].mLastPlayTime;
			t.Host.Wait(30);
			Assert.Equal(played, loops[10].mLastPlayTime);   // not replayed before its 60 s interval
		}
	}

	[Fact]
	public void SettingsAreKeptReadAgainAtTheNextStartAndQuitAsks()
	{
		using (TestHost t = new TestHost("Default", Quiet))
		{
			t.LoginAs("Tester");
			t.Run("call LobbyFlow.OnButtonSettings");
			t.Until(Open<GlobalSettings>);
			t.Run("call GlobalSettings.OnSliderMusicVolume 0.3");
			t.Run("call GlobalSettings.OnSliderSfxVolume 0.5");
			t.Run("click /GlobalSettings/Russian");
			Assert.Equal("[b]В бой[/b]", Object.FindObjectOfType<Queueing>().buttonText.text);
			t.Run("click /GlobalSettings/FreeMovement");
			t.Run("call GlobalSettings.OnButtonOK");
			Assert.Equal(0.3f, PlayerPrefs.GetFloat("music_volume"));
			Assert.Equal(0.5f, PlayerPrefs.GetFloat("sfx_volume"));
			Assert.Equal("Russian", PlayerPrefs.GetString("language"));
			Assert.Equal(1, PlayerPrefs.GetInt("control_scheme"));

			// a new process: the cached values are gone
			foreach (string f in new[] { "mMusicVolume", "mSfxVolume", "mControlScheme" }) typeof(GlobalSettings).GetField(f, Hidden).SetValue(null, f == "mControlScheme" ? (object)(-1) : -1f);
			// A different language is set in memory so that reading Russian afterwards proves it
			// came from PlayerPrefs.
			typeof(Localization2).GetField("mLanguage", Hidden).SetValue(null, "Chinese");
			t.Start();
			t.Until(TestHost.CreateRoleShown);
			Assert.Equal("Russian", Localization2.language);
			Assert.Equal(0.3f, GlobalSettings.musicVolume);
			Assert.Equal(0.5f, GlobalSettings.sfxVolume);
			Assert.Equal(1, GlobalSettings.controlScheme);

			// English is stored again before the next start, so the quit dialog's text can be
			// matched in English.
			PlayerPrefs.SetString("language", "English");
			t.Start();
			t.LoginAs("Tester");
			t.Run("call LobbyFlow.OnButtonSettings");
			t.Until(Open<GlobalSettings>);
			t.Run("call GlobalSettings.OnButtonQuit");
			t.Host.Wait(1);
			Assert.Contains("Quit the game?", t.Run("show Notification"));
			t.Run("call Notification.OnButtonOK");
			// Confirming the quit sets the host's Quit flag.
			Assert.True(t.Host.Quit);
		}
	}

	[Fact]
	public void RenameFromTheGuideShowsTheNewNameOrSaysItIsTaken()
	{
		// Stage 203 opens the guide's naming step at once.
		using (TestHost t = new TestHost("Default", s => s.account.tutorialStage = 203))
		{
			t.LoginAs("Tester");
			t.Until(Open<GuidePanel>);
			t.Run("type GuidePanel.mUserName Commander");
			t.Run("call GuidePanel.OnButtonNameOKClick");
			t.Host.Wait(1);
			// "Commander" is already taken, so the name does not change.
			Assert.Contains("already", t.Run("show"));
			Assert.Equal("Tester", LocalAccount.Data.mName);

			t.Run("type GuidePanel.mUserName Ironside");
			t.Run("call GuidePanel.OnButtonNameOKClick");
			t.Until(() => LocalAccount.Data.mName == "Ironside");
			t.Host.Wait(0.5f);
			Assert.Contains("[b]Ironside[/b]", t.Run("show AccountInfo"));
			Assert.False(Open<GuidePanel>());
		}
	}

	[Fact]
	public void DroppedForwardServerShowsTheNoticeReturnsToStartAndLoginWorksAgain()
	{
		using (TestHost t = new TestHost("Default", Quiet))
		{
			t.LoginAs("Tester");
			t.Host.Wait(1);
			// Drops the server's forward connection while the client is in the lobby.
			t.Host.Server.DropForward();
			t.Until(() => Notification.instance != null && Notification.instance.gameObject.activeInHierarchy);
			t.Host.Wait(0.5f);
			Assert.Contains("The connection to the server was lost.", t.Run("show Notification"));
			t.Run("call Notification.OnButtonOK");
			t.Until(() => t.Scene == "Start");
			t.LoginAs("Tester");
			t.Host.Wait(1);
			Assert.Contains("[b]Tester[/b]", t.Run("show AccountInfo"));
		}
	}

	[Fact]
	public void ExhibitionCyclesOwnedTanksWithTheirNameAndStaff()
	{
		// The second vehicle gets one crew member, 11, in its first slot; -1 leaves the other
		// slots empty.
		using (TestHost t = new TestHost("Default", s => { Quiet(s); s.vehicles[1].staff = new short[] { 11, -1, -1 }; }))
		{
			t.LoginAs("Tester");
			t.Host.Wait(1);
			Assert.Contains("M24 Chaffee", t.Run("show TankInfoTipRoot"));
			Assert.Contains("staffs0/border: sprite lobby1_crew_border_1", t.Run("show LobbyStaffInterface"));
			t.Run("call VehicleExhibition.NextTank");
			t.Host.Wait(0.5f);
			Assert.Contains("T-34", t.Run("show TankInfoTipRoot"));
			Assert.Contains("staffs0/border: sprite lobby1_crew_border_" + StaffTable.Get(2).mRating, t.Run("show LobbyStaffInterface"));
			// The shown tank's place is saved, 1 after one step.
			Assert.Equal(1, PlayerPrefs.GetInt("display_order"));
			t.Run("call VehicleExhibition.NextTank");
			t.Host.Wait(0.5f);
			Assert.Contains("M24 Chaffee", t.Run("show TankInfoTipRoot"));
			t.Run("call VehicleExhibition.PreTank");
			t.Host.Wait(0.5f);
			Assert.Contains("T-34", t.Run("show TankInfoTipRoot"));
			// Next, Next and Pre wrap around the two owned tanks and end on the second one.
			Assert.Equal(11, VehicleExhibition.instance.vehicle.mKind);
		}
	}
}
