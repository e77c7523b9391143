// Stand-in battle server's abilities: AbilityTrigger echoed to the match as [player id][kind][variant] + the request's own payload;
// an ability with a shell speed fires its shell at the locked-on or aimed-at foe, an ultimate runs its duration; a kill sets off the staff skills that a kill triggers (PassiveActivation);
// a hit taken sets off the hit-taken passive (AbilityTrigger from the server).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServer
{
	public partial class StandInServer
	{
		public const short ReductionOnHitTaken = 3010, UltimateSlot = 100;

		partial void RegisterAbilities()
		{
			On(UserMessage.AbilityTrigger, (c, br) => InMatch(c, m => {
				short kind = br.ReadInt16();
				byte[] rest = br.ReadBytes((int)(br.BaseStream.Length - br.BaseStream.Position));
				if (m.Local.vehicle == null || !m.Local.living) return;
				short variant = AbilityVariant(m, kind);
				m.Conn.Send(UserMessage.AbilityTrigger, w => { w.Write(m.Local.id); w.Write(kind); w.Write(variant); w.Write(rest); });
				Dictionary<string, float> a = AbilityValues(m.Local, kind);
				float speed, damage, slot;
				if (a.TryGetValue("slot", out slot) && slot == UltimateSlot) m.Local.ultimateUntil = GameTime + a["duration"];
				if (!a.TryGetValue("speed", out speed) || rest.Length < 2) return;
				short target = BitConverter.ToInt16(rest, 0);
				float[] at = target == 0 && rest.Length >= 14 ? new[] { BitConverter.ToSingle(rest, 2), BitConverter.ToSingle(rest, 6), BitConverter.ToSingle(rest, 10) } : null;
				m.Fire(m.Local, -1, kind, speed, target, at, DamageSource.Ability, kind, a.TryGetValue("damage", out damage) ? (int)damage : 0);
			}));
		}

		// The grabbed pickup's type for the pickup's ability, -1 for an ability of the vehicle's character file, else the variant of the staff or skill-tree skill that gives it.
		short AbilityVariant(Match m, short kind)
		{
			if (kind == AbilityKind.Obtain) return m.Local.obtained;
			if (CharacterLines(m.Local).Any(l => l.Trim() == "ability " + kind)) return -1;
			string[] a = SkillAbilities(m).FirstOrDefault(x => short.Parse(x[0]) == kind);
			return a != null && a.Length > 1 ? short.Parse(a[1]) : (short)0;
		}

		// The abilities (kind, variant) that the staff on the player's vehicle and the skill-tree skills give, as their Skill rows name them.
		internal IEnumerable<string[]> SkillAbilities(Match m)
		{
			var skills = State.staff.Where(s => m.Local.vehicle.staff.Contains(s.id)).Select(s => s.skill)
				.Concat(State.skilltree.Select(t => { string[] r = Row("Skilltree", t.kind); return r != null ? short.Parse(r[r.Length - 1]) : (short)0; }));
			return skills.Select(s => Row("Skill", s)).Where(r => r != null).Select(r => r[4].Split('_'));
		}
	}

	public partial class Match
	{
		readonly Random mRandom = new Random();

		// The player's hit-taken passive (its ability file's rate and reduction): set off at its rate, it lowers the damage; AbilityTrigger [player id][kind][variant][Int16 set off] goes out before the hit.
		int HitTaken(MatchPlayer taker, int damage)
		{
			if (taker != Local) return damage;
			foreach (string[] a in Server.SkillAbilities(this).Where(x => short.Parse(x[0]) == StandInServer.ReductionOnHitTaken).ToList())
			{
				Dictionary<string, float> v = Server.AbilityFile(StandInServer.ReductionOnHitTaken);
				bool on = mRandom.NextDouble() < v["rate"];
				short variant = a.Length > 1 ? short.Parse(a[1]) : (short)0;
				Conn.Send(UserMessage.AbilityTrigger, w => { w.Write(taker.id); w.Write(StandInServer.ReductionOnHitTaken); w.Write(variant); w.Write((short)(on ? 1 : 0)); });
				if (on) damage = (int)Math.Round(damage * (1 - v["reduction"]));
			}
			return damage;
		}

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
