/// <summary>
/// Formats one vehicle attribute, chosen by its localization key, as bold text: hit points, turret
/// and hull armour truncated to whole numbers, top speed times 3.6 with one decimal; unknown keys
/// give an empty string.
/// </summary>
public static class VehicleComparisonSheet
{
	public static string AttributeToString(DataStructure.PlayerAttributes attr, string key)
	{
		switch (key)
		{
		case "attr_hp":
			return GameUtility.Bold(attr.mMaxHP.ToString());
		case "attr_armor_turret":
			return GameUtility.Bold(((int)attr.mArmor[(int)EntityConst.ArmorSide.Top]).ToString());
		case "attr_armor_hull":
			return GameUtility.Bold(((int)attr.mArmor[(int)EntityConst.ArmorSide.Front]).ToString());
		case "attr_speed_limit":
			return GameUtility.Bold((attr.mMaxForwardSpeed * 3.6f).ToString("0.0") + Localization2.Get("kmph"));
		}
		return string.Empty;
	}
}
