/*
 * Plays Deathmatch matches through TestHost from the lobby: queue, pregame, vehicle pick, play,
 * endgame banner, report and rewards, plus leaving the queue, forfeiting and reconnecting. Start
 * shortens the battle phases, and its default duration of 1.5 lets a match run out of time within
 * a test unless the test passes a longer one. Queue and then Play bring the client into a running
 * match. Game reads the server's single match under its lock, so a test can check or change
 * server-side state and watch the client follow.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BattleTests
{
	const float Long = 120f;

	/// <summary>
	/// Queue time, match duration and team size vary per test, while pick 1.5 and countdown 0.5 are
	/// fixed. loseMastery 100 is the mastery the report test expects after a draw.
	/// </summary>
	static TestHost Start(float queue = 0.2f, float duration = 1.5f, short teamSize = 3)
	{
		return new TestHost("Default", s => { s.battle.queueTime = queue; s.battle.pickTime = 1.5f; s.battle.countdown = 0.5f; s.battle.duration = duration; s.battle.botInterval = 0; s.battle.loseMastery = 100; s.battle.teamSize = teamSize; });
	}

	static T Live<T>() where T : Object { return Object.FindObjectOfType<T>(); }

	/// <summary>
	/// SingleOrDefault gives null once no match is left, which the tests use to check that a match
	/// was removed; it throws if the server holds more than one.
	/// </summary>
	static Match Game(TestHost t) { lock (t.Host.Server.Lock) return t.Host.Server.Matches.Values.SingleOrDefault(); }

	// Lobby → ModeSelection → the Deathmatch button.
	static void Queue(TestHost t)
	{
		t.LoginAs("Tester");
		t.Run("call Queueing.OnButtonQueueUp");
		t.Until(() => Live<ModeSelection>() != null);
		t.Run("click /ModeSelection/UIButton20");
	}

	/// <summary>
	/// Only waits; Queue must have run first.
	/// </summary>
	static void Play(TestHost t)
	{
		t.Until(() => GameFlow.serverState == GameFlow.ServerState.Playing && Player.controlled != null && Player.controlled.spawned, Long);
	}

	[Fact]
	public void QueueShowsWaitingAndLeaveReturnsToLobby()
	{
		// A queue time of 600 keeps the player waiting so the queue panel can be inspected.
		using (TestHost t = Start(queue: 600))
		{
			Queue(t);
			// Waits for the panel and a total count showing 12, then three seconds for the
			// duration label to reach 3.
			t.Until(() => QueuePanel.instance != null && QueuePanel.instance.totalUserCount.text.Contains("12"));
			t.Host.Wait(3);
			Assert.Contains("[i]3[/i]", QueuePanel.instance.durationLabel.text);
			Assert.Equal(GameMode.Deathmatch, Game(t).Mode);
			// Leaving the queue removes the server's match and returns to the lobby scene.
			t.Run("call QueuePanel.OnButtonBack");
			t.Until(() => QueuePanel.instance == null, Long);
			Assert.Null(Game(t));
			Assert.Equal(GameUtility.LobbyLevel, t.Scene);
		}
	}

	[Fact]
	public void MatchRunsFromQueueToReport()
	{
		using (TestHost t = Start())
		{
			Queue(t);
			t.Until(() => Live<Pregame>() != null && Live<Pregame>().grid1.transform.childCount > 0, Long);
			Pregame pregame = Live<Pregame>();
			// teamSize 3 gives three tags on each side.
			Assert.Equal(3, pregame.grid1.transform.childCount);
			Assert.Equal(3, pregame.grid2.transform.childCount);
			Assert.Contains("Tester", pregame.grid1.GetComponentsInChildren<PregameTag>().Select(p => p.username.text).First());

			t.Until(() => Live<VehicleSwitch>() != null, Long);
			Assert.True(SceneManager.GetSceneByName("Deathmatch").isLoaded);
			// Six players for two teams of three; player 2's name comes from BotName.
			Assert.Equal(6, Player.map.Count);
			// Five tags, one fewer than the six players.
			Assert.Equal(5, Live<GameLoader>().tagPanel.childCount);
			// Item 11 of class root 1 is the T-34, vehicle kind 11, as the next asserts show.
			t.Run("click /VehicleSwitch/classRoot1/item11");
			t.Until(() => Live<VehicleSwitch>().selectedTankName.text.Contains("T-34"), Long);
			t.Run("call VehicleSwitch.OnButtonConfirm");
			Play(t);
			Assert.True(SceneManager.GetSceneByName("desert").isLoaded);
			Assert.Equal(11, Player.controlled.currentVehicleKind);
			Assert.Equal(-40f, Player.controlled.transform.position.x, 1);
			Assert.True(Live<GameHandles>() != null);
			Assert.Null(Live<Prekickoff>());
			Assert.Equal(BotName.Get(2), Player.Get(2).playerName);
			t.Until(() => t.Host.Server.Log.Contains("Snapshot"), Long);

			// With no kills, the 1.5 duration runs out into the draw asserted below.
			t.Until(() => Live<Endgame>() != null, Long);
			t.Until(() => Live<ReportPanel3>() != null, Long);
			t.Host.Wait(3);
			string report = t.Run("show ReportPanel3");
			Assert.Contains("Tester", report);
			Assert.Contains("170/500", report);
			Assert.Equal(ReportPanel3.BattleResultType.Draw, ReportPanel3.instance.BattleResult);
			// Starting gold of 50000 plus 20 for the draw.
			Assert.Equal(50020, LocalAccount.Data.mGold);
			Assert.Equal(21, t.Host.Server.State.stats[0].values[0]);
			// The match is gone from the server by the time the report shows.
			Assert.Null(Game(t));
			t.Run("call ReportPanel3.OnHonorPanelGoOnButtonClicked");
			t.Host.Wait(1);
			string rewards = t.Run("show ReportPanel3");
			Assert.Contains("x20", rewards);
			Assert.Contains("T-34(mastery) x100", rewards);   // a draw: the settings' mastery of a loss, to the tank played
			Assert.Equal(100, LocalInventory.GetVehicleByKind(11).mMastery);
			t.Run("call ReportPanel3.OnRewardPanelGoOnButtonClicked");
			t.Until(() => GameReport.Peek() == null);
			t.Run("call TankPanel.Show 11");   // the garage: its first mastery segment (100) reached
			t.Until(() => TankPanel.instance != null);
			t.Run("call TankPanel.OnMasteryClick");
			Assert.Equal("100", TankPanel.instance.MasteryRoot.TankMasteryPoint.text);
			Assert.True(TankPanel.instance.MasteryNoticeSprite.gameObject.activeSelf);
		}
	}

	[Fact]
	public void ForfeitLeavesToLobbyWithoutReport()
	{
		// A duration of 600 keeps the match from ending on its own before the forfeit.
		using (TestHost t = Start(duration: 600))
		{
			Queue(t);
			Play(t);
			t.Run("call GameFlow.OnButtonBack");
			// Confirms the leave prompt.
			t.Run("call Notification.OnButtonOK");
			t.Until(() => t.Scene == GameUtility.LobbyLevel, Long);
			t.Host.Wait(3);
			Assert.Null(Live<ReportPanel3>());
			Assert.Null(Game(t));
			Assert.Equal(new[] { 21, 12 }, t.Host.Server.State.stats[0].values.Take(2));
			// Gold stays at the starting 50000: a forfeit brings no reward.
			Assert.Equal(50000, LocalAccount.Data.mGold);
		}
	}

	[Fact]
	public void ReconnectResumesTheRunningMatch()
	{
		using (TestHost t = Start(duration: 600))
		{
			Queue(t);
			Play(t);
			// Cuts the client off mid-match. The client shows a notice, and logging in again must
			// bring it back into the same match.
			t.Host.Server.DropForward();
			t.Until(() => Notification.instance != null, Long);
			t.Run("call Notification.OnButtonOK");
			t.LoginAs("Tester");
			t.Until(() => t.Scene == "Game", Long);
			Play(t);
			Assert.Equal(6, Player.map.Count);
			// Rejoining counts as one respawn.
			Assert.Equal(1, Player.controlled.numRespawns);
			// The match's server connection stays open through the rejoin.
			Assert.False(Game(t).Conn.Closed);
		}
	}

	// Endgame's banner and the report's title and rewards follow the winning team (team kills decide when time runs out);
	// in a team of four the player 4th in eliminations gets no medal for them.
	[Theory]
	[InlineData(1, 0, "userinfo_win", ReportPanel3.BattleResultType.Win, 50040)]
	[InlineData(0, 2, "userinfo_lose", ReportPanel3.BattleResultType.Lose, 50020)]
	public void ResultFollowsTheWinningTeam(int ownKills, int foeKills, string banner, ReportPanel3.BattleResultType result, long gold)
	{
		// teamSize 4 gives eight players. Players[0] is the tester and Players[5] stands on the
		// other team.
		using (TestHost t = Start(teamSize: 4))
		{
			Queue(t);
			Play(t);
			// Set under the server lock. Eliminations of 1, 4, 3 and 2 put the tester 4th on the
			// team, so no medal. Kills of 1 to 0 give a win and 50040 gold; 0 to 2 give a loss and
			// 50020.
			lock (t.Host.Server.Lock) { Match m = Game(t); m.Players[0].kills = (short)ownKills; m.Players[5].kills = (short)foeKills; m.Players[0].eliminations = 1; m.Players[1].eliminations = 4; m.Players[2].eliminations = 3; m.Players[3].eliminations = 2; }
			// Waits for the banner text as well, since Endgame can exist before its banner is
			// filled.
			t.Until(() => Live<Endgame>() != null && Live<Endgame>().bannerText.text.Length > 0, Long);
			Assert.Equal(Localization2.GetBoldAndItalic(banner), Live<Endgame>().bannerText.text);
			t.Until(() => Live<ReportPanel3>() != null, Long);
			Assert.Equal(result, ReportPanel3.instance.BattleResult);
			Assert.Equal(gold, LocalAccount.Data.mGold);
			// Waits until the medal sprite holds a report3_ name before checking which one.
			t.Until(() => Live<RP3Personal>() != null && Live<RP3Personal>().pMedalSprites[0].spriteName.StartsWith("report3_"), Long);
			Assert.Equal("report3_nonemedal", Live<RP3Personal>().pMedalSprites[0].spriteName);
			// Closes the report and waits until GameReport.Peek returns null, so no report is left
			// pending.
			t.Run("call ReportPanel3.OnRewardPanelGoOnButtonClicked");
			t.Until(() => GameReport.Peek() == null);
		}
	}
}
