public partial class BuffModule
{
	/// <summary>
	/// Alias of AugmentType.Damage.
	/// </summary>
	public static class BuffType
	{
		public const AugmentType Damage = AugmentType.Damage;
	}
}

/// <summary>
/// Short constants mirroring AbilityEnum values; SELF_DESTRUCT maps to Kamikaze.
/// </summary>
public static class AbilityKind
{
	public const short Obtain = (short)AbilityEnum.Obtainable;
	public const short ChargeTD = (short)AbilityEnum.ChargeTD;
	public const short SELF_DESTRUCT = (short)AbilityEnum.Kamikaze;
}
