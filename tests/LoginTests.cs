/*
 * Checks the way in to the game for several publishers: creating a role, platform sign-in,
 * launcher arguments, switching accounts, choosing and remembering a server, downloading a newer
 * asset bundle, being refused for an old version, and servers down for maintenance. The tests read
 * the server's request log to check which calls were made and in what order. Last come parser
 * checks for the server list file and the bot-name and censorship word lists.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LoginTests
{
	// No startup popups in the lobby: the login and check-in rewards taken today, no announcements.
	static void Quiet(GameServer.State s) { s.passive.loginRedeemedToday = s.passive.checkInRedeemedToday = true; s.announcements.Clear(); }

	/// <summary>
	/// Compares against the localized text for the key, so the check holds in any language.
	/// </summary>
	static bool Notified(string key) { return Notification.instance != null && Notification.instance.content.text.Contains(Localization2.Get(key)); }

	/// <summary>
	/// Copies the log inside the server's lock so the test gets a fixed array while the server
	/// keeps appending.
	/// </summary>
	static string[] Log(TestHost t) { lock (t.Host.Server.Lock) return t.Host.Server.Log.ToArray(); }

	[Fact]
	public void DefaultPublisherCreatesRoleAndReachesLobby()
	{
		using (TestHost t = new TestHost("Default"))
		{
			t.Until(TestHost.CreateRoleShown);
			// With no name typed, clicking gives no notice and sends nothing.
			t.Run("call Login.OnBtnCreateRoleClick");
			Assert.False(Notification.instance != null);
			t.Run("type Login.username Gunner");
			t.Run("call Login.OnBtnCreateRoleClick");
			// "Gunner" is already an account name on the server.
			t.Until(() => Notified("login_role_name_exist"));
			t.Run("call Notification.OnButtonOK");
			t.Run("type Login.username bigshitter");
			t.Run("call Login.OnBtnCreateRoleClick");
			// The name contains a censored word, which the word-list test below also matches.
			t.Until(() => Notified("username_censored"));
			t.Run("call Notification.OnButtonOK");
			t.Host.Wait(0.5f);
			Assert.True(TestHost.CreateRoleShown());
			// None of the refused attempts sent a login request.
			Assert.DoesNotContain("AccountLogin", Log(t));
			t.LoginAs("Tester");
			t.Host.Wait(1);
			string ui = t.Run("show AccountInfo");
			Assert.Contains("Tester", ui);
			Assert.Equal("Tester", PlayerPrefs.GetString("username"));
		}
	}

	[Fact]
	public void GooglePlaySignInLoadsTheDataFileAccount()
	{
		using (TestHost t = new TestHost("Google_APPLE", Quiet))
		{
			t.Until(() => t.Scene == GameUtility.LobbyLevel);
			t.Host.Wait(1);
			Assert.True(Social.localUser.authenticated);
			string[] path = { "VersionVerification", "AccountCheckExist", "AccountLogin", "AccountLoad", "AccountPrepare" };
			// Keeps only these five requests from the log and requires exactly this order.
			Assert.Equal(path, Log(t).Where(path.Contains).ToArray());
			GameServer.AccountState a = t.Host.Server.State.account;
			string info = t.Run("show AccountInfo"), bar = t.Run("show ResourceBar");
			Assert.Contains(a.name, info);
			Assert.Contains("LV." + a.level, info);
			// N0 formats with group separators, as the bar does.
			Assert.Contains("gold: label \"" + a.gold.ToString("N0") + "\"", bar);
			Assert.Contains("diamond: label \"" + a.diamond.ToString("N0") + "\"", bar);
		}
	}

	[Fact]
	public void QQHallStartWithTheLaunchersArgumentsReachesLobby()
	{
		// The launcher's arguments carry the id and key that the test then finds on LocalQQHall.
		using (TestHost t = new TestHost("QQ_HALL", Quiet, "ID=8F3A1C", "Key=hallkey", "PID=qqgame", "serverId=1"))
		{
			t.Until(() => t.Scene == GameUtility.LobbyLevel);
			t.Host.Wait(1);
			Assert.Equal(new[] { "8F3A1C", "qqgame" }, new[] { LocalQQHall.Instance.OpenID, LocalQQHall.Instance.QQPID });
			Assert.Contains("AccountLogin", Log(t));
			Assert.Contains(t.Host.Server.State.account.name, t.Run("show AccountInfo"));
		}
	}

	[Fact]
	public void QuickSdkSwitchToAnotherAccountShowsThatAccount()
	{
		using (TestHost t = new TestHost("QUICKSDK", Quiet))
		{
			t.Until(() => t.Scene == GameUtility.LobbyLevel);
			t.Host.Wait(1);
			Assert.Contains(t.Host.Server.State.account.name, t.Run("show AccountInfo"));
			// Switching to another account sends the client back to the start scene.
			t.Run("call QuickSDK.MenuSwitchAccount Alice");
			t.Until(() => t.Scene == "Start");
			Login l = UnityEngine.Object.FindObjectOfType<Login>();
			t.Until(() => l.userInterFace.gameObject.activeInHierarchy);   // the switched account's sign-in shows the enter button
			t.Run("click Login.buttonEnterGame");
			t.Until(() => t.Scene == GameUtility.LobbyLevel);
			t.Host.Wait(1);
			// The switched account's name is "Alice@" followed by the machine name.
			Assert.Contains("Alice@" + System.Environment.MachineName, t.Run("show AccountInfo"));
		}
	}

	[Fact]
	public void ChosenServerIsRememberedForTheNextStart()
	{
		using (TestHost t = new TestHost("Default", Quiet))
		{
			t.Until(TestHost.CreateRoleShown);
			t.Run("call Login.OnBtnChangeServerClick");
			string list = t.Run("show LoginServerList");
			Assert.Contains("Server 1: Local One", list);
			Assert.Contains("Server 2: Local Two", list);
			Assert.Contains("Servers 1-10", list);
			// This item selects Server 2, as the Login label then shows.
			t.Run("call LoginServerItem#1.OnItemClick");
			Assert.Contains("serverName: label \"Server 2: Local Two\"", t.Run("show Login"));
			t.LoginAs("Tester");
			Assert.Equal(2, LocalServers.GetLastServer());

			t.Start();
			t.Until(TestHost.CreateRoleShown);
			// After the restart, the remembered zone 2 is selected again, and the list marks it as
			// the last server.
			Assert.Equal(2, LocalServers.ServerData.Selected.zoneId);
			Assert.Contains("serverName: label \"Server 2: Local Two\"", t.Run("show Login"));
			t.Run("call Login.OnBtnChangeServerClick");
			Assert.Contains("Last server: Server 2: Local Two Busy", t.Run("show LoginServerList"));
		}
	}

	[Fact]
	public void ServerListOpensAfterARefreshFindsTheServerGone()
	{
		using (TestHost t = new TestHost("Default", Quiet))
		{
			t.Until(() => LocalServers.ServerData.Selected != null);
			// Stops the server's HTTP side through its private method, so the next list refresh
			// finds no servers.
			typeof(GameServer.StandInServer).GetMethod("StopHttp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(t.Host.Server, null);
			t.Until(() => LocalServers.Info.servers.Count == 0);   // the 10-second refresh got an empty body
			// With an empty server list, opening the list must still work.
			t.Run("call Login.OnBtnChangeServerClick");
		}
	}

	[Fact]
	public void NewerBundleIsDownloadedAndUsed()
	{
		string dir = Path.Combine(Path.GetTempPath(), "tank-assets-" + Guid.NewGuid().ToString("N")), loc = Path.Combine(dir, "localization");
		Directory.CreateDirectory(loc);
		// Tab-separated fields: the bundle's name, version 2, size 6144 and a hash; 6144 / 1024
		// gives the "6KB" labels checked below.
		File.WriteAllText(Path.Combine(dir, "list.txt"), "localization\t2\t6144\tf74c6b9368a3dd126b2e1d0ed9a2f7dd\n");
		string english = File.ReadAllText(Path.Combine(Path.GetDirectoryName(GameServer.StandInServer.DefaultStatePath), "../../src/Assets/StreamingAssets/localization/English.txt"));
		// The only change from the shipped English text is "Server" to "Zone", so seeing "Zone 1"
		// proves the downloaded bundle is in use.
		File.WriteAllText(Path.Combine(loc, "English.txt"), english.Replace("login_server_name = Server", "login_server_name = Zone"));
		using (TestHost t = new TestHost("Default", null, "--assets", dir))
		{
			Login l = UnityEngine.Object.FindObjectOfType<Login>();
			// 100f.ToString("0.0") formats with the current culture, so this matches the label on
			// any locale.
			t.Until(() => l.assetBundleProgress.text.Contains(100f.ToString("0.0") + "%"));
			string ui = t.Run("show Login");
			Assert.Contains("assetBundleTotal: label \"[i]6KB[/i]\"", ui);
			Assert.Contains("assetBundleDownloaded: label \"[i]6KB[/i]\"", ui);
			Assert.Contains("GET /AssetBundles/x86/localization", Log(t));
			t.Until(TestHost.CreateRoleShown);
			Assert.Contains("serverName: label \"Zone 1: Local One\"", t.Run("show Login"));
			// The saved list now records version 2, so the newer bundle is used on later starts.
			Assert.Contains("localization\t2\t", File.ReadAllText(Path.Combine(Application.persistentDataPath, "list.txt")));
		}
	}

	[Fact]
	public void RefusedVersionAsksForUpdate()
	{
		const string url = "https://play.google.com/store/apps/details?id=tank";
		using (TestHost t = new TestHost("Google_APPLE", s => { s.version = "1.0.0"; s.downloadUrl = url; }))
		{
			t.Until(() => Notified("version_failed"));
			Assert.False(TestHost.CreateRoleShown());
			t.Run("call Notification.OnButtonOK");
			// OK opens the download URL without quitting; after a restart, Close quits.
			Assert.Contains(url, Application.openedUrls);
			Assert.False(t.Host.Quit);
			t.Start();
			t.Until(() => Notified("version_failed"));
			t.Run("call Notification.OnButtonClose");
			Assert.True(t.Host.Quit);
			Assert.DoesNotContain("AccountLogin", Log(t));
		}
	}

	[Fact]
	public void ServerUnderMaintenanceIsNotEntered()
	{
		// Zone 1's server is off, so the client stops before any version check.
		using (TestHost t = new TestHost("Default", s => s.servers[0].status = ServerStatus.off))
		{
			t.Until(() => Notified("login_tips_off"));
			t.Host.Wait(1);
			Assert.DoesNotContain("VersionVerification", Log(t));
		}
	}

	[Fact]
	public void ServerListSkipsBlankAndCommentLinesAndSortsByZone()
	{
		using (TestHost t = new TestHost("Default"))
		{
			t.Until(TestHost.CreateRoleShown);
			LocalServers ls = UnityEngine.Object.FindObjectOfType<LocalServers>();
			Host.Set(ls, "url", "");
			string f = Path.GetTempFileName();
			// After the leading "2" come two six-line records: zone, name, ip, port, status and
			// recommend. Comment and blank lines are skipped, so status 3 becomes full and 1 good,
			// recommend 0 false and 1 true, and zone 3 sorts before zone 7.
			File.WriteAllText(f, "// servers\n2\n\n7\nSeventh\n127.0.0.9\n9\n3\n0\n// the first\n  \n3\nThird\n127.0.0.3\n3\n1\n1\n");
			ls.StartCoroutine(ls.DownLoadServerInfo("file://" + f));
			t.Until(() => LocalServers.Info.servers.Count == 2 && LocalServers.Info.servers[0].name == "Third");
			LocalServers.ServerData a = LocalServers.Info.servers[0], b = LocalServers.Info.servers[1];
			Assert.Equal(new object[] { 3, "127.0.0.3", 3, ServerStatus.good, true }, new object[] { a.zoneId, a.ip, a.port, a.status, a.recommend });
			Assert.Equal(new object[] { 7, "Seventh", 9, ServerStatus.full, false }, new object[] { b.zoneId, b.name, b.port, b.status, b.recommend });
			// Lookup by zone returns the same object that is in the list.
			Assert.Same(b, LocalServers.GetByZoneID(7));
		}
	}

	[Fact]
	public void BotNamesMatchWholeNamesCensoredWordsAnyPart()
	{
		// Both lists load from newline-separated words.
		new BotName().Load("Panzer\nTracker");
		new Censorship().Load("fuck\nshit");
		Assert.True(BotName.Overlap("Tracker"));
		Assert.False(BotName.Overlap("Tracker2"));
		// Bot names must match the whole name exactly, with case, while a censored word matches
		// anywhere inside a name.
		Assert.False(BotName.Overlap("tracker"));
		Assert.True(Censorship.ContainsCensoredWord("bigshitter"));
		Assert.False(Censorship.ContainsCensoredWord("Shepherd"));
	}
}
