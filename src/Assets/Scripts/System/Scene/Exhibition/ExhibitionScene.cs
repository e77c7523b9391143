/*
 * Shows one vehicle model on its own for viewing: SetVehicle starts a coroutine that builds the
 * model and its decal AO and sets its shaders, while LateUpdate moves the camera distance toward a
 * target, either from pinching or from SetCameraDistance. TurnOn and TurnOff apply and fall back
 * the additive render settings together with showing or hiding the scene and model; Remove
 * destroys both. Instances come from the prefab loaded in Create.
 */
using UnityEngine;
using System.Collections;

public class ExhibitionScene : MonoBehaviour
{
	public Transform pivot;
	public AdditiveRenderSettings renderSettings;
	public CameraController controller;
	public PinchCamera cameraPinch;

	private GameObject mTank = null;
	bool mTargetDistanceSet = false;
	/// <summary>
	/// Target for the camera distance; Start copies the current distance only if SetCameraDistance
	/// has not already set it.
	/// </summary>
	float mTargetDistance;
	/// <summary>
	/// Speed factor for easing toward the target; it stays 0 until SetCameraDistance sets it, and 0
	/// leaves the distance where it is.
	/// </summary>
	float mDistanceSpring;

	public GameObject Tank
	{
		get
		{
			return mTank;
		}
	}

	void Start()
	{
		CameraController.focus = pivot;
		if (!mTargetDistanceSet)
			mTargetDistance = controller.CameraDistance;
	}

	void LateUpdate()
	{
		if (cameraPinch.Pinching()) {
			mTargetDistance = cameraPinch.value;
		} else if (!Mathf.Approximately (mTargetDistance, controller.CameraDistance)) {
			// Each frame covers deltaTime × spring of the remaining gap, e.g. distance 10, target
			// 6, spring 5 and a 0.02 s frame give a factor of 0.1 and a new distance of 9.6.
			controller.CameraDistance = Mathf.Lerp (controller.CameraDistance,
				mTargetDistance, Time.deltaTime * mDistanceSpring);
		}
	}
	
	public void SetVehicle(short kind, short exteriorKind, bool gray = false)
	{
		if (mTank != null)
			Object.DestroyImmediate(mTank);
		// Clearing the coroutines stops any earlier build, so only the latest vehicle is built.
		Coroutines.Clear(gameObject, true);
		Coroutines.Append(gameObject, Substantiate(kind, exteriorKind, gray));
	}

	IEnumerable Substantiate (short kind, short exteriorKind, bool gray)
	{
		yield return VehicleUtils.InstantiateByTankKind (kind, exteriorKind);
		
		// The result of the yielded instantiation is read back with Coroutines.GetOutput.
		var newAppearance = Coroutines.GetOutput<GameObject>(gameObject);
		newAppearance.transform.localPosition = new Vector3 (0.0f, 0.1f, 0.0f);
		// The model stays inactive while the decal AO is attached and the shaders are swapped, and
		// is only activated at the end.
		newAppearance.SetActive (false);

		mTank = newAppearance;

		if (newAppearance != null) {
			AppearanceTable.Data appearanceKind = AppearanceTable.GetByTankKind (kind, exteriorKind);
			yield return VehicleUtils.InstantiateDecalAO (appearanceKind.mKind, true);
			var ao = Coroutines.GetOutput<GameObject>(gameObject);
			if (ao) {
				ao.SetActive(true);
				ao.transform.SetParent(newAppearance.transform, false);
			}
		}

		MeshRenderer[] mrs = newAppearance.GetComponentsInChildren<MeshRenderer>();
		foreach (var c in mrs) {
			// Each MeshRenderer gets "Tank/Tank", or "Tank/TankHighlight" when gray is true.
			c.material.shader = Shader.Find(!gray? "Tank/Tank": "Tank/TankHighlight");
		}

		newAppearance.SetActive (true);
	}

	public void TurnOn ()
	{
		renderSettings.Apply ();
		
		this.gameObject.SetActive(true);
		if (mTank != null)
			mTank.SetActive (true);
	}
	
	public void TurnOff ()
	{
		this.gameObject.SetActive(false);
		if (mTank != null)
			mTank.SetActive (false);
		renderSettings.Fallback ();
	}
	
	public void SetCameraRotation (float yaw, float pitch)
	{
		this.controller.SetYaw(yaw);
		this.controller.SetPitch(pitch);
	}
	
	public void ResetCameraRotation ()
	{
		this.controller.Reset(false);
	}
	
	public void SetCameraDistance(float dis, bool immediately, float spring)
	{
		mTargetDistanceSet = true;
		mTargetDistance = dis;
		mDistanceSpring = spring;

		if (immediately)
			controller.CameraDistance = dis;
	}

	public void Remove()
	{
		if (mTank != null)
			Object.DestroyImmediate(mTank);
		Object.DestroyImmediate (gameObject);
		// Render settings fall back after the objects are destroyed, just as in TurnOff.
		renderSettings.Fallback ();
	}

	public static ExhibitionScene Create()
	{
		GameObject prefab = Resources.Load ("Templates/Common/Garage/ExhibitionScene") as GameObject;
		GameObject instance = (GameObject)Object.Instantiate (prefab);
		return instance.GetComponent<ExhibitionScene> ();
	}
}
