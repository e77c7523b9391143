// Actions of the in-game handle icons; the value is the GameHandles layer (depth) that shows them
public static class HandleIcon
{
	public enum HandleAction
	{
		Switch = 0,
		Respawn = 1,
	}
}
