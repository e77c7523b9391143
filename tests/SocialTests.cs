/*
 * Drives lobby features through a test host: mail, chat, friends, company, platoons, another
 * player's profile and the ranking rewards. Lobby marks the daily login and check-in rewards as
 * taken before applying any extra starting state, so no popup blocks the first commands. Do runs a
 * host command and then waits, either for a given condition, for a label containing some text, or
 * for a fixed 0.3 seconds. Tests assert both on the UI and on the server's State, so each flow is
 * checked end to end. Several tests chain actions whose waits depend on the reply to the previous
 * step.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using GameServer;

public class SocialTests
{
	/// <summary>
	/// The optional state change runs after the reward flags are set, so a test can still override
	/// them.
	/// </summary>
	static TestHost Lobby(Action<State> state = null)
	{
		// no start-up popup: today's login and check-in rewards are taken
		TestHost t = new TestHost("Default", s => { s.passive.loginRedeemedToday = s.passive.checkInRedeemedToday = true; if (state != null) state(s); });
		// The one-second wait lets the login replies and any notices arrive before the test starts
		// acting.
		t.LoginAs("Tester");
		t.Host.Wait(1);
		return t;
	}

	/// <summary>
	/// True only when an instance is found and active in the hierarchy. With several instances
	/// present, just the one returned is checked.
	/// </summary>
	static bool Open<T>() where T : Component { T c = UnityEngine.Object.FindObjectOfType<T>(); return c != null && c.gameObject.activeInHierarchy; }

	static T[] All<T>() where T : Component { return UnityEngine.Object.FindObjectsOfType<T>(); }

	/// <summary>
	/// Matches text inside any label, so a short string can be satisfied by an unrelated label that
	/// contains it.
	/// </summary>
	static bool Shown(string text) { return All<UILabel>().Any(l => l.text.Contains(text)); }

	// a host command, then frames until the reply shows
	static void Do(TestHost t, string command, Func<bool> until = null) { t.Run(command); if (until != null) t.Until(until); else t.Host.Wait(0.3f); }

	/// <summary>
	/// Waits until some label contains the given text. It is used for server replies and for
	/// refusals shown as toasts.
	/// </summary>
	static void Do(TestHost t, string command, string shown) { Do(t, command, () => Shown(shown)); }

	[Fact]
	public void MailIsReadThenFetchedOneAndAllWhileANewOneArrivesWithItsNotice()
	{
		using (TestHost t = Lobby(s => s.incomingMails.Add(new MailState { id = 7, time = -60, title = "Supplies", text = "For the front." })))
		{
			// Mail 7 is delivered after login, so its arrival notice is waited for before the mail
			// panel opens.
			t.Until(() => Shown("New mail has arrived."));
			Do(t, "call LobbyFlow.OnButtonMail", () => Open<MailItem>());
			// Opens mail 1, the one with the attachment. Its contents and mail 7's list entry are
			// then checked in one panel dump.
			All<MailItem>().First(i => i.Data.mID == 1).OnItemClick(null);
			string ui = t.Run("show MailPanel");
			foreach (string l in new[] { "mMailTitle: label \"Welcome\"", "mMailText: label \"Welcome, commander.\"", "nameLabel: label \"X500\"", "mName: label \"Supplies\"" })
				Assert.Contains(l, ui);
			// Fetching one mail leaves one, and the server keeps only mail 7.
			Do(t, "call MailPanel.OnFetchItemClick", () => LocalMail.Mails.Count == 1);
			// 50000 + 500.
			Assert.Equal(50500, LocalAccount.Data.mGold);   // its 500 gold attachment
			Assert.Equal(new long[] { 7 }, t.Host.Server.State.mails.Select(m => m.id));
			Assert.True(LocalMail.Mails.ContainsKey(7));
			// Fetching all removes the last mail from both the client and the server.
			Do(t, "call MailPanel.OnFetchAllClick", () => LocalMail.Mails.Count == 0);
			Assert.Empty(t.Host.Server.State.mails);
			t.Host.Wait(1);
			Assert.DoesNotContain("Supplies", t.Run("show MailPanel"));
		}
	}

	[Fact]
	public void ChatSendsWhispersRefusesCensoredWordsShowsErrorsAndBuysSpeakers()
	{
		using (TestHost t = Lobby(s => { s.chat.Add(new ChatState { sender = 20004, text = "Back later." }); s.account.diamond = 150; }))
		{
			ChatPanel chat = ChatPanel.instance;
			Do(t, "call ChatPanel.OnButtonDetailShow");
			Do(t, "type ChatPanel.messageInput Hello");
			// The sent line comes back into the chat list, and the waiting stops there.
			Do(t, "call ChatPanel.OnButtonSendMessage", "Tester:[FFFFFF][b]Hello");
			Assert.True(Shown("Wingman:[FFFFFF][b]Anyone up for a match?"));

			Do(t, "type ChatPanel.messageInput oh shit");
			Do(t, "call ChatPanel.OnButtonSendMessage");
			// The censored text never reached the server: only the earlier "Hello" was logged. The
			// input keeps the refused text.
			Assert.Equal(1, t.Host.Server.Log.Count(m => m == "Chat"));
			Assert.Equal("oh shit", chat.messageInput.value);

			All<ChatMessageItem>().First(i => i.content.text.Contains("Wingman:")).OnClicked();   // the player menu, then whisper
			Assert.Equal("Wingman", chat.menuPlayerName.text);
			Do(t, "call ChatPanel.OnButtonMenuWhisper");
			t.Run("call ChatPanel.OnButtonChannel");   // to World, and round again to Whisper
			t.Run("call ChatPanel.OnButtonChannel");
			Assert.Equal("[b]Whisper[/b]", chat.channelType.text);
			Do(t, "type ChatPanel.messageInput psst");
			// The line must show with the whisper prefix, which proves the channel was switched.
			Do(t, "call ChatPanel.OnButtonSendMessage", "[E36BFF][Whisper]");

			All<ChatMessageItem>().First(i => i.content.text.Contains("Medic:")).OnClicked();     // offline: the server's ChatError shows
			Do(t, "call ChatPanel.OnButtonMenuWhisper");
			Do(t, "type ChatPanel.messageInput hi");
			Do(t, "call ChatPanel.OnButtonSendMessage", "That player is not online.");

			Do(t, "call ChatPanel.OnButtonSpeakerClick");
			Do(t, "call ChatPanel.OnButtonPurchaseSpeakerTen");
			// Ten speakers are added to those already held once the purchase is confirmed. The
			// price is 100 diamonds: 150 → 50.
			Do(t, "call Notification.OnButtonOK", () => chat.channelSpeakers.text == "13");
			Assert.Equal(50, LocalAccount.Data.mDiamond);
			Do(t, "call ChatPanel.OnButtonPurchaseSpeakerTen", "Not enough Diamonds.");   // 50 < 100: refused with a toast
			// The second purchase was refused on the client, so only one request reached the
			// server.
			Assert.Equal(1, t.Host.Server.Log.Count(m => m == "SpeakerPurchase"));
		}
	}

	[Fact]
	public void FriendsAreApprovedRemovedFoundByNameRequestedAndRetracted()
	{
		using (TestHost t = Lobby(st => st.requested.Add(new BriefState { id = 40002, name = "Ranger" })))
		{
			State s = t.Host.Server.State;
			Assert.NotNull(LocalContacts.GetRequested(40002));
			// The server command makes the pending request disappear on the client without any
			// action from the player.
			t.Run("server ContactRequestRetrieve 40002");   // its sender takes it back
			t.Until(() => LocalContacts.GetRequested(40002) == null);
			Do(t, "call LobbyFlow.OnButtonContact", "In the lobby");
			Do(t, "call ContactPanel.OnChangeTab 1", () => Open<ContactItem>());
			// Approving the request adds the contact locally, and the server's list then holds
			// Scout.
			Do(t, "call ContactItem.OnButtonApprove", () => LocalContacts.Get(20002) != null);
			Assert.Contains(s.contacts, b => b.name == "Scout");

			// Two friends are listed before one of them is removed.
			Do(t, "call ContactPanel.OnChangeTab 0", () => All<ContactItem>().Length == 2);
			Do(t, "call ContactItem.OnButtonRemove", "Remove Wingman from your friends?");
			Do(t, "call Notification.OnButtonOK", () => LocalContacts.Get(20001) == null);

			Do(t, "call ContactPanel.OnChangeTab 2", () => LocalContacts.numSuggestions == 2);
			Do(t, "type ContactPanel.queryInput Nobody");
			Do(t, "call ContactPanel.OnButtonQuery", "There is no player by that name.");
			Do(t, "type ContactPanel.queryInput Wolf");
			Do(t, "call ContactPanel.OnButtonQuery", () => Open<ContactItem>() && All<ContactItem>()[0].contactID == 20005);
			Do(t, "call ContactItem.OnButtonSendRequest", () => LocalContacts.GetRequesting(20005) != null);
			Do(t, "call ContactPanel.OnChangeTab 3", () => Open<ContactItem>());
			Do(t, "call ContactItem.OnButtonRetrieve");
			// The retract is checked on the server first, then on the client's count.
			t.Until(() => s.requesting.Count == 0);
			Assert.Equal(0, LocalContacts.numRequesting);
		}
	}

	[Fact]
	public void CompanyMembersAreManagedThenTheLeaderHandsOverLeavesAndJoinsAnother()
	{
		using (TestHost t = Lobby())
		{
			CompanyState co = t.Host.Server.State.company;
			// Finds a member row by an exact label match on the player's name.
			Func<string, CompanyMemberItem> member = n => All<CompanyMemberItem>().First(i => i.GetComponentsInChildren<UILabel>().Any(l => l.text == n));
			Do(t, "call LobbyFlow.OnButtonCompany", () => Open<CompanyMemberItem>());
			Do(t, "call CompanyMember.OnBtnRequestListClick", () => Open<CompanyRequestItem>());
			Do(t, "call CompanyRequestItem.OnBtnAgreeClick", "Gunner joined the company.");
			Do(t, "call CompanyMember.OnBtnModifyNotice");
			Do(t, "type CompanyMember.mNoticeInput TrainAtEight");
			Do(t, "call CompanyMember.OnBtnSaveNotice", () => LocalCompany.Instance.Brief.mNotice == "TrainAtEight");
			Do(t, "call CompanyMember.OnBtnUpgradeClick");
			Do(t, "call Notification.OnButtonOK", () => LocalCompany.Instance.Brief.mLevel == 2);
			Do(t, "call CompanyMember.OnBtnSettingClick");
			Do(t, "type CompanySetting.mIntro AllWelcome");
			Do(t, "call CompanySetting.OnBtnSave", () => LocalCompany.Instance.Brief.mIntro == "AllWelcome" && co.intro == "AllWelcome");

			member("Wingman").OnMangerClick();
			Do(t, "call CompanyManager.OnBtnKickClick", "Wingman was dismissed.");
			member("Veteran").OnMangerClick();   // level 12: may lead
			Do(t, "call CompanyManager.OnBtnHeaderClick", () => LocalCompany.Instance.Brief.mHeader == 20007);
			Assert.Equal(0, co.members.Find(m => m.name == "Veteran").position);
			Do(t, "call CompanyMember.OnBtnQuitClick", () => Open<CompanyEntrance>() && Shown("Level 30+"));
			// The leader handed over the lead before leaving, and the server now has no company
			// for the player.
			Assert.Null(t.Host.Server.State.company);

			Do(t, "type CompanyEntrance.searchBox SteelGuard");
			Do(t, "call CompanyEntrance.OnSearchCompanyClick", "Veterans only.");
			// This company only lets its request list grow, so the player is not in it yet and can
			// still join the next one.
			Do(t, "call CompanyEntrance.OnBtnJoinClick", () => t.Host.Server.State.companies.Find(c => c.name == "SteelGuard").requests.Count == 1);
			Do(t, "type CompanyEntrance.searchBox IronWolves");
			Do(t, "call CompanyEntrance.OnSearchCompanyClick", "Open to all.");
			// An open company takes the player in at once.
			Do(t, "call CompanyEntrance.OnBtnJoinClick", "Tester joined the company.");
			Assert.Equal("IronWolves", LocalCompany.Instance.Brief.mName);
		}
	}

	[Fact]
	public void CompanyCreationEnforcesLevelGoldNameAndDescriptionLimits()
	{
		using (TestHost t = Lobby(s => { s.company = null; s.account.level = 9; s.account.gold = 2500; }))
		{
			Do(t, "call LobbyFlow.OnButtonCompany", () => Open<CompanyEntrance>());
			// Types the name and description, then clicks create and waits for the given text. A
			// null text means waiting for the shortage panel instead. The lambda returns true
			// while the server still has no company.
			Func<string, string, string, bool> refused = (name, desc, shown) => {
				Do(t, "type CompanyEntrance.inputName " + name);
				Do(t, "type CompanyEntrance.inputProunce " + desc);
				Do(t, "call CompanyEntrance.OnBtnCreateClick", shown == null ? (Func<bool>)Open<CurrencyShortage> : () => Shown(shown));
				return t.Host.Server.State.company == null;
			};
			Assert.True(refused("Tigers", "Fast", "You need level 10 to create a company."));
			// Only the local account is raised to level 10, and the next attempt fails on gold
			// instead. This shows the level check reads the local data.
			LocalAccount.Data.mLevel = 10;
			LocalAccount.Data.mGold = 1999;
			Assert.True(refused("Tigers", "Fast", null));
			LocalAccount.Data.mGold = 2500;
			// Seventeen characters, one over the limit of 16.
			Assert.True(refused("ABCDEFGHIJKLMNOPQ", "Fast", "The name must be 1 to 16 characters."));
			Assert.True(refused("Big Tigers", "Fast", "The name contains a word that is not allowed."));
			// Fifty-one characters, one over the limit of 50.
			Assert.True(refused("Tigers", new string('x', 51), "The description can be at most 50 characters."));
			Assert.True(refused("Tigers", "shit", "The description contains a word that is not allowed."));
			Assert.True(refused("IronWolves", "Fast", "That company name is taken."));
			Assert.False(refused("Tigers", "Fast", "Company created."));
			Assert.Equal("Tigers", LocalCompany.Instance.Brief.mName);
			Assert.Equal(0, LocalCompany.Instance.GetMember(LocalAccount.Data.mAccountID).mPosition);
			t.Until(() => LocalAccount.Data.mGold == 500);
			Assert.False(Open<CompanyEntrance>());
		}
	}

	[Fact]
	public void PlatoonIsCreatedJoinedByAnInvitedFriendChattedInAndLeft()
	{
		using (TestHost t = Lobby())
		{
			Do(t, "call ModeSelection.Show");
			Do(t, "call ModeSelection.OnButtonDeathmatchWithTeam", () => Open<InviteTargetItem>());
			// Inviting the listed friend brings the platoon to two members.
			Do(t, "call InviteTargetItem.OnItemClick null", () => LocalPlatoon.MembersCount == 2);
			t.Host.Wait(0.3f);
			Assert.Contains("nameLabel: label \"Wingman\"", t.Run("show BattlePreparation"));
			Do(t, "type ChatPanel.messageInput GoGo");
			// The message must show with the platoon channel prefix.
			Do(t, "call ChatPanel.OnButtonSendMessage", "[2ABD4D][Platoon]");
			Do(t, "call BattlePreparation.OnButtonBack");
			// Leaving asks for confirmation, and after OK the player is no longer in a platoon.
			Do(t, "call Notification.OnButtonOK", () => !Open<BattlePreparation>());
			Assert.False(LocalPlatoon.InPlatoon());
		}
	}

	[Fact]
	public void IncomingInviteIsAcceptedThenTheListRefusesAFullPlatoonAndQuickJoinsAnOpenOne()
	{
		typeof(LocalHandbook).GetProperty("DuringHandbook").SetValue(null, false);   // static: another test's handbook would make the client answer "busy"
		using (TestHost t = Lobby(s => {
			s.invites.Add(new InviteState { from = 20001 });
			// The full platoon is inserted first so that it leads the list, ahead of the open one.
			s.platoons.Insert(0, new PlatoonState { id = 9002, leader = 20005, vehicle = 8, members = { 20005, 20006, 20007 } });
		}))
		{
			t.Until(() => Shown("Wingman") && Open<InviteNotification>());
			Do(t, "call InviteNotification.OnButtonOK", () => Open<BattlePreparation>());
			Assert.Equal(20001, LocalPlatoon.LeaderID);
			Do(t, "call BattlePreparation.OnButtonBack");
			Do(t, "call Notification.OnButtonOK", () => !Open<BattlePreparation>());

			Do(t, "call PlatoonListPanel.Show", () => All<PlatoonItem>().Length == 2);
			Assert.Equal(new[] { "[b]Wolf[/b]", "[b]Gunner[/b]" }, All<PlatoonItem>().Select(i => i.leaderName.text));
			// Clicking the full platoon is refused, and the player stays outside any platoon.
			Do(t, "call PlatoonItem.OnClick", "That platoon is full.");
			Assert.False(LocalPlatoon.InPlatoon());
			// Quick join skips the full platoon and joins the open one, led by 20003.
			Do(t, "call PlatoonListPanel.OnButtonQuickJoin", () => LocalPlatoon.LeaderID == 20003 && Open<BattlePreparation>());
		}
	}

	[Fact]
	public void OtherPlayersProfileShowsTheirAccountStatsLadderAndRecordsAndARankRewardIsRedeemed()
	{
		using (TestHost t = Lobby())
		{
			Do(t, "call UserInfoPanel.Show GeneralSituation 20001", () => Open<BattleRecordItem>());
			string ui = t.Run("show UserInfoPanel");
			// 53.3% is 8 wins in 15 battles: 8 / 15 ≈ 0.533.
			foreach (string s in new[] { "[b]Wingman[/b]", "LV.4", "battles: label \"15\"", "winRate: label \"53.3%\"", "RankName: label \"[b]Bronze IV[/b]\"", "pResult: label \"Victory\"", "pKills: label \"3\"" })
				Assert.Contains(s, ui);
			Do(t, "call UserInfoPanel.OnButtonBack", () => !Open<UserInfoPanel>());

			Do(t, "call LobbyFlow.OnButtonRanking", () => Open<RankItem>());
			RankItem one = All<RankItem>()[1];
			// Rank 1's reward can be redeemed and is not yet taken, while rank 2's button is
			// disabled.
			Assert.True(one.redeem.isEnabled && !one.redeemed.activeSelf && !All<RankItem>()[2].redeem.isEnabled);
			ServerUtils.RankRewardRedeem(2);   // 20 victories needed, 12 reached: refused (before rank 1's reply)
			Do(t, "call RankItem#1.OnButtonRedeem", () => LocalRewards.RankRedeemed(1));
			Assert.False(LocalRewards.RankRedeemed(2));
			// Once redeemed, the button hides and the redeemed mark shows. The server records only
			// rank 1.
			Assert.True(one.redeemed.activeSelf && !one.redeem.gameObject.activeSelf);
			Assert.Contains(t.Host.Server.State.rankRewards, r => r.rank == 1);
		}
	}
}
