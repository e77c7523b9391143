/*
 * Shows a details window for one vehicle kind. Show stores the kind and, optionally, a vehicle
 * instance, then loads the "VehicleDetails" scene additively; Start then calls Refresh and plays
 * the drop-in animation. Refresh takes the title from TankTable and builds the attribute display,
 * adding gear and crew effects only when an instance was passed. It then lists the applicable
 * subweapons from a bitmask.
 */
using UnityEngine;
using Instance;

public class VehicleDetailAttribute : MonoBehaviour
{
	public UILocalize title;
	public UILabel value;
	public UISprite background1;
	public UISprite background2;
}

public class VehicleDetailSection : MonoBehaviour
{
	public UILocalize title;
}

public class VehicleDetails : UISystem
{
	public UIWidget mask;
	public UIWidget window;

	public UILabel title;
	public AttributeDisplay attributes;

	public UIGrid subweaponGrid;
	public GameObject subweaponTemplate;

	/// <summary>
	/// Static so the values set by Show are there when the loaded scene's Start runs; null means a
	/// kind-only view.
	/// </summary>
	static Instance.Vehicle mVehicleInstance;
	static short mVehicleKind;

	void Start()
	{
		Setup();
		Refresh();
		TransitionIn();
	}

	void OnDestroy()
	{
		UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("VehicleDetails");
	}

	public void OnButtonBack()
	{
		Remove();
	}

	void Setup()
	{
	}

	void Refresh()
	{
		TankTable.Data data = TankTable.Get(mVehicleKind);
		title.text = Localization2.GetBold("vehicle_details").Replace("{0}", Localization2.Get(data.mNameKey));
		attributes.Setup(mVehicleKind);
		if (mVehicleInstance != null)
		{
			attributes.ApplyGear();
			attributes.ApplyCrew();
		}
		attributes.Display();
		// Old subweapon rows are removed before new ones are added.
		NGUITools.DestroyChildren(subweaponGrid.transform);
		int applicableSubweapon = data.mApplicableSubweapon;
		// Checks bits 0 to 2 of mApplicableSubweapon; a mask of 5 (binary 101) adds rows for
		// "subweapon_0" and "subweapon_2".
		for (int i = 0; i < 3; i++)
		{
			int num = 1 << i;
			if ((applicableSubweapon & num) == num)
			{
				GameObject gameObject = Object.Instantiate(subweaponTemplate);
				gameObject.transform.SetParent(subweaponGrid.transform, false);
				gameObject.GetComponent<UILabel>().text = "-" + Localization2.Get("subweapon_" + i);
			}
		}
		subweaponGrid.Reposition();
	}

	protected override void TransitionIn()
	{
		UIAnimation.FadeInIfNecessary(mask.gameObject, 0.3f, 0.7f);
		UIAnimation.DropIn(window.gameObject);
	}

	protected override void TransitionOut()
	{
		UIAnimation.FadeOutIfNecessary(mask.gameObject, false, 0.2f);
		UIAnimation.DropOut(window.gameObject);
		gameObject.DelayedDestroy(0.2f);
	}

	public static void Show(short kind)
	{
		mVehicleKind = kind;
		// Clears any instance left by an earlier Show, so gear and crew are not applied for a
		// plain kind.
		mVehicleInstance = null;
		UnityEngine.SceneManagement.SceneManager.LoadScene("VehicleDetails", UnityEngine.SceneManagement.LoadSceneMode.Additive);
	}

	public static void Show(Instance.Vehicle vehicle)
	{
		mVehicleKind = vehicle.mKind;
		mVehicleInstance = vehicle;
		UnityEngine.SceneManagement.SceneManager.LoadScene("VehicleDetails", UnityEngine.SceneManagement.LoadSceneMode.Additive);
	}
}
