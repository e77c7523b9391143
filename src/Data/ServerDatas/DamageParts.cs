/// <summary>
/// Short-backed enums and constant aliases for vehicle parts, weapons and damage sources; several
/// static classes expose VehiclePart.Armor or DamageSource.Weapon under other names.
/// </summary>
public enum VehiclePart : short
{
	HullFront = 0,
	HullLR = 1,
	HullRear = 2,
	TurretFront = 3,
	TurretLR = 4,
	TurretRear = 5,
	Armor = 6,
}

/// <summary>
/// The same numbers as the first six VehiclePart values, without Armor.
/// </summary>
public enum TankArmorType
{
	HullFront = 0,
	HullLR = 1,
	HullRear = 2,
	TurretFront = 3,
	TurretLR = 4,
	TurretRear = 5,
}

public static class HitPart
{
	public const VehiclePart Armor = VehiclePart.Armor;
}

public static class ArmorPart
{
	/// <summary>
	/// Partition declares no named values, so a value can only come from a cast.
	/// </summary>
	public enum Partition : short { }
}

public enum WeaponType : short
{
	MainGun = 0,
	GrenadeLauncher = 1,
	Piercing = 2,
	HighExplosive = 3,
}

public static class DamageType
{
	public const DamageSource Regular = DamageSource.Weapon;
}

namespace DataStructure
{
	public partial class ShellDamage
	{
		public static class Source
		{
			public const DamageSource Dealt = DamageSource.Weapon;
		}

		public static class EKind
		{
			public const DamageSource Receptor = DamageSource.Weapon;
		}
	}
}
