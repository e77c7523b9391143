/// <summary>
/// Holds only a count of crew states, which is 2.
/// </summary>
public enum CrewState
{
	NumOfCrewState = 2,
}
