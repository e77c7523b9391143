/*
 * Drives the game client through the test host to check the new-player guide, the handbook popups
 * and the two tutorial matches. Each test logs in, runs text commands such as "call", "click",
 * "type", "show", "axis" and "key", then steps frames until a condition holds. Afterwards it
 * checks widgets, client singletons and the server's account state. Several panels keep their
 * widgets in non-public fields, so the helpers read those fields by reflection. Play and Fire keep
 * a shared list of every distinct tutorial tip that was shown, in order, so a test can wait on its
 * count and compare the full sequence at the end.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class GuideTests
{
	/// <summary>
	/// Only instance fields are matched, so Get and Account cannot reach static fields with these
	/// flags.
	/// </summary>
	const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
	const float Long = 120f;   // game seconds: a busy machine may take its time over the server's replies

	/// <summary>
	/// FindObjectOfType skips inactive objects, so this returns null while a panel exists but is
	/// hidden, as well as when it is gone.
	/// </summary>
	static T Live<T>() where T : Object { return Object.FindObjectOfType<T>(); }

	/// <summary>
	/// Throws a NullReferenceException if the field name is not found, and an InvalidCastException
	/// if the field holds a different type.
	/// </summary>
	static T Get<T>(object o, string field) { return (T)o.GetType().GetField(field, Hidden).GetValue(o); }

	/// <summary>
	/// Builds a slash-rooted hierarchy path for a "click" command, e.g. a child "Btn" under root
	/// "Root" gives "/Root/Btn"; this lets tests click cloned controls whose names they do not know
	/// in advance.
	/// </summary>
	static string PathOf(Transform t) { return t.parent == null ? "/" + t.name : PathOf(t.parent) + "/" + t.name; }

	// no start-up popup applies: today's login and check-in rewards are taken; a tutorial match starts at once
	static void Quiet(GameServer.State s) { s.passive.loginRedeemedToday = s.passive.checkInRedeemedToday = true; s.battle.pickTime = 0.3f; s.battle.countdown = 0.2f; }

	static GameServer.AccountState Account(TestHost t, string name)
	{
		// The key is the account's name, so after a rename the account must be looked up under the
		// new name; an unknown name throws KeyNotFoundException.
		return ((Dictionary<string, GameServer.AccountState>)typeof(GameServer.StandInServer).GetField("mAccounts", Hidden).GetValue(t.Host.Server))[name];
	}

	// The step's dialogue typed out and its tap-to-go-on trigger shown, or its cloned controls set over the mask.
	static bool Ready(MonoBehaviour p)
	{
		// A null panel counts as not ready, so callers can pass Live<GuidePanel>() before the
		// panel exists.
		return p != null && p.gameObject.activeInHierarchy && !Get<Transform>(p, "mSpeakFinishTrigger").gameObject.activeSelf
			&& (Get<Transform>(p, "mDialogueOnlyEndTrigger").gameObject.activeSelf || Get<Transform>(p, "mControlRoot").childCount > 0);
	}

	// Runs frames until done (failing after Long) or for the given seconds, noting each new tutorial tip shown.
	static void Play(TestHost t, List<string> tips, System.Func<bool> done, float seconds = Long)
	{
		// The condition is checked before any step, so a call whose condition already holds
		// returns at once; s advances by one frame's Host.Dt per step.
		for (float s = 0; !done() && s < seconds; s += Host.Dt)
		{
			// The limit is Long whatever seconds is. A call with seconds = 1 stops long before it
			// and never fails, while the default fails once the next frame would reach 120 s,
			// printing the tips and the host log.
			Assert.True(s + Host.Dt < Long, "timed out; tips: " + string.Join(" / ", tips) + "\n" + t.Log);
			t.Host.Step();
			// A text is added only on its first appearance, so counts such as tips.Count == 6
			// count distinct tips, not frames.
			foreach (TutorialTip x in Object.FindObjectsOfType<TutorialTip>()) if (!tips.Contains(x.content.text)) tips.Add(x.content.text);
		}
	}

	/// <summary>
	/// Space is pressed and released across one frame, then one second of frames runs with no stop
	/// condition so the shot can land, still collecting tips.
	/// </summary>
	static void Fire(TestHost t, List<string> tips) { t.Run("key Space down"); t.Host.Step(); t.Run("key Space up"); Play(t, tips, () => false, 1); }

	[Fact]
	public void NewPlayerGuideWelcomesPointsAtTheGaragePicksTheFirstTankAndNamesTheCommander()
	{
		// Stage 201 starts the guide at its welcome step.
		using (TestHost t = new TestHost("Default", s => s.account.tutorialStage = 201))
		{
			t.LoginAs("Tester");
			t.Until(() => Ready(Live<GuidePanel>()), Long);
			GuidePanel g = Live<GuidePanel>();
			Assert.Equal("Welcome to the garage, commander.", Get<UILabel>(g, "mWords").text);
			Assert.True(Get<UISprite>(g, "mMask").gameObject.activeSelf && LocalGuide.DuringGuide);
			// The welcome step is dialogue only, so its finish trigger is called directly.
			t.Run("call GuidePanel.OnDialogueOnlyFinishTrigger");

			// The next step shows the pointing hand and clones the target control under
			// mControlRoot; clicking the first clone acts like the player's tap.
			t.Until(() => Ready(g) && Get<Transform>(g, "mHandleRoot").gameObject.activeSelf, Long);
			Assert.Equal("Pick a tank and head into battle.", Get<UILabel>(g, "mWords").text);
			t.Run("click " + PathOf(Get<Transform>(g, "mControlRoot").GetChild(0)));
			t.Until(() => Live<GuideChooseTank>() != null, Long);
			t.Run("call GuideTankSlot#1.OnClick");
			Assert.Contains("feature: label \"Heavy-hitting gun\"", t.Run("show GuideChooseTank"));
			t.Run("call GuideChooseTank.OnButtonOKClick");

			// All four conditions are needed: choosing the tank moves the guide to step 203,
			// closes the chooser and shows the rewards popup over the guide panel.
			t.Until(() => LocalGuide.Instance.CurGuide == 203 && Live<GuideChooseTank>() == null && Live<GuidePanel>() != null && Live<ShowRewards>() != null, Long);
			Assert.True(t.Host.Server.State.vehicles.Find(v => v.kind == 15).owned);
			Assert.Contains("You got the IS-2!", t.Run("show ShowRewards"));
			// The server records stage 203 as well, not only the client.
			Assert.Equal(203, Account(t, "Tester").tutorialStage);
			// Root_203_0 is the name-entry part of step 203; the name can be typed only once it is
			// active.
			t.Until(() => Get<Transform>(Live<GuidePanel>(), "Root_203_0").gameObject.activeSelf, Long);
			t.Run("type GuidePanel.mUserName Ironside");
			t.Run("call GuidePanel.OnButtonNameOKClick");
			t.Until(() => LocalGuide.Instance.CurGuide == 1000, Long);
			Assert.Equal("Ironside", LocalAccount.Data.mName);
			// The account is found under the new name because the server's dictionary is keyed by
			// name.
			Assert.Equal(1000, Account(t, "Ironside").tutorialStage);
			Assert.False(LocalGuide.DuringGuide);
			Assert.Null(Live<GuidePanel>());
		}
	}

	// The guide runs while the account's stage is below 1000, from the level its table row asks, for accounts up to level 100.
	[Theory]
	[InlineData(201, 0)]
	[InlineData(201, 101)]
	[InlineData(1000, 5)]
	public void NoGuideBelowItsLevelAboveLevel100OrOnceDone(short stage, short level)
	{
		// The three cases are a level below the row's level, a level above 100, and a finished
		// stage.
		using (TestHost t = new TestHost("Default", s => { Quiet(s); s.account.tutorialStage = stage; s.account.level = level; }))
		{
			t.LoginAs("Tester");
			t.Host.Wait(2);
			Assert.False(LocalGuide.DuringGuide);
			Assert.Null(Live<GuidePanel>());
			// Only the stage-1000 case should count the tutorials as completed.
			Assert.Equal(stage >= 1000, Tutorials.completed);
		}
	}

	/// <summary>
	/// Each case gives the handbook id, optional setup commands joined by '|', the command that
	/// opens its panel, and the command that closes it.
	/// </summary>
	[Theory]
	[InlineData(1001, "", "call LobbyFlow.OnButtonTank", "call TankPanel.OnButtonBack")]
	[InlineData(1002, "level 3", "call LobbyFlow.OnButtonHandBook", "call SkilltreePanel.OnButtonBack")]
	[InlineData(1003, "call ServerUtils.ChestOpen 0 1 0", "call LobbyFlow.OnButtonBarracks", "call StaffTankPanel.OnButtonBack")]
	[InlineData(1004, "level 5", "call ModeSelection.Show|click /ModeSelection/UIButton21", "call LadderPanel.OnButtonBackClick")]
	public void HandbookStartsTheFirstTimeItsPanelOpensStepsThroughAndIsMarkedDone(short id, string touch, string open, string close)
	{
		// Level 2 starts below the levels 3 and 5 that the setup commands set, so raising the
		// level is what opens those entries; for 1002 the skill tree starts empty.
		using (TestHost t = new TestHost("Default", s => { Quiet(s); s.account.level = 2; if (id == 1002) s.skilltree.Clear(); }))
		{
			t.LoginAs("Tester");
			// The done flag is stored in PlayerPrefs under the account id plus the table row's
			// key.
			string key = LocalAccount.Data.mAccountID + "_" + HandbookTable.Get(id).mKey;
			// Pass 0 plays the handbook through. Pass 1 repeats the same touches and opening, then
			// stops at the break, so the checks after the loop show it did not start again.
			for (int pass = 0; pass < 2; pass++)
			{
				// An empty touch gives an empty first entry, e.g. "|call LobbyFlow.OnButtonTank"
				// splits into "" and the call; the empty entry runs nothing.
				foreach (string c in (touch + "|" + open).Split('|'))
				{
					int staff = LocalInventory.GetListOf<Instance.Staff>().Count;
					// "level 3" gives 3 on pass 0 and 4 on pass 1, so the second pass still
					// changes the level and the server still sends an update.
					short level = (short)(c.StartsWith("level") ? short.Parse(c.Substring(6)) + pass : 0);
					if (level > 0) t.Host.Server.UpdateExperience(level, 0);
					else if (c.Length > 0) t.Run(c);
					// For a chest the wait is on the staff count rising past the count taken
					// before; for any other command the condition is true at once.
					t.Until(() => level > 0 ? LocalAccount.Data.mLevel == level : !c.Contains("ChestOpen") || LocalInventory.GetListOf<Instance.Staff>().Count > staff, Long);   // the server's reply is in
					t.Host.Wait(1);
				}
				if (pass == 1) break;
				Assert.Equal(id, LocalHandbook.Instance.CurHandbook);
				List<string> words = new List<string>();
				while (LocalHandbook.DuringHandbook)
				{
					t.Until(() => Ready(Live<HandbookPanel>()) || !LocalHandbook.DuringHandbook, Long);
					HandbookPanel p = Live<HandbookPanel>();
					// The panel can close while DuringHandbook is still set; the loop then ends
					// here instead of reading a missing panel.
					if (p == null) break;
					words.Add(Get<UILabel>(p, "mWords").text);
					Transform clones = Get<Transform>(p, "mControlRoot");
					// A step with cloned controls is passed by clicking its first clone; a
					// dialogue-only step is passed through its finish trigger.
					t.Run(clones.childCount > 0 ? "click " + PathOf(clones.GetChild(0)) : "call HandbookPanel.OnDialogueOnlyFinishTrigger");
					t.Host.Step();
				}
				// Each handbook must show exactly three texts, localized from handbook_dlg_<id>,
				// _2 and _3, in that order.
				Assert.Equal(new[] { "", "_2", "_3" }.Select(n => Localization2.Get("handbook_dlg_" + id + n)), words);
				Assert.True(LocalHandbook.Instance.IsComplete(id));
				Assert.Equal(1, PlayerPrefs.GetInt(key, -1));
				t.Run(close);
				t.Host.Wait(1);
			}
			Assert.False(LocalHandbook.DuringHandbook);
			Assert.Null(Live<HandbookPanel>());
		}
	}

	// LocalHandbook.Start builds its to-do list before the account is known (and, on a second start, from the loaded tables with account 0):
	// what is marked done is still kept under the account's own id, and holds on the next start.
	[Fact]
	public void HandbookDoneIsKeptPerAccountAcrossStarts()
	{
		using (TestHost t = new TestHost("Default", Quiet))
		{
			t.LoginAs("Tester");
			LocalHandbook.Instance.MarkAsComplete(1001);
			// The flag is written under the real account id, and nothing is written under account
			// 0.
			Assert.Equal(1, PlayerPrefs.GetInt(LocalAccount.Data.mAccountID + "_handbook_repo", -1));
			Assert.False(PlayerPrefs.HasKey("0_handbook_repo"));

			// Restarts the client on the same PlayerPrefs, so what was marked done must be read
			// back from storage.
			t.Start();
			t.LoginAs("Tester");
			Assert.True(LocalHandbook.Instance.IsComplete(1001));
			Assert.False(LocalHandbook.Instance.IsComplete(1003));
			// Entry 1001 is marked done, so opening its panel must not start it again.
			t.Run("call LobbyFlow.OnButtonTank");
			t.Host.Wait(2);
			Assert.False(LocalHandbook.DuringHandbook);
		}
	}

	[Fact]
	public void ControlsTutorialAdvancesAsThePlayerDrivesLocksOnFiresAndUnleashesTheUltimateThenEndsInTheLobby()
	{
		// The "--touch false" arguments make the client behave as on a PC, with no touch screen;
		// tutorials = 0 means no tutorial has been finished yet.
		using (TestHost t = new TestHost("Default", s => { Quiet(s); s.account.tutorials = 0; s.account.tutorialStage = 202; s.battle.duration = 1; }, "--touch", "false"))   // no time limit cuts a tutorial
		{
			// Under tank controls the Vertical axis drives forward, which the position check below
			// relies on.
			GlobalSettings.controlScheme = (int)AnalogStick.Scheme.TankControl;
			t.LoginAs("Tester");
			List<string> tips = new List<string>();
			t.Run("call SceneManager.LoadScene TutorialControlsEntrance");   // on a PC the entrance asks for the tutorial at once
			Play(t, tips, () => tips.Count == 1 && GameFlow.serverState == GameFlow.ServerState.Playing);
			Assert.Equal(GameMode.TutorialControls, Matchup.mode);
			t.Run("call TutorialControls.OnScreenTapped");
			Play(t, tips, () => tips.Count == 2 && Player.map.Count == 7);   // TutorialStep 1: the first two foes come
			t.Run("axis Vertical 1");
			Play(t, tips, () => tips.Count == 3);
			t.Run("axis Vertical 0");
			// Driving forward until the third tip appears takes the tank to between 28 and 38 on
			// x.
			Assert.InRange(Player.controlled.transform.position.x, 28f, 38f);
			Play(t, tips, () => tips.Count == 6);
			Assert.Equal(Player.Get(6), AimingController.lockon);
			// There are at most 90 shots of just over a second each, which bounds the loop if the
			// tips stall.
			for (int i = 0; i < 90 && tips.Count < 11; i++) Fire(t, tips);   // two foes, then the one to flick to, then five for the ultimate
			Assert.Equal(13, Player.map.Count);
			// The ultimate can be used only when its cooldown is ready, so the F-key press is
			// delayed until then.
			Play(t, tips, () => Player.controlled.GetUltimate().cooldown.ready);
			t.Run("axis Ability100 1");   // the F key on the tutorial's ultimate button
			t.Host.Step();
			t.Run("axis Ability100 0");
			Play(t, tips, () => tips.Count == 12 && Player.controlled.LivingEnemies() == 0);
			t.Run("call TutorialControls.OnScreenTapped");
			Play(t, tips, () => t.Scene == GameUtility.LobbyLevel && tips.Count == 13);   // and TutorialEnd over it
			Assert.False(Tutorials.completed);
			t.Run("call TutorialCompleted.OnScreenTapped");
			Play(t, tips, () => Live<TutorialCompleted>() == null);
			Assert.True(Tutorials.completed);
			// The full tip order is tutorial_100 to tutorial_111, then tutorial_16, each localized
			// in bold.
			Assert.Equal(new[] { 100, 101, 102, 103, 104, 105, 106, 107, 108, 109, 110, 111, 16 }.Select(n => Localization2.GetBold("tutorial_" + n)), tips);
			// The server counts one finished tutorial.
			Assert.Equal(1, Account(t, "Tester").tutorials);
		}
	}

	[Fact]
	public void RehearsalIsAMatchWithBotsThatEndsWhenTheirTeamIsDestroyed()
	{
		// tutorials = 1 marks the controls tutorial as done, which leads to the rehearsal.
		using (TestHost t = new TestHost("Default", s => { Quiet(s); s.account.tutorials = 1; }))
		{
			t.LoginAs("Tester");
			List<string> tips = new List<string>();
			t.Run("call SceneManager.LoadScene TutorialRehearsalEntrance");
			Play(t, tips, () => tips.Count == 1);
			t.Run("call TutorialRehearsalEntrance.OnScreenTapped");
			Play(t, tips, () => GameFlow.serverState == GameFlow.ServerState.Playing && Player.controlled != null && Player.controlled.spawned);
			Assert.Equal(GameMode.TutorialRehearsal, Matchup.mode);
			Assert.Equal(3, Player.controlled.LivingEnemies());
			// Each round locks on again before firing, because a target can die and leave the lock
			// empty; the loop stops when the match ends or after 90 rounds.
			for (int i = 0; i < 90 && GameFlow.serverState != GameFlow.ServerState.Ended; i++) { t.Run("click LockOnControls.buttonCollider"); Fire(t, tips); }
			Play(t, tips, () => t.Scene == GameUtility.LobbyLevel);
			Assert.Equal(new[] { Localization2.GetBold("tutorial_12") }, tips);
			// Finishing the rehearsal raises the server's count to 2, and no match report is
			// queued for the lobby.
			Assert.Equal(2, Account(t, "Tester").tutorials);
			Assert.Null(GameReport.Peek());
		}
	}

	// On a touch screen the entrance plays its control tips first: only its ready button asks for the tutorial.
	[Fact]
	public void TouchEntranceAsksForTheTutorialOnlyWhenReady()
	{
		// This host is started without "--touch false", so the entrance acts as on a touch screen.
		using (TestHost t = new TestHost("Default", s => { Quiet(s); s.account.tutorials = 0; }))
		{
			t.LoginAs("Tester");
			t.Run("call SceneManager.LoadScene TutorialControlsEntrance");
			TutorialControlsEntrance e = null;
			t.Until(() => (e = Live<TutorialControlsEntrance>()) != null && e.tips.state == ControlTips.State.Completed && e.buttonReady.activeSelf, Long);
			t.Host.Wait(1);
			// The server log shows no tutorial request while the control tips play.
			Assert.DoesNotContain("Tutorial", t.Host.Server.Log);
			t.Run("call TutorialControlsEntrance.OnButtonReady");
			t.Until(() => Live<TutorialControls>() != null, Long);
		}
	}
}
