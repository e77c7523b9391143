// Stand-in forward server: the store (gift packs, diamonds and cards, slot raffle), the WP store and chest, and recharge pushed by a test.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServer
{
	public partial class StandInServer
	{
		readonly Random mStoreRandom = new Random();

		partial void RegisterStore()
		{
			On(UserMessage.SalesRewardPurchase, (c, br) => {
				int id = br.ReadInt32();
				AccountState a = Account(c);
				long[] row = StoreRows("Rewards", id == 0 ? "FirstRecharge" : "Sales").FirstOrDefault(r => id == 0 || r[0] == id);
				if (row == null || State.salesPurchased.Contains(id) || (id == 0 ? a.moneySpent <= 0 : !StorePay(c, a, row[2]))) return;
				State.salesPurchased.Add(id);
				StoreGrant(c, RowRewards(row, id == 0 ? 0 : 3));
				c.Send(UserMessage.SalesRewardPurchase, w => w.Write(id));
			});
			On(UserMessage.PurchaseDiamond, (c, br) => {
				short i = br.ReadInt16();
				AccountState a = Account(c);
				if (i < 2 || i >= StoreDiamond.DiamondPurchaseAmount.Length || !StorePay(c, a, StoreDiamond.DiamondPurchasePrice[i])) return;
				StoreGrant(c, a, RewardType.Diamond, 0, StoreDiamond.DiamondPurchaseAmount[i]);
			});
			On(UserMessage.FreecaPurchase, (c, br) => {
				short days = br.ReadInt16();
				AccountState a = Account(c);
				bool week = days == (short)FreecaType.WeekCard;
				if ((!week && days != (short)FreecaType.MonthCard) || !StorePay(c, a, StoreDiamond.DiamondPurchasePrice[week ? 0 : 1])) return;
				// cards end at a server day's turn (06:00), as LocalAccount.GetLeftWeekDay counts them
				long turn = new DateTimeOffset(DateTimeOffset.FromUnixTimeSeconds(Now - 21600).LocalDateTime.Date).ToUnixTimeSeconds() + 21600;
				long end = Math.Max(At(week ? a.weekCard : a.monthCard), turn) + days * 86400L;
				if (week) a.weekCard = end - Now; else a.monthCard = end - Now;
				c.Send(UserMessage.FreecaPurchase, w => { w.Write(days); w.Write(end); });
			});
			On(UserMessage.Raffle, (c, br) => {
				short times = br.ReadInt16();
				AccountState a = Account(c);
				if ((times != 1 && times != 5) || !StorePay(c, a, times == 5 ? 270 : 60)) return;
				List<long[]> rows = StoreRows("Rewards", "Raffle").Where(r => r[0] > 0).ToList();
				List<long[]> won = Enumerable.Range(0, times).Select(i => StoreDraw(rows)).ToList();
				foreach (long[] r in won) StoreGrant(c, a, (RewardType)r[2], (short)r[3], r[4]);
				a.raffleTimes += times;
				c.Send(UserMessage.Raffle, w => { w.Write(a.raffleTimes); w.Write(times); foreach (long[] r in won) w.Write((short)r[0]); });
			});
			On(UserMessage.WPStorePurchase, (c, br) => {
				short id = br.ReadInt16();
				AccountState a = Account(c);
				long[] row = StoreRows("WPStore", null).FirstOrDefault(r => r[0] == id);
				bool ok = row != null && a.wpTicket >= row[3] && !StoreOwned((RewardType)row[1], (short)row[2]);
				if (ok) {
					a.wpTicket -= row[3];
					c.Send(UserMessage.UpdateWPTicket, w => w.Write(a.wpTicket));
					StoreGrant(c, a, (RewardType)row[1], (short)row[2], 1);
				}
				c.Send(UserMessage.WPStorePurchase, w => w.Write(ok ? 0 : 1));
			});
			// one WP ticket an open; a tank or exterior already owned turns into the WP tickets of its exchange row
			On(UserMessage.WPChestOpen, (c, br) => {
				short index = br.ReadInt16();
				AccountState a = Account(c);
				if ((index != 0 && index != 1) || !StorePay(c, a, Defines.WPChestPrice[index])) return;
				int count = index == 1 ? 5 : 1;
				List<long[]> rows = StoreRows("Rewards", "Raffle").ToList(), exchange = StoreRows("WPStoreExchange", null).ToList();
				List<long[]> won = new List<long[]>();
				List<long> offsets = new List<long>();
				for (int i = 0; i < count; i++) {
					long[] r = StoreDraw(rows);
					long[] x = StoreOwned((RewardType)r[2], (short)r[3]) ? exchange.FirstOrDefault(e => e[1] == r[2] && e[2] == r[3]) : null;
					if (x == null) StoreGrant(c, a, (RewardType)r[2], (short)r[3], r[4]);
					offsets.Add(x == null ? 0 : x[3]);
					won.Add(r);
				}
				a.wpTicket += count + offsets.Sum();
				c.Send(UserMessage.UpdateWPTicket, w => w.Write(a.wpTicket));
				c.Send(UserMessage.WPChestOpen, w => {
					w.Write(won.Count); foreach (long[] r in won) { w.Write((short)r[2]); w.Write((short)r[3]); w.Write(r[4]); }
					w.Write(offsets.Count); foreach (long o in offsets) w.Write(o);
				});
			});
		}

		// Recharge as the billing server confirms it: only a test calls this (internal: not a host command). Credits the goods' tickets and the money spent.
		internal void Recharge(int accountId, short goodsId, int count = 1)
		{
			lock (Lock) {
				long[] g = StoreRows("Goods", null).FirstOrDefault(r => r[0] == goodsId);
				AccountState a = mAccounts.Values.FirstOrDefault(x => x.id == accountId);
				if (g == null || a == null || count <= 0) throw new ArgumentException("no goods " + goodsId + " or account " + accountId);
				long tickets = g[5] * count, paid = g[6] * count;
				a.ticket += tickets; a.moneySpent += paid;
				string order = Guid.NewGuid().ToString("N");
				foreach (Connection c in mConnections.FindAll(x => !x.Login && x.AccountId == accountId))
					c.Send(UserMessage.Recharge, w => {
						w.Write((int)goodsId); w.Write((int)tickets);
						if (g[1] == (long)SpecialCategory.NORME) w.Write(a.ticket);
						w.Write(paid); w.WriteU(order);
					});
			}
		}

		// Rows of tables/<file>.txt (in the given section of a sectioned file), as numbers; words count as 0.
		IEnumerable<long[]> StoreRows(string file, string section)
		{
			string cur = null;
			foreach (string line in File.ReadLines(Path.Combine(AssetFolder, "tables", file + ".txt"))) {
				string[] t = line.Split(Table.Separator, StringSplitOptions.RemoveEmptyEntries);
				if (t.Length == 1) cur = t[0];
				else if (t.Length > 1 && t[0] != "//" && cur == section) yield return t.Select(x => { long v; return long.TryParse(x, out v) ? v : 0; }).ToArray();
			}
		}

		// A raffle row [index, weight, type, short, long] by weight.
		long[] StoreDraw(List<long[]> rows)
		{
			long n = mStoreRandom.NextInt64(rows.Sum(r => r[1]));
			foreach (long[] r in rows) if ((n -= r[1]) < 0) return r;
			return rows[rows.Count - 1];
		}

		bool StorePay(Connection c, AccountState a, long tickets)
		{
			if (a.ticket < tickets) return false;
			a.ticket -= tickets;
			c.Send(UserMessage.UpdateTicket, w => w.Write(a.ticket));
			return true;
		}

		bool StoreOwned(RewardType type, short kind)
		{
			if (type == RewardType.Tank) return State.vehicles.Exists(v => v.kind == kind && v.owned);
			return type == RewardType.Exterior && State.exteriors.Exists(e => e.kind == kind);
		}

		short StoreNextId()
		{
			IEnumerable<short> ids = State.vehicles.Select(v => v.id).Concat(State.staff.Select(s => s.id))
				.Concat(new[] { State.crews, State.chests, State.trialCards, State.exteriors }.SelectMany(l => l.Select(i => i.id)));
			return (short)(ids.DefaultIfEmpty((short)0).Max() + 1);
		}

		// The rewards of a table row: the count at r[n], then that many of type, short and long parameter.
		static IEnumerable<RewardState> RowRewards(long[] r, int n)
		{
			for (int i = 0; r != null && i < r[n]; i++) yield return new RewardState { type = (RewardType)r[n + 1 + 3 * i], shortParam = (short)r[n + 2 + 3 * i], longParam = r[n + 3 + 3 * i] };
		}

		void StoreGrant(Connection c, IEnumerable<RewardState> rewards) { foreach (RewardState r in rewards) StoreGrant(c, Account(c), r.type, r.shortParam, r.longParam); }

		// Credits a reward to the account and tells the client in the messages its handlers read.
		internal void StoreGrant(Connection c, AccountState a, RewardType type, short kind, long n)
		{
			switch (type) {
				case RewardType.Gold: a.gold += n; c.Send(UserMessage.UpdateGold, w => w.Write(a.gold)); break;
				case RewardType.Diamond: a.diamond += n; c.Send(UserMessage.UpdateDiamond, w => w.Write(a.diamond)); break;
				case RewardType.Ticket: a.ticket += n; c.Send(UserMessage.UpdateTicket, w => w.Write(a.ticket)); break;
				case RewardType.Experience: a.exp += n; c.Send(UserMessage.UpdateExperience, w => { w.Write(a.level); w.Write(a.exp); }); break;
				case RewardType.Activity: a.activity += (short)n; c.Send(UserMessage.UpdateActivity, w => w.Write(a.activity)); break;
				case RewardType.Mastery:
					VehicleState mv = State.vehicles.Find(x => x.kind == kind);
					if (mv == null) break;
					mv.mastery += n;
					c.Send(UserMessage.VehicleMasteryUpdate, w => { w.Write(mv.id); w.Write(mv.mastery); });
					break;
				case RewardType.Chest: case RewardType.TrialCard:
					List<ItemState> list = type == RewardType.Chest ? State.chests : State.trialCards;
					ItemState item = list.Find(x => x.kind == kind);
					bool add = item == null;
					if (add) list.Add(item = new ItemState { id = StoreNextId(), kind = kind });
					item.stack += n;
					UserMessage m = type == RewardType.Chest ? (add ? UserMessage.ChestAdd : UserMessage.ChestUpdate) : (add ? UserMessage.TrialCardAdd : UserMessage.TrialCardUpdate);
					c.Send(m, w => { w.Write(item.id); w.Write(item.kind); w.Write(item.stack); });
					break;
				case RewardType.Staff:
					for (int i = 0; i < n; i++) {
						StaffState s = new StaffState { id = StoreNextId(), kind = kind };
						State.staff.Add(s);
						c.Send(UserMessage.StaffAdd, w => WriteStaff(w, s));
					}
					break;
				case RewardType.Exterior:
					if (StoreOwned(type, kind)) break;
					ItemState e = new ItemState { id = StoreNextId(), kind = kind };
					State.exteriors.Add(e);
					c.Send(UserMessage.ExteriorAdd, w => { w.Write(e.id); w.Write(e.kind); });
					break;
				case RewardType.Tank:
					VehicleState v = State.vehicles.Find(x => x.kind == kind);
					if (v == null) {
						State.vehicles.Add(v = new VehicleState { id = StoreNextId(), kind = kind, owned = false });
						Inventory(c, InventoryType.Vehicle, new List<VehicleState> { v }, WriteVehicle);
					}
					v.owned = true; v.expire = 0;
					c.Send(UserMessage.VehicleUpgrade, w => WriteVehicle(w, v));
					break;
			}
		}
	}
}
