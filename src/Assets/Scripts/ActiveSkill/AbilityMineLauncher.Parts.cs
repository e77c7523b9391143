/// <summary>
/// Short constants: one mine state and three random shot effect codes.
/// </summary>
public static class MineState
{
	public const short Deployed = 0;
}

public partial class AbilityRandomEffectShot
{
	public enum EffectType : short
	{
		Dot = 0,
		Slowing = 1,
		Erosion = 2,
	}
}
