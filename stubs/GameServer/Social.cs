// Stand-in forward server: mail, chat and speakers, contacts, companies, platoons and other players' profiles; the other players come from the state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServer
{
	public partial class StandInServer
	{
		PlatoonState mPlatoon;
		InviteState mInvite;
		bool mHooked;

		partial void RegisterSocial()
		{
			// Mails and invites arrive as the client enters the lobby (its UdpActivate 0), hooked once every area has registered.
			Action<Connection, BinaryReader> prepare = mHandlers[UserMessage.AccountPrepare];
			On(UserMessage.AccountPrepare, (c, br) => {
				prepare(c, br);
				if (mHooked) return;
				mHooked = true;
				Action<Connection, BinaryReader> udp;
				mHandlers.TryGetValue(UserMessage.UdpActivate, out udp);
				On(UserMessage.UdpActivate, (x, r) => { if (udp != null) udp(x, r); r.BaseStream.Position = 0; if (r.ReadUInt16() == 0) Arrive(x); });
			});

			On(UserMessage.MailRedeem, (c, br) => {
				bool all = br.ReadInt16() != 0;
				long id = br.ReadInt64();
				List<MailState> got = State.mails.Where(m => all || m.id == id).ToList();
				List<long> ids = got.Select(m => m.id).ToList();
				State.mails.RemoveAll(got.Contains);
				foreach (MailState m in got) StoreGrant(c, m.rewards);
				c.Send(UserMessage.MailRedeem, w => { w.Write((long)ids.Count); ids.ForEach(w.Write); });
			});

			On(UserMessage.Chat, (c, br) => {
				AccountState a = Account(c);
				ChatType type = (ChatType)br.ReadInt16();
				int to = type == ChatType.Whisper ? br.ReadInt32() : 0;
				string text = br.ReadU();
				BriefState p = Player(to);
				if (type == ChatType.Whisper && (p == null || p.online == UserStatus.Offline) || type == ChatType.Speaker && a.speaker <= 0 || type == ChatType.Platoon && mPlatoon == null) {
					c.Send(UserMessage.ChatError, w => w.Write((short)ErrorCode.NoCharacter));
					return;
				}
				if (type == ChatType.Speaker) Speakers(c, a, -1);
				foreach (ChatState m in State.chat) { BriefState o = Player(m.sender); SendChat(c, m.type, o != null ? o.name : "", m.sender, m.type == ChatType.Whisper ? a.id : 0, m.text); }
				State.chat.Clear();
				SendChat(c, type, a.name, a.id, to, text);
			});
			On(UserMessage.SpeakerPurchase, (c, br) => {
				AccountState a = Account(c);
				short n = br.ReadInt16();
				if (n <= 0 || a.diamond < n * 10) return;
				a.diamond -= n * 10;
				c.Send(UserMessage.UpdateDiamond, w => w.Write(a.diamond));
				Speakers(c, a, n);
			});

			On(UserMessage.ContactSuggestion, (c, br) => c.Send(UserMessage.ContactSuggestion, w => Many(w, State.suggestions.FindAll(p => Relation(p.id) == null), WriteBrief)));
			On(UserMessage.ContactRequestByName, (c, br) => {
				string name = br.ReadU();
				BriefState p = Players().FirstOrDefault(x => x.name == name);
				c.Send(UserMessage.ContactRequestByName, w => { w.Write((ushort)(p == null ? ErrorCode.ContactNameNotExist : 0)); if (p != null) WriteBrief(w, p); });
			});
			On(UserMessage.ContactRequestByID, (c, br) => {
				BriefState p = Player(br.ReadInt32());
				if (p == null || p.id == Account(c).id) return;
				if (Relation(p.id) == null) State.requesting.Add(p);
				c.Send(UserMessage.ContactRequestByID, w => w.Write(p.id));
			});
			On(UserMessage.ContactRequestApprove, (c, br) => {
				BriefState p = Take(State.requested, br.ReadInt32());
				if (p == null) return;
				State.contacts.Add(p);
				c.Send(UserMessage.ContactAdd, w => w.Write(p.id));
				if (p.online != UserStatus.Offline) c.Send(UserMessage.ContactStatusUpdate, w => { w.Write(p.id); w.Write((short)p.online); });
			});
			On(UserMessage.ContactRequestReject, (c, br) => Take(State.requested, br.ReadInt32()));
			On(UserMessage.ContactRequestRetrieve, (c, br) => Take(State.requesting, br.ReadInt32()));
			On(UserMessage.ContactRemove, (c, br) => {
				BriefState p = Take(State.contacts, br.ReadInt32());
				if (p != null) c.Send(UserMessage.ContactRemove, w => w.Write(p.id));
			});

			RegisterCompany();
			RegisterPlatoon();

			On(UserMessage.AccountOtherPlayerLoad, (c, br) => {
				BriefState p = Player(br.ReadInt32());
				if (p != null) c.Send(UserMessage.AccountOtherPlayerLoad, w => { w.Write(p.id); w.WriteFixed(p.name, 34); w.Write(p.icon); w.Write(p.level); w.Write(p.exp); WriteBlueVip(w); });
			});
			On(UserMessage.StatsOtherPlayerLoad, (c, br) => {
				BriefState p = Player(br.ReadInt32());
				if (p != null) c.Send(UserMessage.StatsOtherPlayerLoad, w => Many(w, p.stats, (x, t) => { x.Write((short)t.mode); for (int i = 0; i < 14; i++) x.Write(i < t.values.Length ? t.values[i] : 0); }));
			});
			On(UserMessage.LadderOtherPlayerLoad, (c, br) => {
				BriefState p = Player(br.ReadInt32());
				if (p != null) c.Send(UserMessage.LadderOtherPlayerLoad, w => {
					w.Write(p.point); w.Write(p.roundDown); w.Write(p.grand); w.Write(0); w.Write((short)0); w.Write(false);
					w.Write((short)1); w.Write(0L); w.Write(0); w.Write((short)0); w.Write((short)0); w.Write((short)1);
				});
			});
			On(UserMessage.BattleHistoryOtherPlayerLoad, (c, br) => {
				BriefState p = Player(br.ReadInt32());
				if (p != null) c.Send(UserMessage.BattleHistoryOtherPlayerLoad, w => WriteHistory(w, p.id, p.history));
			});
			On(UserMessage.RankRewardRedeem, (c, br) => {
				short rank = br.ReadInt16();
				string[] row = Row("Rank", rank);   // rank, name, victories required
				if (row == null || int.Parse(row[2]) > Self(c).victories || State.rankRewards.Exists(r => r.rank == rank)) return;
				State.rankRewards.Add(new RankRewardState { rank = rank, date = -1 });
				c.Send(UserMessage.RankRewardRedeem, w => w.Write(rank));
			});
		}

		// Mails and platoon invites that wait for the player (the chat lines come with the player's first message).
		void Arrive(Connection c)
		{
			foreach (MailState m in State.incomingMails) { State.mails.Add(m); c.Send(UserMessage.MailAdd, w => WriteMail(w, m)); }
			foreach (InviteState i in State.invites) { mInvite = i; c.Send(UserMessage.PlatoonInvite, w => { w.Write(i.from); w.Write((short)i.mode); }); }
			State.incomingMails.Clear(); State.invites.Clear();
		}

		static void SendChat(Connection c, ChatType type, string sender, int senderId, int to, string text)
		{
			c.Send(UserMessage.Chat, w => { w.Write((short)type); w.WriteU(sender); w.Write(senderId); if (type == ChatType.Whisper) w.Write(to); w.WriteU(text); WriteBlueVip(w); });
		}

		static void Speakers(Connection c, AccountState a, int n)
		{
			a.speaker = (short)(a.speaker + n);
			c.Send(UserMessage.SpeakerUpdate, w => w.Write(a.speaker));
		}

		// Every other player the state knows.
		IEnumerable<BriefState> Players()
		{
			IEnumerable<BriefState> all = State.contacts.Concat(State.requesting).Concat(State.requested).Concat(State.suggestions);
			if (State.company != null) all = all.Concat(State.company.members).Concat(State.company.requests);
			return all.Concat(State.companies.SelectMany(co => co.members));
		}

		BriefState Player(int id) { return Players().FirstOrDefault(p => p.id == id); }

		List<BriefState> Relation(int id)
		{
			foreach (List<BriefState> l in new[] { State.contacts, State.requesting, State.requested }) if (l.Exists(p => p.id == id)) return l;
			return null;
		}

		static BriefState Take(List<BriefState> l, int id)
		{
			BriefState p = l.Find(x => x.id == id);
			l.Remove(p);
			return p;
		}

		BriefState Self(Connection c)
		{
			AccountState a = Account(c);
			LadderState l = State.ladder;
			StatsState s = State.stats.Find(x => x.mode == GameMode.Deathmatch);
			return new BriefState { id = a.id, name = a.name, level = a.level, icon = a.avatar, exp = a.exp, victories = s != null ? s.values[1] : 0, point = l.point, roundDown = l.roundDown, grand = l.grand, online = UserStatus.Lobby };
		}

		public static void WriteHistory(BinaryWriter w, int id, List<HistoryState> list)
		{
			short n = 0;
			Many(w, list, (x, h) => {
				x.Write(id); x.Write(++n); x.Write(h.result); x.Write(Now + h.time); x.Write(h.mvp); x.Write((short)h.mode);
				x.Write(h.eliminations); x.Write(h.kills); x.Write(h.destroyed);
			});
		}

		void RegisterCompany()
		{
			On(UserMessage.CompanyGet, (c, br) => {
				int page = br.ReadInt32(), size = br.ReadInt32();
				List<CompanyState> l = State.companies.Skip(Math.Max(page - 1, 0) * size).Take(size).ToList();
				c.Send(UserMessage.CompanyGet, w => { w.Write(State.companies.Count); Many(w, l, WriteCompanyBrief); });
			});
			On(UserMessage.CompanyGetByName, (c, br) => {
				string name = br.ReadU();
				CompanyState co = State.companies.Find(x => x.name == name);
				c.Send(UserMessage.CompanyGetByName, w => { w.Write((short)(co == null ? ErrorCode.CompanyNoMatchName : 0)); if (co != null) WriteCompanyBrief(w, co); });
			});
			On(UserMessage.CompanyRequestJoin, (c, br) => {
				int id = br.ReadInt32();
				CompanyState co = State.companies.Find(x => x.id == id);
				BriefState me = Self(c);
				ErrorCode e = co == null ? ErrorCode.CompanyNotExist : State.company != null ? ErrorCode.CompanyTargetHasCompany
					: co.requests.Exists(r => r.id == me.id) ? ErrorCode.CompanyRequestExits : ErrorCode.Succeeded;
				c.Send(UserMessage.CompanyRequestJoin, w => { w.Write(id); w.Write((short)e); if (e == 0) WriteRequest(w, me); });
				if (e != 0) return;
				if (co.needCheck) { co.requests.Add(me); return; }
				State.companies.Remove(co);
				co.position = 3;
				co.events.Add(new EventState { member = me.id, type = 0, name = me.name });
				State.company = co;
				c.Send(UserMessage.CompanyLoad, w => WriteCompany(w, co, Account(c)));
			});
			On(UserMessage.CompanyCreate, (c, br) => {
				string name = br.ReadU(), intro = br.ReadU();
				short icon = br.ReadInt16();
				AccountState a = Account(c);
				ErrorCode e = State.company != null ? ErrorCode.CompanyTargetHasCompany : State.companies.Exists(x => x.name == name) ? ErrorCode.CompanyNameOccupied : ErrorCode.Succeeded;
				if (e != 0) { c.Send(UserMessage.CompanyCreate, w => w.Write((short)e)); return; }
				a.gold -= 2000;
				c.Send(UserMessage.UpdateGold, w => w.Write(a.gold));
				State.company = new CompanyState { id = State.companies.Select(x => x.id).DefaultIfEmpty(500).Max() + 1, name = name, intro = intro, icon = icon, limit = 1 };
				c.Send(UserMessage.CompanyCreate, w => { w.Write((short)0); WriteCompany(w, State.company, a); });
			});
			On(UserMessage.CompanyMemberLeave, (c, br) => {
				CompanyState co = State.company;
				if (co == null || co.position == 0) return;
				State.company = null;
				if (co.members.Count > 0) State.companies.Add(co);
				c.Send(UserMessage.CompanyMemberLeave, w => w.Write(Account(c).id));
			});
			On(UserMessage.CompanyMemberKick, (c, br) => {
				BriefState m = Member(br.ReadInt32());
				if (m == null || State.company.position != 0) return;
				State.company.members.Remove(m);
				c.Send(UserMessage.CompanyMemberLeave, w => { w.Write(m.id); WriteEvent(w, Event(m, 2, 0)); });
			});
			On(UserMessage.CompanyMemberChangePosition, (c, br) => {
				BriefState m = Member(br.ReadInt32());
				short pos = br.ReadInt16();
				if (m == null || State.company.position != 0) return;
				m.position = pos;
				if (pos == 0) State.company.position = 3;
				c.Send(UserMessage.CompanyMemberChangePosition, w => { w.Write(m.id); w.Write(pos); WriteEvent(w, Event(m, 3, pos)); });
			});
			On(UserMessage.CompanySetting, (c, br) => {
				CompanyState co = State.company;
				bool check = br.ReadBoolean();
				short lv = br.ReadInt16();
				string intro = br.ReadU();
				if (co == null) return;
				co.needCheck = check; co.limit = (ushort)lv; co.intro = intro;
				c.Send(UserMessage.CompanySetting, w => { w.Write(check); w.Write(co.limit); w.WriteFixed(intro, 102); });
			});
			On(UserMessage.CompanyModifyNotice, (c, br) => {
				string notice = br.ReadU();
				if (State.company == null) return;
				State.company.notice = notice;
				c.Send(UserMessage.CompanyModifyNotice, w => w.WriteFixed(notice, 102));
			});
			On(UserMessage.CompanyUpgrade, (c, br) => {
				CompanyState co = State.company;
				if (co == null) return;
				co.level++;
				c.Send(UserMessage.CompanyUpgrade, w => { w.Write(co.level); WriteEvent(w, Event(Self(c), 7, (short)(co.level - 1))); });
			});
			On(UserMessage.CompanyRequestReply, (c, br) => {
				int id = br.ReadInt32();
				short yes = br.ReadInt16();
				BriefState r = State.company == null ? null : Take(State.company.requests, id);
				if (r == null) return;
				c.Send(UserMessage.CompanyRequestReply, w => { w.Write(id); w.Write((short)0); });
				if (yes != 1) return;
				r.position = 3;
				State.company.members.Add(r);
				c.Send(UserMessage.CompanyMemberJoin, w => { WriteMember(w, r); WriteEvent(w, Event(r, 0, 0)); });
			});
		}

		BriefState Member(int id) { return State.company == null ? null : State.company.members.Find(m => m.id == id); }

		EventState Event(BriefState m, short type, short p0)
		{
			EventState e = new EventState { member = m.id, type = type, param0 = p0, name = m.name };
			State.company.events.Add(e);
			return e;
		}

		static void WriteEvent(BinaryWriter w, EventState e)
		{
			w.Write(Now + e.time); w.Write(e.member); w.Write(e.type); w.Write(e.param0); w.Write(e.param1); w.Write(e.param2); w.WriteFixed(e.name, 34);
		}

		static void WriteMember(BinaryWriter w, BriefState m)
		{
			w.Write(m.id); w.Write(m.position); w.Write(m.level); w.WriteFixed(m.name, 34); w.Write((short)m.online); w.Write(m.icon);
			w.Write(m.point); w.Write(m.roundDown); w.Write(m.grand); WriteBlueVip(w);
		}

		static void WriteRequest(BinaryWriter w, BriefState r)
		{
			w.Write(r.id); w.Write(Now + r.time); w.Write((short)0); w.Write(r.level); w.WriteFixed(r.name, 34); w.Write(r.icon);
			w.Write(r.point); w.Write(r.roundDown); w.Write(r.grand); WriteBlueVip(w);
		}

		// Another company, as the list and the search show it.
		static void WriteCompanyBrief(BinaryWriter w, CompanyState co)
		{
			BriefState head = co.members.Find(m => m.position == 0) ?? co.members.FirstOrDefault() ?? new BriefState();
			w.Write(co.id); w.Write(co.level); w.Write(head.id); w.Write(head.icon); w.Write((ushort)co.members.Count); w.Write(co.needCheck);
			w.Write(co.limit); w.Write(co.icon); w.Write(0L); w.WriteFixed(co.name, 34); w.WriteFixed(head.name, 34);
			w.WriteFixed(co.intro, 102); w.WriteFixed(co.notice, 102);
		}

		void RegisterPlatoon()
		{
			On(UserMessage.PlatoonCreate, (c, br) => {
				BriefState me = Self(c);
				mPlatoon = new PlatoonState { id = NewPlatoonId(), leader = me.id, mode = (GameMode)br.ReadInt16() };
				mPlatoon.members.Add(me.id);
				c.Send(UserMessage.PlatoonCreate, w => {
					w.Write(mPlatoon.id); w.Write((short)mPlatoon.mode);
					w.Write(me.id); w.WriteFixed(me.name, 34); w.Write(State.vehicles.Where(v => v.owned).Select(v => v.kind).FirstOrDefault()); w.Write(Now);
				});
			});
			On(UserMessage.PlatoonInvite, (c, br) => {
				int n = br.ReadInt32();
				for (int i = 0; i < n; i++) {
					int id = br.ReadInt32();
					BriefState p = State.contacts.Find(x => x.id == id);
					ErrorCode e = mPlatoon == null || p == null || p.online == UserStatus.Offline ? ErrorCode.PlatoonInivteeNotExist : mPlatoon.members.Contains(id) ? ErrorCode.PlatoonInviteeAlready
						: mPlatoon.members.Count >= 3 ? ErrorCode.PlatoonFull : p.online != UserStatus.Lobby ? ErrorCode.PlatoonInviteeBusy : ErrorCode.Succeeded;
					if (e != 0) { c.Send(UserMessage.PlatoonInviteReply, w => { w.Write(id); w.Write((short)e); }); continue; }
					mPlatoon.members.Add(id);
					c.Send(UserMessage.PlatoonOtherJoin, w => { w.Write((short)1); WriteBrief(w, p); });
				}
			});
			On(UserMessage.PlatoonInviteReply, (c, br) => {
				InviteState i = mInvite;
				mInvite = null;
				if (br.ReadInt16() != 0 || i == null || Player(i.from) == null) return;
				PlatoonState p = new PlatoonState { id = NewPlatoonId(), leader = i.from, mode = i.mode };
				p.members.Add(i.from);
				Join(c, p);
			});
			On(UserMessage.PlatoonLeave, (c, br) => {
				PlatoonState p = mPlatoon;
				mPlatoon = null;
				if (p == null) return;
				p.members.Remove(Account(c).id);
				if (p.members.Count == 0) c.Send(UserMessage.PlatoonCancel, null);   // alone: the platoon is gone (with others, the client clears itself)
			});
			On(UserMessage.PlatoonReady, (c, br) => {
				short ready = br.ReadInt16();
				if (mPlatoon != null) c.Send(UserMessage.PlatoonReady, w => { w.Write(Account(c).id); w.Write(ready); });
			});
			On(UserMessage.PlatoonListRequest, (c, br) => {
				long before = br.ReadInt64();
				List<PlatoonState> l = State.platoons.Where(p => before == 0 || Now + p.time < before).OrderByDescending(p => p.time).Take(20).ToList();
				c.Send(UserMessage.PlatoonListRequest, w => Many(w, l, (x, p) => {
					BriefState leader = Player(p.leader);
					x.Write(p.id); x.WriteFixed(leader != null ? leader.name : "", 34); x.Write(p.rank); x.Write(p.vehicle); x.Write(Now + p.time);
				}));
			});
			On(UserMessage.PlatoonJoin, (c, br) => {
				int id = br.ReadInt32();
				Join(c, State.platoons.Find(p => p.id == id));
			});
			On(UserMessage.PlatoonQuickJoin, (c, br) => Join(c, State.platoons.Find(p => p.members.Count < 3)));
		}

		int NewPlatoonId() { return State.platoons.Select(p => p.id).Concat(new[] { mPlatoon != null ? mPlatoon.id : 0, 9000 }).Max() + 1; }

		void Join(Connection c, PlatoonState p)
		{
			BriefState me = Self(c);
			ErrorCode e = p == null ? ErrorCode.PlatoonNotExist : p.members.Count >= 3 ? ErrorCode.PlatoonFull : ErrorCode.Succeeded;
			if (e == 0) { p.members.Add(me.id); mPlatoon = p; }
			c.Send(UserMessage.PlatoonJoin, w => {
				w.Write((short)e);
				if (e != 0) return;
				w.Write(p.id); w.Write((short)p.mode); w.Write(p.leader);
				Many(w, p.members.Select(m => m == me.id ? me : Player(m)).Where(b => b != null).ToList(), WriteBrief);
			});
		}
	}
}
