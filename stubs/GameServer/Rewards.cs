// Stand-in forward server: quests, login/check-in/level-up/online rewards, QQ hall and Blue VIP bonuses.
using System;
using System.IO;
using System.Linq;

namespace GameServer
{
	public partial class StandInServer
	{
		partial void RegisterRewards()
		{
			On(UserMessage.QuestRewardRedeem, (c, br) => {
				short k = br.ReadInt16();
				ItemState q = State.quests.Find(x => x.kind == k);
				if (q == null || q.status != 0 || q.meta < QuestRow(k)[5]) return;
				q.status = 1;
				StoreGrant(c, RowRewards(QuestRow(k), 7));
				c.Send(UserMessage.QuestUpdate, w => { w.Write(q.kind); w.Write(q.kind); w.Write(q.meta); w.Write(q.status); });
			});
			// the final seven-day quest: once the quests of its type, but itself, are redeemed as many times as it requires
			On(UserMessage.QuestSevenDayFinished, (c, br) => {
				short k = br.ReadInt16();
				ItemState q = State.quests.Find(x => x.kind == k);
				long[] r = QuestRow(k);
				if (q == null || q.status != 0 || r[3] != (long)QuestGoal.SevenDayQuestFinished
					|| State.quests.Count(x => x.status == 1 && QuestRow(x.kind)[1] == r[1] && QuestRow(x.kind)[3] != r[3]) < r[5]) return;
				q.status = 1;
				StoreGrant(c, RowRewards(r, 7));
				c.Send(UserMessage.QuestSevenDayFinished, w => w.Write(q.kind));
			});
			On(UserMessage.QuestActivityRewardRedeem, (c, br) => {
				short i = br.ReadInt16();
				AccountState a = Account(c);
				if (i < 0 || i >= Defines.NumActivityReward || a.activity < Defines.AcitivityRewardRequired[i] || (a.activityRedeemed >> i & 1) != 0) return;
				a.activityRedeemed |= (short)(1 << i);
				StoreGrant(c, RowRewards(StoreRows("Rewards", "Activity").FirstOrDefault(r => r[0] == i), 1));
				c.Send(UserMessage.QuestActivityRewardRedeem, w => w.Write(i));
			});
			On(UserMessage.LvRewardMarkAdd, (c, br) => {
				short lv = br.ReadInt16();
				if (lv > Account(c).level || State.lvRewardMarks.Contains(lv)) return;
				State.lvRewardMarks.Add(lv);
				StoreGrant(c, RowRewards(StoreRows("UserUpgrade", null).FirstOrDefault(r => r[0] == lv - 1), 2));   // the row the client shows: the level below
				c.Send(UserMessage.LvRewardMarkAdd, w => w.Write(lv));
			});
			On(UserMessage.LoginRewardRedeem, (c, br) => {
				PassiveState p = State.passive;
				if (p.loginRedeemedToday || p.loginRedeemed >= p.logins) return;
				p.loginRedeemed++; p.loginRedeemedToday = true;
				long[] r = StoreRows("Rewards", "Login").ElementAtOrDefault(p.loginRedeemed - 1);
				if (r != null) StoreGrant(c, Account(c), (RewardType)r[0], (short)r[1], r[2]);
				c.Send(UserMessage.LoginRewardRedeem, w => w.Write(p.loginRedeemed));
			});
			On(UserMessage.CheckInRewardRedeem, (c, br) => {
				PassiveState p = State.passive;
				if (p.checkInRedeemedToday || p.checkInRedeemed >= p.logins) return;
				p.checkInRedeemed++; p.checkInRedeemedToday = true;
				StoreGrant(c, RowRewards(StoreRows("Rewards", "CheckIn").FirstOrDefault(r => r[2] == p.checkInRedeemed), 3));
				c.Send(UserMessage.CheckInRewardRedeem, w => w.Write(p.checkInRedeemed));
			});
			On(UserMessage.LevelupRewardRedeem, (c, br) => {
				PassiveState p = State.passive;
				short lv = Account(c).level;
				if (p.levelupRedeemed >= lv) return;
				p.levelupRedeemed = lv;
				c.Send(UserMessage.LevelupRewardRedeem, w => w.Write(lv));
			});
			// LocalRewards' tiers, in turn, from the first each day: each once its time online since the last has passed
			On(UserMessage.OnlineRewardRedeem, (c, br) => {
				AccountState a = Account(c);
				if (!Today(a.onlineRedeemed)) a.onlineTier = 0;
				short t = a.onlineTier;
				if (t >= LocalRewards.NumOnlineRewardTiers || Now - a.onlineRedeemed < LocalRewards.OnlineRewardRequirement[t]) return;
				StoreGrant(c, a, LocalRewards.OnlineRewardType[t], 0, LocalRewards.OnlineRewardAmount[t]);
				a.onlineTier++; a.onlineRedeemed = Now;
				c.Send(UserMessage.OnlineRewardRedeem, w => w.Write(a.onlineRedeemed));
			});

			On(UserMessage.QQHallRedeemNew, (c, br) => Redeem(c, UserMessage.QQHallRedeemNew, "QQHall_New", ref Account(c).qqHall.redeemedNew));
			On(UserMessage.QQHallRedeemDaily, (c, br) => Redeem(c, UserMessage.QQHallRedeemDaily, "QQHall_Daily", ref Account(c).qqHall.lastDaily));
			On(UserMessage.QQHallRedeemLv, (c, br) => RedeemLevel(c, UserMessage.QQHallRedeemLv, "QQHall_Level", ref Account(c).qqHall.lastLevel));
			On(UserMessage.BlueVipRedeemNew, (c, br) => Redeem(c, UserMessage.BlueVipRedeemNew, "BlueVIP_New", ref Account(c).blueVip.redeemedNew));
			On(UserMessage.BlueVipRedeemDaily, (c, br) => Redeem(c, UserMessage.BlueVipRedeemDaily, "BlueVIP_Daily", ref Account(c).blueVip.lastDaily));
			On(UserMessage.BlueVipRedeemDailySuper, (c, br) => Redeem(c, UserMessage.BlueVipRedeemDailySuper, "BlueVIP_Daily_Super", ref Account(c).blueVip.lastDailySuper));
			On(UserMessage.BlueVipRedeemDailyYear, (c, br) => Redeem(c, UserMessage.BlueVipRedeemDailyYear, "BlueVIP_Daily_Year", ref Account(c).blueVip.lastDailyYear));
			On(UserMessage.BlueVipRedeemLv, (c, br) => RedeemLevel(c, UserMessage.BlueVipRedeemLv, "BlueVIP_Level", ref Account(c).blueVip.lastLevel));
		}

		// a row of the quest table: kind, type, type data, goal, goal data, requirement, start, rewards
		long[] QuestRow(short kind)
		{
			foreach (string l in File.ReadLines(Path.Combine(AssetFolder, "tables", "Quest.txt"))) {
				long[] r = l.Split(Table.Separator, StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).ToArray();
				if (r.Length > 5 && r[0] == kind) return r;
			}
			return new long[8];
		}

		// [bool noError][bool redeemed]: once per account; the section's rewards
		void Redeem(Connection c, UserMessage m, string section, ref bool done)
		{
			bool ok = !done;
			done = true;
			if (ok) StoreGrant(c, RowRewards(StoreRows("Rewards", section).FirstOrDefault(), 0));
			c.Send(m, w => { w.Write(ok); w.Write(true); });
		}

		// [bool noError][long last redeem time]: once a day; the section's rewards
		void Redeem(Connection c, UserMessage m, string section, ref long last)
		{
			bool ok = last == 0 || !Today(At(last));
			if (ok) { last = -1; StoreGrant(c, RowRewards(StoreRows("Rewards", section).FirstOrDefault(), 0)); }
			long t = At(last);
			c.Send(m, w => { w.Write(ok); w.Write(t); });
		}

		// [bool noError][short level]: the section's next level bonus, up to the account's level
		void RedeemLevel(Connection c, UserMessage m, string section, ref short last)
		{
			short from = last;
			long[] next = StoreRows("Rewards", section).Where(r => r[0] > from).OrderBy(r => r[0]).FirstOrDefault();
			bool ok = next != null && next[0] <= Account(c).level;
			if (ok) { last = (short)next[0]; StoreGrant(c, RowRewards(next, 1)); }
			short lv = last;
			c.Send(m, w => { w.Write(ok); w.Write(lv); });
		}

		// a unix time on today's local date
		static bool Today(long t) { return DateTimeOffset.FromUnixTimeSeconds(t).ToLocalTime().Date == DateTimeOffset.FromUnixTimeSeconds(Now).ToLocalTime().Date; }

		static void WriteBonus(BinaryWriter w, BonusState b, bool vip)
		{
			w.Write(b.redeemedNew); w.Write(b.lastLevel); w.Write(At(b.lastDaily));
			if (vip) { w.Write(At(b.lastDailySuper)); w.Write(At(b.lastDailyYear)); }
		}
	}
}
