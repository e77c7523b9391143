// Stand-in battle server's mines: the mine launcher's install, the mine placed, tripped by a foe in its sensor radius and blown after its delay (MineUpdate), hurting the foes in its radius with its damage.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace GameServer
{
	public partial class StandInServer
	{
		public const short MineLauncher = 4025;

		partial void RegisterMines()
		{
			Action<Connection, BinaryReader> echo = mHandlers[UserMessage.AbilityTrigger];
			On(UserMessage.AbilityTrigger, (c, br) => {
				long at = br.BaseStream.Position;
				short kind = br.ReadInt16();
				br.BaseStream.Position = at;
				if (kind != MineLauncher) { echo(c, br); return; }
				InMatch(c, m => {
					if (m.Local.vehicle == null || !m.Local.living || m.state != GameFlow.ServerState.Playing) return;
					short variant = AbilityVariant(m, kind);
					m.Conn.Send(UserMessage.AbilityTrigger, w => { w.Write(m.Local.id); w.Write(kind); w.Write(variant); w.Write((short)0); });
					Dictionary<string, float> a = AbilityValues(m.Local, kind);
					m.Mines.Add(new Match.Mine { owner = m.Local, variant = variant, at = GameTime + a["install_time"], radius = a["sensor_radius"], delay = a["delay"], damage = (int)a["damage"] });
				});
			});
		}

		// The numbers of the ability's block in the vehicle's character file.
		Dictionary<string, float> AbilityValues(MatchPlayer p, short kind) { return Values(CharacterLines(p), kind); }

		// The numbers of an ability file (characters/ability_<kind>.txt).
		internal Dictionary<string, float> AbilityFile(short kind) { return Values(Lines("ability_" + kind), 0); }

		// The numbers of the lines: of the ability's block, or (kind 0) all.
		static Dictionary<string, float> Values(string[] lines, short kind)
		{
			var d = new Dictionary<string, float> { { "install_time", 0 }, { "sensor_radius", 0 }, { "delay", 0 }, { "damage", 0 }, { "duration", 0 }, { "rate", 0 }, { "reduction", 0 } };
			bool inside = kind == 0;
			float v;
			foreach (string l in lines)
			{
				string[] f = l.Trim().Split(' ');
				if (f[0] == "ability") inside = f.Length > 1 && f[1] == kind.ToString();
				else if (inside && f.Length > 1 && float.TryParse(f[1], NumberStyles.Float, CultureInfo.InvariantCulture, out v)) d[f[0]] = v;
			}
			return d;
		}

		// The lines of the vehicle's character file (characters/<tank name key>.txt).
		string[] CharacterLines(MatchPlayer p)
		{
			string[] tank = Row("Tank", p.vehicle.kind);
			return tank == null ? new string[0] : Lines(tank[1]);
		}

		// The lines of characters/<name>.txt.
		string[] Lines(string name)
		{
			string file = AssetFolder == null ? null : Path.Combine(AssetFolder, "characters", name + ".txt");
			return file != null && File.Exists(file) ? File.ReadAllLines(file) : new string[0];
		}
	}

	public partial class Match
	{
		public class Mine { public short id; public MatchPlayer owner; public short variant; public float at, radius, delay, x, y, z, blowAt = -1; public int damage; public bool placed; }
		public readonly List<Mine> Mines = new List<Mine>();
		short mMineId;

		// Installed mines go down where their owner stands (3 at most each); a living foe in the sensor radius starts the countdown (1), then it blows (2)
		// and each living foe in the radius takes the mine's damage (a hit of the ability in the next snapshot).
		void TickMines(float now)
		{
			foreach (Mine n in Mines.ToList())
			{
				MatchPlayer o = n.owner;
				if (!n.placed)
				{
					if (now < n.at) continue;
					if (!o.living) { Mines.Remove(n); continue; }
					n.placed = true; n.id = ++mMineId; n.x = o.x; n.y = o.y; n.z = o.z;
					Conn.Send(UserMessage.AbilityTrigger, w => { w.Write(o.id); w.Write(StandInServer.MineLauncher); w.Write(n.variant); w.Write((short)1); w.Write(n.id); w.Write(n.x); w.Write(n.y); w.Write(n.z); });
					List<Mine> own = Mines.Where(x => x.owner == o && x.placed).ToList();
					if (own.Count > 3) Mines.Remove(own[0]);
				}
				else if (n.blowAt < 0 && Players.Any(p => p.living && p.team != o.team && Dist(p, n.x, n.z) <= n.radius))
				{
					n.blowAt = now + n.delay;
					Conn.Send(UserMessage.MineUpdate, w => { w.Write(n.id); w.Write((short)1); });
				}
				else if (n.blowAt >= 0 && now >= n.blowAt)
				{
					Mines.Remove(n);
					Conn.Send(UserMessage.MineUpdate, w => { w.Write(n.id); w.Write((short)2); });
					foreach (MatchPlayer f in Players.Where(p => p.living && p.team != o.team && Dist(p, n.x, n.z) <= n.radius).ToList())
					{
						short shell = ++mShell;
						float[] at = { f.x, f.y + 1, f.z };
						mHits.Add(new KeyValuePair<float, Action<BinaryWriter>>(now, w => Hit(w, o, f, shell, at, DamageSource.Ability, StandInServer.MineLauncher, n.damage)));
					}
				}
			}
		}
	}
}
