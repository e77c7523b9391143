/*
 * Drives the crew panel and the skill tree through a test host and checks the client's view
 * against the game server's stored state. Each test builds its own host with Open, which can first
 * change the server's starting state and then logs in and opens a panel. Selection helpers act on
 * the live upgrade list, and Sent counts the requests that actually reached the server. Refusals
 * are checked by showing the message and confirming that no request went out. The skill tree tests
 * use Confirm for any action that asks to be confirmed.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Crew = Instance.Crew;

// Crew panel (battle seats, fusion, evolve, recruit) and the skill tree. State: seats [26 lv10 g1 r2, 22 g2 r3]; spare crews 20 24 25 27 (r2), 21 (g1 r3), 23 (g3 r4).
public class CrewTests
{
	/// <summary>
	/// The state callback runs while the host is built, so changes to gold, levels or skills are
	/// already in place when Tester logs in. A null call only logs in. The one-second waits before
	/// and after the call let the login and the panel's first reply settle before any test reads
	/// the UI.
	/// </summary>
	static TestHost Open(string call, Action<GameServer.State> state = null)
	{
		TestHost t = new TestHost("Default", state);
		t.LoginAs("Tester");
		t.Host.Wait(1);
		if (call != null) t.Run("call " + call);
		t.Host.Wait(1);
		return t;
	}

	/// <summary>
	/// Looked up again on every access, so a test always reads the panel that is live in the scene
	/// right now.
	/// </summary>
	static CrewPanel Panel { get { return UnityEngine.Object.FindObjectOfType<CrewPanel>(); } }
	/// <summary>
	/// This is the server's record of the account, not LocalAccount. Asserting on it proves that a
	/// change was stored, not just drawn on screen.
	/// </summary>
	static GameServer.AccountState Account(TestHost t) { return t.Host.Server.CrewAccount("Tester"); }
	static Crew Get(short id) { return LocalInventory.Get<Crew>(id); }
	static void Pick(params short[] ids) { foreach (CrewForEatMember m in CrewItemsForUpgrade.CrewMemberList.ToList()) if (m.gameObject.activeSelf && ids.Contains(m.selfCrew.mID)) m.OnButtonSelect(); }
	/// <summary>
	/// The log is shared with the server, so it is read under the server's lock. A match is an
	/// entry equal to the message's ToString.
	/// </summary>
	static int Sent(TestHost t, UserMessage m) { lock (t.Host.Server.Lock) return t.Host.Server.Log.Count(x => x == m.ToString()); }
	/// <summary>
	/// Used for actions that raise a confirmation: it presses OK, then waits two seconds for the
	/// server's answer.
	/// </summary>
	static void Confirm(TestHost t, string call) { t.Run("call " + call); t.Host.Wait(1); t.Run("call Notification.OnButtonOK"); t.Host.Wait(2); }

	[Fact]
	public void AssignBattleCrewSyncsSeatsAndRefusesSameGroup()
	{
		using (TestHost t = Open("CrewPanel.Show"))
		{
			CrewPanel p = Panel;
			Assert.Equal(Color.black, p.crewSkill1.SkillIcon.color);          // seat 0 is rating 2: the set skill stays locked
			p.CrewInTeamRoot.memberList[2].OnCrewClick();                        // empty seat: the list opens on the strongest crew (23)
			t.Run("call CrewPanel.OnButtonUpToTeam");
			t.Host.Wait(1);
			// Seats hold crew ids, with -1 for an empty seat. Crew 23 took the empty third seat
			// and the fourth stays empty.
			Assert.Equal(new short[] { 26, 22, 23, -1 }, Account(t).battleCrews);
			Assert.Contains("Elite radioman", p.CrewInTeamRoot.memberList[2].nameLabel.text);
			p.CrewInTeamRoot.memberList[1].OnCrewClick();                        // 22 (rating 3) with 23: two of the set in battle
			Assert.Equal(Color.white, p.crewSkill1.SkillIcon.color);
			Assert.False(p.crewSkill1.skillMax.gameObject.activeSelf);

			p.CrewInTeamRoot.memberList[3].OnCrewClick();
			Events.Invoke<Crew>(EventEnum.ShowCrewListItem, Get(21));            // same group as 26
			t.Run("call CrewPanel.OnButtonUpToTeam");
			// The refusal happens on the client. This is why only one CrewSync, from the first
			// assignment, was sent, and the local seat stays -1.
			Assert.Contains("same kind is already in battle", t.Run("show"));
			t.Host.Wait(1);
			Assert.Equal(1, Sent(t, UserMessage.CrewSync));
			Assert.Equal(-1, LocalAccount.Data.mBattleCrews[3]);
		}
	}

	[Fact]
	public void FusionRaisesLevelForGold()
	{
		using (TestHost t = Open("CrewPanel.Show"))
		{
			CrewPanel p = Panel;
			p.CrewInTeamRoot.memberList[1].OnCrewClick();
			t.Run("call CrewPanel.OnButtonUpgrade");
			Pick(20, 21, 24, 25, 27);                                           // 60 + 90 + 60 + 60 + 60 exp; level 1 of rating 3 needs 300
			Assert.Equal("660", p.UpdateCostLabel.text);
			Assert.Equal("Lv.2", p.crewExpRoot.ToLevel.text);
			t.Run("call CrewPanel.OnToServerUpgrade");
			t.Host.Wait(3);
			Assert.Equal(2, Get(22).mLevel);
			Assert.Equal(30, Get(22).mExperience);
			Assert.Equal(50000 - 660, LocalAccount.Data.mGold);
			Assert.Equal("LV.2", p.CrewLevelLabel.text);
			// The materials are consumed: 8 crews minus 5 leaves the 3 that the server still
			// holds.
			Assert.Null(Get(24));
			Assert.Equal(3, t.Host.Server.State.crews.Count);
		}
	}

	[Fact]
	public void FusionNearTheTopCostsOnlyTheExperienceLeft()
	{
		// Crew 22 is put one step below the top with only 250 gold, so the full price of the
		// materials could not be paid.
		using (TestHost t = Open("CrewPanel.Show", s => { GameServer.ItemState c = s.crews.Find(x => x.id == 22); c.level = 9; c.exp = 2600; s.account.gold = 250; }))
		{
			CrewPanel p = Panel;
			p.CrewInTeamRoot.memberList[1].OnCrewClick();
			t.Run("call CrewPanel.OnButtonUpgrade");
			Pick(20, 21);                                                       // 60 + 90 exp; 100 left to level 10
			// Only the 100 exp that can still be used is charged, at two gold per point: 100 × 2 =
			// 200 rather than 150 × 2 = 300.
			Assert.Equal("200", p.UpdateCostLabel.text);
			t.Run("call CrewPanel.OnToServerUpgrade");                           // 250 gold is enough
			t.Until(() => Sent(t, UserMessage.CrewFusion) == 1);
		}
	}

	[Fact]
	public void EvolveTurnsLevelTenCrewIntoItsEvolvedKind()
	{
		using (TestHost t = Open("CrewPanel.Show"))
		{
			CrewPanel p = Panel;
			t.Run("call CrewPanel.OnButtonEvolve");                              // seat 0: 26, level 10, rating 2: three rating-2 materials
			Pick(20, 24, 25, 27);
			Assert.Equal(3, CrewItemsForUpgrade.CrewMemberList.Count(m => m.bSelected));
			Assert.Equal("1350", p.EvolveCostLabel.text);
			Assert.Contains("<+1.3%>", p.AbilitysTexts[0].text);   // the evolved kind's (13020's) attribute beside its own
			t.Run("call CrewPanel.OnToServerEvolve");
			t.Host.Wait(4);
			// Evolving replaces the kind and resets the level to 1. The three materials leave 8 −
			// 3 = 5 crews on the server.
			Assert.Equal(13020, Get(26).mKind);
			Assert.Equal(1, Get(26).mLevel);
			Assert.Contains("Veteran driver", p.CrewNameLabel.text);
			Assert.Equal(50000 - 1350, LocalAccount.Data.mGold);
			Assert.Equal(5, t.Host.Server.State.crews.Count);
		}
	}

	[Fact]
	public void FusionAndEvolveRefusals()
	{
		using (TestHost t = Open("CrewPanel.Show"))
		{
			// Crew 26 in seat 0 is the one selected when the panel opens.
			t.Run("call CrewPanel.OnButtonUpgrade");                             // 26 is at level 10
			t.Run("call CrewPanel.OnToServerUpgrade");
			Assert.Contains("Maximum level reached", t.Run("show"));
			t.Run("call CrewPanel.OnButtonEvolve");
			Pick(20, 24);
			t.Run("call CrewPanel.OnToServerEvolve");
			Assert.Contains("Not enough materials chosen", t.Run("show"));
			t.Run("call CrewPanel.OnButtonReturn");
			Panel.CrewInTeamRoot.memberList[1].OnCrewClick();
			t.Run("call CrewPanel.OnButtonEvolve");                              // 22 is at level 1
			Assert.Contains("must reach level 10", t.Run("show"));
			t.Run("call CrewPanel.OnButtonUpgrade");
			t.Run("call CrewPanel.OnToServerUpgrade");
			Assert.Contains("Choose at least one material", t.Run("show"));
			t.Host.Wait(1);
			// None of the four refusals above sent a request.
			Assert.Equal(0, Sent(t, UserMessage.CrewFusion) + Sent(t, UserMessage.CrewEvolve));
		}
	}

	[Fact]
	public void RecruitRevealsGrantedCrewAndFreeStoneComesEvery48Hours()
	{
		using (TestHost t = Open("CrewPanel.Show"))
		{
			t.Run("call CrewPanel.OnButtonRecruit");
			t.Host.Wait(1);
			CrewRecruitPanel r = Panel.crewRecruitPanel;
			Assert.True(r.StoneFreeSprite.activeSelf);
			t.Run("call CrewRecruitPanel.StoneRecruitOne");                      // free: no diamonds
			t.Host.Wait(4);
			// The granted crew is taken as the server's newest entry, and the reveal must show its
			// name.
			GameServer.ItemState got = t.Host.Server.State.crews.Last();
			Assert.Equal(GameUtility.GetCrewName(got.kind, true), r.crewRecruitItems[0].CrewName.text);
			Assert.NotNull(Get(got.id));
			Assert.Equal(300, LocalAccount.Data.mDiamond);
			t.Run("call CrewRecruitPanel.OnButtonContinueClose");
			t.Host.Wait(1);
			Assert.False(r.StoneFreeSprite.activeSelf);
			// The free stone was just used, so the countdown starts just under 48 hours.
			Assert.StartsWith("[b]47:59:5", r.StoneRemainTimeLabel.text);
			t.Run("call CrewRecruitPanel.StoneRecruitOne");
			t.Host.Wait(4);
			// With the free stone used, a second stone recruit costs 100 diamonds: 300 → 200.
			Assert.Equal(200, LocalAccount.Data.mDiamond);
			t.Run("call CrewRecruitPanel.CoinRecruitFive");
			t.Host.Wait(6);
			Assert.Equal(50000 - 9500, LocalAccount.Data.mGold);
			// The server now holds 8 + 1 + 1 = 10 crews before the five coin recruits, so Skip(10)
			// leaves exactly those five. Their names must appear in the reveal in the same order.
			Assert.Equal(t.Host.Server.State.crews.Skip(10).Select(c => GameUtility.GetCrewName(c.kind, true)), r.crewRecruitItems.Where(i => i.gameObject.activeSelf).Select(i => i.CrewName.text));
			// 8 starting crews plus 7 recruited: one free stone, one paid stone and five for coin.
			Assert.Equal(8 + 7, LocalInventory.GetListOf<Crew>().Count);
		}
	}

	[Fact]
	public void RecruitWithTooLittleGoldOpensShortage()
	{
		using (TestHost t = Open("CrewPanel.Show", s => { s.account.gold = 100; s.account.freeRecruit = -3000; }))
		{
			t.Run("call CrewPanel.OnButtonRecruit");
			t.Host.Wait(1);
			Assert.False(Panel.crewRecruitPanel.StoneFreeSprite.activeSelf);     // used an hour ago
			Assert.StartsWith("[b]47:", Panel.crewRecruitPanel.StoneRemainTimeLabel.text);
			t.Run("call CrewRecruitPanel.CoinRecruitOne");
			t.Host.Wait(1);
			Assert.NotNull(CurrencyShortage.instance);
			// The shortage panel opens instead of a request being sent.
			Assert.Equal(0, Sent(t, UserMessage.CrewRecruit));
		}
	}

	[Fact]
	public void SkillTreeResearchFinishNowUpgradeAndCancel()
	{
		using (TestHost t = Open("LobbyFlow.OnButtonHandBook"))
		{
			Assert.Equal(1, Sent(t, UserMessage.SkilltreeResearchCheckin));   // kind 1 finished before: checked in
			Assert.Equal(0, LocalSkilltree.GetSkill(1).mUnlockTime);
			t.Run("click /SkilltreePanel/sectionGrid/SkilltreeSection0/skillGrid/SkilltreeItem2");
			Confirm(t, "SkilltreePanel.OnButtonResearch");
			SkilltreePanel p = SkilltreePanel.Instance;
			Assert.Contains("Light tactics", p.researching.text);
			Assert.Equal("[b][i]:diamond1[/i][/b]", p.detailResearchingInstantPrice.text);
			t.Run("call SkilltreePanel.OnButtonUpgradeDetail");
			// A second research is refused while skill 2 is still being researched.
			Assert.Contains("Only one research at a time", t.Run("show Notification"));
			t.Run("call Notification.OnButtonOK");
			Confirm(t, "SkilltreePanel.OnButtonFinishNow");
			Assert.Equal(299, LocalAccount.Data.mDiamond);
			Assert.Equal(0, LocalSkilltree.GetCurrentResearching());
			t.Run("call SkilltreePanel.OnButtonUpgradeDetail");
			Assert.Equal("[b]Light tactics Lv.2[/b]", p.upgradeDetail.detailName.text);
			Confirm(t, "SkilltreePanel.OnButtonUpgrade");
			Assert.Equal(2, LocalSkilltree.GetSkill(2).mLevel);
			Assert.Equal(2, LocalSkilltree.GetCurrentResearching());
			Confirm(t, "SkilltreePanel.OnButtonCancelResearch");
			Assert.Equal(1, LocalSkilltree.GetSkill(2).mLevel);
			Assert.Equal(0, LocalSkilltree.GetCurrentResearching());
		}
	}

	[Fact]
	public void ResearchCheckedInWhenTimerEndsAndAttributesFollow()
	{
		// Skill 1 is stored as level 2 with a running timer, so the research is still in progress
		// when the client loads.
		using (TestHost t = Open("LobbyFlow.OnButtonHandBook", s => s.skilltree[0] = new GameServer.ItemState { kind = 1, level = 2, time = 30 }))
		{
			Instance.Vehicle v = LocalInventory.GetListOf<Instance.Vehicle>()[0];
			Func<float> hp = () => {
				float min, with, without, b;
				// The two calls differ only in the seventh argument. Dividing them leaves only the
				// share that argument adds to hit points.
				AttributeHelp.Calc(AugmentType.Hitpoint, v, out min, out with, out b, false, false, true, false);
				AttributeHelp.Calc(AugmentType.Hitpoint, v, out min, out without, out b, false, false, false, false);
				return with / without;
			};
			Assert.Equal(1.02f, hp(), 3);                                       // level 2 in research: level 1 counts
			// Waits up to 600 for the timer to run out, at which point the client checks the
			// research in on its own.
			t.Until(() => Sent(t, UserMessage.SkilltreeResearchCheckin) > 0, 600);
			t.Host.Wait(1);
			Assert.Equal(0, LocalSkilltree.GetSkill(1).mUnlockTime);
			Assert.Equal(0, t.Host.Server.State.skilltree[0].time);
			// Once checked in, level 2 counts: the ratio rises from 1.02 to 1.03.
			Assert.Equal(1.03f, hp(), 3);
		}
	}

	[Fact]
	public void SkillGridLocksByLevelAndPrerequisites()
	{
		// Looked up afresh in each block, because each using block builds a new host and scene.
		Func<SkilltreeItem> item3 = () => UnityEngine.Object.FindObjectsOfType<SkilltreeItem>().First(i => i.data.mKind == 3);
		using (TestHost t = Open("LobbyFlow.OnButtonHandBook"))                 // level 5 < 7
		{
			Assert.True(item3().mask.gameObject.activeSelf);
			// Takes the line of the panel dump for Section1's requirement and reads the text
			// between its first pair of quotes.
			Assert.Equal("[b]Requires player level 7[/b]", t.Run("show SkilltreePanel").Split('\n').First(l => l.Contains("Section1/requirement")).Split('"')[1]);
		}
		using (TestHost t = Open("LobbyFlow.OnButtonHandBook", s => s.account.level = 7))
		{
			Assert.Contains("Requires 2 researched skills of grade 1", t.Run("show SkilltreePanel"));
			// Level 7 passes the level lock, but grade 1 still needs two researched skills and
			// only skill 1 is done.
			Assert.False(LocalSkilltree.PrerequisiteCheck(2));
		}
		using (TestHost t = Open("LobbyFlow.OnButtonHandBook", s => { s.account.level = 7; s.skilltree.Add(new GameServer.ItemState { kind = 2, level = 1 }); }))
		{
			Assert.True(LocalSkilltree.PrerequisiteCheck(2));
			Assert.True(item3().researchable.gameObject.activeSelf);
		}
	}

	[Fact]
	public void SkillTreeGuideStartsWhenThePanelOpens()
	{
		// Passing null opens no panel at login, and the skill tree starts empty.
		using (TestHost t = Open(null, s => s.skilltree.Clear()))
		{
			// The handbook is switched on and the tech-tree guide triggered before the panel
			// opens, so opening the panel is what starts the guide.
			Host.Set(LocalHandbook.Instance, "mEnableHandbook", true);
			LocalHandbook.Instance.TouchoffHandbook(LocalHandbook.EHandBookType.handbook_techtree);
			t.Run("call LobbyFlow.OnButtonHandBook");
			t.Host.Wait(1);
			Assert.True(LocalHandbook.DuringHandbook);
			Assert.Equal(1002, LocalHandbook.Instance.CurHandbook);
		}
	}
}
