// Stand-in forward server: the new-player guide's progress (tutorialStage = the current guide, 1000 = done), its first tank and naming, and the tutorial matches.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServer
{
	public partial class StandInServer
	{
		public const short GuideDone = 1000, NamingGuide = 203;            // the guide whose rename ends it (GuidePanel.OnRenameResult)
		public static readonly short[] GuideTanks = { 11, 15, 8 };          // as GuideChooseTank offers them

		partial void RegisterGuide()
		{
			On(UserMessage.GuideChooseTank, (c, br) => {
				int i = br.ReadInt32();
				VehicleState v = i >= 0 && i < GuideTanks.Length ? State.vehicles.Find(x => x.kind == GuideTanks[i]) : null;
				if (v == null) return;
				if (!v.owned) { v.owned = true; v.expire = 0; c.Send(UserMessage.VehicleUpgrade, w => WriteVehicle(w, v)); }
				NextGuide(c);
				c.Send(UserMessage.GuideChooseTank, null);
			});
			On(UserMessage.Tutorial, (c, br) => {
				Match old;
				if (Matches.TryGetValue(c.AccountId, out old)) old.Stop();
				Match m = Matches[c.AccountId] = new Match(this, c, Account(c).tutorials > 0 ? GameMode.TutorialRehearsal : GameMode.TutorialControls);
				m.Tutorial();
			});
			On(UserMessage.TutorialStep, (c, br) => InMatch(c, m => m.TutorialStep(br.ReadInt16())));
			Action<Connection, BinaryReader> rename = mHandlers[UserMessage.Rename];
			On(UserMessage.Rename, (c, br) => {
				AccountState a = Account(c);
				long at = br.BaseStream.Position;
				string name = br.ReadU();
				br.BaseStream.Position = at;
				rename(c, br);
				if (a.tutorialStage == NamingGuide && a.name == name) NextGuide(c);
			});
		}

		// The guide after the account's current one in the guide table, or done.
		void NextGuide(Connection c)
		{
			AccountState a = Account(c);
			string path = AssetFolder == null ? null : Path.Combine(AssetFolder, "tables", "Guide.txt");
			short cur = a.tutorialStage, next = GuideDone, k;
			if (path != null && File.Exists(path))
				foreach (string line in File.ReadAllLines(path))
					if (short.TryParse(line.Split(' ', '\t')[0], out k) && k > cur && k < next) next = k;
			a.tutorialStage = next;
			c.Send(UserMessage.GuideUpdate, w => w.Write(next));
		}
	}

	// The tutorial matches: straight to loading, no respawns for the foes, no report; the one that ends is finished.
	public partial class Match
	{
		// The controls tutorial's foes, by the ids TutorialControls looks them up with, come in waves as the player clears the last one.
		static readonly short[][] Waves = { new short[] { 6, 7 }, new short[] { 8 }, new short[] { 9, 10, 11, 12, 13 } };
		int mWave = -1;
		bool mPlaced, mStepped;
		float mClearAt = -1;

		bool InTutorial { get { return (Mode == GameMode.TutorialControls || Mode == GameMode.TutorialRehearsal) && state == GameFlow.ServerState.Playing; } }

		// Controls: the player and four teammates (ids 1-5), so that the loaded players TutorialControls counts come to 7, 8 and 13 with the waves.
		// Rehearsal: the settings' two teams. GameAssigned as each entrance reads it (the rehearsal's without the server time).
		public void Tutorial()
		{
			float now = Server.GameTime;
			bool controls = Mode == GameMode.TutorialControls;
			foreach (short id in controls ? new short[] { 1, 2, 3, 4, 5 } : Enumerable.Range(1, Settings.teamSize * 2).Select(i => (short)i))
				Players.Add(Bot(id, (short)(controls || id <= Settings.teamSize ? 1 : 2)));
			queued = false;
			loadDeadline = now + Settings.loadTime;
			Conn.Send(UserMessage.GameAssigned, w => { w.Write(Settings.server); w.Write(loadDeadline); if (controls) w.Write(now); WriteMatchup(w); });
			Run();
		}

		MatchPlayer Bot(short id, short team)
		{
			List<VehicleState> own = Server.State.vehicles.Where(v => v.owned).ToList();
			MatchPlayer p = new MatchPlayer { id = id, team = team, vehicles = id == 1 ? own : own.Select(v => new VehicleState { kind = v.kind }).ToList() };
			if (id == 1) { p.account = Account.id; p.name = Account.name; p.avatar = Account.avatar; p.ladder = Server.State.ladder.point; Local = p; }
			return p;
		}

		// TutorialStep 1: the intro is over, the first wave comes (in play: the client's clock may be ahead).
		public void TutorialStep(short step) { mStepped |= step >= 1; }

		// Each tick: the player set where the controls tutorial starts it (TutorialControls.startPosition) once spawned; in play,
		// destroyed foes stay so, and when all are, the next wave comes, or the match ends. In the last wave the tutorial hides the fire button:
		// while the player's ultimate runs, its main gun fires at the nearest foe at its ammo's fire interval.
		public void TutorialTick()
		{
			if (Conn.Closed || !Server.Matches.ContainsValue(this) || Mode != GameMode.TutorialControls && Mode != GameMode.TutorialRehearsal) return;
			if (Mode == GameMode.TutorialControls && !mPlaced && Local.respawns > 0) { mPlaced = true; Local.x = 77; Local.y = 1.1f; Local.z = -49.2f; Local.rotation = 270; }
			if (!InTutorial) return;
			foreach (MatchPlayer p in Players) if (p.team != Local.team && !p.living) p.vehicle = null;
			MatchPlayer foe = Nearest(Local);
			if (Mode == GameMode.TutorialControls && mWave == Waves.Length - 1 && Server.GameTime < Local.ultimateUntil && foe != null) Volley(Local, foe, F(AmmoRow(Local)[21]));
			if (Players.Any(p => p.team != Local.team && p.living) || Mode == GameMode.TutorialControls && mWave < 0 && !mStepped) return;
			if (Mode == GameMode.TutorialControls && mWave + 1 < Waves.Length) { Wave(mWave + 1); return; }
			if (mClearAt < 0) mClearAt = Server.GameTime;
			if (Server.GameTime - mClearAt < 2 * TickInterval) return;   // a snapshot with the last foes' hit points at 0 is out first
			winner = Local.team;
			state = GameFlow.ServerState.Ended;
			Stop();
			Server.Matches.Remove(Conn.AccountId);
			Account.tutorials = Math.Max(Account.tutorials, (short)(Mode == GameMode.TutorialControls ? 1 : 2));
			Conn.Send(UserMessage.GameEnd, w => w.Write(winner));
		}

		// A wave joins (Spawn: Int16 id, GamePlayer, Int16 no preset), picks and spawns west of the controls tutorial's target area, facing the player.
		void Wave(int i)
		{
			mWave = i;
			for (int k = 0; k < Waves[i].Length; k++)
			{
				MatchPlayer p = Bot(Waves[i][k], 2);
				Players.Add(p);
				Conn.Send(UserMessage.Spawn, w => { w.Write(p.id); WriteGamePlayer(w, p); w.Write((short)0); });
				Switch(p, p.vehicles[0].kind);
				Spawn(p, Server.GameTime);
				p.x = -10 * i; p.y = -6.14f; p.z = -49.2f + (k - (Waves[i].Length - 1) / 2f) * 8; p.rotation = 90;
			}
		}
	}
}
