/*
 * Shows the controlled player's tank speed in km/h every refreshInterval seconds of real time, and
 * keeps the last 100 sampled speeds in a ring buffer.
 */
using UnityEngine;

public class SpeedMeter : MonoBehaviour {
	public UILabel textDisplay;
	public float refreshInterval;

	float mTimer;

	Tank mTank;
	const int segments = 100;
	float[] mSpeedRecords = new float[segments];
	int mRecordPointer = 0;

	bool mInitialized = false;

	void Initialize() {
		mInitialized = true;
		mTank = Player.controlled.tank;
	}

	void Update () {
		// The first frame only captures the tank; display starts the next frame.
		if(!mInitialized) {
			Initialize();
			return;
		}

		mTimer += RealTime.deltaTime;

		if(mTimer > refreshInterval) {
			if(textDisplay) {
				// Times 3.6 turns metres per second into km/h, so 10 shows 36.
				textDisplay.text = GameUtility.Bold(((int)(mTank.GetSpeed() * 3.6f)).ToString() + " " + Localization2.Get("kmph"));
			}

			mTimer = 0;

			mSpeedRecords[mRecordPointer] = mTank.GetSpeed();
			mRecordPointer++;
			// Wraps to 0 after index 99, overwriting the oldest sample.
			mRecordPointer %= segments;
		}
	}
}
