/// <summary>
/// Short codes for quest goals, quest kinds and quest states; the two status codes reuse
/// QuestTable.Quest.Status values.
/// </summary>
public enum QuestGoal : short
{
	Battle = 0,
	Competitive = 1,
	MVP = 2,
	GoldMedal = 3,
	WinStreak = 4,
	Kills = 5,
	TripleKill = 6,
	WeekCard = 7,
	MonthCard = 8,
	OpenChest = 9,
	PurchaseChest = 10,
	OwnTank = 11,
	OwnRatingStaff = 12,
	SevenDayQuestFinished = 13,
}

public static class QuestType
{
	public const short SevenDaysQuest = 1;
	/// <summary>
	/// Same value as SevenDaysQuest, so code comparing against either cannot tell them apart.
	/// </summary>
	public const short Daily = SevenDaysQuest;
	public const short Vehicle_MasteryRequirementQuest = 2;
}

public static class QuestStatus
{
	public const short NotRedeemed = QuestTable.Quest.Status.Active;
	public const short Collected = QuestTable.Quest.Status.Finished;
}
