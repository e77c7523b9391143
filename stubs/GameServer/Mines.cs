// Stand-in battle server's mines: the mine launcher's install, the mine placed, tripped by a foe in its sensor radius and blown after its delay (MineUpdate).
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
					m.Mines.Add(new Match.Mine { owner = m.Local, variant = variant, at = GameTime + a["install_time"], radius = a["sensor_radius"], delay = a["delay"] });
				});
			});
		}

		// The numbers of the ability's block in the vehicle's character file.
		Dictionary<string, float> AbilityValues(MatchPlayer p, short kind)
		{
			var d = new Dictionary<string, float> { { "install_time", 0 }, { "sensor_radius", 0 }, { "delay", 0 } };
			bool inside = false;
			float v;
			foreach (string l in CharacterLines(p))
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
			string file = tank == null || AssetFolder == null ? null : Path.Combine(AssetFolder, "characters", tank[1] + ".txt");
			return file != null && File.Exists(file) ? File.ReadAllLines(file) : new string[0];
		}
	}

	public partial class Match
	{
		public class Mine { public short id; public MatchPlayer owner; public short variant; public float at, radius, delay, x, y, z, blowAt = -1; public bool placed; }
		public readonly List<Mine> Mines = new List<Mine>();
		short mMineId;

		// Installed mines go down where their owner stands (3 at most each); a living foe in the sensor radius starts the countdown (1), then it blows (2).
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
				}
			}
		}
	}
}
