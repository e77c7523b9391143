/*
 * Fills one row of the profile vehicle list: icon, name, class, score, the vehicle's reached
 * mastery level and its progress toward the next level.
 */
using UnityEngine;

public class MyProfileVehicleItem : MonoBehaviour
{
	public UITexture texture;
	public UILabel tankName;
	public UISprite classIcon;
	public UILabel score;
	public UISprite masteryIcon;
	public UILabel masteryName;
	public UILabel masteryPoint;
	public UIProgressBar masteryProgress;

	public void Setup(Instance.Vehicle vehicle)
	{
		TankTable.Data data = TankTable.Get(vehicle.mKind);
		ABM.Bind("ui/icon/tank", data.mNameKey, texture);
		tankName.text = Localization2.GetBold(data.mNameKey);
		classIcon.spriteName = "class_" + ((int)data.mClass).ToString();
		score.text = GameUtility.Bold(VehicleUtils.ScoreOf(vehicle).ToString("N0"));

		MasteryTable.Data mastery = MasteryTable.GetByVehicleidAndPoint(vehicle.mKind, vehicle.mMastery);
		// The step is the last two digits of the row's kind, so kind 203 gives 3. With no level
		// reached the step is 0 and the icon falls back to 1.
		int step = mastery == null ? 0 : mastery.mKind % 100;
		masteryIcon.spriteName = "masteryIcon" + (mastery == null ? 1 : step);
		masteryName.text = Localization2.Get("mastery_" + (int)data.mClass + "_" + step);

		MasteryTable.Data next = null;
		// The first row, in kind order, that needs more points than the vehicle has becomes the
		// target. If there is none, the bar is full.
		foreach(var m in MasteryTable.GetOwnedMasteryList(vehicle.mKind))
		{
			if(m.mRequireMent > vehicle.mMastery)
			{
				next = m;
				break;
			}
		}
		masteryPoint.text = next != null ? vehicle.mMastery + "/" + next.mRequireMent : vehicle.mMastery.ToString();
		masteryProgress.value = next != null ? Mathf.Clamp01((float)vehicle.mMastery / next.mRequireMent) : 1f;
	}
}
