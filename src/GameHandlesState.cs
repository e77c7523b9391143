// layers of GameHandles.Show: Default = the handles of a living vehicle (hidden on death), Own = the always shown ones
public static class GameHandlesState
{
	public const int Default = 0;
	public const int Own = 1;
}
