// Stand-in forward server: crew (battle seats, fusion, evolve, recruit) and the skill tree's research, in the layouts LocalInventory and LocalSkilltree read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServer
{
	public partial class StandInServer
	{
		readonly Random mCrewRandom = new Random();

		partial void RegisterCrew()
		{
			On(UserMessage.CrewSync, (c, br) => { AccountState a = Account(c); for (int i = 0; i < a.battleCrews.Length; i++) a.battleCrews[i] = br.ReadInt16(); });
			On(UserMessage.CrewFusion, (c, br) => {
				ItemState t = CrewGet(br.ReadInt16());
				short n = br.ReadInt16();
				List<ItemState> food = new List<ItemState>();
				for (int i = 0; i < n; i++) { ItemState f = CrewGet(br.ReadInt16()); if (f != null && f != t) food.Add(f); }
				if (t == null || food.Count == 0 || CrewFusionRow(t.level, CrewRating(t.kind))[2] == "0") return;
				short r = CrewRating(t.kind);
				long gain = food.Sum(f => long.Parse(CrewFusionRow(f.level, CrewRating(f.kind))[3]));
				long room = Enumerable.Range(t.level, Defines.MaxCrewLevel - t.level).Sum(l => long.Parse(CrewFusionRow((short)l, r)[2])) - t.exp;
				if (!CrewPay(c, Currency.Gold, Defines.CrewCostCoinPerExp * Math.Min(gain, room))) return;
				t.exp += gain;
				for (long need; (need = long.Parse(CrewFusionRow(t.level, r)[2])) != 0 && t.exp >= need; t.level++) t.exp -= need;
				if (t.level >= Defines.MaxCrewLevel) t.exp = 0;
				CrewReply(c, UserMessage.CrewFusion, t, food);
			});
			On(UserMessage.CrewEvolve, (c, br) => {
				ItemState t = CrewGet(br.ReadInt16());
				List<ItemState> food = new List<ItemState>();
				while (br.BaseStream.Position < br.BaseStream.Length) { ItemState f = CrewGet(br.ReadInt16()); if (f != null && f != t) food.Add(f); }
				if (t == null) return;
				string[] row = Rows("Crew").First(x => x[0] == t.kind.ToString());
				short r = short.Parse(row[2]), to = short.Parse(row[3]);
				if (to == 0 || t.level != Defines.MaxCrewLevel || food.Count < Defines.NumCrewEvolveMaterials[r - 1] || food.Any(f => CrewRating(f.kind) != r)) return;
				if (!CrewPay(c, Currency.Gold, r < 5 ? Defines.CrewEvoloveCosts[r - 1] : 0)) return;
				t.kind = to; t.level = 1; t.exp = 0;
				CrewReply(c, UserMessage.CrewEvolve, t, food);
			});
			On(UserMessage.CrewRecruit, (c, br) => {
				short type = br.ReadInt16(), count = br.ReadInt16();
				bool free = br.ReadInt16() != 0;
				AccountState a = Account(c);
				free = free && type == 1 && count == 0 && At(a.freeRecruit) + Defines.FreeRecruitInterval <= Now;
				if (!free && !CrewPay(c, type == 0 ? Currency.Gold : Currency.Diamond, (count == 0 ? Defines.RecruitPrices : Defines.RecruitPricesSeries)[type])) return;
				if (free) a.freeRecruit = -1;
				List<string[]> pool = Rows("Crew").Where(x => x[5] == "1").ToList();
				List<ItemState> got = new List<ItemState>();
				for (int i = 0; i < Defines.RecruitBatch[count]; i++) {
					List<string[]> from = pool;
					if (++a.recruitEnsure[type] >= Defines.RecruitEnsureTimes[type]) {
						a.recruitEnsure[type] = 0;
						List<string[]> high = pool.Where(x => short.Parse(x[2]) >= Defines.RecruitEnsureRating[type]).ToList();
						if (high.Count > 0) from = high;
					}
					ItemState n = new ItemState { id = CrewNewId(), kind = short.Parse(from[mCrewRandom.Next(from.Count)][0]), level = 1 };
					State.crews.Add(n);
					got.Add(n);
					c.Send(UserMessage.CrewAdd, w => CrewWrite(w, n));
				}
				c.Send(UserMessage.CrewRecruit, w => {
					w.Write(type); w.Write(count);
					foreach (ItemState n in got) w.Write(n.id);
					w.Write(At(a.freeRecruit)); w.Write(a.recruitEnsure[type]);
				});
			});

			On(UserMessage.SkilltreeResearch, (c, br) => {
				short kind = br.ReadInt16(), level = br.ReadInt16();
				ItemState t = State.skilltree.Find(x => x.kind == kind);
				string[] row = Rows("Skilltree").FirstOrDefault(x => x[0] == kind.ToString());
				if (row == null || State.skilltree.Any(x => SkillUnlock(x) > Now) || level != (t == null ? 1 : t.level + 1) || level > Defines.MaxSkilltreeLevel) return;
				if (t == null) State.skilltree.Add(t = new ItemState { kind = kind });
				t.level = level; t.time = long.Parse(row[4 + level]); t.exp = Now + t.time;
				SkillUpdate(c, t);
			});
			On(UserMessage.SkilltreeInstantFinish, (c, br) => {
				short kind = br.ReadInt16(), level = br.ReadInt16();
				ItemState t = State.skilltree.Find(x => x.kind == kind && x.level == level);
				if (t == null || SkillUnlock(t) <= Now) return;
				string[] row = Rows("Skilltree").First(x => x[0] == kind.ToString());
				long cost = kind == 1 && level == 1 ? 0 : (long)Math.Ceiling(int.Parse(row[15]) * (SkillUnlock(t) - Now) / 3600.0);
				if (cost > 0 && !CrewPay(c, Currency.Diamond, cost)) return;
				t.time = t.exp = 0;
				SkillUpdate(c, t);
			});
			On(UserMessage.SkilltreeResearchCancel, (c, br) => {
				short kind = br.ReadInt16(), level = br.ReadInt16();
				ItemState t = State.skilltree.Find(x => x.kind == kind && x.level == level);
				if (t == null || SkillUnlock(t) <= Now) return;
				t.time = t.exp = 0;
				if (--t.level > 0) { SkillUpdate(c, t); return; }
				State.skilltree.Remove(t);
				c.Send(UserMessage.SkilltreeRemove, w => w.Write(kind));
			});
			On(UserMessage.SkilltreeResearchCheckin, (c, br) => {
				ItemState t = State.skilltree.Find(x => x.kind == br.ReadInt16());
				if (t == null || (t.exp != 0 && t.exp > Now)) return;
				t.time = t.exp = 0;
				SkillUpdate(c, t);
			});
		}

		// A research's end (unix seconds): set by this server, or relative to now as the state file gives it; 0 = none.
		static long SkillUnlock(ItemState t) { return t.exp != 0 ? t.exp : At(t.time); }

		static void SkillUpdate(Connection c, ItemState t)
		{
			c.Send(UserMessage.SkilltreeUpdate, w => { w.Write(t.kind); w.Write(t.level); w.Write(SkillUnlock(t)); });
		}

		public AccountState CrewAccount(string name) { AccountState a; mAccounts.TryGetValue(name, out a); return a; }

		ItemState CrewGet(short id) { return State.crews.Find(x => x.id == id); }

		short CrewRating(short kind) { return short.Parse(Rows("Crew").First(x => x[0] == kind.ToString())[2]); }

		string[] CrewFusionRow(short level, short rating)
		{
			return Rows("CrewFusion").FirstOrDefault(x => x[0] == level.ToString() && x[1] == rating.ToString()) ?? new[] { "", "", "0", "0" };
		}

		static void CrewWrite(BinaryWriter w, ItemState i) { w.Write(i.id); w.Write(i.kind); w.Write(i.level); w.Write(i.exp); }

		// The grown crew member, then the ones used up (removed from the inventory).
		void CrewReply(Connection c, UserMessage m, ItemState t, List<ItemState> food)
		{
			foreach (ItemState f in food) State.crews.Remove(f);
			c.Send(m, w => { CrewWrite(w, t); w.Write((short)food.Count); foreach (ItemState f in food) w.Write(f.id); });
		}

		// Takes the price in gold or diamonds and tells the client; false (nothing taken) when the account has too little.
		bool CrewPay(Connection c, Currency cur, long price)
		{
			AccountState a = Account(c);
			if ((cur == Currency.Gold ? a.gold : a.diamond) < price) return false;
			if (cur == Currency.Gold) { a.gold -= price; c.Send(UserMessage.UpdateGold, w => w.Write(a.gold)); }
			else { a.diamond -= price; c.Send(UserMessage.UpdateDiamond, w => w.Write(a.diamond)); }
			return true;
		}

		short CrewNewId()
		{
			IEnumerable<short> ids = State.vehicles.Select(x => x.id).Concat(State.staff.Select(x => x.id))
				.Concat(new[] { State.crews, State.chests, State.trialCards, State.exteriors }.SelectMany(l => l.Select(x => x.id)));
			return (short)(ids.DefaultIfEmpty((short)0).Max() + 1);
		}
	}
}
