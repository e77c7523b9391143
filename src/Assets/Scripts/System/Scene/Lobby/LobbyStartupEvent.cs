/// <summary>
/// Fixed enum codes; Chest is another name for Crate, both 0.
/// </summary>
public enum LobbyStartupEvent
{
	SevenDayLogin = 0,
	Platoon = 1,
	GameReport = 2,
	DeathMatchReport = 3,
	CompetitiveReport = 4,
	QueueUp = 5,
}

public enum HappyNewServerTabIndex
{
	Crate = 0,
	Tank = 1,
	PhaseTank = 2,
	Chest = Crate,
}
