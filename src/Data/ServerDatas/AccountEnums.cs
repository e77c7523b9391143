/// <summary>
/// Short-backed account enums; TutorialStage declares no named values.
/// </summary>
public enum TutorialStage : short { }

public enum UserStatus : short
{
	Offline = 0,
	Lobby = 1,
	Queue = 2,
	Game = 3,
}

public enum InventoryType : short
{
	Staff = 0,
	Vehicle = 1,
	Crew = 2,
	Chest = 3,
	TrialCard = 4,
	Exterior = 5,
}
