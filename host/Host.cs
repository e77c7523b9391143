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
	public const float Dt = 1f / 30f;
	const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

	// The boot scene "Start": the managers kept across loads under the root tagged "stable", then the login screen's own roots.
	public const string Stable = "Servers ABM ConnectionMaintenance PublisherInformation LocalAccount LocalInventory LocalQQHall LocalGuide LocalHandbook "
		+ "LocalRewards LocalMail LocalLadder LocalLvRewardMark LocalSkilltree LocalStatistics LocalQuests LocalContacts LocalCompany LocalPlatoon "
		+ "LocalPieceShop LocalFreeTank LocalActivity LocalAnnouncement LocalRechargeInfo LocalBattleHistory LocalPlayer LeaderboardManager AccountCache LocalLeaderboardScores UIEffect";
	public const string Boot = "Login VerifyAndLaunch LocalServers LoginStatus";

	// Every other scene the code loads: its root components, each on a placeholder root.
	public static readonly Dictionary<string, string> Scenes = new Dictionary<string, string> {
		{ "AsyncLevelLoader", "LevelLoader" },
		{ GameUtility.LobbyLevel, "LobbyFlow LobbyUserInterface AccountInfo LobbyDailyVictories LobbyStaffInterface LobbyTopBar LobbyOverhaul TankInfoTipRoot" },
		{ "Game", "GameLoader GameFlow CameraController Reticle AbilityDisplay AbilityObtainableDisplay FloatDisplay" }, { "PreGame", "Pregame" }, { "Endgame", "Endgame" },
		{ "Deathmatch", "Deathmatch DeathmatchUI" }, { "KingOfTheHill", "KingOfTheHill" }, { "TutorialControls", "TutorialControls" },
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
	};

	public string Root, StatePath, PersistentPath, Publisher, CommandFile, ServerAddress, AssetFolder;
	public string Ip = "127.0.0.1";
	public int LoginPort, HttpPort;
	public GameServer.StandInServer Server;
	public TextWriter Out = Console.Out;
	public bool Quit;
	public Action<GameServer.StandInServer> StartServer;   // edits the stand-in before it starts (tests)
	readonly Action mOnQuit;

	// Options: --state <file> --persistent <dir> --publisher <EPublisher> --commands <file> --server <ip:loginPort:httpPort> --assets <dir>
	public Host(params string[] args)
	{
		Root = FindRoot();
		StatePath = GameServer.StandInServer.DefaultStatePath;
		PersistentPath = Path.Combine(Path.GetTempPath(), "tank-host");
		for (int i = 0; i < args.Length; i += 2)
		{
			string v = i + 1 < args.Length ? args[i + 1] : throw new ArgumentException("no value for " + args[i]);
			switch (args[i])
			{
				case "--state": StatePath = v; break;
				case "--persistent": PersistentPath = v; break;
				case "--publisher": Publisher = v; break;
				case "--commands": CommandFile = v; break;
				case "--server": ServerAddress = v; break;
				case "--assets": AssetFolder = v; break;
				default: throw new ArgumentException("unknown option " + args[i]);
			}
		}
		mOnQuit = () => Quit = true;
	}

	static string FindRoot()
	{
		foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				if (File.Exists(Path.Combine(d.FullName, "src", "Assembly-CSharp.csproj"))) return d.FullName;
		throw new DirectoryNotFoundException("repository root (with src/Assembly-CSharp.csproj) not found");
	}

	public void Start()
	{
		EngineLoop.Reset();
		Application.streamingAssetsPath = Path.Combine(Root, "src", "Assets", "StreamingAssets");
		Directory.CreateDirectory(PersistentPath);
		Application.persistentDataPath = PersistentPath;
		if (Publisher != null) Defines.Publisher = (EPublisher)Enum.Parse(typeof(EPublisher), Publisher, true);
		if (ServerAddress == null)
		{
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
			Ip = p[0]; LoginPort = int.Parse(p[1]); HttpPort = int.Parse(p[2]);
		}
		typeof(ABM).GetField("mServer", Any).SetValue(null, "http://" + Ip + ":" + HttpPort + "/AssetBundles/");
		EngineLoop.onException = e => Out.WriteLine("exception: " + Describe(e));
		Application.quitting += mOnQuit;
		SceneManager.Register("Start", BuildStart);
		foreach (KeyValuePair<string, string> kv in Scenes) { string names = kv.Value; SceneManager.Register(kv.Key, () => Build(names, null)); }
		SceneManager.LoadScene("Start");
		Step();
	}

	public void Stop()
	{
		Application.quitting -= mOnQuit;
		EngineLoop.Reset();
		EngineLoop.onException = null;
		if (Server != null) Server.Stop();
	}

	void BuildStart()
	{
		GameObject stable = Placeholder.CreateObject("Stable");
		stable.tag = "stable";
		Object.DontDestroyOnLoad(stable);
		Build(Stable, stable.transform);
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
			Component c = Placeholder.Create(t, n);
			if (parent != null) c.transform.SetParent(parent, false);
			if (c is LocalServers) Set(c, "url", Ip + ":" + HttpPort);
			else if (c is Login) ((Login)c).serverListRoot.GetComponent<LoginServerList>();
			else if (c is VerifyAndLaunch) { GameObject q = ((VerifyAndLaunch)c).mQuickSDKHandle; q.SetActive(false); q.AddComponent<QuickSDKHandler>(); }
			else if (c is LobbyFlow) Placeholder.CreateObject("LobbyCamera").transform.SetParent(c.transform, false);
			else if (c is LobbyStaffInterface)
				foreach (LobbyStaffSlot s in ((LobbyStaffInterface)c).staffs) { s.border.spriteName = "lobby1_crew_border_0"; s.frame.spriteName = "lobby1_crew_frame_0"; s.arrow.spriteName = "lobby1_crew_arrow_0"; }
		}
	}

	public void Step() { EngineLoop.Step(Dt); Thread.Sleep(1); }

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
		string rest = a.Length > 1 ? line.Trim().Substring(a[0].Length).Trim() : "";
		try
		{
			switch (a[0])
			{
				case "call": return Call(a.Skip(1).ToArray());
				case "click":
				{
					GameObject go = Target(a[1]);
					UICamera.Click(go);
					return "clicked " + PathOf(go.transform);
				}
				case "type":
				{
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
				default: return "error: unknown command '" + a[0] + "' (call, click, type, axis, key, wait, show, quit)";
			}
		}
		catch (Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			return "error: " + (e is IndexOutOfRangeException ? "missing argument" : e is ArgumentException ? e.Message : Describe(e));
		}
	}

	string Call(string[] a)
	{
		string name;
		Type t = ClassOf(a[0], out name);
		object[] args = null;
		MethodInfo m = null;
		for (Type x = t; x != null && m == null; x = x.BaseType)
			foreach (MethodInfo c in x.GetMethods(Any))
			{
				ParameterInfo[] ps = c.GetParameters();
				if (c.Name != name || c.IsGenericMethodDefinition || ps.Length < a.Length - 1 || ps.Count(p => !p.IsOptional) > a.Length - 1) continue;
				try { args = ps.Select((p, i) => i + 1 < a.Length ? Parse(a[i + 1], p.ParameterType) : p.DefaultValue).ToArray(); m = c; break; }
				catch (Exception) { }
			}
		if (m == null) throw new ArgumentException("no method " + a[0] + " taking (" + string.Join(", ", a.Skip(1)) + ")");
		object target = m.IsStatic ? null : Live(t);
		object r = m.Invoke(target, args);
		return "called " + a[0] + (m.ReturnType != typeof(void) ? " -> " + (r ?? "null") : "");
	}

	static string Describe(Exception e) { return e.GetType().Name + ": " + e.Message + " " + (e.StackTrace ?? "").Split('\n')[0].Trim(); }

	static object Parse(string s, Type t)
	{
		if (t == typeof(string)) return s;
		if (t.IsEnum) return Enum.Parse(t, s, true);
		if (t == typeof(bool)) return bool.Parse(s);
		return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
	}

	// "<Class>.<field>" of the live component, or a GameObject path "/a/b".
	GameObject Target(string spec)
	{
		if (spec.Contains('/')) return GameObject.Find(spec) ?? throw new ArgumentException("no active object " + spec);
		string name;
		object v = Get(Live(ClassOf(spec, out name)), name);
		GameObject go = v is GameObject ? (GameObject)v : v is Component ? ((Component)v).gameObject : null;
		return go ?? throw new ArgumentException(spec + " holds no object");
	}

	static Type ClassOf(string spec, out string member)
	{
		int dot = spec.LastIndexOf('.');
		if (dot <= 0) throw new ArgumentException("expected <Class>.<member>, got " + spec);
		member = spec.Substring(dot + 1);
		return FindType(spec.Substring(0, dot)) ?? throw new ArgumentException("no class " + spec.Substring(0, dot));
	}

	static Component Live(Type t) { return Object.FindObjectOfType(t) as Component ?? throw new ArgumentException("no live " + t.Name); }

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
			foreach (Assembly asm in new[] { typeof(UICamera).Assembly, typeof(Object).Assembly, typeof(Login).Assembly })
				foreach (Type t in asm.GetTypes())
				{
					sTypes[t.FullName.Replace('+', '.')] = t;
					if (!t.IsNested || !sTypes.ContainsKey(t.Name)) sTypes[t.Name] = t;
				}
		}
		Type r;
		return sTypes.TryGetValue(name, out r) ? r : null;
	}

	static string[] Split(string line)
	{
		List<string> l = new List<string>();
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
				groups[g].Add("  " + (t == g ? "." : PathOf(t).Substring(PathOf(g).Length + 1)) + ": " + s);
			}
		}
		StringBuilder sb = new StringBuilder("scene " + SceneManager.GetActiveScene().name + ", time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture));
		foreach (KeyValuePair<Transform, List<string>> kv in groups) sb.Append('\n').Append(PathOf(kv.Key)).Append('\n').Append(string.Join("\n", kv.Value));
		return sb.ToString();
	}
}
