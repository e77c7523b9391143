// The start: plays Unity's part (boot scene, scene registry, frame loop) and runs the commands that stand in for screen and touch.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class Host
{
	/// <summary>
	/// A fixed 30 frames per second: every Step advances game time by exactly this much.
	/// </summary>
	public const float Dt = 1f / 30f;
	const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

	// The boot scene "Start": the managers kept across loads under the root tagged "stable", then the login screen's own roots.
	public const string Stable = "Servers ABM ConnectionMaintenance PublisherInformation LocalAccount LocalInventory LocalQQHall LocalGuide LocalHandbook "
		+ "LocalRewards LocalMail LocalLadder LocalLvRewardMark LocalSkilltree LocalStatistics LocalQuests LocalContacts LocalCompany LocalPlatoon "
		+ "LocalPieceShop LocalFreeTank LocalActivity LocalAnnouncement LocalRechargeInfo LocalBattleHistory LocalPlayer LeaderboardManager AccountCache LocalLeaderboardScores UIEffect GameReport";
	public const string Boot = "Login VerifyAndLaunch LocalServers LoginStatus";

	// Every other scene the code loads: its root components, each on a placeholder root.
	public static readonly Dictionary<string, string> Scenes = new Dictionary<string, string> {
		{ "AsyncLevelLoader", "LevelLoader" },
		{ GameUtility.LobbyLevel, "LobbyFlow LobbyUserInterface AccountInfo LobbyDailyVictories LobbyStaffInterface LobbyTopBar LobbyOverhaul TankInfoTipRoot ChestItem ResourceBar Bokeh Queueing OnlineRewardInterface PlatoonListPanel" },
		{ "Game", "GameLoader GameFlow CameraController Reticle AbilityDisplay AbilityObtainableDisplay FloatDisplay Synchronizer Prekickoff GameCountdown GameHandles AnalogStick SpeedMeter LockOnControls WeaponControl HitFeedback HitIndicator KillFeed KillHeadsup HeadsUp DeadPlayerHandles Minimap PlayerArrow PlayerTag" }, { "PreGame", "Pregame" }, { "Endgame", "Endgame" },
		{ "Deathmatch", "Deathmatch DeathmatchUI" }, { "KingOfTheHill", "KingOfTheHill" }, { "TutorialControls", "TutorialControls" }, { "TutorialControlsEntrance", "TutorialControlsEntrance" }, { "TutorialRehearsalEntrance", "TutorialRehearsalEntrance" },
		{ "TutorialRehearsal", "TutorialRehearsal" }, { GameUtility.TutorialEndLevel, "TutorialCompleted" },
		{ "Skilltree", "SkilltreePanel" }, { "ShowRewards", "ShowRewards" }, { "Contacts", "ContactPanel" }, { "FirstCharge", "FirstChargePanel" },
		{ "Gift", "GiftPanel" }, { "StaffUpgrade", "StaffUpgradePanel" }, { "Welfare", "WelfarePanel" }, { "WPStore", "WPStorePanel" },
		{ "GameReport3", "ReportPanel3" }, { "StoreBuyChestSucceed", "StoreBuyChest" }, { "Warning", "Warning" }, { "LevelUpReward", "LevelUpRewardPanel" },
		{ "StaffTank", "StaffTankPanel" }, { "BattlePreparation", "BattlePreparation" }, { "Announcement", "Announcement" }, { "Store", "StorePanel" },
		{ "GuideChooseTank", "GuideChooseTank" }, { "VIP", "VIPPanel" }, { "VehicleDetails", "VehicleDetails" }, { "SevenDayQuest", "SevenDayQuestPanel" },
		{ "Settings", "GlobalSettings" }, { "ModeSelection", "ModeSelection" }, { "Daily", "DailyPanel" }, { "QueuePanel", "QueuePanel" },
		{ "Quest", "QuestPanel" }, { "DailyQuest", "DailyQuestPanel" }, { "Tank", "TankPanel" }, { "WPChestDisplay", "WPChestDisplayPanel" },
		{ "LoginRewards", "LoginRewardsPanel" }, { "Calendar", "CalendarPanel" }, { "CheckIn2", "CheckInPanel2" }, { "VehicleSwitch", "VehicleSwitch" },
		{ "LadderSettlement", "LadderSettlement" }, { "LadderSeasonBonus", "LadderSeasonBonusPanel" }, { "Mail", "MailPanel" }, { "ChestStaff", "ChestStaffPanel" },
		{ "SevenDayLogin", "SevenDayLoginPanel" }, { "BlueVIPBonus", "BlueVipBonusPanel" }, { "QQHallBonus", "QQHallBonusPanel" }, { "NumberInput", "NumberInput" },
		{ "InviteNotification", "InviteNotification" }, { "ChestDisplay", "ChestDisplay" }, { "Chat", "ChatPanel" }, { "Staff", "StaffPanel" },
		{ "Benefits", "Benefits" }, { "DevelopGuide", "DevelopGuidePanel" }, { "CurrencyShortage", "CurrencyShortage" }, { "CrewPanel", "CrewPanel" },
		{ "Company", "CompanyPanel" }, { "Ladder", "LadderPanel" }, { "HappyNewServer", "HappyNewServerPanel" },
		{ "NewEvent", "NewEventPanel" }, { "UserInfo", "UserInfoPanel" }, { "MyProfile", "MyProfilePanel" }, { "Rank", "RankPanel" },
	};

	public string Root, StatePath, PersistentPath, Publisher, CommandFile, ServerAddress, AssetFolder;
	public string Ip = "127.0.0.1";
	public int LoginPort, HttpPort;
	public GameServer.StandInServer Server;
	public TextWriter Out = Console.Out;
	public bool Quit, Touch = true;   // Touch: touch-screen controls (Defines.TouchControl), else keyboard and mouse
	public Action<GameServer.StandInServer> StartServer;   // edits the stand-in before it starts (tests)
	readonly Action mOnQuit;

	// Options: --state <file> --persistent <dir> --publisher <EPublisher> --commands <file> --server <ip:loginPort:httpPort> --assets <dir> --touch <true|false>;
	// a launcher's key=value (the QQ hall's ID, Key, PID, serverId) is left to Environment, which reads the command line
	public Host(params string[] args)
	{
		// The first element stands for the program name, so the arguments follow as on a real
		// command line and the launcher's key=value pairs can be read from it.
		Environment.CommandLine = new[] { "host" }.Concat(args).ToArray();
		Root = FindRoot();
		StatePath = GameServer.StandInServer.DefaultStatePath;
		// A fixed folder under the temp path, shared by every run that gives no --persistent.
		PersistentPath = Path.Combine(Path.GetTempPath(), "tank-host");
		for (int i = 0; i < args.Length; i += 2)
		{
			// A launcher's key=value argument takes no value: stepping back one makes the loop's
			// += 2 advance by one, so ["ID=5", "--touch", "false"] reads ID=5 at 0 and --touch at
			// 1.
			if (args[i].Contains("=")) { i--; continue; }
			string v = i + 1 < args.Length ? args[i + 1] : throw new ArgumentException("no value for " + args[i]);
			switch (args[i])
			{
				case "--state": StatePath = v; break;
				case "--persistent": PersistentPath = v; break;
				case "--publisher": Publisher = v; break;
				case "--commands": CommandFile = v; break;
				case "--server": ServerAddress = v; break;
				case "--assets": AssetFolder = v; break;
				case "--touch": Touch = bool.Parse(v); break;
				default: throw new ArgumentException("unknown option " + args[i]);
			}
		}
		// Kept in a field so Stop removes the same delegate it added; a later Host in this process
		// then cannot be quit through this one.
		mOnQuit = () => Quit = true;
	}

	static string FindRoot()
	{
		// Tried in this order: working directory, the program's folder, the default state file's
		// folder, each walked up to the file-system root.
		foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory, Path.GetDirectoryName(GameServer.StandInServer.DefaultStatePath) })
			for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				if (File.Exists(Path.Combine(d.FullName, "src", "Assembly-CSharp.csproj"))) return d.FullName;
		throw new DirectoryNotFoundException("repository root (with src/Assembly-CSharp.csproj) not found");
	}

	public void Start()
	{
		EngineLoop.Reset();
		LocalServers.ServerData.Select(null);   // a start has no server chosen yet (the choice is kept in PlayerPrefs)
		Application.streamingAssetsPath = Path.Combine(Root, "src", "Assets", "StreamingAssets");
		Directory.CreateDirectory(PersistentPath);
		Application.persistentDataPath = PersistentPath;
		Defines.TouchControl = Touch;
		// Case is ignored, so "qq" and "QQ" name the same publisher.
		if (Publisher != null) Defines.Publisher = (EPublisher)Enum.Parse(typeof(EPublisher), Publisher, true);
		NewProcess();
		if (ServerAddress == null)
		{
			GameServer.StandInServer.UseClock(() => Time.realtimeSinceStartup);   // one clock: the stand-in is ticked from the frame loop (Step)
			Server = new GameServer.StandInServer(StatePath);
			if (AssetFolder != null) Server.AssetFolder = Path.GetFullPath(AssetFolder);
			Server.State.loginPort = Server.State.forwardPort = Server.State.httpPort = 0;
			if (StartServer != null) StartServer(Server);
			Server.Start();
			LoginPort = Server.LoginPort;
			HttpPort = Server.HttpPort;
		}
		else
		{
			string[] p = ServerAddress.Split(':');
			// Expects exactly "ip:loginPort:httpPort".
			Ip = p[0]; LoginPort = int.Parse(p[1]); HttpPort = int.Parse(p[2]);
		}
		typeof(ABM).GetField("mServer", Any).SetValue(null, "http://" + Ip + ":" + HttpPort + "/AssetBundles/");
		EngineLoop.onException = e => Out.WriteLine("exception: " + Describe(e));
		Application.quitting += mOnQuit;
		((GameObject)Resources.Load("Templates/Common/NotificationPanel")).GetComponent<Notification>().exclusive = false;
		SceneManager.Register("Start", BuildStart);
		// All scenes are registered before the first load; each builder keeps its own list of
		// names.
		foreach (KeyValuePair<string, string> kv in Scenes) { string names = kv.Value; SceneManager.Register(kv.Key, () => Build(names, null)); }
		SceneManager.LoadScene("Start");
		// The pacing clock starts right before the first frame, so the time spent building Start
		// is not waited off.
		mReal.Restart();
		Step();
	}

	// The statics a new process starts with: a start in the same process (tests) begins as a new one would.
	static void NewProcess()
	{
		const BindingFlags S = BindingFlags.NonPublic | BindingFlags.Static;
		typeof(Tutorials).GetField("mCompleted", S).SetValue(null, false);
		typeof(GlobalSettings).GetField("mControlScheme", S).SetValue(null, -1);
		((System.Collections.IList)typeof(LobbyFlow).GetField("mQueuedEvents", S).GetValue(null)).Clear();
		foreach (FieldInfo f in new[] { typeof(Table).GetField("mList", S), typeof(ShowRewards).GetField("mTanks", S), typeof(ShowRewards).GetField("mExteriors", S), typeof(ShowRewards).GetField("mRewards", S) })
			((System.Collections.IList)f.GetValue(null)).Clear();   // tables registered, rewards waiting to be shown
		typeof(ShowRewards).GetField("mShowTanksAuto", S).SetValue(null, true);
		typeof(ShowRewards).GetField("mLoading", S).SetValue(null, false);
		// Empties the report queue a previous start in this process may have left.
		while (GameReport.Pop() != null) { }
		// Server time starts at now, game-server time at zero, as in a new process before any
		// reply arrives.
		global::Timer.SetServerSysTime(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
		global::Timer.SetGameServerTime(0);
	}

	public void Stop()
	{
		// Without this, quitting under a later Host would also set this one's Quit.
		Application.quitting -= mOnQuit;
		EngineLoop.Reset();
		EngineLoop.onException = null;
		if (Server != null) Server.Stop();
	}

	void BuildStart()
	{
		GameObject stable = Placeholder.CreateObject("Stable");
		stable.tag = "stable";
		// Kept across scene loads: every manager built under it in BuildStart lives as long as the
		// process.
		Object.DontDestroyOnLoad(stable);
		Build(Stable, stable.transform);
		// the toast prefab's message template holds its label as child 0 (Popup.Add)
		Placeholder.CreateObject("label").transform.SetParent(((GameObject)Resources.Load("Templates/Common/UI/PopupRoot")).GetComponent<Popup>().messageTemplate.transform, false);
		Servers.Login.mIP = Ip;
		Servers.Login.mPort = LoginPort;
		Build(Boot, null);
	}

	void Build(string names, Transform parent)
	{
		foreach (string n in names.Split(' '))
		{
			Type t = FindType(n);
			if (t == null) { Out.WriteLine("scene build: no class " + n); continue; }
			// Special builders come first. Popups is padded with spaces so only whole names match:
			// "Chat" does not match " ChatPanel ".
			Component c = t == typeof(VehicleSwitch) ? VehicleSwitchScene(t, n) : t == typeof(PlayerTag) ? OwnTag(n) : t == typeof(VIPPanel) ? Named(t, n, VipTree) : Popups.Contains(" " + n + " ") ? Popup(t, n) : Placeholder.Create(t, n);
			// Only the stable managers get a parent; every other root stays at the top of its
			// scene.
			if (parent != null) c.transform.SetParent(parent, false);
			if (c is LocalServers) Set(c, "url", Ip + ":" + HttpPort);
			else if (c is Login) { Login l = (Login)c; l.serverListRoot.GetComponent<LoginServerList>(); l.splashScreen = Kids<UISprite>(l, 2).Select(s => s.gameObject).ToArray(); l.splashPause = new[] { 1f, 1f }; l.buttonEnterGame.transform.SetParent(l.userInterFace.transform, false); l.buttonEnterGame.onClick.Add(new EventDelegate(l.OnBtnEnterGameClick)); }   // two splash screens, the last stays behind the login; the enter button in the login interface
			else if (c is VerifyAndLaunch) { GameObject q = ((VerifyAndLaunch)c).mQuickSDKHandle; q.SetActive(false); q.AddComponent<QuickSDKHandler>(); q.transform.SetParent(GameObject.FindGameObjectWithTag("stable").transform, false); }   // the SDK's listener outlives the boot scene
			else if (c is LobbyFlow) Placeholder.CreateObject("LobbyCamera").transform.SetParent(c.transform, false);
			else if (c is ModeSelection) foreach (UIButton2 b in ((ModeSelection)c).modeButtons = Kids<UIButton2>(c, 4)) b.onClick.Add(new EventDelegate(((ModeSelection)c).OnButtonMode));
			else if (c is Synchronizer) { Object.DestroyImmediate(((Synchronizer)c).gameLoader.gameObject); ((Synchronizer)c).gameLoader = Object.FindObjectOfType<GameLoader>(); }
			else if (c is GameLoader)
			{
				TagParts(((GameLoader)c).PlayerTagTemplate = Placeholder.Prefab("PlayerTagTemplate"));   // a prefab: its PlayerTag and HP meter only live in the copies
				// Vehicle prefabs stay loaded across starts in one process. One that already has
				// the rig is skipped, so it never gets a second one.
				foreach (AppearanceTable.Data a in AppearanceTable.GetAll().Values) { GameObject m = ABM.Load<GameObject>("vehicles/" + a.mPrototype, "Imported"); if (m && !m.transform.Find("Dummy_Animation_Tank")) Grow(m.transform, VehicleRig, 0); }
			}
			else if (c is AnalogStick) ((AnalogStick)c).inputLimit = Vector2.one;
			else if (c is GameHandles) foreach (int s in new[] { 1, 2, 3, 100 }) { GameObject g = Placeholder.CreateObject("AbilityControl" + s); g.SetActive(false); AbilityControl a = g.AddComponent<AbilityControl>(); Placeholder.Fill(a); a.slot = s; g.transform.SetParent(c.transform, false); g.SetActive(true); }   // the HUD's ability buttons
			else if (c is Minimap) ((Minimap)c).pixelSize = 100;
			else if (c is KillFeed) Kids<UILabel>(((KillFeed)c).entryTemplate.transform, 2);
			else if (c is HeadsUp) ((HeadsUp)c).label.transform.SetParent(((HeadsUp)c).root.transform, false);   // the notice's label, hidden with its root
			else if (c is DeadPlayerHandles) { DeadPlayerHandles d = (DeadPlayerHandles)c; d.countdown.transform.SetParent(d.countdownRoot, false); d.countdownRoot.SetParent(d.root.transform, false); d.ko.transform.SetParent(d.root.transform, false); }   // the countdown and KO, hidden with their roots
			else if (c is FloatDisplay)   // the damage number: five digits from an atlas of digit sprites
			{
				TexturedNumber d = ((FloatDisplay)c).template.GetComponent<TexturedNumber>();
				UIAtlas a = c.gameObject.AddComponent<UIAtlas>();
				a.spriteList = "0 1 2 3 4 5 6 7 8 9 negative".Split(' ').Select(s => new UISpriteData { name = s, width = 24, height = 32 }).ToList();
				foreach (UISprite s in d.digits = Kids<UISprite>(d, 5)) s.atlas = a;
			}
			else if (c is KingOfTheHill) { KingOfTheHill k = (KingOfTheHill)c; k.captureCircles = Kids<UISprite>(k.captureGrid, 3); k.captureRings = Kids<UISprite>(k, 3); }
			else if (c is ReportPanel3)
			{
				ReportPanel3 r = (ReportPanel3)c;
				RP3Personal p = r.pHornorPanel.pPersonalContainer;
				RP3TeamMember m = r.pHornorPanel.pTeamMemberContainer;
				r.pBattleResultTitle = Kids<UILabel>(r, 3);
				for (int i = 0; i < 3; i++) r.pBattleResultTitle[i].text = Localization2.Get("userinfo_" + new[] { "win", "lose", "draw" }[i]);
				p.pAttributeValues = Kids<UILabel>(p, 8); p.pMedalSprites = Kids<UISprite>(p, 4); p.pGoldMedalHighlights = Kids<UISprite>(p, 4);
				m.pPlayerNames = Kids<UILabel>(m, 4); m.pAttributeValues = Kids<UILabel>(m, 4); m.pMedalSprites = Kids<UISprite>(m, 4); m.pFriendBtns = Kids<UIButton2>(m, 4);
				m.pHeadIcons = Kids<UIButton2>(m, 4).Select(b => b.gameObject).ToArray();
				r.pRewardPanel2.pItem = Prefab<RP3RewardItem>();
			}
			else if (c is CameraController)   // behind the tank as CameraConfig's defaults place it; the aiming on the camera
			{
				CameraController k = (CameraController)c;
				c.gameObject.tag = "MainCamera"; c.gameObject.AddComponent<Camera>(); k.enabled = true;
				k.CameraDistance = -21; k.CameraElevation = 4; k.YawCoeff = k.PitchCoeff = 1; k.ManualSpring = 10;
				GamePrefabs(c.gameObject.AddComponent<AimingController>());
			}
			else if (c is LobbyStaffInterface)
				foreach (LobbyStaffSlot s in ((LobbyStaffInterface)c).staffs) { s.border.spriteName = "lobby1_crew_border_0"; s.frame.spriteName = "lobby1_crew_frame_0"; s.arrow.spriteName = "lobby1_crew_arrow_0"; }
			else if (c is StorePanel) StoreScene((StorePanel)c);
			else if (c is VIPPanel)
				foreach (string p in new[] { "normal", "Month" }) { UIToggle g = c.transform.Find("root/leftPanel/" + p + "/toggle").GetComponent<UIToggle>(); g.group = 1; g.startsActive = p == "normal"; }
			else if (c is CrewPanel)
			{
				CrewPanel p = (CrewPanel)c;
				p.AbilitysTexts = Kids<UILabel>(p, 2);
				p.CrewInTeamRoot.memberList = Kids<CrewTeamMember>(p.CrewInTeamRoot, 4);
				foreach (CrewTeamMember m in p.CrewInTeamRoot.memberList) m.crewSkillTexts = Kids<UILabel>(m, 2);
				p.CrewTipMemberRoot.Members = Kids<CrewTipMember>(p.CrewTipMemberRoot, 4);
				p.crewEvolveRoot.CrewEvolveItems = Kids<CrewEvolveItem>(p.crewEvolveRoot, 4);
				p.crewRecruitPanel.gameObject.SetActive(false);
				p.CrewItemsRoot.prefab = Template(p.CrewItemsRoot.prefab); p.crewItemsForUpgrade.prefab = Template(p.crewItemsForUpgrade.prefab); p.crewRecruitPanel.prefab = Template(p.crewRecruitPanel.prefab);
			}
			else if (c is GlobalSettings) SettingsScene((GlobalSettings)c);
			else if (c is ResourceBar) { ResourceBar r = (ResourceBar)c; foreach (RollingNumber x in new[] { r.gold, r.diamond, r.ticket, r.wpticket }) x.maxDuration = 0.5f; }
			else if (c is LocalGuide) { Set(c, "mEnableGuide", true); Set(c, "mGuidePanelTemplate", Typed<GuidePanel>()); Set(c, "mDuringGuide", false); }   // static: a new process starts outside any guide
			else if (c is LocalHandbook) { Set(c, "mEnableHandbook", true); Set(c, "mHandbookPanelTemplate", Typed<HandbookPanel>()); Set(c, "mDuringHandbook", false); }
			else if (c is CurrencyShortage) { CurrencyShortage s = (CurrencyShortage)c; s.pDiamond.AddComponent<DiamondNotEnough>(); s.pGold.AddComponent<GoldNotEnough>(); s.pTicket.AddComponent<TankPointNotEnough>(); }
			else if (c is DevelopGuidePanel || c is HappyNewServerPanel || c is SevenDayQuestPanel || c is SevenDayLoginPanel || c is CheckInPanel2 || c is DailyQuestPanel) RewardScene(c);
			else if (c is OnlineRewardInterface) c.gameObject.AddComponent<UIWidget>();
			else if (c is PlatoonListPanel) c.gameObject.SetActive(false);
			else if (c is ChatPanel) ((ChatPanel)c).hidderRoot.gameObject.AddComponent<UIHider>().onShow.Add(new EventDelegate(((ChatPanel)c).OnShow));   // shown again (e.g. by a platoon room): the panel sets itself up anew
			else if (c is BattlePreparation) ((BattlePreparation)c).slots = Kids<BattlePreparationItem>(c, 3);
			else if (c is CompanyPanel)
			{
				CompanyMemberItem.SetTemplate(Placeholder.Prefab("CompanyMemberItem")); CompanyRequestItem.SetTemplate(Placeholder.Prefab("CompanyRequestItem"));
				Component a = (Component)Get(Get(c, "pageEntrance"), "avatarPanel");
				Set(a, "mAvatars", Kids<CompanyAvatarItem>(a, 6));
			}
			else if (c is DailyPanel) ((DailyPanel)c).wheel.panelTemplate = Prefab<DailyItem>();
			else if (c is NumberInput) ((NumberInput)c).items = Kids<NumberInputItem>(c, 10);
			else if (c is ContactPanel) { ContactItem i = Placeholder.Prefab("ContactItem").GetComponent<ContactItem>(); i.statusLabelColors = StatusColors; ((ContactPanel)c).itemTemplate = i.gameObject; }
			else if (c is TankPanel) TankScene((TankPanel)c);
			else if (c is StaffUpgradePanel) ((StaffUpgradePanel)c).tabs = Kids<TankTab>(c, 5);
			else if (c is ChestDisplay) ((ChestDisplay)c).items = Kids<ChestDisPlayItem>(c, Defines.ChestKinds.Length);
			else if (c is LadderPanel) LadderScene((LadderPanel)c);
			else if (c is LadderSettlement) Stars(((LadderSettlement)c).rankIcon);
			// Runs for every component built, in any scene, so a staff card anywhere in a prefab
			// is set up.
			foreach (StaffInformation i in c.GetComponentsInChildren<StaffInformation>(true))   // the staff card: rating sprite, content under its root
			{
				i.rating.spriteName = "tank_rating_0";
				i.skillItemTemplate = Placeholder.Prefab("StaffPreviewItem");
				foreach (Component x in new Component[] { i.skillIcon, i.skillName, i.skillDesc }) x.transform.SetParent(i.skillRoot, false);
				foreach (Component x in new Component[] { i.icon, i.staffName, i.level, i.rating, i.slotName, i.slotIcon, i.skillRoot }.Concat(i.randomAngmentNames).Concat(i.randomAngments)) x.transform.SetParent(i.root, false);
			}
			foreach (StaffShow i in c.GetComponentsInChildren<StaffShow>(true)) i.rating.spriteName = "tank_rating_0";
			// These three fade with the lobby's top bar when a panel opens over it.
			if (c is AccountInfo || c is ResourceBar || c is LobbyDailyVictories)   // the lobby's top bar, faded out behind panels
			{ c.gameObject.AddComponent<UIPanel>(); UIHider h = c.gameObject.AddComponent<UIHider>(); h.layer = UIHider.Layer.TopBar; h.style = UIHider.Style.Alpha; h.maxAlpha = 1f; }
		}
	}

	// A contact's status label colour, by UserStatus.
	static readonly Color32[] StatusColors = { new Color32(123, 131, 138, 255), new Color32(42, 189, 77, 255), new Color32(92, 164, 204, 255), new Color32(213, 39, 40, 255) };

	// The settings prefab's language buttons and control-scheme entries, wired to their handlers.
	static void SettingsScene(GlobalSettings g)
	{
		string[] l = { "English", "Chinese", "Russian" };
		g.languages = new GlobalSettings.LanguageGroup[l.Length]; g.controlSchemes = new GlobalSettings.CheckEntry[(int)AnalogStick.Scheme.Count];
		Placeholder.Fill(g);
		for (int i = 0; i < l.Length; i++) { g.languages[i].language = g.languages[i].button.name = l[i]; EventDelegate.Add(g.languages[i].button.onClick, g.OnButtonLanguage); }
		for (int i = 0; i < g.controlSchemes.Length; i++) { g.controlSchemes[i].button.name = ((AnalogStick.Scheme)i).ToString(); EventDelegate.Add(g.controlSchemes[i].button.onClick, g.OnButtonControlScheme); }
	}

	// The ladder prefab: its pages (entrance, the manual on the rule panel), the bonus page's rows, the leaderboard's item, the badge's star rows.
	static void LadderScene(LadderPanel p)
	{
		Off<LadderEntrancePage>(p, "EntrancePage").gameObject.SetActive(true);
		foreach (Transform x in new[] { p.rulePanel, p.bonusPage, p.rankPage.transform }) x.gameObject.SetActive(false);
		p.rulePanel.gameObject.AddComponent<LadderManualPage>();
		LadderRankBonusPage b = p.bonusPage.gameObject.AddComponent<LadderRankBonusPage>();
		b.levelBonus = Kids<LadderRankBonusItem>(b, 7); b.rankBonus = Kids<LadderRankBonusItem>(b, 6);
		LadderRankPage r = p.rankPage;
		r.template = Prefab<LadderRankItem>();
		Object.DestroyImmediate(r.localRankItem.gameObject);
		// The live local rank item is replaced by one built as a child of the rank page.
		r.localRankItem = Kids<LadderRankItem>(r, 1)[0];
		Stars(p.rankIcon);
		LadderPage.AddPages(p.GetComponentsInChildren<LadderPage>(true));
	}

	// A rank badge's star rows (3, 4, 5 stars, the top star), each under a row object that SetStar shows or hides.
	static void Stars(LadderRankIcon r)
	{
		foreach (UISprite[] row in new[] { r.Star3, r.Star4, r.Star5, new[] { r.StarTop } })
		{
			// The row's object is named after its length: the top star's one-sprite row sits under
			// "stars1".
			Transform g = Off<Transform>(r, "stars" + row.Length);
			g.gameObject.SetActive(true);
			foreach (UISprite s in row) s.transform.SetParent(g, false);
		}
	}

	// The store's tabs (Merchandise order), each with the rows its prefab holds.
	static void StoreScene(StorePanel s)
	{
		StoreFeatured f = Off<StoreFeatured>(s, "Featured"); StoreSlot r = Off<StoreSlot>(s, "Slot"); StoreDiamond d = Off<StoreDiamond>(s, "Diamond");
		s.panels = new[] { f.transform, r.transform, Off<Transform>(s, "Chest"), Off<Transform>(s, "Ticket"), d.transform };
		f.pHotSelling.pSellingItems = Kids<StoreHotSellingItem>(f.pHotSelling, 3);
		f.pHotSelling.pShowReward.pTemplate = Placeholder.Prefab("RewardItem").GetComponent<RewardItem>().gameObject;
		r.pSlotContainer.pSlotItems = Kids<StoreSlotItem>(r.pSlotContainer, 8);
		StoreDiamondItem[] items = Kids<StoreDiamondItem>(d.pGrid, StoreDiamond.DiamondPurchaseAmount.Length);
		for (int i = 2; i < items.Length; i++) items[i].leftDay = null;
	}

	static T Off<T>(Component p, string name) where T : Component
	{
		// Left inactive, so a page built this way starts hidden unless the caller shows it.
		GameObject g = Placeholder.CreateObject(name);
		g.transform.SetParent(p.transform, false);
		g.SetActive(false);
		return g.GetComponent<T>();
	}

	// VIPPanel finds its children by name: "a(b c)" is a with children b and c.
	const string VipTree = "root(title btnClose leftPanel(normal(toggle label) Month(toggle label expireTime)) NormalPanel(rank exp(val) expTips btnRecharge(Label) btnPrev btnNext "
		+ "label_reward rewards(reward1(icon count) reward2(icon count) reward3(icon count) reward4(icon count)) label_bonus bonus btnTips) monthPanel(title bonus price btnBuy(text)) "
		+ "RulePanel(btnClose title rule Subtitle points(lv1 lv2 lv3 lv4 lv5 lv6 lv7 lv8 lv9 lv10))) mask";

	// The vehicle prefab's rig that Tank looks up by name.
	const string VehicleRig = "Dummy_Animation_Tank(Dummy_Control_Hull_0(Dummy_Animation_Hull(Dummy_Control_Hull_1(Dummy_Control_Engine Dummy_Control_Turret(Dummy_Control_Gun(Dummy_Animation_Gun(Dummy_Control_Muzzle)))))) Dummy_Control_Track_0 Dummy_Control_Track_1)";

	// VehicleSwitch's Awake takes an item per deployable vehicle from its class's root and the teammates' items from the grid.
	static Component VehicleSwitchScene(Type t, string name)
	{
		GameObject g = Placeholder.CreateObject(name);
		// Built inactive so Awake, which runs on activation, finds the class roots and grid
		// already filled.
		g.SetActive(false);
		VehicleSwitch v = (VehicleSwitch)g.GetComponent(t);
		Transform[] roots = { v.classRoot0, v.classRoot1, v.classRoot2, v.classRoot3 };
		// An index into the four class roots, so each deployable's class must be 0 to 3.
		foreach (TankTable.Data d in TankTable.deployables) Placeholder.Create(typeof(LoadoutVehicleItem), "item" + d.mKind).transform.SetParent(roots[(int)d.mClass], false);
		for (int i = 0; i < 5; i++) Placeholder.Create(typeof(LoadoutVehicleItem), "mate" + i).transform.SetParent(v.teammateGrid.transform, false);
		g.SetActive(true);
		return v;
	}

	// A player tag's parts: its widget, an ailment icon's parts (found by name), the HP meter (finds the tag from itself up).
	static void TagParts(GameObject tag)
	{
		tag.AddComponent<UIWidget>();
		Grow(tag.GetComponent<PlayerTag>().ailmentIconTemplate.transform, "Icon Countdown Progress", 0);
		GameObject hp = new GameObject("hpMeter");
		hp.transform.SetParent(tag.transform, false);
		Placeholder.Fill(hp.AddComponent<HitPointMeter>());
	}

	// The HUD's own tag: local before its Awake (it follows Player.controlled), in place rather than over the tank,
	// among the handles always shown (GameHandlesState.Own): hidden from the Game scene's start, shown from the kick-off on.
	static Component OwnTag(string name)
	{
		GameObject g = Placeholder.CreateObject(name);
		// Inactive until local, dynamic and the depth are set, so Awake already sees them.
		g.SetActive(false);
		PlayerTag p = g.GetComponent<PlayerTag>();
		p.local = true; p.dynamic = false;
		TagParts(g);
		g.GetComponent<GameHandles>().depth = GameHandlesState.Own;
		g.SetActive(true);
		return p;
	}

	static Component Named(Type t, string name, string tree)
	{
		GameObject g = Placeholder.CreateObject(name);
		// The named children exist before Awake runs on activation, so lookups by name find them.
		g.SetActive(false);
		Grow(g.transform, tree, 0);
		Component c = g.GetComponent(t);
		g.SetActive(true);
		return c;
	}

	/// <summary>
	/// Parses a tree such as "a(b c) d" into children of p: a and d under p, b and c under a.
	/// Returns the index of the ')' that closes this level (or s.Length), which the caller's i++
	/// then steps past. A '(' gives its children to the name just before it.
	/// </summary>
	static int Grow(Transform p, string s, int i)
	{
		for (Transform last = null; i < s.Length && s[i] != ')'; i++)
			if (s[i] == '(') i = Grow(last, s, i + 1);
			else if (s[i] != ' ')
			{
				int j = s.IndexOfAny(" ()".ToCharArray(), i);
				if (j < 0) j = s.Length;
				last = Placeholder.CreateObject(s.Substring(i, j - i)).transform;
				last.SetParent(p, false);
				// A name ends at a space or parenthesis; landing one short lets the loop's i++
				// reach that delimiter, so a '(' right after a name is seen.
				i = j - 1;
			}
		return i;
	}

	// The garage prefab: slot sprites, the class tabs, the reward card nested too deep, prices and trial card under their roots.
	static void TankScene(TankPanel p)
	{
		foreach (StaffSlot s in p.staffs) { s.frame.spriteName = "lobby1_crew_border_0"; s.front.spriteName = "lobby1_crew_frame_0"; EventDelegate.Add(s.GetComponent<UIButton>().onClick, s.OnClicked); }
		p.tankTabs = Kids<TankTab>(p, (int)FilterOrder.Count);
		MasterySegmentRewardUI r = p.MasteryRoot.masterySegmentRewardUI;
		r.rewardItem = Kids<RewardItem>(r, 1)[0];
		// Parallel arrays: l[i] goes under to[i], so both must keep the same length and order.
		Transform[] to = { p.getByGold, p.getByGold, p.getByDiamond, p.getByTicket, p.trialRoot, p.trialRoot, p.getTankRoot, p.getTankRoot, p.getTankRoot };
		Component[] l = { p.costGold, p.purchaseLabel, p.costDiamond, p.costTicket, p.trialCardCount, p.trialCardTip, p.getByGold, p.getByDiamond, p.getByTicket };
		for (int i = 0; i < l.Length; i++) l[i].transform.SetParent(to[i], false);
	}

	// The game's prefabs: the reticles Player.SetupReticle instantiates (a Reticle with its crosshair and magazine pips on the camera's aiming), the scoreboard's rows (five parts).
	static void GamePrefabs(AimingController a)
	{
		Scoreboard b = ((GameObject)Resources.Load("Templates/Game/Scoreboard")).GetComponent<Scoreboard>();
		// Rows already grown by an earlier start in this process are left as they are.
		foreach (GameObject e in new[] { b.entryTemplateL, b.entryTemplateR }) if (e.transform.childCount == 0) Grow(e.transform, "vip name vehicle kills mastery", 0);
		foreach (string n in "Default WithCharge ParticleCannon Flamethrower MachineGun".Split(' '))
		{
			Reticle r = ((GameObject)Resources.Load("Templates/Game/Reticles/" + n)).GetComponent<Reticle>();
			// An AimSupport added by an earlier start is reused rather than stacked.
			AimSupport s = r.aimSupport.GetComponents<AimSupport>().FirstOrDefault() ?? r.aimSupport.AddComponent<AimSupport>();
			s.Aiming = a;
			Placeholder.Fill(s);
			r.crosshair.GetComponent<Crosshair>();
		}
	}

	// Popups their prefabs mark non-exclusive: they open over the panel that called them.
	const string Popups = " CurrencyShortage ShowRewards VehicleDetails ChestStaffPanel ChatPanel WPChestDisplayPanel LevelUpRewardPanel ";
	static Component Popup(Type t, string n)
	{
		GameObject g = Placeholder.CreateObject(n);
		// exclusive is cleared before activation, so the panel's Awake and OnEnable see it as
		// non-exclusive.
		g.SetActive(false);
		UISystem s = (UISystem)g.GetComponent(t);
		s.exclusive = false;
		g.SetActive(true);
		return s;
	}

	// The reward panels' prefab parts: pages, tab rows (two sprites, a label, a badge anchor), day cards, chests.
	static void RewardScene(Component c)
	{
		if (c is DevelopGuidePanel)
		{
			DevelopGuidePanel d = (DevelopGuidePanel)c;
			Transform q = Off<DevelopGuideQuest>(d, "QuestReward").transform;
			LvUpContainer l = Off<LvUpContainer>(d, "LvUp");
			l.pItem = Prefab<LvUpItem>();
			d.panels = new[] { l.transform, q };
			q.GetComponent<DevelopGuideQuest>().itemTemplate = Prefab<DevelopQuestItem>();
			Kids<ActivityChestItem>(q.GetComponent<ActivityChest>().pChestGrid, 5);
			Tabs(d.tabsGrid, 2, d.OnClickTab);
		}
		else if (c is HappyNewServerPanel)
		{
			HappyNewServerPanel h = (HappyNewServerPanel)c;
			h.scrollviews = Kids<UIScrollView>(h, 3);
			h.panels = h.scrollviews.Select(v => v.transform).ToArray();
			h.grids = h.scrollviews.Select(v => Kids<UIGrid>(v, 1)[0]).ToArray();
			Tabs(h.tabsGrid, 3, h.OnClickTab);
		}
		else if (c is SevenDayQuestPanel)
		{
			SDQDays s = ((SevenDayQuestPanel)c).pAllDayQuests.pDays;
			((SevenDayQuestPanel)c).pAllDayQuests.pQuests.itemTemplate = Prefab<SDQQuestItem>();
			foreach (SDQDayItem i in Kids<SDQDayItem>(s.pGrid, 7)) i.GetComponent<UIButton2>().onClick.Add(new EventDelegate(s.OnButtonDaysClicked));
		}
		else if (c is SevenDayLoginPanel)
			foreach (UIWidget w in Kids<UIWidget>(((SevenDayLoginPanel)c).pRewardContainers, 6)) Kids<SevenDayRewardItem>(w, 7);
		else if (c is CheckInPanel2)
		{
			CheckInPanel2 p = (CheckInPanel2)c;
			p.pDailyContainer.pItem = Prefab<CIDailyItem>();
			p.pAccumulativeContainer.pItem = Prefab<CIAccumulatItem>();
		}
		else if (c is DailyQuestPanel) ((DailyQuestPanel)c).itemTemplate = Prefab<DailyQuestItem1>();
	}

	// The guide prefabs: the typewriter sits on the words label.
	static GameObject Typed<T>() where T : Component { T p = Prefab<T>().GetComponent<T>(); Set(p, "mTypeWriteEffect", ((Component)Get(p, "mWords")).gameObject.AddComponent<TypewriterEffect>()); return p.gameObject; }

	// A list item's prefab, its own parts filled (a template deep in a placeholder would be cut off).
	static GameObject Prefab<T>() where T : Component { return Placeholder.Prefab(typeof(T).Name).GetComponent<T>().gameObject; }

	// A template field that the placeholder filled with a live child: the prefab asset instead, so the template itself never runs.
	static T Template<T>(T live) where T : Component { Object.DestroyImmediate(live.gameObject); return Prefab<T>().GetComponent<T>(); }

	static void Tabs(UIGrid g, int n, EventDelegate.Callback click)
	{
		foreach (UIButton2 b in Kids<UIButton2>(g, n)) { Kids<UISprite>(b, 2); Kids<UILabel>(b, 1); Kids<UIWidget>(b, 1); b.onClick.Add(new EventDelegate(click)); }
	}

	// n placeholder children holding T, for a serialized array the prefab fills with n elements.
	static T[] Kids<T>(Component c, int n) where T : Component
	{
		// Children are named by type and index: UILabel0, UILabel1, and so on.
		T[] a = new T[n];
		for (int i = 0; i < n; i++) { a[i] = (T)Placeholder.Create(typeof(T), typeof(T).Name + i); a[i].transform.SetParent(c.transform, false); }
		return a;
	}

	// One frame; the stand-in in this process ticks on the same clock, one run elsewhere (--server) keeps real time: frames are paced to it.
	public void Step()
	{
		Settle();
		EngineLoop.Step(Dt);
		if (Server != null) Server.Tick();
		Thread.Sleep(Server != null ? 1 : Math.Max(1, (int)((Time.realtimeSinceStartup - mReal.Elapsed.TotalSeconds) * 1000)));
	}
	readonly System.Diagnostics.Stopwatch mReal = new System.Diagnostics.Stopwatch();

	// A reply on this machine takes less than a frame: before each frame the stand-in has handled what the client sent
	// and the client's connections hold nothing unread, however busy the machine (at most a second of waiting).
	void Settle()
	{
		if (Server == null) return;
		System.Diagnostics.Stopwatch w = System.Diagnostics.Stopwatch.StartNew();
		while (w.ElapsedMilliseconds < 1000 && !(Server.Idle && new[] { Servers.Login, Servers.Forward }.All(Drained))) Thread.Sleep(0);
	}
	static readonly FieldInfo sProxy = typeof(ServerProxyManager).GetField("mProxy", Any);
	static bool Drained(ServerProxyManager m)
	{
		System.Net.Sockets.Socket s = m == null ? null : ((NetPeer)sProxy.GetValue(m)).GetSocket();
		// A connection not yet made (null manager or socket) or already closed holds nothing to
		// read, so it counts as drained.
		try { return s == null || s.Available == 0; } catch (ObjectDisposedException) { return true; }
	}

	/// <summary>
	/// Whole frames, rounded up: 0.05 s is 1.5 frames, so 2. A quit ends the wait early.
	/// </summary>
	public void Wait(float seconds) { for (int i = 0, n = Mathf.CeilToInt(seconds / Dt); i < n && !Quit; i++) Step(); }

	public void Run(TextReader input)
	{
		string line;
		while (!Quit && (line = input.ReadLine()) != null)
			if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#")) Out.WriteLine(Execute(line));
	}

	// One command; returns what it did, or an error line.
	public string Execute(string line)
	{
		string[] a = Split(line);
		if (a.Length == 0) return "";
		// The raw text after the command word, spaces and quotes kept, for commands that take free
		// text.
		string rest = a.Length > 1 ? line.Trim().Substring(a[0].Length).Trim() : "";
		try
		{
			switch (a[0])
			{
				case "call": return Call(a.Skip(1).ToArray());
				case "server":   // a public method of the running stand-in, under its lock as its own handlers run
					if (Server == null) throw new ArgumentException("the stand-in runs elsewhere (--server)");
					lock (Server.Lock) return "server " + a[1] + Invoke(typeof(GameServer.StandInServer), a[1], a.Skip(2).ToArray(), BindingFlags.Public | BindingFlags.Instance, m => Server);
				case "click":
				{
					GameObject go = Target(a[1]);
					UICamera.Click(go);
					return "clicked " + PathOf(go.transform);
				}
				case "type":
				{
					// Everything after the target is typed as it stands: "type Login.name hello
					// world" sets "hello world".
					string text = rest.Substring(a[1].Length).Trim();
					GameObject go = Target(a[1]);
					UIInput input = go.GetComponent<UIInput>();
					input.value = text;
					return a[1] + " = \"" + input.value + "\"";
				}
				case "axis": Input.SetAxis(a[1], float.Parse(a[2], CultureInfo.InvariantCulture)); return "axis " + a[1] + " = " + a[2];
				case "key": Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true), a[2] == "down"); return "key " + a[1] + " " + a[2];
				case "wait": Wait(float.Parse(a[1], CultureInfo.InvariantCulture)); return "waited " + a[1] + " s, time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + ", scene " + SceneManager.GetActiveScene().name + (Quit ? ", application quit" : "");
				case "show": return Show(a.Length > 1 ? a[1] : null);
				case "quit": Quit = true; return "quit";
				default: return "error: unknown command '" + a[0] + "' (call, server, click, type, axis, key, wait, show, quit)";
			}
		}
		catch (Exception e)
		{
			// Reflection wraps the callee's exception; the inner one is the one worth reporting.
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			// An argument index past the split line surfaces as IndexOutOfRange, reported as a
			// missing argument.
			return "error: " + (e is IndexOutOfRangeException ? "missing argument" : e is ArgumentException ? e.Message : Describe(e));
		}
	}

	string Call(string[] a)
	{
		string name;
		Type t = ClassOf(a[0], out name);
		// Static methods run with no target; instance ones run on the live component the spec
		// picks, "#n" included.
		return "called " + a[0] + Invoke(t, name, a.Skip(1).ToArray(), Any, m => m.IsStatic ? null : Live(t, a[0]));
	}

	// The method of t (or a base) of that name that takes the arguments, called on the target; " -> result" if it has one.
	static string Invoke(Type t, string name, string[] a, BindingFlags flags, Func<MethodInfo, object> target)
	{
		object[] args = null;
		MethodInfo m = null;
		// Base types are searched only when no method of that name fits in a derived one.
		for (Type x = t; x != null && m == null; x = x.BaseType)
			foreach (MethodInfo c in x.GetMethods(flags | BindingFlags.DeclaredOnly))
			{
				ParameterInfo[] ps = c.GetParameters();
				// A method fits if the arguments cover all its required parameters and no more
				// than all of them; missing optional ones take their defaults.
				if (c.Name != name || c.IsGenericMethodDefinition || ps.Length < a.Length || ps.Count(p => !p.IsOptional) > a.Length) continue;
				// An argument that fails to parse drops this overload and tries the next, so "f 3"
				// picks f(int) over f(SomeEnum) by parsing alone.
				try { args = ps.Select((p, i) => i < a.Length ? Parse(a[i], p.ParameterType) : p.DefaultValue).ToArray(); m = c; break; }
				catch (Exception) { }
			}
		if (m == null) throw new ArgumentException("no method " + t.Name + "." + name + " taking (" + string.Join(", ", a) + ")");
		object r = m.Invoke(target(m), args);
		// A method that returns null still reports " -> null", telling it apart from a void one.
		return m.ReturnType != typeof(void) ? " -> " + (r ?? "null") : "";
	}

	/// <summary>
	/// Only the first stack frame is kept, so each error stays on one line.
	/// </summary>
	static string Describe(Exception e) { return e.GetType().Name + ": " + e.Message + " " + (e.StackTrace ?? "").Split('\n')[0].Trim(); }

	static object Parse(string s, Type t)
	{
		if (t == typeof(string)) return s;
		// A string parameter keeps the word "null" as text, since the string case comes first;
		// other reference types get null.
		if (s == "null" && !t.IsValueType) return null;
		if (t.IsEnum) return Enum.Parse(t, s, true);
		if (t == typeof(bool)) return bool.Parse(s);
		return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
	}

	// "<Class>.<field>" of the live component, or a GameObject path "/a/b".
	GameObject Target(string spec)
	{
		// GameObject.Find sees only active objects.
		if (spec.Contains('/')) return GameObject.Find(spec) ?? throw new ArgumentException("no active object " + spec);
		string name;
		object v = Get(Live(ClassOf(spec, out name), spec), name);
		GameObject go = v is GameObject ? (GameObject)v : v is Component ? ((Component)v).gameObject : null;
		return go ?? throw new ArgumentException(spec + " holds no object");
	}

	static Type ClassOf(string spec, out string member)
	{
		int dot = spec.LastIndexOf('.');
		// Rejects a spec with no dot or only a leading one, such as "Login" or ".field".
		if (dot <= 0) throw new ArgumentException("expected <Class>.<member>, got " + spec);
		member = spec.Substring(dot + 1);
		// The "#n" instance index is not part of the class name.
		return FindType(spec.Substring(0, dot).Split('#')[0]) ?? throw new ArgumentException("no class " + spec.Substring(0, dot));
	}

	// "<Class>#<n>.<member>": the n-th live one (0-based, in creation order), e.g. of several list items.
	static Component Live(Type t, string spec = "") { int n = spec.Contains('#') ? int.Parse(spec.Substring(spec.IndexOf('#') + 1).Split('.')[0]) : 0; return Object.FindObjectsOfType(t).ElementAtOrDefault(n) as Component ?? Hidden(t, n) ?? throw new ArgumentException("no live " + t.Name + (n > 0 ? " #" + n : "")); }

	// A hidden root panel of a loaded scene, shown by a button in that scene (e.g. PlatoonListPanel.Show).
	static Component Hidden(Type t, int n) { return n > 0 ? null : Resources.FindObjectsOfTypeAll<Component>().FirstOrDefault(c => t.IsInstanceOfType(c) && c.transform.parent == null && c.gameObject.scene.isLoaded); }

	static FieldInfo Field(Type t, string name)
	{
		for (; t != null; t = t.BaseType) { FieldInfo f = t.GetField(name, Any); if (f != null) return f; }
		return null;
	}
	static object Get(object o, string name)
	{
		FieldInfo f = Field(o.GetType(), name);
		if (f != null) return f.GetValue(o);
		PropertyInfo p = o.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		return p != null ? p.GetValue(o) : throw new ArgumentException("no field " + o.GetType().Name + "." + name);
	}
	public static void Set(object o, string name, object value) { Field(o.GetType(), name).SetValue(o, value); }

	static Dictionary<string, Type> sTypes;
	public static Type FindType(string name)
	{
		if (sTypes == null)
		{
			sTypes = new Dictionary<string, Type>();
			foreach (Assembly asm in new[] { typeof(UICamera).Assembly, typeof(Object).Assembly, typeof(Login).Assembly, typeof(quicksdk.QuickSDK).Assembly })
				foreach (Type t in asm.GetTypes())
				{
					// Nested types are keyed with '.' for '+', so "Outer.Inner.member" resolves,
					// because ClassOf splits at the last dot.
					sTypes[t.FullName.Replace('+', '.')] = t;
					Type o;   // a bare name: a global class before a namespaced one, a top-level one before a nested one
					if (!sTypes.TryGetValue(t.Name, out o) || !t.IsNested && (t.Namespace == null || o.Namespace != null || o.IsNested)) sTypes[t.Name] = t;
				}
		}
		Type r;
		return sTypes.TryGetValue(name, out r) ? r : null;
	}

	static string[] Split(string line)
	{
		List<string> l = new List<string>();
		// A quoted span is one token without its quotes: `type X.y "a b"` gives type, X.y, a b. A
		// lone '"' stays a one-character token.
		foreach (string p in System.Text.RegularExpressions.Regex.Matches(line, "\"[^\"]*\"|\\S+").Select(m => m.Value))
			l.Add(p.Length > 1 && p[0] == '"' ? p.Substring(1, p.Length - 2) : p);
		return l.ToArray();
	}

	static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

	// The live UI: under each active panel (or root object, or the given class's object), its active labels, sprites, toggles, bars and inputs.
	public string Show(string cls)
	{
		Transform top = null;
		if (cls != null) top = Live(FindType(cls) ?? throw new ArgumentException("no class " + cls)).transform;
		Dictionary<Transform, List<string>> groups = new Dictionary<Transform, List<string>>();
		foreach (Transform t in Object.FindObjectsOfType<Transform>())
		{
			if (top != null && t != top && !t.IsChildOf(top)) continue;
			Transform g = t;
			while (g != top && g.parent != null && g.gameObject.GetComponents<UIPanel>().Length == 0) g = g.parent;
			foreach (MonoBehaviour b in t.gameObject.GetComponents<MonoBehaviour>())
			{
				string s = b is UILabel ? "label \"" + ((UILabel)b).text + "\"" : b is UISprite ? "sprite " + ((UISprite)b).spriteName
					: b is UIToggle ? "toggle " + ((UIToggle)b).value : b is UIProgressBar ? "bar " + ((UIProgressBar)b).value.ToString("0.##", CultureInfo.InvariantCulture)
					: b is UIInput ? "input \"" + ((UIInput)b).value + "\"" : null;
				if (s == null) continue;
				if (!groups.ContainsKey(g)) groups[g] = new List<string>();
				// Paths are relative to the group: group "Lobby/Panel" with a label at
				// "Lobby/Panel/btn/Label" lists "btn/Label"; the group itself is ".".
				groups[g].Add("  " + (t == g ? "." : PathOf(t).Substring(PathOf(g).Length + 1)) + ": " + s);
			}
		}
		StringBuilder sb = new StringBuilder("scene " + SceneManager.GetActiveScene().name + ", time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture));
		foreach (KeyValuePair<Transform, List<string>> kv in groups) sb.Append('\n').Append(PathOf(kv.Key)).Append('\n').Append(string.Join("\n", kv.Value));
		return sb.ToString();
	}
}
