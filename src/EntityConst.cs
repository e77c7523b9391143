public static class EntityConst
{
	// sides of the armour array (mArmor): the hull's front and the turret's (top)
	public enum ArmorSide
	{
		/// <summary>
		/// The values reuse TankArmorType numbers, so a cast between the two enums keeps the same
		/// index.
		/// </summary>
		Front = (int)TankArmorType.HullFront,
		Top = (int)TankArmorType.TurretFront,
	}
}
