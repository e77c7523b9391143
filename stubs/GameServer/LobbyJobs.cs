// Stand-in forward server: the lobby's own requests (daily victories, rename) and the pushes the server sends unasked (Update*, announcements).
using System;
using System.Collections.Generic;
using System.IO;

namespace GameServer
{
	public partial class StandInServer
	{
		partial void RegisterLobby()
		{
			On(UserMessage.DailyVictoriesRewardRedeem, (c, br) => {
				AccountState a = Account(c);
				int need = 0;
				for (int i = 0; i <= a.dailyVictoriesReceive; i++) need += Defines.DailyVictoriesReward[Math.Min(i, Defines.DailyVictoriesReward.Length - 1)];
				if (a.dailyVictories < need) return;
				a.dailyVictoriesReceive++;
				GrantChest(c, 1);
				c.Send(UserMessage.DailyVictoriesRewardRedeem, w => w.Write(a.dailyVictoriesReceive));
			});
			On(UserMessage.Rename, (c, br) => {
				AccountState a = Account(c);
				string name = br.ReadU();
				bool taken = name != a.name && mAccounts.ContainsKey(name);
				if (!taken) { mAccounts.Remove(a.name); a.name = name; mAccounts[name] = a; }
				c.Send(UserMessage.Rename, w => { w.Write((ushort)(taken ? 3 : 0)); if (!taken) w.WriteU(name); });
			});
		}

		// one chest of the kind: the stack grows, or a new item is added
		void GrantChest(Connection c, short kind)
		{
			ItemState ch = State.chests.Find(x => x.kind == kind);
			bool add = ch == null;
			if (add) { ch = new ItemState { id = NewItemId(), kind = kind }; State.chests.Add(ch); }
			ch.stack++;
			c.Send(add ? UserMessage.ChestAdd : UserMessage.ChestUpdate, w => { w.Write(ch.id); w.Write(ch.kind); w.Write(ch.stack); });
		}

		short NewItemId()
		{
			short id = 0;
			foreach (var l in new IEnumerable<short>[] { State.vehicles.ConvertAll(x => x.id), State.staff.ConvertAll(x => x.id), State.crews.ConvertAll(x => x.id),
				State.chests.ConvertAll(x => x.id), State.trialCards.ConvertAll(x => x.id), State.exteriors.ConvertAll(x => x.id) })
				foreach (short i in l) id = Math.Max(id, i);
			return (short)(id + 1);
		}

		// Sends to every logged-in forward connection, as the server does unasked; f updates the account first.
		public void Push(UserMessage m, Action<AccountState> f, Action<BinaryWriter, AccountState> body)
		{
			List<Connection> all;
			lock (Lock) all = mConnections.FindAll(c => !c.Login && c.AccountId != 0);
			foreach (Connection c in all)
			{
				AccountState a;
				lock (Lock) { a = Account(c); if (f != null) f(a); }
				c.Send(m, w => body(w, a));
			}
		}

		public void UpdateGold(long v) { Push(UserMessage.UpdateGold, a => a.gold = v, (w, a) => w.Write(v)); }
		public void UpdateDiamond(long v) { Push(UserMessage.UpdateDiamond, a => a.diamond = v, (w, a) => w.Write(v)); }
		public void UpdateTicket(long v) { Push(UserMessage.UpdateTicket, a => a.ticket = v, (w, a) => w.Write(v)); }
		public void UpdateWPTicket(long v) { Push(UserMessage.UpdateWPTicket, a => a.wpTicket = v, (w, a) => w.Write(v)); }
		public void UpdateActivity(short v) { Push(UserMessage.UpdateActivity, a => a.activity = v, (w, a) => w.Write(v)); }
		public void UpdateExperience(short level, long exp) { Push(UserMessage.UpdateExperience, a => { a.level = level; a.exp = exp; }, (w, a) => { w.Write(level); w.Write(exp); }); }

		// after a game: the day's gains and victories
		public void GainDailyUpdate(long gold, long exp, short victories)
		{
			Push(UserMessage.GainDailyUpdate, a => { a.gainGold = gold; a.gainExp = exp; a.dailyVictories = victories; a.lastGame = -1; },
				(w, a) => { w.Write(gold); w.Write(exp); w.Write(Now); w.Write(victories); w.Write(a.dailyVictoriesReceive); });
		}

		// a looping one comes again every interval seconds until it ends (a day on)
		public void AnnouncementAdd(uint id, string text, bool loop = false, int interval = 0) { Push(UserMessage.AnnouncementAdd, null, (w, a) => WritePronouncement(w, id, text, loop, interval)); }
		public void AnnouncementUpdate(uint id, string text, bool loop = false, int interval = 0) { Push(UserMessage.AnnouncementUpdate, null, (w, a) => WritePronouncement(w, id, text, loop, interval)); }
		public void AnnouncementCancel(uint id) { Push(UserMessage.AnnouncementCancel, null, (w, a) => w.Write(id)); }
		// a player who asked to be a friend takes the request back
		public void ContactRequestRetrieve(int id) { Push(UserMessage.ContactRequestRetrieve, a => Take(State.requested, id), (w, a) => w.Write(id)); }

		static void WritePronouncement(BinaryWriter w, uint id, string text, bool loop, int interval)
		{
			w.Write(id); w.Write(0); w.WriteFixed("", 34); w.Write((short)0); w.Write((short)0); w.Write(0);
			w.Write(loop); w.Write(interval); w.Write(Now); w.Write(Now + 86400); w.WriteFixed(text, 514);
		}
	}
}
