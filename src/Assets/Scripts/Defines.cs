/// <summary>
/// Holds the client's shared game constants: size limits for names and tokens, counts that fix
/// array lengths and loop bounds in the binary readers, prices, timers and per-level tables. Counts
/// such as NumStaffSlots, MaxVehicles and MaxSkilltreeActive set how many values the Read methods
/// take from the stream, so changing one changes the byte layout those readers expect. The const
/// members are compiled into each use site. The plain static fields can be reassigned at run time.
/// The static readonly arrays keep their reference, but their elements can still be written.
/// </summary>
public class Defines
{
    /// <summary>
    /// The signed sentinel is -1, while the two unsigned sentinels below are 0, because unsigned
    /// types have no negative value.
    /// </summary>
    public const short InvalidIndex = -1;
    public const ushort InvalidInt16 = 0;
    public const uint InvalidInt32 = 0;
    public const int MaxLengthAccount = 64;
    public const int MaxLengthPassword = 16;
    public const int MaxLengthName = 16;
    public const int MaxLengthDeviceName = 64;
    public const int MaxLengthUniqueId = 64;
    public const int MaxLengthPublisherName = 64;
    public const int MaxLengthIPAddress = 32;
    public const int MaxLengthToken = 512;

    public const int MaxLengthUID = 64;
    public const int MaxLengthCheckURL = 512;
    public const int MaxLengthResponse = 32;
    public const int MaxLengthUserToken = 256;
    public const int MaxLengthChatMessage = 256;
    public const int MaxLengthCompanyName = 16;
    public const int MaxLengthIntro = 50;
    public const int MaxLengthCompanyDesc = 50;

    public static EPublisher Publisher = EPublisher.Google_APPLE;

    public static bool TouchControl = true;
    public static bool EnablePostProcess = false;

    public static string STANDALONE_LAUNCHER_PATH = "Launcher.exe";
    public static string STANDALONE_WEB_BOX_PATH = "TankBox.exe";
    public static string DOWNLOAD_STANDALONE_URL = string.Empty;


    /// <summary>
    /// Holds three composite-format placeholders, {0} to {2}, which must be supplied when the
    /// string is formatted; BLUE_VIP_PURCHASE below takes a single {0}.
    /// </summary>
    public static string RECHARGE_URL = "http://qqgameplatcdn.qq.com/social_hall/app_frame/?appid=YOUR_APP_ID&param=wptk_pay|G{0}|{1}|{2}";	//充值WebUrl
    public static string BLUE_VIP_OFFICIAL_WEBSITE = "http://gamevip.qq.com/?ADTAG=VIP.WEB.wptk";	//蓝钻官网webUrl
    public static string BLUE_VIP_PURCHASE = "http://qqgameplatcdn.qq.com/social_hall/app_frame/?appid=YOUR_APP_ID&param=wptk_bluevip||{0}";

    /// <summary>
    /// Regex alternation that matches any whitespace character, a double quote or a single quote;
    /// after the C# escapes the pattern reads \s|"|'.
    /// </summary>
    public static string InvalidStringPattern = "\\s|\"|'";

    public static bool AgencyVersion = false;
    /// <summary>
    /// Static field initializers run in textual order, so this copies AgencyVersion's value (false)
    /// once, at type initialization; assigning AgencyVersion later does not change PostPayMode.
    /// </summary>
    public static bool PostPayMode = AgencyVersion;
    /// <summary>
    /// 8 * 3600 = 28800, which is eight times SecondPerHour.
    /// </summary>
    public static long PostPayDuration = 8 * 3600;
    public static bool PlayVideo = false;
    public static bool GooglePlayer = false;

    public const string PayCallback = "http://203.0.113.10/TankWeb/api/delivery.php";
    public const string CheckUrl = "http://checkuser.sdk.quicksdk.net/v2/checkUserInfo";
    public const string Product_code_Android = "YOUR_ANDROID_PRODUCT_CODE";
    public const string Product_code_IOS = "YOUR_IOS_PRODUCT_CODE";

    public const string CstvGameName = "坦克王者";
    public const string TempUsername = "noname";
    public const short NumRanks = 74;
    public const long SpeakerPirce = 10;
    public const float GrenadeSpeed = 52.0f;
    public const int MaxEquipableWeapons = 2;
    public const short LadderUnlockLevel = 5;
    public const short TechtreeUnlockLevel = 3;
    public const int NumTankLevels = 50;
    public const int NumTankPhases = 5;
    public const int NumTankUpgradeSlots = 4;
    public const int NumReinforcePointsType = 4;
    public const int NumTankUpgradeAugments = 4;
    public const int NumTankReinforceAugments = 6;
    public const int NumStaffSlots = 3;
    public const int NumStaffLevels = 15;
    public const int NumStaffRandomAugment = 3;
    public const short NumStaffRandomAugmentLevels = 10;
    public const short MaxStaffAugments = 3;
    public const float StaffPowerDelta = 0.01f;
    public const int NumSkillAugmentations = 2;
    public const short NumCrewSetMembers = 3;
    public const int NumCrewSetSkills = 2;
    public const int MinCrewSetActiveRating = 3;
    public const int NumCrewRatings = 5;
    public const short MaxCrewLevel = 10;
    public const int MaxCrewFusionMaterials = 99;
    public const short RecruitType = 2;
    public const short RecruitQuantityChoice = 2;
    /// <summary>
    /// 2 * 24 * 3600 = 172800, twice SecondPerDay; FreeChestOpenInterval below uses the same value.
    /// </summary>
    public const long FreeRecruitInterval = 2 * 24 * 3600;
    public const int MaxSkilltreeGrade = 7;
    public const int MaxSkilltreeLevel = 10;
    public const int MaxSkilltreeActive = 64;
    public const short NumSkilltreeLevel = 10;
    public const int SkilltreeUnlockPrerequisite = 2;
    public const int QuestResetHour = 6;
    public const int NumActivityReward = 5;
    public const int LadderResetHour = 6;
    public const int MaxTeamMembers = 7;
    public const int RespawnPerGame = 3;
    public const int MaxVehicles = 18;
    public const int MaxNumContacts = 100;
    public const int MaxNumRequestContacts = 20;
    public const short DefaultCrewKind1 = 12020;
    public const short DefaultCrewKind2 = 13030;
    public const short DefaultCrewKind3 = 13020;
    public const short DefaultCrewKind4 = 14040;
    public const short TutorialCrewKind = 11021;
    public const short HandbookSkillTreeKind = 1;
    public const int FirstChargeSaleId = 0;
    public const int WeekCardCostTicket = 68;
    public const int WeekCardRewardDiamond = 68;
    public const int MonthCardCostTicket = 288;
    public const int MonthCardRewardDiamond = 288;
    public const short MaxPremiumAccountRank = 10;
    public const short GoldToPremiumAccountPoint = 10;
    public const short PremiumAccountCost = 30;
    /// <summary>
    /// 60 * 60 * 24 * 30 = 2,592,000, a 30-day month, which fits in int; the next two lines give
    /// 86,400 and 3,600.
    /// </summary>
    public const int SecondPerMonth = 60 * 60 * 24 * 30;
    public const int SecondPerDay = 60 * 60 * 24;
    public const int SecondPerHour = 60 * 60;
    public const float PremiumAccountBonus = 0.5f;
    public const short MaxPlatoonMembers = 3;
    public const short MaxPlatoonsEachRequest = 20;
    public const float MaxInviteWaitingTime = 25.0f;
    public const long RafflePriceOne = 60;
    /// <summary>
    /// 270 is five times RafflePriceOne (300) less 10%.
    /// </summary>
    public const long RafflePriceFive = 270;
    public const short RaffleWonTimes = 200;
    public const short RaffleWonIndex = 1;
    public const short RaffleCrewKind = 115;
    public const short RaffleCrewLevel = 400;
    public const short NumPieceShopSales = 6;
    public const int PieceShopResetHour1 = 0;
    public const int PieceShopResetHour2 = 12;
    public const float PieceShopPriceRate = 0.5f;
    public const short MaxPhase = 5;
    public const long FreeChestOpenInterval = 2 * 24 * 3600;
    public const short LadderDailyBonusChest = 1;
    public const long OwnCompensationPieces = 10;
    public const long ChestFreeRaffleCooldown = 900;
    public const short NumChestPurchaseOption = 5;
    public const long ChestPriceChangeTimeInterval = 900;
    public const long ChestPriceInterval = 1;
    public const int MailNameLength = 64;
    public const int MailDescLength = 256;
    public const int MailMaxItems = 4;
    public const int LadderDailyBonusVectories = 3;
    public const int NumChestTypes = 2;
    public const int SpecialChestInterval = 5;
    public const int SigninRewardRequire = 3;
    public const int MaxRaffleTimesDaily = 99;
    public const int MaxChestPurchaseDaily = 600;
    public const int NumVehiclesPerLoadout = 3;
    public const int MinVehiclesPerLoadout = 1;
    public const short DailyVictoriesBonusChest = 1;
    public const int ComanyPageSize = 10;
    public const int CompanyCreateCost = 2000;
    public const int CompanyCreateLevel = 10;
    public const int MaxCompanyRequest = 5;
    public const int CompanyResignIntervalHour = 8;
    public const int CompanyMaxLevelLimit = 30;
    public const int ShowNewEventLv = 6;

    public const int NewEventVehicleKind = 3;
    public const int Super_exterior_kind = 200;

    /// <summary>
    /// static readonly stops the array from being replaced, but any code can still change its
    /// elements; this one has seven entries.
    /// </summary>
    public static readonly int[] DeathmatchWinningConditions = { 2, 5, 8, 11, 15, 17, 20 };
    public static readonly short[] BattleVehicleSlotUnlockLevel = { 1, 1, 3, 20, 30 };
    public static readonly int[] ReinforcePointExchangeRate = { 8, 10, 10 };
    /// <summary>
    /// Both arrays have five entries, and at each index DefaultTankPhase is not above MaxTankPhase
    /// (1≤2, 1≤3, 2≤4, 3≤5, 3≤5); no value exceeds MaxPhase (5).
    /// </summary>
    public static readonly short[] DefaultTankPhase = { 1, 1, 2, 3, 3 };
    public static readonly short[] MaxTankPhase = { 2, 3, 4, 5, 5 };
    /// <summary>
    /// Four entries, equal to NumTankUpgradeAugments; the reinforce list below has six, equal to
    /// NumTankReinforceAugments, and starts with the same four types in the same order.
    /// </summary>
    public static readonly AugmentType[] TankUpgradeAugmentType = { AugmentType.Damage, AugmentType.ReloadTime, AugmentType.Hitpoint, AugmentType.SpeedLimit };
    public static readonly AugmentType[] TankReinforceAugmentType =
        { 
            AugmentType.Damage, AugmentType.ReloadTime, 
            AugmentType.Hitpoint, AugmentType.SpeedLimit, 
            AugmentType.Penetration, AugmentType.Armor 
        };
    /// <summary>
    /// Three entries, matching NumStaffRandomAugment; the levels 5, 10 and 15 stay within
    /// NumStaffLevels (15).
    /// </summary>
    public static readonly short[] StaffRandomAugmentUnlockLevel = { 5, 10, 15 };
    public static readonly short[] StaffRandomAugmentActive = { 1, 2, 3, 3 };
    public static readonly int[] StaffPower = { 100, 200, 300, 500 };	//产量(1/s)s
    public static readonly long[] MetalExchageVehicleExp = { 60, 300, 1500 };
    /// <summary>
    /// 5400 / 100 = 54, so MaxExperienceDaily equals 54 times ExperienceWin.
    /// </summary>
    public static readonly long MaxGoldDaily = 810;
    public static readonly long MaxExperienceDaily = 5400;
    public static readonly long GoldWin = 40;
    public static readonly long ExperienceWin = 100;
    public static readonly int[] CrewSetSKillCondition = { 2, 3 };
    public static readonly int CrewCostCoinPerExp = 2;
    public static readonly int[] CrewEvoloveCosts = { 120, 1350, 9650, 58000 };
    public static readonly short[] NumCrewEvolveMaterials = { 2, 3, 3, 3 };

    public static readonly long[] RecruitPrices = { 2000, 100 };
    /// <summary>
    /// Each series price is five single prices (RecruitBatch's second entry) less 5%: 2000 * 5 *
    /// 0.95 = 9500 and 100 * 5 * 0.95 = 475. The five recruit arrays here each have two entries,
    /// matching RecruitType and RecruitQuantityChoice.
    /// </summary>
    public static readonly long[] RecruitPricesSeries = { 9500, 475 };
    public static readonly short[] RecruitBatch = { 1, 5 };
    public static readonly short[] RecruitEnsureTimes = { 5, 5 };
    public static readonly short[] RecruitEnsureRating = { 2, 3 };

    /// <summary>
    /// Seven entries, one per grade up to MaxSkilltreeGrade (7), rising by 4 from 3 to 27.
    /// </summary>
    public static readonly short[] SkilltreeUnlockUserLevelRequirement = { 3, 7, 11, 15, 19, 23, 27 };	//各阶段解锁所需玩家等级
    public static readonly short[] AcitivityRewardRequired = { 30, 60, 90, 120, 150 };		//完成点宝箱次数
    /// <summary>
    /// Four entries; PieceShopManualResetPirceUpperLimit (3) equals the last valid index of this
    /// array.
    /// </summary>
    public static readonly long[] PieceShopManualResetPirce = { 15, 30, 60, 100 };	//手动刷新钻石消耗
    public static short MaxPieceShopManualRefreshTimes = 10;	//手动刷新最大次数
    public static short PieceShopManualResetPirceUpperLimit = 3;	//手动刷新消耗上限
    public static readonly short[] ChestKinds = { 1, 3 };
    public static readonly short CheckInChest = 301;	//签到宝箱种类
    public static readonly short[] RaffleChestLimitDaily = { 5, 999, 999, 999 };
    public static readonly long[] RaffleChestPrice = { 0, 158, 380, 1200 };
    /// <summary>
    /// Both arrays have five entries, matching NumChestPurchaseOption, and each amount and price
    /// pair works out to 100 per chest: 25 chests cost 2500.
    /// </summary>
    public static readonly long[] ChestPurchaseAmount = { 1, 5, 10, 25, 50 };		//购买宝箱数量
    public static readonly long[] ChestPurchasePrice = { 100, 500, 1000, 2500, 5000 };		//购买宝箱价格
    public static readonly int[] DeathMatchChestWeights = { 5, 3, 2, 0, 0 };
    public static readonly short[] ChestQuality = { 1, 2, 3, 4, 5 };
    /// <summary>
    /// Five entries, the same length as ChestQuality: 3600, 7200, 14400, 28800 and 28800. The last
    /// two are eight times SecondPerHour.
    /// </summary>
    public static readonly long[] ChestQualityUnlockingTime = { 3600, 7200, 4 * 3600, 8 * 3600, 8 * 3600 };

    public static readonly short[] DailyVictoriesReward = { 3, 5, 8, 10, 10, 20 };
    public static readonly int[] WPChestPrice = { 88, 400 };	//充值点宝箱价格

    public class PublisherDependent
    {
        public const short CrewFusionFailingCompensationOrangeExtraWarhorns = 3;

        public static readonly long[] CrewFusionFailingCompensation = { 2000, 10000, 40000, 120000, 500000 };
        /// <summary>
        /// Four entries, the same length as CrewEvoloveCosts and NumCrewEvolveMaterials above.
        /// </summary>
        public static readonly long[] CrewEvolvingCost = { 3, 30, 300, 3000 };
    }
}
