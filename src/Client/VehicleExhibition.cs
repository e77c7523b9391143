/*
 * Shows one vehicle from the locally available list as a 3D model in the scene and keeps the
 * camera focused on it. Callers only change the wanted index through SetByOrder, Set, PreTank or
 * NextTank; Update notices that it differs from the index last shown and queues a coroutine that
 * rebuilds the model. That coroutine saves the index to PlayerPrefs, updates the info tip and
 * staff panels, builds the appearance and its decal, swaps out the previous model and refocuses
 * the camera. Reset, run when an exclusive UI system ends, reloads the saved index and forces a
 * rebuild.
 */
using System.Collections.Generic;
using UnityEngine;

public class VehicleExhibition : MonoBehaviour
{
	private GameObject mOnDisplay;
	private short mOnDisplayOrder;
	private short mOnAppearanceKind;
	/// <summary>
	/// A value of -1 marks nothing as shown yet, so a wanted index of 0 or more triggers a build.
	/// </summary>
	private short mCurrentDisplayOrder = -1;
	/// <summary>
	/// Static, so SetVisible affects the current instance without a reference; Update applies it to
	/// the displayed object each frame.
	/// </summary>
	private static bool visible = true;
	private static VehicleExhibition mInstance;
	private Instance.Vehicle mVehicle;

	public static VehicleExhibition instance
	{
		get
		{
			return mInstance;
		}
	}

	public Instance.Vehicle vehicle
	{
		get
		{
			return mVehicle;
		}
	}

	private void Start()
	{
		if (PlayerPrefs.HasKey("display_order"))
		{
			mOnDisplayOrder = (short)PlayerPrefs.GetInt("display_order");
		}
		ResetOnDisplayObject();
		Events.Subscribe<UISystem>(EventEnum.UIExclusiveSystemEnd, OnUIExclusiveSystemEnd);
	}

	private void Awake()
	{
		mInstance = this;
	}

	private void Update()
	{
		// The Busy check keeps a second refresh from being queued while one is still running.
		if (mOnDisplayOrder != mCurrentDisplayOrder && !Coroutines.Busy(base.gameObject))
		{
			Coroutines.Append(base.gameObject, RefreshAppearance(), "Refresh", 0);
		}
		if (mOnDisplay != null && visible != mOnDisplay.activeSelf)
		{
			mOnDisplay.SetActive(visible);
		}
	}

	private void OnUIExclusiveSystemEnd(UISystem system)
	{
		Reset();
	}

	private System.Collections.IEnumerable RefreshAppearance()
	{
		// Recorded before clamping, so a clamped index causes one more rebuild: wanted 7 with 5
		// vehicles stores 7, clamps to 4, and the next Update rebuilds with 4.
		mCurrentDisplayOrder = mOnDisplayOrder;
		List<Instance.Vehicle> all_vehicles = LocalInventory.GetAvaliableVehicles();
		mOnDisplayOrder = (short)Mathf.Clamp(mOnDisplayOrder, 0, all_vehicles.Count - 1);
		PlayerPrefs.SetInt("display_order", mOnDisplayOrder);
		if (mOnDisplayOrder < 0)
		{
			mOnDisplayOrder = 0;
		}
		else if (mOnDisplayOrder >= all_vehicles.Count)
		{
			mOnDisplayOrder = (short)(all_vehicles.Count - 1);
		}
		Instance.Vehicle newVehicle = all_vehicles[mOnDisplayOrder];
		mVehicle = newVehicle;
		TankInfoTipRoot.instance.SetTankInfoTip(newVehicle);
		LobbyStaffInterface.instance.SetStaffs(newVehicle);
		// Kind 0 is used when the vehicle's exterior is not found in the inventory.
		short ex_kind = 0;
		Instance.Exterior ext = LocalInventory.Get<Instance.Exterior>(newVehicle.mExterior);
		if (ext != null)
		{
			ex_kind = ext.mKind;
		}
		AppearanceTable.Data data = AppearanceTable.GetByTankKind(newVehicle.mKind, ex_kind);
		mOnAppearanceKind = data.mKind;
		yield return VehicleUtils.Instantiate(mOnAppearanceKind, false, false);
		GameObject newAppearance = Coroutines.GetOutput<GameObject>(base.gameObject, 0);
		if (newAppearance != null)
		{
			// Kept hidden while the decal is attached and the old model is removed, then shown
			// only after the swap.
			newAppearance.SetActive(false);
			if (newAppearance != null)
			{
				yield return VehicleUtils.InstantiateDecalAO(mOnAppearanceKind, true, false);
				GameObject decal = Coroutines.GetOutput<GameObject>(base.gameObject, 0);
				if (decal)
				{
					decal.SetActive(true);
					decal.transform.SetParent(newAppearance.transform, false);
				}
			}
			if (mOnDisplay != null)
			{
				// The old model is destroyed at once, so two models are never on display together.
				DestroyImmediate(mOnDisplay);
			}
			mOnDisplay = newAppearance;
			mOnDisplay.SetActive(true);
			ResetOnDisplayObject();
		}
	}

	private void ResetOnDisplayObject()
	{
		// Start calls this before any model is built, so the camera gets an empty placeholder to
		// focus on.
		if (mOnDisplay == null)
		{
			mOnDisplay = new GameObject("OnDisplay");
		}
		mOnDisplay.name = "OnDisplay";
		mOnDisplay.transform.localPosition = new Vector3(0f, 0.5f, 0f);
		CameraController.focus = mOnDisplay.transform;
	}

	public void Reset()
	{
		// Forces a rebuild on the next Update even when the saved index equals the one shown.
		mCurrentDisplayOrder = -1;
		mOnDisplayOrder = 0;
		if (PlayerPrefs.HasKey("display_order"))
		{
			mOnDisplayOrder = (short)PlayerPrefs.GetInt("display_order");
		}
		if (mOnDisplay != null)
		{
			CameraController.focus = mOnDisplay.transform;
		}
	}

	public void SetByOrder(short order)
	{
		mOnDisplayOrder = order;
	}

	/// <summary>
	/// The first vehicle of the given kind wins; if none matches, the wanted index stays unchanged.
	/// </summary>
	public void Set(short tankKind)
	{
		List<Instance.Vehicle> all_vehicles = LocalInventory.GetAvaliableVehicles();
		for (int i = 0; i < all_vehicles.Count; i++)
		{
			if (tankKind == all_vehicles[i].mKind)
			{
				mOnDisplayOrder = (short)i;
				break;
			}
		}
	}

	/// <summary>
	/// Wraps to the last vehicle, so with 3 vehicles index 0 becomes 2.
	/// </summary>
	public void PreTank()
	{
		List<Instance.Vehicle> vehicles = LocalInventory.GetAvaliableVehicles();
		mOnDisplayOrder--;
		if (mOnDisplayOrder < 0)
		{
			mOnDisplayOrder = (short)((vehicles.Count > 0) ? (vehicles.Count - 1) : 0);
		}
	}

	/// <summary>
	/// Wraps to the first vehicle, so with 3 vehicles index 2 becomes 0.
	/// </summary>
	public void NextTank()
	{
		List<Instance.Vehicle> vehicles = LocalInventory.GetAvaliableVehicles();
		mOnDisplayOrder++;
		if (mOnDisplayOrder >= vehicles.Count)
		{
			mOnDisplayOrder = 0;
		}
	}

	public static void SetVisible(bool value)
	{
		visible = value;
	}
}
