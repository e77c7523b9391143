// Stand-in game server: its settings and starting state, read from a plain JSON data file (state.json, or the path given).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GameServer
{
	// Times are seconds relative to now (an expiry or redeem date of 0 stays 0: none); enums by name or number.
	public class State
	{
		public int loginPort, forwardPort, httpPort;
		public string assetFolder = "", version = "", downloadUrl = "";
		public List<ServerEntry> servers = new List<ServerEntry>();
		public AccountState account = new AccountState();
		public List<VehicleState> vehicles = new List<VehicleState>();
		public List<StaffState> staff = new List<StaffState>();
		public List<ItemState> crews = new List<ItemState>(), chests = new List<ItemState>(), trialCards = new List<ItemState>(), exteriors = new List<ItemState>();
		public List<StatsState> stats = new List<StatsState>();
		public LadderState ladder = new LadderState();
		public List<ActivityState> seasons = new List<ActivityState>();   // ladder seasons: index (id), start, end
		public List<BriefState> leaderboard = new List<BriefState>();   // the other players on the ladder's leaderboard
		public List<ItemState> skilltree = new List<ItemState>();   // kind, level, time (unlock)
		public List<ItemState> quests = new List<ItemState>();      // kind, meta, status
		public List<MailState> mails = new List<MailState>();
		public List<BriefState> contacts = new List<BriefState>(), requesting = new List<BriefState>(), requested = new List<BriefState>();
		public List<BriefState> suggestions = new List<BriefState>();   // other players (Social.cs): suggested friends, found by name or id
		public List<CompanyState> companies = new List<CompanyState>(); // other companies, to browse and join
		public List<PlatoonState> platoons = new List<PlatoonState>();
		public List<ChatState> chat = new List<ChatState>();             // lines that come with the player's first message; invites and incomingMails when the client enters the lobby
		public List<InviteState> invites = new List<InviteState>();
		public List<MailState> incomingMails = new List<MailState>();
		public List<HistoryState> history = new List<HistoryState>();
		public CompanyState company;
		public PassiveState passive = new PassiveState();
		public List<RankRewardState> rankRewards = new List<RankRewardState>();
		public List<short> lvRewardMarks = new List<short>(), freeTanks = new List<short>();
		public List<ActivityState> activities = new List<ActivityState>();
		public List<int> salesPurchased = new List<int>();
		public PieceShopState pieceShop = new PieceShopState();
		public List<string> announcements = new List<string>();
		public BattleState battle = new BattleState();

		public static State Load(string path)
		{
			JsonSerializerOptions o = new JsonSerializerOptions { IncludeFields = true, ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
			o.Converters.Add(new JsonStringEnumConverter());
			return JsonSerializer.Deserialize<State>(File.ReadAllText(path), o);
		}
	}

	public class ServerEntry { public int zoneId = 1; public string name = "Local"; public ServerStatus status = ServerStatus.good; public bool recommend; }

	public class AccountState
	{
		public int id = 10001;
		public string name = "";
		public bool banned;
		public short avatar, level = 1, tutorialStage = 1000, activity, speaker, dailyVictories, dailyVictoriesReceive, raffleTimes;
		public long gold, diamond, ticket, wpTicket, exp, moneySpent, premiumPoint, premiumExpire, weekCard, monthCard, gainGold, gainExp, lastGame;
		public short[] battleCrews = { -1, -1, -1, -1 };
		public long freeRecruit;                // last free stone recruit (relative seconds; 0 = never)
		public short tutorials;                 // tutorial matches finished: the controls tutorial first, then the rehearsal
		public short[] recruitEnsure = { 0, 0 };  // recruits toward the guarantee, per type (coin, stone)
		public short activityRedeemed;          // bit i: activity chest i redeemed
		public BonusState qqHall, blueVip;      // QQ hall and Blue VIP bonuses redeemed (times relative); blueVip also the QQ profile's VIP flags
		public short[] chestOpens = { 0, 0 };   // opens per chest type toward the guarantee (Defines.ChestKinds order)
		public long freeChest;                 // last free chest opening (relative seconds; 0 = never)
		public short onlineTier; public long onlineRedeemed;   // online reward: the next tier today, the last redeem (unix seconds; 0 = never)
		public AccountState Copy() { AccountState a = (AccountState)MemberwiseClone(); a.battleCrews = (short[])battleCrews.Clone(); a.recruitEnsure = (short[])recruitEnsure.Clone(); a.chestOpens = (short[])chestOpens.Clone(); return a; }
	}

	public class VehicleState { public short id, kind, exterior = -1; public bool owned = true; public long expire, mastery, masteryRedeem; public short[] staff = { -1, -1, -1 }; }
	public class StaffState { public short id, kind, level = 1, skill; public long exp; public bool generated; public short[] augTypes = { 0, 0, 0 }, augLevels = { 0, 0, 0 }; }
	public class ItemState { public short id, kind, level, status; public int meta; public long exp, stack, time; }
	public class StatsState { public GameMode mode; public int[] values = new int[14]; }   // battles, victories, survivals, MVPs, shots, hits, kills, deaths, output, eliminate, 4 medals
	public class LadderState { public int point, winStreak, finalRank, startHour, endHour = 24; public bool roundDown, grand, dailyBonus; public short dailyVictories, seasonMaxLevel = 1, finalMaxLevel, finalBonus, maxLevel = 1; public long levelBonus; }
	public class RewardState { public RewardType type; public short shortParam; public long longParam; }
	public class MailState { public long id, time; public int sender; public string title = "", text = ""; public List<RewardState> rewards = new List<RewardState>(); }
	public class BriefState { public int id, victories, point, company; public string name = "", companyName = ""; public short level = 1, icon, position; public long lastLogout, time; public bool roundDown, grand; public UserStatus online; public long exp; public List<StatsState> stats = new List<StatsState>(); public List<HistoryState> history = new List<HistoryState>(); }
	public class EventState { public long time, param2; public int member; public short type, param0, param1; public string name = ""; }
	public class CompanyState { public int id; public ushort level = 1, limit = 30; public short icon, position; public bool needCheck; public string name = "", intro = "", notice = ""; public List<BriefState> members = new List<BriefState>(), requests = new List<BriefState>(); public List<EventState> events = new List<EventState>(); }
	public class HistoryState { public short result, mvp; public GameMode mode; public long time; public int eliminations, kills, destroyed; }
	public class PlatoonState { public int id, leader; public GameMode mode; public short vehicle, rank; public long time; public List<int> members = new List<int>(); }
	public class ChatState { public int sender; public ChatType type; public string text = ""; }
	public class InviteState { public int from; public GameMode mode; }
	public class RankRewardState { public short rank; public long date; }
	public class ActivityState { public short id; public long start, end; }
	public class PassiveState { public short logins = 1, loginRedeemed, checkInRedeemed, levelupRedeemed; public bool loginRedeemedToday, checkInRedeemedToday; }
	public struct BonusState { public bool vip, superVip, yearVip, redeemedNew; public short vipLevel, lastLevel; public long lastDaily, lastDailySuper, lastDailyYear; }
	// seconds: queue wait, load deadline, pick time, kick-off countdown, match length; rewards by result (mastery: to the vehicle played)
	public class BattleState { public float queueTime = 3, loadTime = 30, pickTime = 10, countdown = 5, duration = 300; public int queueCount = 12; public short map = 1, teamSize = 3, server = 1; public long winGold = 40, winExp = 100, loseGold = 20, loseExp = 50, winMastery = 50, loseMastery = 25;
		public int hitDamage = 300; public float respawnTime = 10, captureTime = 5, capturePoints = 2;   // a hit's damage; seconds dead, on a point to capture it; score a second per point held
		public float botInterval = 6, botRange = 50; }   // bots: seconds between a bot's shots (0: bots stand still and hold fire), the distance they close to before firing
	public class PieceShopState { public short[] kinds = new short[6]; public long[] purchased = new long[6]; public long reset, manualReset; public short manualResets; public bool paid; }
}
