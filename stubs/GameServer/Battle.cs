// Stand-in battle server, on the forward connection as the client's Servers.Forward implies: queue, a match of the player and bots, its times, snapshots each tick, the end and the report.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServer
{
	public partial class StandInServer
	{
		public readonly Dictionary<int, Match> Matches = new Dictionary<int, Match>();   // by account id
		readonly Dictionary<string, Dictionary<short, string[]>> mTables = new Dictionary<string, Dictionary<short, string[]>>();

		public float GameTime { get { return (float)Seconds; } }
		float mNextTick;

		// Every running match, each TickInterval of the clock.
		public void Tick()
		{
			lock (Lock)
			{
				if (GameTime < mNextTick) return;
				mNextTick = GameTime + Match.TickInterval;
				Connection.Batch(() => { foreach (Match m in Matches.Values.ToList()) { m.Tick(); m.TutorialTick(); } });
			}
		}

		partial void RegisterBattle()
		{
			On(UserMessage.QueueUp, (c, br) => {
				Match old;
				if (Matches.TryGetValue(c.AccountId, out old)) old.Stop();
				Match m = Matches[c.AccountId] = new Match(this, c, (GameMode)br.ReadInt16());
				c.Send(UserMessage.QueueUp, null);
				m.Run();
			});
			On(UserMessage.QueueStatus, (c, br) => c.Send(UserMessage.QueueStatus, w => w.Write(State.battle.queueCount)));
			On(UserMessage.LeaveQueue, (c, br) => InMatch(c, m => {
				if (!m.queued) return;
				m.Stop();
				Matches.Remove(c.AccountId);
				c.Send(UserMessage.LeaveQueue, null);
			}));
			On(UserMessage.GameLoadProgression, (c, br) => InMatch(c, m => m.Progress(br.ReadSingle())));
			On(UserMessage.GameLoad, (c, br) => InMatch(c, m => m.Load()));
			On(UserMessage.Select, (c, br) => InMatch(c, m => m.Select(br.ReadInt16())));
			On(UserMessage.Switch, (c, br) => InMatch(c, m => m.Switch(m.Local, br.ReadInt16())));
			On(UserMessage.Snapshot, (c, br) => InMatch(c, m => m.Local.Read(br, GameTime)));
			On(UserMessage.Forfeit, (c, br) => InMatch(c, m => m.Forfeit()));
			On(UserMessage.MidGameSync, (c, br) => InMatch(c, m => m.Sync()));
			On(UserMessage.UdpActivate, (c, br) => { if (br.ReadUInt16() == 0) InLobby(c); });
		}

		void InMatch(Connection c, Action<Match> a)
		{
			Match m;
			if (Matches.TryGetValue(c.AccountId, out m) && m.Conn == c && m.state != GameFlow.ServerState.Ended) a(m);
		}

		// The lobby scene has started (LobbyFlow.Start stops UDP) on a new connection: its running match resumes, a queue is dropped.
		void InLobby(Connection c)
		{
			Match m;
			if (!Matches.TryGetValue(c.AccountId, out m) || m.Conn == c) return;
			if (m.queued) { m.Stop(); Matches.Remove(c.AccountId); }
			else m.Resume(c);
		}

		// The rows of a data table (tables/<name>.txt), split as the client's Table.Load splits them.
		public IEnumerable<string[]> Rows(string table)
		{
			string path = AssetFolder == null ? null : Path.Combine(AssetFolder, "tables", table + ".txt");
			if (path == null || !File.Exists(path)) return new string[0][];
			return File.ReadAllLines(path).Select(l => l.Split(Table.Separator, StringSplitOptions.RemoveEmptyEntries)).Where(r => r.Length > 1);
		}

		// Rows of a data table by their first column.
		public string[] Row(string table, short kind)
		{
			Dictionary<short, string[]> rows;
			if (!mTables.TryGetValue(table, out rows))
			{
				rows = mTables[table] = new Dictionary<short, string[]>();
				short k;
				foreach (string[] t in Rows(table))
					if (short.TryParse(t[0], out k)) rows[k] = t;
			}
			string[] r;
			return rows.TryGetValue(kind, out r) ? r : null;
		}
	}

	public class MatchPlayer
	{
		public short id, team, avatar, respawns;
		public int account, ladder;
		public string name = "";
		public List<VehicleState> vehicles = new List<VehicleState>();
		public VehicleState vehicle;                // the current pick
		public List<short> picks = new List<short>();   // the kinds picked in the match, in order
		public short selected;                      // the kind selected in the vehicle switch since the last pick (0: none)
		public float x, y, z, rotation, speed, yaw, pitch, lastRead, spawnedAt;
		public short throttleState, hp, shield, obtained;   // obtained: the type of the pickup last grabbed
		public bool living;
		public float ultimateUntil;                 // game time the ultimate unleashed last runs to
		public short eliminations, kills, hits, shots, ultimateKills;
		public int output, taken;

		// The player's own Snapshot: Int16 syncPose [3×Single position, Single rotation], Single steer, Single throttle, Single yaw, Single pitch (radians), 3×Single aimed at.
		public void Read(BinaryReader br, float now)
		{
			if (br.ReadInt16() > 0)
			{
				float nx = br.ReadSingle(), ny = br.ReadSingle(), nz = br.ReadSingle();
				if (now > lastRead) speed = (float)Math.Sqrt((nx - x) * (nx - x) + (nz - z) * (nz - z)) / Match.TickInterval;   // a pose each 0.1 s of the client's clock
				x = nx; y = ny; z = nz; rotation = br.ReadSingle();
				lastRead = now;
			}
			br.ReadSingle();
			float throttle = br.ReadSingle();
			if (throttle < 0) speed = -Math.Abs(speed);
			throttleState = (short)(throttle > 0 ? 1 : throttle < 0 ? 2 : 0);
			yaw = br.ReadSingle(); pitch = br.ReadSingle();
		}
	}

	// One match: the queue wait, then Load → Picking → Countdown → Playing → Ended on the server's game clock, ticking every 0.1 s (StandInServer.Tick) while its player is connected.
	public partial class Match
	{
		public const float TickInterval = 0.1f;
		public readonly StandInServer Server;
		public Connection Conn;
		public readonly AccountState Account;
		public readonly GameMode Mode;
		public readonly short Map;
		public readonly List<MatchPlayer> Players = new List<MatchPlayer>();
		public MatchPlayer Local;
		public bool queued = true, forfeited;
		public GameFlow.ServerState state = GameFlow.ServerState.Load;
		public float assignAt, loadDeadline, entranceAt, kickoffAt, endAt;   // game clock
		public short winner;
		int mStamp;
		bool mResumed;
		bool mRunning;

		BattleState Settings { get { return Server.State.battle; } }

		public Match(StandInServer server, Connection c, GameMode mode)
		{
			Server = server; Conn = c; Mode = mode;
			Account = server.Account(c);
			Map = Settings.map;
			assignAt = server.GameTime + Settings.queueTime;
		}

		public void Run() { mRunning = true; }

		public void Stop() { mRunning = false; }

		public void Tick()
		{
			if (!mRunning) return;
			if (Conn.Closed) { Stop(); return; }
			float now = Server.GameTime;
			if (queued) { if (now >= assignAt) Assign(now); return; }
			if (state == GameFlow.ServerState.Load && now >= loadDeadline) Begin(now);
			if (state == GameFlow.ServerState.Picking && now >= entranceAt) Entrance(now);
			if (state == GameFlow.ServerState.Countdown && now >= kickoffAt) state = GameFlow.ServerState.Playing;
			if (state == GameFlow.ServerState.Countdown || state == GameFlow.ServerState.Playing) SendSnapshot();
			if (state == GameFlow.ServerState.Playing) Play(now);
			if (state == GameFlow.ServerState.Playing) TickMines(now);
			if (state == GameFlow.ServerState.Playing && now >= endAt && !InTutorial) End(Leader());   // a tutorial ends as its foes are cleared (TutorialTick)
		}

		// The player, then bots named by the client from its data (account 0): the mode's two teams of the settings' size.
		void Assign(float now)
		{
			List<VehicleState> own = Server.State.vehicles.Where(v => v.owned).ToList();
			for (short i = 0; i < Settings.teamSize * 2; i++)
			{
				MatchPlayer p = new MatchPlayer { id = (short)(i + 1), team = (short)(i < Settings.teamSize ? 1 : 2) };
				p.vehicles = i == 0 ? own : own.Select(v => new VehicleState { kind = v.kind }).ToList();
				if (i == 0) { p.account = Account.id; p.name = Account.name; p.avatar = Account.avatar; p.ladder = Server.State.ladder.point; Local = p; }
				Players.Add(p);
			}
			queued = false;
			loadDeadline = now + Settings.loadTime;
			Conn.Send(UserMessage.GameAssigned, w => { w.Write(Settings.server); w.Write(loadDeadline); w.Write(now); WriteMatchup(w); });
		}

		void Begin(float now)
		{
			entranceAt = now + Settings.pickTime;
			kickoffAt = entranceAt + Settings.countdown;
			endAt = kickoffAt + Settings.duration;
			state = GameFlow.ServerState.Picking;
			foreach (MatchPlayer p in Players) if (p != Local && p.vehicles.Count > 0) Switch(p, p.vehicles[(p.id - 1) % p.vehicles.Count].kind);
		}

		void Entrance(float now)
		{
			foreach (MatchPlayer p in Players)
			{
				if (p.vehicle == null && p.vehicles.Count > 0) Switch(p, NextPick(p).kind);   // the one the switch shows selected
				if (p.vehicle != null) Spawn(p, now);
			}
			state = GameFlow.ServerState.Countdown;
		}

		// Team 1 on the west side facing east, team 2 opposite; full hit points of the vehicle's table row.
		void Spawn(MatchPlayer p, float now)
		{
			int slot = (p.id - 1) % Settings.teamSize;
			p.x = p.team == 1 ? -40 : 40; p.y = 0; p.z = (slot - (Settings.teamSize - 1) / 2f) * 12; p.rotation = p.team == 1 ? 90 : 270;
			p.speed = 0; p.throttleState = 0; p.yaw = p.pitch = 0;
			string[] row = Server.Row("Tank", p.vehicle.kind);
			p.hp = row != null && row.Length > 19 ? short.Parse(row[19]) : (short)1000;
			p.shield = 0; p.living = true; p.spawnedAt = now; p.respawns++;
			Conn.Send(UserMessage.Respawn, w => w.Write(p.id));
		}

		// The first progress of a resumed client's Game scene (its players are loaded by then): each player's pick and spawn again.
		public void Progress(float progress)
		{
			if (mResumed)
			{
				mResumed = false;
				foreach (MatchPlayer p in Players)
				{
					if (p.vehicle != null) Conn.Send(UserMessage.Switch, w => { w.Write(p.id); WriteLoadout(w, p.vehicle); });
					if (p.respawns > 0) Conn.Send(UserMessage.Respawn, w => w.Write(p.id));
				}
			}
			Conn.Send(UserMessage.GameLoadProgression, w => { w.Write(Local.id); w.Write(progress); });
		}

		// GameLoad: Single match length, Single kick-off countdown, Single time to the entrance (from now).
		public void Load()
		{
			float now = Server.GameTime;
			if (state == GameFlow.ServerState.Load) Begin(now);
			Conn.Send(UserMessage.GameLoad, w => { w.Write(endAt - kickoffAt); w.Write(kickoffAt - entranceAt); w.Write(entranceAt - now); });
		}

		public void Select(short kind)
		{
			VehicleState v = Local.vehicles.Find(x => x.kind == kind);
			if (v == null) return;
			Local.selected = kind;
			Conn.Send(UserMessage.Select, w => { w.Write(Local.id); w.Write(kind); w.Write(ExteriorKind(v)); });
		}

		public void Switch(MatchPlayer p, short kind)
		{
			VehicleState v = p.vehicles.Find(x => x.kind == kind);
			if (v == null) return;
			p.vehicle = v;
			p.picks.Add(kind);
			p.selected = 0;
			Conn.Send(UserMessage.Switch, w => { w.Write(p.id); WriteLoadout(w, v); });
			if (state == GameFlow.ServerState.Playing && !p.living && p.respawns > 0) Spawn(p, Server.GameTime);
		}

		// Snapshot: the spawned players' states (the player's own as it last sent it), the shots and hits (BattlePlay.cs), then the mode's payload.
		void SendSnapshot()
		{
			List<MatchPlayer> spawned = Players.Where(p => p.respawns > 0).ToList();
			int stamp = ++mStamp;
			Conn.Send(UserMessage.Snapshot, w => {
				w.Write((short)spawned.Count);
				foreach (MatchPlayer p in spawned)
				{
					w.Write(stamp); w.Write(p.id); w.Write(p.x); w.Write(p.y); w.Write(p.z); w.Write(p.rotation); w.Write(p.speed); w.Write(p.throttleState);
					w.Write(p.respawns); w.Write(p.yaw); w.Write(p.pitch); w.Write(p.hp); w.Write(p.shield);
				}
				WriteEvents(w);
				WriteModePayload(w);
			});
		}

		void WriteModePayload(BinaryWriter w)
		{
			if (Mode == GameMode.Deathmatch || Mode == GameMode.AI)
			{
				short max = (short)(Players.Count / 2);
				w.Write(max);
				for (short t = 1; t <= 2; t++) w.Write((short)Math.Max(0, max - Players.Where(p => p.team != t).Sum(p => p.kills)));
			}
			else if (Mode == GameMode.Competitive) WriteCapture(w);
		}

		// The team with more kills, 0 on a tie (draw).
		short Leader()
		{
			int k1 = Players.Where(p => p.team == 1).Sum(p => p.kills), k2 = Players.Where(p => p.team == 2).Sum(p => p.kills);
			return (short)(k1 > k2 ? 1 : k2 > k1 ? 2 : 0);
		}

		public void End(short winningTeam)
		{
			float now = Server.GameTime;
			winner = winningTeam;
			state = GameFlow.ServerState.Ended;
			Stop();
			MatchPlayer mvp = Players.OrderByDescending(p => p.kills).ThenByDescending(p => p.output).ThenByDescending(p => p.eliminations).First();
			RecordStats(mvp == Local);
			Conn.Send(UserMessage.GameStats, w => {
				w.Write((short)Mode); w.Write(mvp.id); w.Write((short)Players.Count);
				foreach (MatchPlayer p in Players)
				{
					w.Write(p.id); w.Write(p.account); w.WriteFixed(p.name, 34); w.Write(p.team); w.Write(p.avatar); w.Write(p.eliminations); w.Write(p.kills);
					w.Write(p.output); w.Write(p.hits); w.Write(p.shots); w.Write(p.taken); w.Write((short)(p.living ? now - p.spawnedAt : 0)); w.Write(p.ultimateKills);
				}
			});
			Conn.Send(UserMessage.GameEnd, w => w.Write(winner));
			Report();
		}

		public void Forfeit()
		{
			forfeited = true;
			winner = (short)(3 - Local.team);
			state = GameFlow.ServerState.Ended;
			Stop();
			RecordStats(false);
			Conn.Send(UserMessage.Forfeit, null);
			Report();
		}

		// battles, victories, survivals, MVPs, shots, hits, kills, deaths, output, eliminations of the mode
		void RecordStats(bool mvp)
		{
			StatsState s = Server.State.stats.Find(x => x.mode == Mode);
			if (s == null) Server.State.stats.Add(s = new StatsState { mode = Mode });
			if (s.values.Length < 14) Array.Resize(ref s.values, 14);
			int[] add = { 1, winner == Local.team ? 1 : 0, Local.living && !forfeited ? 1 : 0, mvp ? 1 : 0, Local.shots, Local.hits, Local.kills, Local.respawns - (Local.living ? 1 : 0), Local.output, Local.eliminations };
			for (int i = 0; i < add.Length; i++) s.values[i] += add[i];
			Conn.Send(UserMessage.StatsUpdate, w => { w.Write((short)s.mode); for (int i = 0; i < 14; i++) w.Write(i < s.values.Length ? s.values[i] : 0); });
		}

		// GameResult (kept by the client's GameReport for the lobby): the rewards of the result (none after a forfeit), the account's new gold, exp and level
		// and the vehicle played's mastery (VehicleMasteryUpdate) first; a competitive one moves the ladder.
		void Report()
		{
			Connection c = Conn;
			Server.Matches.Remove(c.AccountId);
			List<RewardState> rewards = new List<RewardState>();
			bool won = winner == Local.team;
			if (!forfeited)
			{
				rewards.Add(new RewardState { type = RewardType.Gold, longParam = won ? Settings.winGold : Settings.loseGold });
				rewards.Add(new RewardState { type = RewardType.Experience, longParam = won ? Settings.winExp : Settings.loseExp });
				AccountState a = Account;
				a.gold += rewards[0].longParam; a.gainGold += rewards[0].longParam;
				a.exp += rewards[1].longParam; a.gainExp += rewards[1].longParam;
				if (won) a.dailyVictories++;
				a.lastGame = StandInServer.Now;
				for (string[] row; (row = Server.Row("UserUpgrade", a.level)) != null && a.exp >= long.Parse(row[1]); a.level++) a.exp -= long.Parse(row[1]);
				c.Send(UserMessage.UpdateGold, w => w.Write(a.gold));
				c.Send(UserMessage.UpdateExperience, w => { w.Write(a.level); w.Write(a.exp); });
				c.Send(UserMessage.GainDailyUpdate, w => { w.Write(a.gainGold); w.Write(a.gainExp); w.Write(a.lastGame); w.Write(a.dailyVictories); w.Write(a.dailyVictoriesReceive); });
				if (Local.vehicle != null)
				{
					RewardState mastery = new RewardState { type = RewardType.Mastery, shortParam = Local.vehicle.kind, longParam = won ? Settings.winMastery : Settings.loseMastery };
					rewards.Add(mastery);
					Server.StoreGrant(c, a, mastery.type, mastery.shortParam, mastery.longParam);
				}
			}
			bool ladder = Mode == GameMode.Competitive;
			c.Send(UserMessage.GameResult, w => {
				w.Write((ushort)(ladder ? 1 : 0));
				w.Write((short)rewards.Count);
				foreach (RewardState r in rewards) { w.Write((short)r.type); w.Write(r.shortParam); w.Write(r.longParam); }
				if (ladder) Server.WriteLadderResult(c, w, won);
			});
		}

		// ResumeSession: Int16 resumable, Single server time, Int16 state, Single kick-off, Single deadline, then the matchup; a match whose time ran out meanwhile ends.
		public void Resume(Connection c)
		{
			float now = Server.GameTime;
			Conn = c;
			mResumed = true;
			if (state == GameFlow.ServerState.Playing && now >= endAt && !InTutorial) { End(Leader()); return; }
			c.Send(UserMessage.ResumeSession, w => { w.Write((short)1); w.Write(now); w.Write((short)state); w.Write(kickoffAt); w.Write(endAt); WriteMatchup(w); });
			Run();
		}

		// MidGameSync (a resumed client in play): the players' count.
		public void Sync() { Conn.Send(UserMessage.MidGameSync, w => w.Write((short)Players.Count)); }

		// Matchup: Int16 mode, Int16 map, Int16 n × (Int16 player id, GamePlayer).
		void WriteMatchup(BinaryWriter w)
		{
			w.Write((short)Mode); w.Write(Map); w.Write((short)Players.Count);
			foreach (MatchPlayer p in Players)
			{
				w.Write(p.id);
				WriteGamePlayer(w, p);
			}
		}

		// GamePlayer: ids, name, avatar, ladder, team, vehicles and exteriors; the local player's skill tree, mastery skills and gold.
		void WriteGamePlayer(BinaryWriter w, MatchPlayer p)
		{
			w.Write(Settings.server); w.Write(p.account); w.Write(0); w.Write((short)0); w.WriteFixed(p.name, 34); w.Write((short)0); w.Write(p.avatar);
			w.Write(p.ladder); w.Write(p.team);
			for (int i = 0; i < Defines.MaxVehicles; i++) w.Write(i < p.vehicles.Count ? p.vehicles[i].kind : (short)0);
			for (int i = 0; i < Defines.MaxVehicles; i++) w.Write(i < p.vehicles.Count ? ExteriorKind(p.vehicles[i]) : (short)0);
			List<ItemState> tree = p == Local ? Server.State.skilltree : new List<ItemState>();
			for (int i = 0; i < Defines.MaxSkilltreeActive; i++) w.Write(i < tree.Count ? tree[i].kind : (short)0);
			for (int i = 0; i < Defines.MaxSkilltreeActive; i++) w.Write(i < tree.Count ? tree[i].level : (short)0);
			List<short> mastery = p == Local ? MasterySkills() : new List<short>();
			for (int i = 0; i < 126 * 2; i++) w.Write(i < mastery.Count ? mastery[i] : (short)0);
			w.Write(p == Local ? Account.gold : 0L);
			w.Write(false); w.Write(false); w.Write(false); w.Write((short)0);
		}

		// Tank kind and skill kind of each mastery step the owned vehicles have reached (Mastery rows <kind>01, <kind>02...: tank, points, skill).
		List<short> MasterySkills()
		{
			List<short> l = new List<short>();
			foreach (VehicleState v in Server.State.vehicles.Where(x => x.owned))
				for (short k = (short)(v.kind * 100 + 1); Server.Row("Mastery", k) != null; k++)
				{
					string[] r = Server.Row("Mastery", k);
					if (r[3] != "0" && v.mastery >= long.Parse(r[2])) { l.Add(v.kind); l.Add(short.Parse(r[3])); }
				}
			return l;
		}

				short ExteriorKind(VehicleState v)
		{
			ItemState e = Server.State.exteriors.Find(x => x.id == v.exterior);
			return e != null ? e.kind : (short)0;
		}

		// VehicleLoadout: kind, the staff's skill kinds, kinds, levels, augment types and levels, exterior kind, mastery.
		void WriteLoadout(BinaryWriter w, VehicleState v)
		{
			StaffState[] staff = new StaffState[Defines.NumStaffSlots];
			for (int i = 0; i < staff.Length; i++) staff[i] = Server.State.staff.Find(s => i < v.staff.Length && s.id == v.staff[i] && v.staff[i] >= 0);
			w.Write(v.kind);
			foreach (StaffState s in staff) w.Write(s != null ? s.skill : (short)0);
			foreach (StaffState s in staff) w.Write(s != null ? s.kind : (short)0);
			foreach (StaffState s in staff) w.Write(s != null ? s.level : (short)0);
			foreach (StaffState s in staff) for (int j = 0; j < Defines.NumStaffRandomAugment; j++) w.Write(s != null && j < s.augTypes.Length ? s.augTypes[j] : (short)0);
			foreach (StaffState s in staff) for (int j = 0; j < Defines.NumStaffRandomAugment; j++) w.Write(s != null && j < s.augLevels.Length ? s.augLevels[j] : (short)0);
			w.Write(ExteriorKind(v)); w.Write(v.mastery);
		}
	}
}
