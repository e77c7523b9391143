// Stand-in forward server: the garage (tanks, trial cards, exteriors, mastery, staff, chests), replies built from the request, the state and the data tables.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServer
{
	public partial class StandInServer
	{
		partial void RegisterGarage()
		{
			On(UserMessage.VehicleUnlock, (c, br) => {
				short kind = br.ReadInt16();
				Currency cur = (Currency)br.ReadInt16();
				string[] t = Row("Tank", kind);
				VehicleState v = State.vehicles.Find(x => x.kind == kind);
				if (t == null || v == null || v.owned || cur >= Currency.Count || !GarageCharge(c, cur, long.Parse(t[31 + (int)cur]))) return;
				v.owned = true; v.expire = 0;
				c.Send(UserMessage.VehicleUpgrade, w => WriteVehicle(w, v));
			});
			On(UserMessage.TrialCardComsume, (c, br) => {
				short kind = br.ReadInt16();
				ItemState card = State.trialCards.Find(x => x.kind == kind && x.stack > 0);
				VehicleState v = State.vehicles.Find(x => x.kind == kind);
				if (card == null || v == null) return;
				card.stack--;
				v.expire = Math.Max(v.expire, 0) + 86400;
				c.Send(UserMessage.TrialCardUpdate, w => { w.Write(card.id); w.Write(card.kind); w.Write(card.stack); });
				c.Send(UserMessage.VehicleUpgrade, w => WriteVehicle(w, v));
			});
			On(UserMessage.PurchaseExterior, (c, br) => {
				short kind = br.ReadInt16();
				string[] e = Row("Exterior", kind);
				if (e == null || State.exteriors.Exists(x => x.kind == kind) || !GarageCharge(c, Currency.Ticket, long.Parse(e[6]))) return;
				ItemState x2 = new ItemState { id = GarageNewId(), kind = kind };
				State.exteriors.Add(x2);
				c.Send(UserMessage.ExteriorAdd, w => { w.Write(x2.id); w.Write(x2.kind); });
				VehicleState v = State.vehicles.Find(x => x.kind == short.Parse(e[2]) && x.owned);   // bought for its tank: worn at once
				if (v != null) { v.exterior = x2.id; c.Send(UserMessage.VehicleEquipExterior, w => { w.Write(v.id); w.Write(x2.id); }); }
			});
			On(UserMessage.VehicleEquipExterior, (c, br) => {
				short id = br.ReadInt16(), ext = br.ReadInt16();
				VehicleState v = State.vehicles.Find(x => x.id == id);
				if (v == null || (ext != -1 && !State.exteriors.Exists(x => x.id == ext))) return;
				v.exterior = ext;
				c.Send(UserMessage.VehicleEquipExterior, w => { w.Write(id); w.Write(ext); });
			});
			On(UserMessage.VehicleMasteryGetReward, (c, br) => {
				short kind = br.ReadInt16();
				string[] m = Row("Mastery", kind);
				VehicleState v = m == null ? null : State.vehicles.Find(x => x.kind == short.Parse(m[1]));
				long bit = 1L << (kind % 100 - 1);
				if (v == null || v.mastery < long.Parse(m[2]) || (v.masteryRedeem & bit) != 0) return;
				v.masteryRedeem |= bit;
				for (int i = 0, n = int.Parse(m[5]); i < n; i++) GarageGrant(c, (RewardType)short.Parse(m[6 + i * 3]), short.Parse(m[7 + i * 3]), long.Parse(m[8 + i * 3]));
				c.Send(UserMessage.VehicleMasteryGetReward, w => { w.Write(kind); w.Write(v.id); w.Write(v.masteryRedeem); });
			});
			On(UserMessage.VehicleEquipStaff, (c, br) => {
				short vid = br.ReadInt16(), sid = br.ReadInt16();
				VehicleState v = State.vehicles.Find(x => x.id == vid);
				StaffState st = State.staff.Find(x => x.id == sid);
				if (v == null || st == null) return;
				int slot = int.Parse(Row("Staff", st.kind)[3]);
				VehicleState prev = State.vehicles.Find(x => x != v && x.staff[slot] == sid);
				if (prev != null) prev.staff[slot] = -1;
				v.staff[slot] = sid;
				c.Send(UserMessage.VehicleEquipStaff, w => { w.Write(vid); w.Write(sid); w.Write(prev == null ? (short)-1 : prev.id); });
			});
			On(UserMessage.VehicleDemountStaff, (c, br) => {
				short vid = br.ReadInt16(), sid = br.ReadInt16();
				VehicleState v = State.vehicles.Find(x => x.id == vid);
				short slot = v == null ? (short)-1 : (short)Array.IndexOf(v.staff, sid);
				if (slot < 0) return;
				v.staff[slot] = -1;
				c.Send(UserMessage.VehicleDemountStaff, w => { w.Write(vid); w.Write(slot); });
			});
			On(UserMessage.StaffUpgrade, (c, br) => {
				short sid = br.ReadInt16();
				short[] ids = new short[br.ReadInt16()];
				for (int i = 0; i < ids.Length; i++) ids[i] = br.ReadInt16();
				StaffState st = State.staff.Find(x => x.id == sid);
				List<StaffState> food = State.staff.FindAll(x => ids.Contains(x.id) && x != st && !State.vehicles.Exists(v => v.staff.Contains(x.id)));
				if (st == null || food.Count == 0) return;
				short rating = short.Parse(Row("Staff", st.kind)[2]);
				foreach (StaffState f in food) st.exp += GarageStaffCost(f.level, short.Parse(Row("Staff", f.kind)[2]))?[1] ?? 0;
				for (long[] up; st.level < 15 && (up = GarageStaffCost(st.level, rating)) != null && st.exp >= up[0]; st.level++) st.exp -= up[0];
				State.staff.RemoveAll(food.Contains);
				c.Send(UserMessage.StaffUpgrade, w => { WriteStaff(w, st); w.Write((short)food.Count); foreach (StaffState f in food) w.Write(f.id); });
			});
			On(UserMessage.ChestOpen, (c, br) => {
				short type = br.ReadInt16(), count = br.ReadInt16(), free = br.ReadInt16();
				AccountState a = Account(c);
				if (type < 0 || type >= Defines.ChestKinds.Length || (count != 1 && count != 5)) return;
				short kind = Defines.ChestKinds[type];
				ItemState chest = State.chests.Find(x => x.kind == kind);
				if (free != 0 ? type != 1 || count != 1 || (a.freeChest != 0 && At(a.freeChest) + Defines.FreeChestOpenInterval > Now) : chest == null || chest.stack < count) return;
				if (free != 0) a.freeChest = -1;
				else { chest.stack -= count; c.Send(UserMessage.ChestUpdate, w => { w.Write(chest.id); w.Write(chest.kind); w.Write(chest.stack); }); }
				// staff of the chest's quality or lower, taken in turn
				short quality = short.Parse(Row("Chest", kind)[2]);
				List<string[]> kinds = Rows("Staff").Where(r => short.Parse(r[2]) <= quality).ToList();
				List<short> got = new List<short>();
				for (int i = 0; i < count; i++) {
					string[] r = kinds[(a.chestOpens[type] + i) % kinds.Count];
					StaffState st = new StaffState { id = GarageNewId(), kind = short.Parse(r[0]), skill = short.Parse(r[4].Split('|')[0]) };
					State.staff.Add(st);
					got.Add(st.id);
					c.Send(UserMessage.StaffAdd, w => WriteStaff(w, st));
				}
				a.chestOpens[type] = (short)((a.chestOpens[type] + count) % 5);
				c.Send(UserMessage.ChestOpen, w => {
					w.Write(type); w.Write((ushort)got.Count); foreach (short id in got) w.Write(id);
					w.Write(a.chestOpens[type]); w.Write(At(a.freeChest));
				});
			});
		}

		// StaffUpgrade.txt: { experience to level up, experience given as material } of a staff of this level and rating.
		long[] GarageStaffCost(short level, short rating)
		{
			string[] r = Rows("StaffUpgrade").FirstOrDefault(x => short.Parse(x[0]) == level && short.Parse(x[1]) == rating);
			return r == null ? null : new[] { long.Parse(r[2]), long.Parse(r[3]) };
		}

		// Inventory ids are unique across every item type.
		short GarageNewId()
		{
			IEnumerable<short> ids = State.vehicles.Select(x => x.id).Concat(State.staff.Select(x => x.id))
				.Concat(new[] { State.crews, State.chests, State.trialCards, State.exteriors }.SelectMany(l => l.Select(x => x.id)));
			return (short)(ids.DefaultIfEmpty((short)0).Max() + 1);
		}

		// Takes the price from the account; false (nothing taken) when it has too little.
		bool GarageCharge(Connection c, Currency cur, long price)
		{
			AccountState a = Account(c);
			long have = cur == Currency.Gold ? a.gold : cur == Currency.Diamond ? a.diamond : a.ticket;
			if (price <= 0 || have < price) return false;
			GarageGrant(c, cur == Currency.Gold ? RewardType.Gold : cur == Currency.Diamond ? RewardType.Diamond : RewardType.Ticket, 0, -price);
			return true;
		}

		// Adds an amount of a currency to the account and tells the client.
		void GarageGrant(Connection c, RewardType type, short param, long amount)
		{
			AccountState a = Account(c);
			if (type == RewardType.Gold) { a.gold += amount; c.Send(UserMessage.UpdateGold, w => w.Write(a.gold)); }
			else if (type == RewardType.Diamond) { a.diamond += amount; c.Send(UserMessage.UpdateDiamond, w => w.Write(a.diamond)); }
			else if (type == RewardType.Ticket) { a.ticket += amount; c.Send(UserMessage.UpdateTicket, w => w.Write(a.ticket)); }
			else if (type == RewardType.Chest)
			{
				ItemState ch = State.chests.Find(x => x.kind == param);
				bool add = ch == null;
				if (add) State.chests.Add(ch = new ItemState { id = GarageNewId(), kind = param });
				ch.stack += amount;
				c.Send(add ? UserMessage.ChestAdd : UserMessage.ChestUpdate, w => { w.Write(ch.id); w.Write(ch.kind); w.Write(ch.stack); });
			}
		}
	}
}
