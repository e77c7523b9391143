// Stand-in forward server: the ladder (daily, rank and season bonuses, a competitive result) and the leaderboard with its seasons.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServer
{
	public partial class StandInServer
	{
		partial void RegisterLadder()
		{
			On(UserMessage.LeaderboardSeasonLoad, (c, br) => {
				short type = br.ReadInt16();
				c.Send(UserMessage.LeaderboardSeasonLoad, w => { w.Write(type); Many(w, State.seasons, (x, s) => { x.Write(s.id); x.Write(Now + s.start); x.Write(Now + s.end); }); });
			});
			On(UserMessage.LeaderboardLoad, (c, br) => {
				int type = br.ReadInt32();
				AccountState a = Account(c);
				LadderState l = State.ladder;
				List<BriefState> all = new List<BriefState>(State.leaderboard);
				all.Add(new BriefState { id = a.id, name = a.name, level = a.level, icon = a.avatar, point = l.point, roundDown = l.roundDown, grand = l.grand });
				all = all.OrderByDescending(p => p.point).ThenBy(p => p.roundDown).ToList();
				int rank = 0;
				c.Send(UserMessage.LeaderboardLoad, w => {
					w.Write(type); w.Write(all.Count);
					foreach (BriefState p in all) {
						w.Write(p.id); w.WriteFixed(p.name, 34); w.Write(++rank); w.Write(p.level); w.Write(p.icon);
						w.Write(p.point << 2 | (p.roundDown ? 2 : 0) | (p.grand ? 1 : 0)); WriteBlueVip(w);
					}
				});
			});
			// the daily chest: once a day, after three victories
			On(UserMessage.LadderRedeemDailyBonus, (c, br) => {
				LadderState l = State.ladder;
				if (l.dailyBonus || l.dailyVictories < 3) return;
				l.dailyBonus = true;
				GrantChest(c, 1);   // the chest the client shows
				c.Send(UserMessage.LadderRedeemDailyBonus, null);
			});
			// a level's bonus (bit `level` of levelBonus): once, when the level has one and the player has reached it
			On(UserMessage.LadderRedeemRankBonus, (c, br) => {
				short lv = br.ReadInt16();
				LadderState l = State.ladder;
				string[] row = Rows("Ladder").FirstOrDefault(r => r[0] == lv.ToString());
				if (row == null || row[5] == "0" || LadderLevel(l.point, l.roundDown) < lv || (l.levelBonus >> lv & 1) != 0) return;
				l.levelBonus |= 1L << lv;
				StoreGrant(c, LadderRewards(row, 5));
				c.Send(UserMessage.LadderRedeemRankBonus, w => { w.Write(lv); w.Write(l.levelBonus); });
			});
			// the last season's reward: its level's season rewards and its standing's tier, by mail
			On(UserMessage.LadderRedeemSeasonBonus, (c, br) => {
				LadderState l = State.ladder;
				if (l.finalBonus != 1) return;
				l.finalBonus = 2;
				List<RewardState> rewards = new List<RewardState>();
				string[] row = Rows("Ladder").FirstOrDefault(r => r[0] == l.finalMaxLevel.ToString());
				if (row != null) rewards.AddRange(LadderRewards(row, 6 + 3 * int.Parse(row[5])));
				string[] tier = Rows("LeaderboardReward").FirstOrDefault(r => l.finalRank > 0 ? int.Parse(r[0]) <= l.finalRank && l.finalRank <= int.Parse(r[1]) : r[0] == "0");
				if (tier != null) rewards.AddRange(LadderRewards(tier, 2));
				MailState m = new MailState { id = State.mails.Count == 0 ? 1 : State.mails.Max(x => x.id) + 1, title = "Season rewards", text = "Rewards of the last ladder season.", rewards = rewards.Take(4).ToList() };
				State.mails.Add(m);
				c.Send(UserMessage.LadderRedeemSeasonBonus, null);
				c.Send(UserMessage.MailAdd, w => WriteMail(w, m));
			});
		}

		// A competitive result on the ladder: a star up on a win, one down on a loss (none below zero), the streak, the day's victories and
		// the best levels, told to the client by LadderUpdateBattleScore. Gives the points and round-down before the result.
		public void LadderScore(Connection c, bool won, out short oldPoint, out bool oldRoundDown)
		{
			LadderState l = State.ladder;
			oldPoint = (short)l.point; oldRoundDown = l.roundDown;
			l.point = Math.Max(0, l.point + (won ? 1 : -1));
			l.roundDown = won;
			l.winStreak = won ? Math.Max(l.winStreak, 0) + 1 : Math.Min(l.winStreak, 0) - 1;
			if (won) l.dailyVictories++;
			short lv = LadderLevel(l.point, l.roundDown);
			l.seasonMaxLevel = Math.Max(l.seasonMaxLevel, lv); l.maxLevel = Math.Max(l.maxLevel, lv);
			c.Send(UserMessage.LadderUpdateBattleScore, w => {
				w.Write(l.point); w.Write(l.roundDown); w.Write(l.grand); w.Write(l.winStreak); w.Write(l.dailyVictories); w.Write(l.seasonMaxLevel); w.Write(l.maxLevel);
			});
		}

		// The ladder part of a competitive GameResult: the result's move, then old and new points with their round-down.
		public void WriteLadderResult(Connection c, BinaryWriter w, bool won)
		{
			short p; bool d;
			LadderScore(c, won, out p, out d);
			w.Write(p); w.Write(d); w.Write((short)State.ladder.point); w.Write(State.ladder.roundDown);
		}

		// What the client reads after a competitive game whose report carried no ladder move: the move and a GameResult of it (no rewards).
		public void PushLadderResult(int account, bool won)
		{
			lock (Lock) {
				Connection c = mConnections.Find(x => !x.Login && x.AccountId == account);
				c.Send(UserMessage.GameResult, w => { w.Write((ushort)1); w.Write((short)0); WriteLadderResult(c, w, won); });
			}
		}

		// The level the points stand at, as LadderTable.GetWithPoints: a point on a requirement stays below when rounded down.
		short LadderLevel(int point, bool roundDown)
		{
			short lv = 0;
			int req = -1;
			foreach (string[] r in Rows("Ladder")) {
				int q = int.Parse(r[4]);
				if (q > req && (q < point || !roundDown && q == point)) { lv = short.Parse(r[0]); req = q; }
				else if (req < 0) { lv = short.Parse(r[0]); req = q; }
			}
			return lv;
		}

		// The count at t[n], then that many rewards of type, short and long parameter.
		static IEnumerable<RewardState> LadderRewards(string[] t, int n)
		{
			for (int i = 0; i < int.Parse(t[n]); i++)
				yield return new RewardState { type = (RewardType)short.Parse(t[n + 1 + 3 * i]), shortParam = short.Parse(t[n + 2 + 3 * i]), longParam = long.Parse(t[n + 3 + 3 * i]) };
		}
	}
}
