// Stand-in for the game's login and forward (lobby) servers on 127.0.0.1; replies are built from the request and the state it keeps.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace GameServer
{
	public partial class StandInServer
	{
		public static string DefaultStatePath { get { return typeof(StandInServer).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "StateFile").Value; } }

		public State State;
		public int LoginPort, ForwardPort, HttpPort;
		public string AssetFolder;   // served under /AssetBundles/<platform>/
		public readonly List<string> Log = new List<string>();
		public readonly object Lock = new object();
		readonly Dictionary<UserMessage, Action<Connection, BinaryReader>> mHandlers = new Dictionary<UserMessage, Action<Connection, BinaryReader>>();
		readonly Dictionary<string, AccountState> mAccounts = new Dictionary<string, AccountState>();
		readonly List<Connection> mConnections = new List<Connection>();
		readonly List<TcpListener> mListeners = new List<TcpListener>();
		System.Threading.Timer mTicker;

		// The clock, in seconds: real time when the stand-in runs on its own; the host lends its frame clock (UseClock) and ticks
		// the matches from its frame loop, so that the client's frames and the stand-in keep one time.
		static Func<double> sClock;
		static readonly Stopwatch sReal = Stopwatch.StartNew();
		static long sEpoch = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		static double Seconds { get { return sClock != null ? sClock() : sReal.Elapsed.TotalSeconds; } }
		public static void UseClock(Func<double> clock) { sClock = clock; sEpoch = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - (long)Seconds; }

		public StandInServer(string statePath)
		{
			State = State.Load(statePath);
			if (!string.IsNullOrEmpty(State.assetFolder))
				AssetFolder = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(statePath)), State.assetFolder));
			if (AssetFolder != null && !Directory.Exists(Path.Combine(AssetFolder, "tables")))   // without its tables no reply could be built: stop
				throw new DirectoryNotFoundException("asset folder not found (no tables/ in it): '" + AssetFolder + "'; the data file's assetFolder \"" + State.assetFolder + "\" is relative to the data file " + statePath);
			if (!string.IsNullOrEmpty(State.account.name)) mAccounts[State.account.name] = State.account;
			On(UserMessage.VersionVerification, OnVersionVerification);
			On(UserMessage.AccountCheckExist, OnAccountCheckExist);
			On(UserMessage.AccountNameValidate, OnAccountNameValidate);
			On(UserMessage.AccountLogin, OnAccountLogin);
			On(UserMessage.AccountLoad, OnAccountLoad);
			On(UserMessage.AccountPrepare, OnAccountPrepare);
			On(UserMessage.AnnouncementSync, OnAnnouncementSync);
			On(UserMessage.LadderLoad, (c, br) => SendLadder(c));
			On(UserMessage.PieceShopRefresh, (c, br) => SendPieceShop(c));

			RegisterLobby(); RegisterGarage(); RegisterCrew(); RegisterStore(); RegisterRewards(); RegisterSocial(); RegisterLadder(); RegisterBattle(); RegisterGuide(); RegisterBattlePlay(); RegisterAbilities(); RegisterMines();
		}

		// Each job's messages, in a file of its own.
		partial void RegisterLobby(); partial void RegisterGarage(); partial void RegisterCrew(); partial void RegisterStore(); partial void RegisterRewards();
		partial void RegisterSocial(); partial void RegisterLadder(); partial void RegisterBattle(); partial void RegisterGuide(); partial void RegisterAbilities(); partial void RegisterBattlePlay(); partial void RegisterMines();

		public void On(UserMessage m, Action<Connection, BinaryReader> h) { mHandlers[m] = h; }

		// Ports from the state's settings (0 = any free one).
		public void Start()
		{
			LoginPort = Listen(State.loginPort, true);
			ForwardPort = Listen(State.forwardPort, false);
			HttpPort = StartHttp(State.httpPort);
			if (sClock == null) mTicker = new System.Threading.Timer(_ => Tick(), null, 0, (int)(Match.TickInterval * 1000));
		}

		int Listen(int port, bool login)
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, port);
			l.Start();
			mListeners.Add(l);
			Thread t = new Thread(() => {
				try {
					while (true) {
						Connection c = new Connection(this, l.AcceptTcpClient(), login);
						lock (Lock) mConnections.Add(c);
						Thread r = new Thread(c.Run); r.IsBackground = true; r.Start();
					}
				} catch (SocketException) { } catch (ObjectDisposedException) { }
			});
			t.IsBackground = true; t.Start();
			return ((IPEndPoint)l.LocalEndpoint).Port;
		}

		public void Stop()
		{
			if (mTicker != null) mTicker.Dispose();
			foreach (TcpListener l in mListeners) l.Stop();
			StopHttp();
			List<Connection> all;
			lock (Lock) all = new List<Connection>(mConnections);
			foreach (Connection c in all) c.Close();
		}

		// Drops every forward connection, as a server going away would.
		public void DropForward()
		{
			List<Connection> all;
			lock (Lock) all = mConnections.FindAll(c => !c.Login);
			foreach (Connection c in all) c.Close();
		}

		// Every message received is handled (its replies sent).
		public bool Idle { get { List<Connection> all; lock (Lock) all = new List<Connection>(mConnections); return all.TrueForAll(c => c.Idle); } }

		internal void Closed(Connection c) { lock (Lock) mConnections.Remove(c); }

		internal void Dispatch(Connection c, UserMessage m, BinaryReader br)
		{
			Action<Connection, BinaryReader> h;
			lock (Lock) {
				Log.Add(m.ToString());
				if (mHandlers.TryGetValue(m, out h)) h(c, br);
			}
		}

		public AccountState Account(Connection c)
		{
			foreach (AccountState a in mAccounts.Values) if (a.id == c.AccountId) return a;
			return State.account;
		}

		public static long Now { get { return sEpoch + (long)Seconds; } }
		public static long At(long t) { return t == 0 ? 0 : Now + t; }

		// login server
		void OnVersionVerification(Connection c, BinaryReader br)
		{
			c.Send(UserMessage.VersionVerification, w => {
				w.WriteA(string.IsNullOrEmpty(State.version) ? VerifyAndLaunch.version : State.version);
				w.WriteA(State.downloadUrl);
			});
		}

		void OnAccountCheckExist(Connection c, BinaryReader br)
		{
			br.ReadInt32();
			string uid = br.ReadA();
			c.Send(UserMessage.AccountCheckExist, w => w.Write((short)(mAccounts.ContainsKey(uid) ? 1 : 0)));
		}

		void OnAccountNameValidate(Connection c, BinaryReader br)
		{
			string name = br.ReadU();
			c.Send(UserMessage.AccountNameValidate, w => w.Write((ushort)(name != Defines.TempUsername && mAccounts.ContainsKey(name) ? 3 : 0)));
		}

		void OnAccountLogin(Connection c, BinaryReader br)
		{
			int channel = br.ReadInt32();
			string user = br.ReadU();
			AccountState a;
			if (channel != (int)EChannel.Unknown && !mAccounts.ContainsKey(user) && !mAccounts.Any(x => x.Value == State.account && x.Key != State.account.name))
				mAccounts[user] = State.account;   // the first platform sign-in owns the data file's account; a later one gets its own below
			if (!mAccounts.TryGetValue(user, out a)) {
				a = State.account.Copy();
				a.id = mAccounts.Count == 0 ? State.account.id : mAccounts.Values.Max(x => x.id) + 1;
				a.name = user;
				a.banned = false;
				mAccounts[user] = a;
			}
			if (a.banned) {
				c.Send(UserMessage.AccountLogin, w => w.Write((short)LoginResult.Banned));
				return;
			}
			c.Send(UserMessage.AccountTransmit, w => {
				w.Write(a.id); w.WriteA("127.0.0.1"); w.Write(ForwardPort); w.Write(GameTime); w.Write(Now);
			});
		}

		// forward server
		void OnAccountLoad(Connection c, BinaryReader br)
		{
			c.AccountId = br.ReadInt32();
			AccountState a = Account(c);
			c.Send(UserMessage.AccountLoad, w => WriteAccount(w, a));
		}

		void OnAccountPrepare(Connection c, BinaryReader br)
		{
			PushLobby(c);
			c.Send(UserMessage.AccountPrepare, null);
		}

		void OnAnnouncementSync(Connection c, BinaryReader br)
		{
			c.Send(UserMessage.AnnouncementSync, w => {
				w.Write((short)State.announcements.Count);
				for (int i = 0; i < State.announcements.Count; i++) WritePronouncement(w, (uint)(i + 1), State.announcements[i]);
			});
		}

		public static void WritePronouncement(BinaryWriter w, uint id, string text)
		{
			w.Write(id); w.Write(0); w.WriteFixed("", 34); w.Write((short)0); w.Write((short)0); w.Write(0);
			w.Write(false); w.Write(0); w.Write(Now); w.Write(Now + 86400); w.WriteFixed(text, 514);
		}

		void WriteAccount(BinaryWriter w, AccountState a)
		{
			CompanyState co = State.company;
			ServerEntry zone = State.servers.Count > 0 ? State.servers[0] : new ServerEntry();
			w.Write(a.id); w.WriteFixed(a.name, 130); w.WriteFixed(a.name, 130); w.Write((short)0); w.Write(false);
			w.WriteFixed(a.name, 34); w.Write(a.avatar); w.Write(Now - 86400 - 3600); w.Write(Now); w.Write(Now - 3600);   // created a day (and an hour: the client counts whole seconds behind) ago
			w.Write(a.tutorialStage);
			w.Write(a.moneySpent); w.Write(a.gold); w.Write(a.diamond); w.Write(a.ticket); w.Write(a.wpTicket);
			w.Write(a.level); w.Write(a.exp); w.Write(a.activity);
			for (int i = 0; i < Defines.NumActivityReward; i++) w.Write((a.activityRedeemed >> i & 1) != 0);
			w.Write(At(a.weekCard)); w.Write(At(a.monthCard)); w.Write(a.premiumPoint); w.Write(At(a.premiumExpire));
			for (int i = 0; i < Defines.NumCrewSetMembers + 1; i++) w.Write(i < a.battleCrews.Length ? a.battleCrews[i] : (short)-1);
			for (int i = 0; i < Defines.NumChestTypes; i++) w.Write(i < a.chestOpens.Length ? a.chestOpens[i] : (short)0);
			w.Write(At(a.freeChest)); w.Write(At(a.freeRecruit));                                   // free chest open, free recruit
			for (int i = 0; i < Defines.RecruitType; i++) w.Write(i < a.recruitEnsure.Length ? a.recruitEnsure[i] : (short)0);
			w.Write(a.raffleTimes);
			w.Write(a.gainGold); w.Write(a.gainExp); w.Write(At(a.lastGame));
			w.Write(a.dailyVictories); w.Write(a.dailyVictoriesReceive); w.Write(a.speaker); w.Write((short)0);
			w.Write(a.blueVip.vip); w.Write(a.blueVip.superVip); w.Write(a.blueVip.yearVip); w.Write(a.blueVip.vipLevel);
			WriteBonus(w, a.qqHall, false); WriteBonus(w, a.blueVip, true);
			w.Write(co != null ? co.id : 0); w.Write(zone.zoneId); w.WriteA(zone.name);
			w.Write(false); w.WriteA(""); w.WriteA(""); w.WriteA(""); w.WriteA("");
		}
	}
}
