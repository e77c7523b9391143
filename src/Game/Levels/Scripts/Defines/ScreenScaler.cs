/*
 * Stores the startup screen height and aspect ratio in Awake. The static Set methods then resize
 * the window in windowed mode, keeping that aspect ratio.
 */
using UnityEngine;

public class ScreenScaler : MonoBehaviour
{
	static int mOriginalHeight;
	static float mAspectRatio;
	static float mResolution;
	public float defaultResolution;

	public ScreenScaler() {}

	void Awake ()
	{
		mOriginalHeight = Screen.height;
		mAspectRatio = (float) Screen.width / (float) Screen.height;
		mResolution = 1f;
	}
	
	void OnDisable ()
	{
	}
	
	public static void Set (int h)
	{
		int w = Mathf.FloorToInt(h * mAspectRatio);
		Screen.SetResolution(w, h, false);
	}
	
	public static void Set (float proportion)
	{
		int h = Mathf.FloorToInt(mOriginalHeight * proportion);
		Set(h);
	}

	/// <summary>
	/// Cycles the scale 0.5, 0.6 and so on up to 1.0, then wraps: from 1.0 the step gives 1.1,
	/// which is above 1.05, so the scale resets to 0.5.
	/// </summary>
	public static void Toggle ()
	{
		mResolution += 0.1f;
		if (mResolution > 1.05f)
			mResolution = 0.5f;
		Set(mResolution);
	}
}
