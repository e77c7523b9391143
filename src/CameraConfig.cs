/*
 * Lets the player tune camera field of view, pitch, distance and elevation through sliders, and
 * writes the final values to PlayerPrefs when destroyed. Start sets fixed defaults, places each
 * slider without firing its event and applies the value. Each slider callback maps its 0–1
 * position linearly onto a fixed range and pushes the result to the CameraController. Pitch lock
 * collapses the controller's free pitch range to the chosen pitch, and unlocking restores the
 * range captured in Start.
 */
using UnityEngine;

public class CameraConfig : MonoBehaviour 
{
	const float fovMin 		= 20.0f;
	const float fovMax 		= 90.0f;
	const float pitchMin 	= -50.0f;
	const float pitchMax 	 = 0.0f;
	const float distanceMin = 3.0f;
	const float distanceMax = 40.0f;
	const float elevationMin= 0.5f;
	const float elevationMax= 10.0f;

	public CameraController		camController;
	public GameObject			root;
	public UISprite				expandButtonSprite;
	
	public UILabel				fovLabel;
	public UILabel				pitchLabel;
	public UILabel				pitchLock;
	public UILabel				distanceLabel;
	public UILabel				elevationLabel;

	public UISlider				fovSlider;
	public UISlider				pitchSlider;
	public UISlider				distanceSlider;
	public UISlider				elevationSlider;

	float						mFoV;
	float						mPitch;
	bool						mPitchLock;
	float						mDistance;
	float						mElevation;

	float						mOrigMinPitch;
	float						mOrigMaxPitch;

	void Start()
	{
		root.SetActive(false);

		mFoV = 42.0f;
		// GetPropertion is the inverse of the slider mapping: 42 in [20, 90] gives 22/70 ≈ 0.314.
		fovSlider.valueNoEvent = GetPropertion(fovMin, fovMax, mFoV);
		UpdateFov();

		mPitchLock = true;
		mPitch = Defines.TouchControl ? -17.5f : -12.0f;
		// The original range must be read before UpdatePitch below, which overwrites it while the
		// lock is on.
		mOrigMinPitch = camController.FreePitchRange.x;
		mOrigMaxPitch = camController.FreePitchRange.y;
		pitchLock.text = !mPitchLock ? "no" : "yes";
		pitchSlider.valueNoEvent = GetPropertion(pitchMin, pitchMax, mPitch);
		UpdatePitch();

		mDistance = 21.0f;
		distanceSlider.valueNoEvent = GetPropertion(distanceMin, distanceMax, mDistance);
		UpdateDistance();

		mElevation = 4.0f;
		elevationSlider.valueNoEvent = GetPropertion(elevationMin, elevationMax, mElevation);
		UpdateElevation();
	}
	
	void OnDestroy()
	{
		// Values are only saved here; Start begins from its fixed defaults and does not read these
		// keys.
		PlayerPrefs.SetFloat("camera_fov", mFoV);
		PlayerPrefs.SetInt("camera_pitch_lock", mPitchLock ? 1 : 0);
		PlayerPrefs.SetFloat("camera_pitch", mPitch);
		PlayerPrefs.SetFloat("camera_distance", mDistance);
		PlayerPrefs.SetFloat("camera_elevation", mElevation);
	}

	public void OnButtonExpand()
	{
		this.root.SetActive(!this.root.activeSelf);
		
		if (root.activeSelf)
		{
			expandButtonSprite.alpha = 0.7f;
			// Opening dims the button and springs it along with the panel, which starts off to the
			// left at x = -800; closing springs the button back and removes the panel's
			// SpringPosition.
			SpringPosition.Begin(expandButtonSprite.gameObject, new Vector3(-170, 182), 10);
			root.transform.localPosition = new Vector3(-800, 0);
			SpringPosition.Begin(root, new Vector3(190, 0), 30);
		}
		else
		{
			SpringPosition.Begin(expandButtonSprite.gameObject, new Vector3(-200, 182), 10);
			expandButtonSprite.alpha = 1.0f;
			SpringPosition o = root.GetComponent<SpringPosition>();
			if (o)
			{
				DestroyImmediate(o);
			}
		}
	}
	
	public void OnButtonLockPitch()
	{
		mPitchLock = !mPitchLock;
		if (mPitchLock)
		{
			// Locking uses the current pitch as both bounds, so the camera's free pitch cannot
			// move away from it.
			camController.FreePitchRange.x = mPitch;
			camController.FreePitchRange.y = mPitch;
			pitchLock.text = "yes";
		}
		else
		{
			camController.FreePitchRange.x = mOrigMinPitch;
			camController.FreePitchRange.y = mOrigMaxPitch;
			pitchLock.text = "no";
		}
	}

	void UpdateFov()
	{
		fovLabel.text = mFoV.ToString();
		foreach (Camera cam in camController.attachedCameras)
		{
			cam.fieldOfView = mFoV;
		}
	}

	void UpdatePitch()
	{
		pitchLabel.text = mPitch.ToString();
		if (this.mPitchLock)
		{
			this.camController.FreePitchRange.x = mPitch;
			this.camController.FreePitchRange.y = mPitch;
		}
	}

	void UpdateDistance()
	{
		distanceLabel.text = mDistance.ToString();
		// The controller receives the distance negated, so a slider distance of 21 is applied as
		// -21.
		camController.CameraDistance = -mDistance;
	}

	void UpdateElevation()
	{
		elevationLabel.text = mElevation.ToString();
		camController.CameraElevation = mElevation;
	}

	public void OnSliderFov(float value)
	{
		mFoV = Mathf.Lerp(fovMin, fovMax, value);
		UpdateFov();
	}

	public void OnSliderPitch(float value)
	{
		mPitch = Mathf.Lerp(pitchMin, pitchMax, value);
		UpdatePitch();
	}

	public void OnSliderDistance(float value)
	{
		mDistance = Mathf.Lerp(distanceMin, distanceMax, value);
		UpdateDistance();
	}
	
	public void OnSliderElevation(float value)
	{
		mElevation = Mathf.Lerp(elevationMin, elevationMax, value);
		UpdateElevation();
	}

	float GetPropertion(float min, float max, float value)
	{
		return Mathf.Clamp01((value - min) / (max - min));
	}
}
