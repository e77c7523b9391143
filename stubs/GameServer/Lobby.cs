// Stand-in forward server: the lobby data pushed after AccountPrepare, in the layouts the client's Local* managers read.
using System;
using System.Collections.Generic;
using System.IO;

namespace GameServer
{
	public partial class StandInServer
	{
		void PushLobby(Connection c)
		{
			State s = State;
			AccountState a = Account(c);
			c.Send(UserMessage.InventoryLoad, w => w.Write((short)0));
			Inventory(c, InventoryType.Vehicle, s.vehicles, WriteVehicle);
			Inventory(c, InventoryType.Staff, s.staff, WriteStaff);
			Inventory(c, InventoryType.Crew, s.crews, (w, i) => { w.Write(i.id); w.Write(i.kind); w.Write(i.level); w.Write(i.exp); });
			Inventory(c, InventoryType.Chest, s.chests, (w, i) => { w.Write(i.id); w.Write(i.kind); w.Write(i.stack); });
			Inventory(c, InventoryType.TrialCard, s.trialCards, (w, i) => { w.Write(i.id); w.Write(i.kind); w.Write(i.stack); });
			Inventory(c, InventoryType.Exterior, s.exteriors, (w, i) => { w.Write(i.id); w.Write(i.kind); });
			c.Send(UserMessage.InventoryLoad, w => w.Write((short)2));
			c.Send(UserMessage.StatsLoad, w => Many(w, s.stats, (x, t) => { x.Write((short)t.mode); for (int i = 0; i < 14; i++) x.Write(i < t.values.Length ? t.values[i] : 0); }));
			SendLadder(c);
			c.Send(UserMessage.SkilltreeLoad, w => Many(w, s.skilltree, (x, t) => { x.Write(t.kind); x.Write(t.level); x.Write(At(t.time)); }));
			c.Send(UserMessage.QuestLoad, w => Many(w, s.quests, (x, q) => { x.Write(q.kind); x.Write(q.meta); x.Write(q.status); }));
			c.Send(UserMessage.MailLoad, w => Many(w, s.mails, WriteMail));
			c.Send(UserMessage.ContactLoad, w => Many(w, s.contacts, WriteBrief));
			c.Send(UserMessage.ContactRequestLoad, w => { Many(w, s.requesting, WriteBrief); Many(w, s.requested, WriteBrief); });
			foreach (BriefState b in s.contacts)
				if (b.online != UserStatus.Offline) c.Send(UserMessage.ContactStatusUpdate, w => { w.Write(b.id); w.Write((short)b.online); });
			if (s.company != null && s.company.id > 0) c.Send(UserMessage.CompanyLoad, w => WriteCompany(w, s.company, a));
			c.Send(UserMessage.PassiveRewardLoad, w => {
				w.Write(s.passive.logins); w.Write(s.passive.loginRedeemed); w.Write(s.passive.loginRedeemedToday);
				w.Write(s.passive.checkInRedeemed); w.Write(s.passive.checkInRedeemedToday);
			});
			c.Send(UserMessage.RankRewardLoad, w => Many(w, s.rankRewards, (x, r) => { x.Write(r.rank); x.Write(At(r.date)); }));
			c.Send(UserMessage.LvRewardMarkLoad, w => Many(w, s.lvRewardMarks, (x, v) => x.Write(v)));
			c.Send(UserMessage.ActivityLoad, w => Many(w, s.activities, (x, v) => { x.Write(v.id); x.Write(Now + v.start); x.Write(Now + v.end); }));
			c.Send(UserMessage.FreeTankLoad, w => Many(w, s.freeTanks, (x, v) => x.Write(v)));
			c.Send(UserMessage.SalesRewardLoad, w => { w.Write(s.salesPurchased.Count); foreach (int id in s.salesPurchased) w.Write(id); });
			c.Send(UserMessage.CalendarLoad, null);
			c.Send(UserMessage.RechargeInfoLoad, null);
			c.Send(UserMessage.BattleHistoryLoad, w => WriteHistory(w, a.id, s.history));
			SendPieceShop(c);
		}

		static void Many<T>(BinaryWriter w, List<T> items, Action<BinaryWriter, T> item)
		{
			w.Write((short)items.Count);
			foreach (T i in items) item(w, i);
		}

		static void Inventory<T>(Connection c, InventoryType type, List<T> items, Action<BinaryWriter, T> item)
		{
			c.Send(UserMessage.InventoryLoad, w => { w.Write((short)1); w.Write((short)type); Many(w, items, item); });
		}

		void SendLadder(Connection c)
		{
			LadderState l = State.ladder;
			c.Send(UserMessage.LadderLoad, w => {
				w.Write(l.point); w.Write(l.roundDown); w.Write(l.grand); w.Write(l.winStreak); w.Write(l.dailyVictories); w.Write(l.dailyBonus);
				w.Write(l.seasonMaxLevel); w.Write(l.levelBonus); w.Write(l.finalRank); w.Write(l.finalMaxLevel); w.Write(l.finalBonus); w.Write(l.maxLevel);
				w.Write(l.startHour); w.Write(l.endHour);
			});
		}

		void SendPieceShop(Connection c)
		{
			PieceShopState p = State.pieceShop;
			c.Send(UserMessage.PieceShopRefresh, w => {
				w.Write(At(p.reset)); w.Write(At(p.manualReset)); w.Write(p.manualResets);
				for (int i = 0; i < 6; i++) w.Write(i < p.kinds.Length ? p.kinds[i] : (short)0);
				for (int i = 0; i < 6; i++) w.Write(i < p.purchased.Length ? p.purchased[i] : 0L);
				w.Write(p.paid);
			});
		}

		public static void WriteVehicle(BinaryWriter w, VehicleState v)
		{
			w.Write(v.id); w.Write(v.kind); w.Write(v.owned); w.Write(At(v.expire));
			for (int i = 0; i < Defines.NumStaffSlots; i++) w.Write(i < v.staff.Length ? v.staff[i] : (short)-1);
			w.Write(v.exterior); w.Write(v.mastery); w.Write(v.masteryRedeem);
		}

		public static void WriteStaff(BinaryWriter w, StaffState v)
		{
			w.Write(v.id); w.Write(v.kind); w.Write(v.level); w.Write(v.exp);
			for (int i = 0; i < Defines.NumStaffRandomAugment; i++) w.Write(i < v.augTypes.Length ? v.augTypes[i] : (short)0);
			for (int i = 0; i < Defines.NumStaffRandomAugment; i++) w.Write(i < v.augLevels.Length ? v.augLevels[i] : (short)0);
			w.Write(v.skill); w.Write(v.generated);
		}

		public static void WriteMail(BinaryWriter w, MailState m)
		{
			w.Write(m.id); w.Write(m.sender); w.Write(Now + m.time); w.WriteFixed(m.title, 130); w.WriteFixed(m.text, 514);
			w.Write((short)m.rewards.Count);
			for (int i = 0; i < 4; i++) {
				RewardState r = i < m.rewards.Count ? m.rewards[i] : new RewardState();
				w.Write((short)r.type); w.Write(r.shortParam); w.Write(r.longParam);
			}
		}

		static void WriteBlueVip(BinaryWriter w) { w.Write(false); w.Write(false); w.Write(false); w.Write((short)0); }

		public static void WriteBrief(BinaryWriter w, BriefState b)
		{
			w.Write(b.id); w.WriteFixed(b.name, 34); w.Write(b.level); w.Write(b.victories); w.Write(At(b.lastLogout)); w.Write(b.icon);
			w.Write(b.point); w.Write(b.roundDown); w.Write(b.grand); WriteBlueVip(w);
			w.Write(b.company); w.WriteFixed(b.companyName, 34); w.Write(b.position);
		}

		static void WriteCompany(BinaryWriter w, CompanyState co, AccountState a)
		{
			List<BriefState> members = new List<BriefState>(co.members);
			members.Insert(0, new BriefState { id = a.id, name = a.name, level = a.level, icon = a.avatar, position = co.position, online = UserStatus.Lobby });
			BriefState head = members.Find(m => m.position == 0) ?? members[0];
			w.Write(co.id); w.Write(co.level); w.Write(head.id); w.Write(head.icon); w.Write((ushort)members.Count); w.Write(co.needCheck);
			w.Write(co.limit); w.Write(co.icon); w.Write(0L); w.WriteFixed(co.name, 34); w.WriteFixed(head.name, 34);
			w.WriteFixed(co.intro, 102); w.WriteFixed(co.notice, 102);
			Many(w, members, (x, m) => {
				x.Write(m.id); x.Write(m.position); x.Write(m.level); x.WriteFixed(m.name, 34); x.Write((short)m.online); x.Write(m.icon);
				x.Write(m.point); x.Write(m.roundDown); x.Write(m.grand); WriteBlueVip(x);
			});
			Many(w, co.requests, (x, r) => {
				x.Write(r.id); x.Write(Now + r.time); x.Write((short)0); x.Write(r.level); x.WriteFixed(r.name, 34); x.Write(r.icon);
				x.Write(r.point); x.Write(r.roundDown); x.Write(r.grand); WriteBlueVip(x);
			});
			Many(w, co.events, (x, e) => {
				x.Write(Now + e.time); x.Write(e.member); x.Write(e.type); x.Write(e.param0); x.Write(e.param1); x.Write(e.param2); x.WriteFixed(e.name, 34);
			});
		}
	}
}
