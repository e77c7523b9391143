/// <summary>
/// Defines the integer codes the app uses for account checks, error results, currencies, contacts,
/// chat channels, game modes, augments, ailments, crews, shop announcements and company events.
/// Several enums give one value two or more names, so a switch cannot list such names as separate
/// cases, and turning a value back into text shows only one of its names. Where an enum has a Count
/// member, Count equals the number of members declared before it, which suits array sizes and loop
/// bounds. Any member declared after Count lies outside that range.
/// </summary>
public enum AccountCheckResult
{
	NotExist = 0x0,
	Exist = 0x1,
}

public enum ErrorCode
{
	Succeeded = 0x0,
	/// <summary>
	/// Success is a second name for Succeeded; both equal zero.
	/// </summary>
	Success = Succeeded,
	UndefinedError = 0x1,
	NoCharacter = 0x2,
	CreateAccountExistedAccount = 0x3,
	AccountExistedName = 0x4,
	AccountNotExist = 0x5,
	GetAccountNotExist = 0x6,
	LoginAccountWrongPassword = 0x7,
	AccountBanned = 0x8,
	ContactChallengeOffline = 0x9,
	ContactChallengeRetrieved = 0xA,
	ContactChallengeBusy = 0xB,
	ContactChallengeReject = 0xC,
	ContactNameNotExist = 0xD,
	ContactAlreadyFriended = 0xE,
	PlatoonInivteeNotExist = 0xF,
	PlatoonInviteeInPlatoon = 0x10,
	PlatoonInviteeLadderLock = 0x11,
	PlatoonNotExist = 0x12,
	PlatoonFull = 0x13,
	PlatoonInviteeBusy = 0x14,
	PlatoonInviteeReject = 0x15,
	PlatoonInviteeAlready = 0x16,
	PlatoonInviteeSegmentLock = 0x17,
	CompanyNameOccupied = 0x18,
	CompanyDissmissMoreThanOneMember = 0x19,
	CompanyFull = 0x1A,
	CompanyRequestExits = 0x1B,
	CompanyRequestTooMuch = 0x1C,
	CompanyTargetHasCompany = 0x1D,
	CompanyMemberExist = 0x1E,
	CompanyReuqestProcced = 0x1F,
	CompanyNoMatchName = 0x20,
	CompanyNotExist = 0x21,
	CompanyLevelLimit = 0x22,
	SquadJoinNoneAvailable = 0x23,
}

public enum Currency
{
	Gold = 0x0,
	Diamond = 0x1,
	Ticket = 0x2,
	/// <summary>
	/// Count is 3, the number of real currencies, so a loop from 0 below Count skips None (4).
	/// Length is another name for Count.
	/// </summary>
	Count = 0x3,
	None = 0x4,
	Length = Count,
}

public enum ContactFlag
{
	Requester = 0x0,
	Requestee = 0x1,
	Rejected = 0x2,
	Friended = 0x3,
	/// <summary>
	/// At -1, Undefined cannot collide with any stored flag from 0 to 3.
	/// </summary>
	Undefined = -1,
}

public enum ChatType
{
	World = 0,
	Speaker = 1,
	Whisper = 2,
	Company = 3,
	Platoon = 4,
	System = 5,
	/// <summary>
	/// Client shares the value 5 with System, so once stored the two cannot be told apart.
	/// </summary>
	Client = System,
}

public enum FilterOrder
{
	All = 0,
	Light = 1,
	Medium = 2,
	Heavy = 3,
	TD = 4,
	Count = 5,
}

public enum GameMode
{
	Deathmatch = 0,
	Competitive = 1,
	AI = 2,
	Festival = 3,
	Count = 4,
	TutorialControls = 100,
	TutorialRehearsal = 101,
	/// <summary>
	/// Both DeathMatch and Standard equal Deathmatch (0). GameMeta numbers its own Deathmatch and
	/// Standard as 1 and 2, so casting a value between GameMode and GameMeta changes its meaning.
	/// </summary>
	DeathMatch = Deathmatch,
	Standard = Deathmatch,
}

public enum GameMeta
{
	Undefined = 0,
	Deathmatch = 1,
	Standard = 2,
	KingOfTheHill = 3,
}

public enum AugmentType
{
	Damage = 0,
	Hitpoint = 1,
	Armor = 2,
	SpeedLimit = 3,
	Penetration = 4,
	TraversalSpeed = 5,
	MaxSpread = 6,
	MinSpread = 7,
	AimSpeed = 8,
	CriticalRate = 9,
	CriticalDamage = 10,
	ReloadTime = 11,
	ViewRange = 12,
	Camouflage = 13,
	MinDamage = 14,
	MaxDamage = 15,
	ShellSpeed = 16,
	PenetrateRate = 17,
	DamageReduction = 18,
	Spread = 19,
	PostDamage = 20,
	ArmorFront = 21,
	ArmorSide = 22,
	ArmorRear = 23,
	Range = 24,
	TurretTraversalSpeed = 25,
	UltimateCharge = 26,
	UltimateEffect = 27,
	AbilityCooldown = 28,
	MeleeDamage = 29,
	RangedDamage = 30,
	Count = 31,
	/// <summary>
	/// The aliases from here on reuse earlier values; for example, MaxPenetrationDistance is 15,
	/// the same as MaxDamage. They add no slots, so an array sized by Count (31) still covers them.
	/// </summary>
	NumOfAugmentType = Count,
	MaxHP = Hitpoint,
	Reload = ReloadTime,
	Speed = SpeedLimit,
	AngularSpeed = TraversalSpeed,
	ViewedImpactRate = ViewRange,
	FireSpreadRate = MaxSpread,
	Shield = Armor,
	MaxPenetrationDistance = MaxDamage,
	MinPenetrationDistance = MinDamage,
}

public enum AilmentType
{
	Nothing = 0,
	Burned = 1,
	Frozen = 2,
	Eroded = 3,
	Malfunctioning = 4,
	Slowed = 5,
	Incinerated = 6,
	Bombed = 7,
	CantAttack = 8,
	/// <summary>
	/// The values jump from 8 to 100 and then to 200, so ailments cannot index an array directly.
	/// </summary>
	Planted = 100,
	CantRotate = 101,
	DamageUp = 200,
	SpeedUp = 201,
	ReductionUp = 202,
	ReloadUp = 203,
	HealOverTime = 204,
}

public enum ComponentType
{
	barrel = 0,
	battery = 1,
	body = 2,
	engine = 3,
}

public enum AttributeKind
{
	Attack = 0x0,
	Defense = 0x1,
	Critical = 0x2,
	Maneuver = 0x3,
	survival = 0x4,
}

public enum AttributeType
{
	Damage = 0,
	Defense = 1,
	HP = 2,
	Fill = 3,
	Speed = 4,
}

public enum ActivityType
{
	Recharge_Bonus = 101,
	TimeLimit_Package = 102,
}

public enum ChestQuality
{
	chest_quality_1 = 0x1,
	chest_quality_2 = 0x2,
	chest_quality_3 = 0x3,
	chest_quality_4 = 0x4,
	chest_quality_5 = 0x5,
	chest_quality_6 = 0x6,
	chest_quality_7 = 0x7,
}

public enum CooldownStatus
{
	Charging = 0,
	Unleashing = 1,
	OnActivate = 2,
	OnDeactivate = 3,
}

public enum DamageSource
{
	Weapon = 0,
	Ability = 1,
	Secondary = 2,
	Shell = Weapon,
	Normal = Weapon,
}

public enum FreecaType
{
	WeekCard = 7,
	MonthCard = 30,
}

public enum CrewPosition
{
	Commander = 0,
	Gunner = 1,
	Driver = 2,
	Loader = 3,
	Count = 4,
	/// <summary>
	/// None shares 4 with Count, so it falls just outside the four positions 0 to 3.
	/// </summary>
	None = 4,
}

public enum CrewType
{
	Offensive = 0,
	Defensive = 1,
	Mobility = 2,
	Supportive = 3,
	Count = 4,
}

public enum CrewItemType
{
	None = 0,
	ForBattle = 1,
	ForReplace = 2,
	ForUpGrade = 3,
}

public enum ExteriorType
{
	Normal = 0,
	Special = 1,
	Epic = 2,
	Count = 3,
}

public enum AnnouncementActionType
{
	PurchaseMouthCard = 0,
	PurchaseVehicle = 1,
	PurchaseExterior = 2,
	PurchaseSilver = 3,
	PurchaseGold = 4,
	PurchaseTicket = 5,
	PurchaseDiamond = 6,
	PurchaseAmmo = 7,
	RaffleTank = 8,
	Recruit = 9,
	RaffleChest = 10,
	WinGame = 11,
	CrewFusion = 12,
	CrewEvolve = 13,
	LadderLevel = 14,
	DeathmatchKill = 15,
	CompetitiveKill = 16,
	StaffUpgrade = 17,
	StaffReinforce = 18,
	SubweaponUpgrade = 19,
	SubweaponReinforce = 20,
}

public enum ECompanyPosition
{
	Header = 0,
	MiniHeader = 1,
	Eliter = 2,
	Common = 3,
}

public enum ECompanyEvent
{
	Create = 0,
	MemberJoin = 1,
	MemberLeave = 2,
	PositionChange = 3,
	MilitaryChange = 4,
	BigPrize = 5,
	PurchaseVehicle = 6,
	Upgrade = 7,
}

public enum ECompanyRequestReply
{
	Decline = 0,
	Agree = 1,
}
