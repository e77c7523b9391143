/*
 * Keeps the most recently awoken instance as a static handle, cleared when any instance is
 * destroyed, and fills the tip with a vehicle's name and class.
 */
using UnityEngine;

public class TankInfoTipRoot : MonoBehaviour
{
	public UILabel tankName;
	public UISprite classIcon;
	public UILabel className;

	private static TankInfoTipRoot mInstance;
	public static TankInfoTipRoot instance { get { return mInstance; } }

	void Awake()
	{
		mInstance = this;
	}

	void OnDestroy()
	{
		mInstance = null;
	}

	public void SetTankInfoTip(Instance.Vehicle vehicle)
	{
		TankTable.Data t = TankTable.Get(vehicle.mKind);
		tankName.text = Localization2.GetBold(t.mNameKey);
		classIcon.spriteName = "class_" + ((int)t.mClass);
		className.text = Localization2.GetBold("vehicle_class_" + ((int)t.mClass));
	}
}
