// Stand-in battle server, the fight: shots and their hits on the locked-on (or aimed-at) enemy with the settings' damage, kills, respawns, bots that close in and fire, King of the Hill captures, obtainables.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace GameServer
{
	public partial class StandInServer
	{
		partial void RegisterBattlePlay()
		{
			// Shoot: Int16 weapon index, Int16 camera, Int16 locked-on player, or 0 and 3×Single aimed at.
			On(UserMessage.Shoot, (c, br) => InMatch(c, m => {
				short weapon = br.ReadInt16(); br.ReadInt16();
				short target = br.ReadInt16();
				m.Shoot(m.Local, weapon, target, target > 0 ? null : new[] { br.ReadSingle(), br.ReadSingle(), br.ReadSingle() });
			}));
			On(UserMessage.Respawn, (c, br) => InMatch(c, m => { if (m.state == GameFlow.ServerState.Playing && !m.Local.living && m.Local.respawns > 0) m.Respawn(m.Local); }));
			On(UserMessage.ObtainableSync, (c, br) => InMatch(c, m => { short id = br.ReadInt16(); m.InitObtainables(); if (id >= 0 && id < m.Obtainables.Length) c.Send(UserMessage.ObtainableSync, w => { w.Write(id); w.Write(m.Obtainables[id]); }); }));
		}
	}

	public partial class Match
	{
		public const float Reach = 4, PointRadius = 10, GrabRadius = 5, ObtainableCooldown = 30;
		const int MaxPicks = 3;
		readonly List<Action<BinaryWriter>> mShots = new List<Action<BinaryWriter>>();
		readonly List<KeyValuePair<float, Action<BinaryWriter>>> mHits = new List<KeyValuePair<float, Action<BinaryWriter>>>();   // by the time the shell arrives
		readonly Dictionary<short, float> mDiedAt = new Dictionary<short, float>(), mLastShot = new Dictionary<short, float>();
		readonly Dictionary<short, int> mBurst = new Dictionary<short, int>();
		short mShell;
		float mLastPlay = -1;
		public short[] capturedBy = { -1, -1, -1 }, Obtainables;
		public float[] score = new float[2], obtainableUp;
		public float[,] capture = new float[3, 2];
		public int[,] onPoint = new int[3, 2];

		string[] MapRow { get { return Server.Row("Map", Map); } }
		static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		// Map row: kind, name, scale, centre, n capture points ×3, n obtainables ×3.
		List<float[]> Places(bool obtainables)
		{
			List<float[]> l = new List<float[]>();
			string[] r = MapRow;
			if (r == null) return l;
			int n = 6, count = int.Parse(r[n++]);
			if (obtainables) { n += count * 3; count = int.Parse(r[n++]); }
			for (int i = 0; i < count; i++, n += 3) l.Add(new[] { F(r[n]), F(r[n + 1]), F(r[n + 2]) });
			return l;
		}

		public void InitObtainables()
		{
			if (Obtainables != null) return;
			int n = Places(true).Count;
			Obtainables = new short[n]; obtainableUp = new float[n];
			for (int i = 0; i < n; i++) Obtainables[i] = (short)(i % 6);
		}

		// A shot: out in the next snapshot with the magazine left; its hit (or miss) when the shell arrives.
		public void Shoot(MatchPlayer p, short weapon, short targetId, float[] at)
		{
			if (state != GameFlow.ServerState.Playing || !p.living || p.vehicle == null) return;
			float now = Server.GameTime, last;
			string[] ammo = AmmoRow(p);
			int size = ammo != null ? int.Parse(ammo[19]) : 1, burst;
			float reload = ammo != null ? F(ammo[20]) : 1, speed = ammo != null ? F(ammo[2]) : 200;
			mLastShot.TryGetValue(p.id, out last); mBurst.TryGetValue(p.id, out burst);
			mBurst[p.id] = burst = now - last >= reload ? 1 : burst + 1;
			mLastShot[p.id] = now;
			p.shots++;
			Fire(p, weapon, (short)Math.Max(0, size - burst), speed, targetId, at, DamageSource.Weapon, 0, Settings.hitDamage);
		}

		// The Ammo row of the player's tank (Tank row's ammo kind).
		string[] AmmoRow(MatchPlayer p)
		{
			string[] tank = Server.Row("Tank", p.vehicle.kind);
			return tank == null ? null : Server.Row("Ammo", short.Parse(tank[26]));
		}

		// A shell of the weapon (an ability's: weapon -1, its kind in the magazine's place) at the target or the aimed-at enemy in range; the hit deals the damage from the source.
		public void Fire(MatchPlayer p, short weapon, short magazine, float speed, short targetId, float[] at, DamageSource source, short sourceData, int damage)
		{
			string[] tank = Server.Row("Tank", p.vehicle.kind);
			float range = tank != null ? F(tank[17]) : 100;
			MatchPlayer t = targetId > 0 ? Players.Find(x => x.id == targetId) : Aimed(p, at, range);
			if (t != null && (!t.living || t.team == p.team || Dist(p, t.x, t.z) > range)) t = null;
			float sx = p.x, sy = p.y + 2, sz = p.z;
			float[] to = t != null ? new[] { t.x, t.y + 1, t.z } : at ?? new[] { sx, sy, sz + 1 };
			float dx = to[0] - sx, dy = to[1] - sy, dz = to[2] - sz, len = Math.Max(0.01f, (float)Math.Sqrt(dx * dx + dy * dy + dz * dz));
			short shell = ++mShell;
			mShots.Add(w => {
				w.Write(p.id); w.Write(shell); w.Write(weapon); w.Write(magazine); w.Write(sx); w.Write(sy); w.Write(sz);
				w.Write(t != null ? t.id : (short)0); w.Write(0f); w.Write(0f); w.Write(0f); w.Write(dx / len); w.Write(dy / len); w.Write(dz / len); w.Write(speed);
			});
			mHits.Add(new KeyValuePair<float, Action<BinaryWriter>>(Server.GameTime + len / speed, w => Hit(w, p, t, shell, to, source, sourceData, damage)));
		}

		// The nearest living enemy in range whose tank the line of fire passes within reach of.
		MatchPlayer Aimed(MatchPlayer p, float[] at, float range)
		{
			if (at == null) return null;
			float dx = at[0] - p.x, dz = at[2] - p.z, len = (float)Math.Sqrt(dx * dx + dz * dz);
			if (len < 0.01f) return null;
			dx /= len; dz /= len;
			return Players.Where(e => e.living && e.team != p.team && Dist(p, e.x, e.z) <= range)
				.Where(e => (e.x - p.x) * dx + (e.z - p.z) * dz > 0 && Math.Abs((e.x - p.x) * dz - (e.z - p.z) * dx) <= Reach)
				.OrderBy(e => Dist(p, e.x, e.z)).FirstOrDefault();
		}

		static float Dist(MatchPlayer p, float x, float z) { return (float)Math.Sqrt((p.x - x) * (p.x - x) + (p.z - z) * (p.z - z)); }

		// Hit: Int16 shell, 3×Single position, ShellDamage (dealer, taker, source, source data, [ultimate, part, critical, Int32 damage, final blow]); a taker dead by then is a miss.
		void Hit(BinaryWriter w, MatchPlayer dealer, MatchPlayer taker, short shell, float[] at, DamageSource source, short sourceData, int damage)
		{
			w.Write(shell);
			if (taker != null && !taker.living) taker = null;
			if (taker == null) { w.Write(at[0]); w.Write(at[1]); w.Write(at[2]); w.Write(dealer.id); w.Write((short)0); w.Write((short)source); w.Write(sourceData); return; }
			damage = HitTaken(taker, damage);
			taker.hp = (short)Math.Max(0, taker.hp - damage);
			bool final = taker.hp == 0;
			dealer.hits++; dealer.output += damage; taker.taken += damage;
			if (final) { taker.living = false; dealer.kills++; mDiedAt[taker.id] = Server.GameTime; PassiveActivation(dealer, SkillTrigger.KillStockpile); }
			w.Write(taker.x); w.Write(taker.y + 1); w.Write(taker.z);
			w.Write(dealer.id); w.Write(taker.id); w.Write((short)source); w.Write(sourceData);
			w.Write(false); w.Write((short)VehiclePart.HullFront); w.Write(false); w.Write(damage); w.Write(final);
		}

		// The snapshot's shots, the hits that have arrived, no machine-gun hits, no damage over time.
		void WriteEvents(BinaryWriter w)
		{
			float now = Server.GameTime;
			List<Action<BinaryWriter>> hits = mHits.Where(h => h.Key <= now).Select(h => h.Value).ToList();
			mHits.RemoveAll(h => h.Key <= now);
			w.Write((short)mShots.Count); foreach (Action<BinaryWriter> a in mShots) a(w);
			w.Write((short)hits.Count); foreach (Action<BinaryWriter> a in hits) a(w);
			w.Write((short)0); w.Write((short)0);
			mShots.Clear();
		}

		public void Respawn(MatchPlayer p) { Spawn(p, Server.GameTime); }

		// The tank the client's vehicle switch shows selected while picks are left (Player.HasVehicleAvailable): the one last selected since the last pick, else the first not picked in the switch's order (VehicleSwitch: class, then the Tank table's).
		VehicleState NextPick(MatchPlayer p)
		{
			if (p.picks.Count >= MaxPicks) return null;
			List<VehicleState> left = p.vehicles.Where(v => !p.picks.Contains(v.kind)).ToList();
			if (left.Count == 0) return null;
			List<short> order = Server.Rows("Tank").OrderBy(r => int.Parse(r[2])).Select(r => short.Parse(r[0])).ToList();
			return left.FirstOrDefault(v => v.kind == p.selected) ?? left.OrderBy(v => order.IndexOf(v.kind)).First();
		}

		// Each tick in play: the dead back after the respawn time in a pick of their own (none left: out), the bots, captures, grabs (the grabber keeps the type), and a Deathmatch team out of lives loses.
		void Play(float now)
		{
			float dt = mLastPlay < 0 ? 0 : now - mLastPlay, died;
			mLastPlay = now;
			foreach (MatchPlayer p in Players)
			{
				VehicleState next = !p.living && p.respawns > 0 && p.vehicle != null && mDiedAt.TryGetValue(p.id, out died) && now - died >= Settings.respawnTime ? NextPick(p) : null;
				if (next != null) Switch(p, next.kind);
			}
			Bots(dt);
			InitObtainables();
			List<float[]> spots = Places(true);
			for (short i = 0; i < spots.Count; i++)
			{
				float[] s = spots[i];
				MatchPlayer g = now < obtainableUp[i] ? null : Players.FirstOrDefault(p => p.living && p.respawns > 0 && Dist(p, s[0], s[2]) <= GrabRadius);
				if (g == null) continue;
				g.obtained = Obtainables[i];
				short id = i, next = Obtainables[i] = (short)((Obtainables[i] + 1) % 6);
				obtainableUp[i] = now + ObtainableCooldown;
				Conn.Send(UserMessage.ObtainableGrab, w => { w.Write(id); w.Write(g.id); w.Write(next); });
			}
			if (Mode == GameMode.Competitive) Capture(now, dt);
			else if (Mode == GameMode.Deathmatch || Mode == GameMode.AI)
				for (short t = 1; t <= 2; t++)
					if (Players.Where(p => p.team != t).Sum(p => p.kills) >= Players.Count / 2) { End((short)(3 - t)); return; }
		}

		// Outside the tutorials, while the settings give bots an interval: each living bot turns toward the nearest living foe at its tank's angular speed
		// and drives at its forward speed until within the settings' range, then fires at it each interval.
		void Bots(float dt)
		{
			if (Settings.botInterval <= 0 || Mode == GameMode.TutorialControls || Mode == GameMode.TutorialRehearsal) return;
			foreach (MatchPlayer p in Players.Where(x => x != Local && x.living && x.vehicle != null))
			{
				MatchPlayer foe = Nearest(p);
				p.speed = 0; p.throttleState = 0;
				if (foe == null) continue;
				string[] tank = Server.Row("Tank", p.vehicle.kind);
				float dist = Dist(p, foe.x, foe.z), turn = (float)(Math.Atan2(foe.x - p.x, foe.z - p.z) * 180 / Math.PI) - p.rotation, most = F(tank[6]) * dt;
				turn = ((turn % 360) + 540) % 360 - 180;
				p.rotation = (p.rotation + Math.Max(-most, Math.Min(most, turn)) + 360) % 360;
				if (dist <= Settings.botRange) { Volley(p, foe, Settings.botInterval); continue; }
				float step = Math.Min(F(tank[4]) * dt, dist - Settings.botRange), r = p.rotation * (float)Math.PI / 180;
				p.x += step * (float)Math.Sin(r); p.z += step * (float)Math.Cos(r);
				p.speed = F(tank[4]); p.throttleState = 1;
			}
		}

		MatchPlayer Nearest(MatchPlayer p) { return Players.Where(e => e.living && e.respawns > 0 && e.team != p.team).OrderBy(e => Dist(p, e.x, e.z)).FirstOrDefault(); }

		// A main-gun shot at the foe once the interval has passed since the player's last shot and its spawn.
		void Volley(MatchPlayer p, MatchPlayer foe, float interval)
		{
			float last;
			mLastShot.TryGetValue(p.id, out last);
			if (Server.GameTime - Math.Max(last, p.spawnedAt) >= interval) Shoot(p, 0, foe.id, null);
		}

		// A point goes to the team alone on it for the capture time; each held point scores for its team; 100 wins.
		void Capture(float now, float dt)
		{
			List<float[]> points = Places(false);
			for (int i = 0; i < 3; i++)
			{
				for (int t = 0; t < 2; t++) onPoint[i, t] = i < points.Count ? Players.Count(p => p.living && p.respawns > 0 && p.team == t + 1 && Dist(p, points[i][0], points[i][2]) <= PointRadius) : 0;
				for (int t = 0; t < 2; t++)
				{
					bool alone = onPoint[i, t] > 0 && onPoint[i, 1 - t] == 0 && capturedBy[i] != t;
					capture[i, t] = alone ? Math.Min(1, capture[i, t] + dt / Settings.captureTime) : 0;
					if (capture[i, t] >= 1) { capturedBy[i] = (short)t; capture[i, t] = 0; }
				}
			}
			for (int t = 0; t < 2; t++)
			{
				score[t] = Math.Min(100, score[t] + dt * Settings.capturePoints * capturedBy.Count(c => c == t));
				if (score[t] >= 100) { End((short)(t + 1)); return; }
			}
		}

		// King of the Hill: 3×Int16 captured by (team index, -1 none), per team Single score and per point Int16 players on it, Single capture progress.
		void WriteCapture(BinaryWriter w)
		{
			foreach (short c in capturedBy) w.Write(c);
			for (int t = 0; t < 2; t++) { w.Write(score[t]); for (int i = 0; i < 3; i++) { w.Write((short)onPoint[i, t]); w.Write(capture[i, t]); } }
		}
	}
}
