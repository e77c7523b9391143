// Stand-in battle server's abilities: AbilityTrigger echoed to the match as [player id][kind][variant] + the request's own payload;
// an ability with a shell speed fires its shell at the locked-on or aimed-at foe; a kill sets off the staff skills that a kill triggers (PassiveActivation).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServer
{
	public partial class StandInServer
	{
		partial void RegisterAbilities()
		{
			On(UserMessage.AbilityTrigger, (c, br) => InMatch(c, m => {
				short kind = br.ReadInt16();
				byte[] rest = br.ReadBytes((int)(br.BaseStream.Length - br.BaseStream.Position));
				if (m.Local.vehicle == null || !m.Local.living) return;
				short variant = AbilityVariant(m, kind);
				m.Conn.Send(UserMessage.AbilityTrigger, w => { w.Write(m.Local.id); w.Write(kind); w.Write(variant); w.Write(rest); });
				Dictionary<string, float> a = AbilityValues(m.Local, kind);
				float speed, damage;
				if (!a.TryGetValue("speed", out speed) || rest.Length < 2) return;
				short target = BitConverter.ToInt16(rest, 0);
				float[] at = target == 0 && rest.Length >= 14 ? new[] { BitConverter.ToSingle(rest, 2), BitConverter.ToSingle(rest, 6), BitConverter.ToSingle(rest, 10) } : null;
				m.Fire(m.Local, -1, kind, speed, target, at, DamageSource.Ability, kind, a.TryGetValue("damage", out damage) ? (int)damage : 0);
			}));
		}

		// -1 for an ability of the vehicle's character file, else the variant of the staff or skill-tree skill that gives it.
		short AbilityVariant(Match m, short kind)
		{
			if (CharacterLines(m.Local).Any(l => l.Trim() == "ability " + kind)) return -1;
			var skills = State.staff.Where(s => m.Local.vehicle.staff.Contains(s.id)).Select(s => s.skill)
				.Concat(State.skilltree.Select(t => { string[] r = Row("Skilltree", t.kind); return r != null ? short.Parse(r[r.Length - 1]) : (short)0; }));
			foreach (short skill in skills)
			{
				string[] r = Row("Skill", skill);
				string[] a = r == null ? null : r[4].Split('_');
				if (a != null && short.Parse(a[0]) == kind) return a.Length > 1 ? short.Parse(a[1]) : (short)0;
			}
			return 0;
		}
	}

	public partial class Match
	{
		// PassiveActivation: Int16 staff kind, Int16 skill kind, for each staff on the player's vehicle whose skill the trigger sets off.
		void PassiveActivation(MatchPlayer p, SkillTrigger trigger)
		{
			if (p != Local || p.vehicle == null) return;
			foreach (StaffState s in Server.State.staff.Where(x => p.vehicle.staff.Contains(x.id)))
			{
				string[] r = Server.Row("Skill", s.skill);
				if (r != null && short.Parse(r[5]) == (short)trigger) Conn.Send(UserMessage.PassiveActivation, w => { w.Write(s.kind); w.Write(s.skill); });
			}
		}
	}
}
