/*
 * Checks the ladder, which is reached from the lobby's play button and the Competitive mode
 * button. It covers the ladder panel's rank, hours, season time and chests, the standings and
 * reward-tier pages, the end-of-season reward, the settlement badge after a win, and the rules
 * that keep the ladder locked or closed. Every test starts through Ladder, which seeds the server
 * state and navigates to the panel, and then reads public widget fields and the server's saved
 * ladder state.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class LadderTests
{
	// no start-up popup applies; then the lobby's play button, and Competitive in the mode selection
	static TestHost Ladder(Action<GameServer.State> state = null)
	{
		// The test's own state changes run after the popup flags are set, so they can override
		// them.
		TestHost t = new TestHost("Default", s => { s.passive.loginRedeemedToday = s.passive.checkInRedeemedToday = true; if (state != null) state(s); });
		t.LoginAs("Tester");
		t.Run("call Queueing.OnButtonQueueUp");
		t.Host.Wait(0.5f);
		t.Run("click /ModeSelection/UIButton21");
		t.Host.Wait(1);
		return t;
	}

	/// <summary>
	/// Lists which star sprites are shown, in order; e.g. one lit star of three gives true, false,
	/// false.
	/// </summary>
	static bool[] Lit(UISprite[] stars) { return stars.Select(s => s.gameObject.activeSelf).ToArray(); }

	[Fact]
	public void LadderPanelShowsTheRankAndHoursAndRedeemsTheDailyAndRankChests()
	{
		// Ten points and three victories today make the daily chest ready and a rank chest
		// redeemable.
		using (TestHost t = Ladder(s => { s.ladder.point = 10; s.ladder.dailyVictories = 3; }))
		{
			LadderPanel p = LadderPanel.Instance;
			string ui = t.Run("show LadderPanel");
			Assert.Contains("rankIcon/RankName: label \"[b]Bronze I[/b]\"", ui);
			Assert.Contains("openTime: label \"[b]Open daily 00:00-24:00[/b]\"", ui);
			Assert.Contains("leftTime: label \"[b]Season ends in 14 days[/b]\"", ui);
			Assert.Equal(new[] { true, false, false }, Lit(p.rankIcon.Star3));
			Assert.Equal("[b]Chest ready[/b]", p.dailyBonusProgress.text);
			Assert.True(p.rankBonusRedeemable.gameObject.activeSelf);

			t.Run("call LadderPanel.OnDailyBonusRedeem");
			t.Run("call LadderPanel.OnRankBonusRedeem");
			// Both redeems are requests answered by the server, so the test waits for both replies
			// before checking the panel.
			t.Until(() => LocalLadder.Data.mDailyBonus && LocalLadder.Data.mLevelBonus != 0);
			Assert.True(p.dailyBonusRedeemed.gameObject.activeSelf);
			Assert.Equal("[b]Victories 3/3[/b]", p.dailyBonusProgress.text);
			Assert.Equal("Silver I", p.rankBonusName.text);   // the next level with a chest
			Assert.False(p.rankBonusRedeemable.gameObject.activeSelf);
			Assert.True(t.Host.Server.State.ladder.dailyBonus);
			// The rank chests redeemed are kept as bits; here only bit 3 is set.
			Assert.Equal(1L << 3, t.Host.Server.State.ladder.levelBonus);

			t.Run("call LadderPanel.OnButtonRuleClick");
			Assert.IsType<LadderManualPage>(LadderPage.ActivePage);
			t.Run("call LadderPanel.OnButtonBackClick");
			Assert.False(p.rulePanel.gameObject.activeSelf);
		}
	}

	[Fact]
	public void RankPageListsTheStandingsAndTheBonusPageTheRewardTiers()
	{
		using (TestHost t = Ladder())
		{
			t.Run("call LadderPanel.OnButtonRankClick");
			t.Until(() => LeaderboardManager.Get(LeaderboardType.LadderPoint).EntryList.Count == 4);
			t.Host.Wait(0.5f);
			Assert.Equal(1, Leaderboard.Instance.CurrentSeason().mIndex);
			// Only items named "(Clone)" are the list's rows, so the template row is left out.
			LadderRankItem[] items = UnityEngine.Object.FindObjectsOfType<LadderRankItem>().Where(i => i.gameObject.name.EndsWith("(Clone)")).ToArray();
			Assert.Equal(new[] { "Ace", "Striker", "Tester", "Gunner" }, items.Select(i => i.name.text.Replace("[b]", "").Replace("[/b]", "")));
			Assert.Equal("ladder_rank_1", items[0].rank2.spriteName);
			Assert.Equal("[b]Grand master[/b]", items[0].rankIcon.RankName.text);
			Assert.Equal("[b]4[/b]", items[3].rank.text);
			Assert.Equal("[b]Lv.6[/b]", items[3].level.text);
			Assert.Equal("[b]Bronze IV[/b]", items[3].rankIcon.RankName.text);   // 3 points rounded down: the full lower level
			Assert.Equal("X 3", items[3].rankIcon.StarNum.text);
			// The player's own row is a separate item on the rank page and not one of the clones.
			LadderRankItem own = LadderPanel.Instance.rankPage.localRankItem;
			Assert.Equal("ladder_rank_3", own.rank2.spriteName);
			Assert.Equal("[b]Bronze III[/b]", own.rankIcon.RankName.text);

			t.Run("call LadderPanel.OnButtonBackClick");
			t.Run("call LadderPanel.OnButtonBonusClick");
			t.Host.Wait(0.5f);
			LadderRankBonusPage b = UnityEngine.Object.FindObjectOfType<LadderRankBonusPage>();
			Assert.Equal("[b]Grand master[/b]", b.levelBonus[6].title.text);
			Assert.Equal(new[] { "[b]Rank 1[/b]", "[b]Rank 2-3[/b]", "[b]Rank 4-10[/b]", "[b]Other ranks[/b]" }, b.rankBonus.Take(4).Select(i => i.title.text));
			Assert.Equal("X500", b.rankBonus[0].reward1.nameLabel.text);
		}
	}

	[Fact]
	public void CompetitiveAfterASeasonShowsItsRewardOnceAndMailsIt()
	{
		// The server holds an unshown season reward, finalBonus 1, with rank 3 and a best level of
		// 11.
		using (TestHost t = Ladder(s => { s.ladder.finalBonus = 1; s.ladder.finalRank = 3; s.ladder.finalMaxLevel = 11; }))
		{
			// The client's value reaches 2 once the reward is shown and mailed; the server keeps
			// 2, so the panel does not come back.
			t.Until(() => LocalLadder.Data.mFinalBonus == 2);
			string ui = t.Run("show LadderSeasonBonusPanel");
			Assert.Contains("[b]Best rank: Gold I[/b]", ui);
			Assert.Contains("[b]Final standing: Rank 3[/b]", ui);
			t.Until(() => LocalMail.Mails.Count == 2);
			Assert.Equal(new long[] { 3000, 30, 300, 6000 }, LocalMail.Mails[2].mItems.Select(r => r.mLongParam));
			// The season reward panel replaces the ladder panel, so the ladder panel is not open.
			Assert.Null(LadderPanel.Instance);

			t.Run("call LadderSeasonBonusPanel.OnButtonOKClick");
			t.Run("call Queueing.OnButtonQueueUp");
			t.Host.Wait(0.5f);
			t.Run("click /ModeSelection/UIButton21");
			// The second entry reaches the ladder panel directly.
			t.Until(() => LadderPanel.Instance != null);
			Assert.Equal(2, t.Host.Server.State.ladder.finalBonus);
		}
	}

	[Fact]
	public void ACompetitiveWinMovesTheSettlementBadgeFromTheOldToTheNewPoints()
	{
		// queueTime 0 and short pick, countdown and duration values make the match start and end
		// within the test's wait.
		using (TestHost t = Ladder(s => { s.ladder.point = 6; s.ladder.roundDown = true; s.battle.queueTime = 0; s.battle.pickTime = s.battle.countdown = 0.5f; s.battle.duration = 1; }))
		{
			GameServer.StandInServer server = t.Host.Server;
			int id = LocalAccount.Data.mAccountID;
			t.Run("call LadderPanel.ButtonFightingClick");
			// the player's team wins on kills when the time runs out
			t.Until(() => { lock (server.Lock) { GameServer.Match m; if (!server.Matches.TryGetValue(id, out m) || m.Players.Count == 0) return false; m.Players[0].kills = 1; return true; } }, 600);
			t.Until(() => UnityEngine.Object.FindObjectOfType<LadderSettlement>() != null, 600);
			LadderSettlement s = UnityEngine.Object.FindObjectOfType<LadderSettlement>();
			// The badge first shows the old points, then moves to the new ones; after 1 s it still
			// shows level III, and after 5 more seconds it shows II.
			t.Host.Wait(1);
			Assert.Equal("[b]Bronze III[/b]", s.rankIcon.RankName.text);   // 6 points rounded down: level 1 full
			t.Host.Wait(5);
			Assert.Equal("[b]Bronze II[/b]", s.rankIcon.RankName.text);
			Assert.Equal(new[] { true, false, false }, Lit(s.rankIcon.Star3));
			Assert.False(s.tipsWinTwoStar.gameObject.activeSelf);
			// A win adds one point, 6 to 7, and starts a win streak of 1.
			Assert.Equal(7, LocalLadder.Data.mPoint);
			Assert.Equal(1, server.State.ladder.winStreak);
			t.Run("call LadderSettlement.OnBackgroundClick");
			t.Until(() => ReportPanel3.instance != null);   // then the match's report, and the report is done
			t.Run("call ReportPanel3.OnRewardPanelGoOnButtonClicked");
			t.Until(() => GameReport.Peek() == null);
		}
	}

	[Fact]
	public void TheLadderStaysLockedBelowLevelFiveAndClosedOutsideItsHoursAndSeasons()
	{
		// Level 4 locks the button; a start hour equal to the end hour, both 0, makes the ladder
		// closed at every hour.
		using (TestHost t = Ladder(s => { s.account.level = 4; s.ladder.startHour = s.ladder.endHour = 0; s.ladder.dailyVictories = 2; }))
		{
			ModeSelection m = UnityEngine.Object.FindObjectOfType<ModeSelection>();
			Assert.False(m.modeButtons[1].isEnabled);
			Assert.Equal("[b]Unlocks at level 5[/b]", m.ladderUnlockLevel.text);
			// Calling Show directly opens the panel past the locked mode button, so the hour check
			// in the fight and redeem handlers is what gets tested.
			t.Run("call LadderPanel.Show");
			t.Until(() => LadderPanel.Instance != null && Leaderboard.Instance.CurrentSeason() != null);
			t.Run("call LadderPanel.ButtonFightingClick");
			t.Run("call LadderPanel.OnDailyBonusRedeem");
			t.Host.Wait(1);
			Assert.Contains("The ladder is closed at this hour.", t.Run("show Popup"));
			// Neither action sent a request to the server.
			Assert.DoesNotContain("QueueUp", t.Host.Server.Log);
			Assert.DoesNotContain("LadderRedeemDailyBonus", t.Host.Server.Log);
		}
		// A second host with no seasons checks that team fighting is refused, that the panel says
		// so, and that no platoon is created.
		using (TestHost t = Ladder(s => s.seasons.Clear()))
		{
			t.Until(() => Leaderboard.Instance.Seasons != null);
			t.Run("call LadderPanel.ButtonTeamFightingClick");
			t.Host.Wait(1);
			Assert.Contains("No ladder season is running.", t.Run("show Popup"));
			Assert.Equal("[b]No season running[/b]", LadderPanel.Instance.leftTime.text);
			Assert.DoesNotContain("PlatoonCreate", t.Host.Server.Log);
		}
	}
}
