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
				c.Send(UserMessage.QuestSevenDayFinished, w => w.Write(q.kind));
			});
			On(UserMessage.QuestActivityRewardRedeem, (c, br) => {
				short i = br.ReadInt16();
				AccountState a = Account(c);
				if (i < 0 || i >= Defines.NumActivityReward || a.activity < Defines.AcitivityRewardRequired[i] || (a.activityRedeemed >> i & 1) != 0) return;
				a.activityRedeemed |= (short)(1 << i);
				c.Send(UserMessage.QuestActivityRewardRedeem, w => w.Write(i));
			});
			On(UserMessage.LvRewardMarkAdd, (c, br) => {
				short lv = br.ReadInt16();
				if (lv > Account(c).level || State.lvRewardMarks.Contains(lv)) return;
				State.lvRewardMarks.Add(lv);
				c.Send(UserMessage.LvRewardMarkAdd, w => w.Write(lv));
			});
			On(UserMessage.LoginRewardRedeem, (c, br) => {
				PassiveState p = State.passive;
				if (p.loginRedeemedToday || p.loginRedeemed >= p.logins) return;
				p.loginRedeemed++; p.loginRedeemedToday = true;
				c.Send(UserMessage.LoginRewardRedeem, w => w.Write(p.loginRedeemed));
			});
			On(UserMessage.CheckInRewardRedeem, (c, br) => {
				PassiveState p = State.passive;
				if (p.checkInRedeemedToday || p.checkInRedeemed >= p.logins) return;
				p.checkInRedeemed++; p.checkInRedeemedToday = true;
				c.Send(UserMessage.CheckInRewardRedeem, w => w.Write(p.checkInRedeemed));
			});
			On(UserMessage.LevelupRewardRedeem, (c, br) => {
				PassiveState p = State.passive;
				short lv = Account(c).level;
				if (p.levelupRedeemed >= lv) return;
				p.levelupRedeemed = lv;
				c.Send(UserMessage.LevelupRewardRedeem, w => w.Write(lv));
			});
			On(UserMessage.OnlineRewardRedeem, (c, br) => c.Send(UserMessage.OnlineRewardRedeem, w => w.Write(Now)));

			On(UserMessage.QQHallRedeemNew, (c, br) => Redeem(c, UserMessage.QQHallRedeemNew, ref Account(c).qqHall.redeemedNew));
			On(UserMessage.QQHallRedeemDaily, (c, br) => Redeem(c, UserMessage.QQHallRedeemDaily, ref Account(c).qqHall.lastDaily));
			On(UserMessage.QQHallRedeemLv, (c, br) => RedeemLevel(c, UserMessage.QQHallRedeemLv, ref Account(c).qqHall.lastLevel));
			On(UserMessage.BlueVipRedeemNew, (c, br) => Redeem(c, UserMessage.BlueVipRedeemNew, ref Account(c).blueVip.redeemedNew));
			On(UserMessage.BlueVipRedeemDaily, (c, br) => Redeem(c, UserMessage.BlueVipRedeemDaily, ref Account(c).blueVip.lastDaily));
			On(UserMessage.BlueVipRedeemDailySuper, (c, br) => Redeem(c, UserMessage.BlueVipRedeemDailySuper, ref Account(c).blueVip.lastDailySuper));
			On(UserMessage.BlueVipRedeemDailyYear, (c, br) => Redeem(c, UserMessage.BlueVipRedeemDailyYear, ref Account(c).blueVip.lastDailyYear));
			On(UserMessage.BlueVipRedeemLv, (c, br) => RedeemLevel(c, UserMessage.BlueVipRedeemLv, ref Account(c).blueVip.lastLevel));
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

		// [bool noError][bool redeemed]: once per account
		static void Redeem(Connection c, UserMessage m, ref bool done)
		{
			bool ok = !done;
			done = true;
			c.Send(m, w => { w.Write(ok); w.Write(true); });
		}

		// [bool noError][long last redeem time]: once a day
		static void Redeem(Connection c, UserMessage m, ref long last)
		{
			bool ok = last == 0 || DateTimeOffset.FromUnixTimeSeconds(At(last)).ToLocalTime().Date != DateTime.Now.Date;
			if (ok) last = -1;
			long t = At(last);
			c.Send(m, w => { w.Write(ok); w.Write(t); });
		}

		// [bool noError][short level]: the next level bonus (one a level), up to the account's level
		void RedeemLevel(Connection c, UserMessage m, ref short last)
		{
			bool ok = last < Account(c).level;
			if (ok) last++;
			short lv = last;
			c.Send(m, w => { w.Write(ok); w.Write(lv); });
		}

		static void WriteBonus(BinaryWriter w, BonusState b, bool vip)
		{
			w.Write(b.redeemedNew); w.Write(b.lastLevel); w.Write(At(b.lastDaily));
			if (vip) { w.Write(At(b.lastDailySuper)); w.Write(At(b.lastDailyYear)); }
		}
	}
}
