/*
 * Fills one attribute row with a base bar, a boosted bar, a localized name and a number from
 * VehicleComparisonSheet. Both bars share a scale of 1.2 times the base value, so the base bar
 * always sits near 0.83.
 */
using UnityEngine;

public class VehicleSummaryEntry : MonoBehaviour
{
	public UILabel attrName;
	public UIProgressBar unboosted;
	public UIProgressBar boosted;
	public UILabel number;

	public void Setup(string attr, DataStructure.PlayerAttributes attr0, DataStructure.PlayerAttributes attr1)
	{
		//attr0 = base data; attr1 = boosted data

		float maxNumber = 100f;
		float num = 0;
		float num2 = 0;


		// For example, base HP 1000 gives a max of 1200, so unboosted is 0.833; a boosted HP of
		// 1100 gives 0.917. Any other attr key leaves both bars at 0.
		switch (attr)
		{
		case "attr_hp":
			maxNumber = attr0.mMaxHP * 1.2f;
			num = attr0.mMaxHP / maxNumber;
			num2 = attr1.mMaxHP / maxNumber;
			break;
		case "attr_armor_turret":
			// The turret row uses the Top armor side; the hull row below uses Front.
			maxNumber = attr0.mArmor [(int)EntityConst.ArmorSide.Top] * 1.2f;
			num = attr0.mArmor [(int)EntityConst.ArmorSide.Top] / maxNumber;
			num2 = attr1.mArmor [(int)EntityConst.ArmorSide.Top] / maxNumber;
			break;
		case "attr_armor_hull":
			maxNumber = attr0.mArmor [(int)EntityConst.ArmorSide.Front] * 1.2f;
			num = attr0.mArmor [(int)EntityConst.ArmorSide.Front] / maxNumber;
			num2 = attr1.mArmor [(int)EntityConst.ArmorSide.Front] / maxNumber;
			break;
		case "attr_speed_limit":
			maxNumber = attr0.mMaxForwardSpeed * 1.2f;
			num = attr0.mMaxForwardSpeed / maxNumber;
			num2 = attr1.mMaxForwardSpeed / maxNumber;
			break;
		}

		unboosted.value = num;
		boosted.value = num2;

		attrName.text = Localization2.GetBold (attr);
		number.text = VehicleComparisonSheet.AttributeToString(attr1, attr);
	}
}
