/*
 * Sweeps a progress bar back and forth between 0 and 1 in unscaled time until End stops it,
 * destroys its object and returns the value reached. Create loads the prefab, parents it under the
 * first UIRoot when one exists, and adds this component if it is missing.
 */
using UnityEngine;

public class PressMeter : MonoBehaviour {
	private const float movingSpeed = 1.0f;

	private bool mRunning = false;
	private float mStartTime = 0;
	private float mValue = 0;
	private float mDirection = 1f;

	private UIProgressBar mProgressBar;

	// Update is called once per frame
	void Update() {
		if(mRunning) {
			// At speed 1.0 one sweep from 0 to 1 takes about a second of real time, even when
			// Time.timeScale changes.
			mValue += Time.unscaledDeltaTime * movingSpeed * mDirection;

			if(mDirection > 0 && mValue > 1f) {
				mDirection = -1f;
			}

			if(mDirection < 0 && mValue < 0f) {
				mDirection = 1f;
			}

			// Overshoot is clamped after reversing, so a step landing at 1.03 shows 1 and then
			// heads down.
			mValue = Mathf.Clamp01(mValue);

			mProgressBar.value = mValue;
		}
	}

	public void Start() {
		mProgressBar = GetComponent<UIProgressBar>();
		mRunning = true;
		mStartTime = Time.unscaledTime;
	}

	public float End() {
		mRunning = false;

		// Destroy is deferred to frame end, so mValue is still returned.
		GameObject.Destroy(gameObject);

		return mValue;
	}

	public static PressMeter Create() {
		GameObject meterObject = GameObject.Instantiate(Resources.Load("Templates/Game/PressMeter") as GameObject) as GameObject;
		if(UIRoot.list != null && UIRoot.list.Count > 0) {
			meterObject.transform.SetParent(UIRoot.list[0].transform, false);
		}
		PressMeter meter = NGUITools.AddMissingComponent<PressMeter>(meterObject);

		return meter;
	}
}
