/// <summary>
/// Reward kinds as read from table data; Vehicle is another name for Tank (6).
/// </summary>
public enum RewardType : short
{
	Gold = 0,
	Diamond = 1,
	Ticket = 2,
	Experience = 3,
	Chest = 4,
	Staff = 5,
	Tank = 6,
	Exterior = 7,
	TrialCard = 8,
	Mastery = 9,
	Activity = 10,
	Vehicle = Tank,
}

public enum ERewardType : short
{
	TANK = (short)RewardType.Tank,
	EXTERIOR = (short)RewardType.Exterior,
}
