/*
 * Shows a whole-second countdown on a label during the picking and countdown server states and
 * removes itself once play begins. The time left is a target time from GameFlow minus the server
 * clock, and the label pulses from a large scale each time the shown number changes.
 */
using UnityEngine;

public class Prekickoff : MonoBehaviour {
	public UILabel countdown;
	int mPrevSeconds = 0;

	// Use this for initialization
	void Start () {
		countdown.text = string.Empty;
	}
	
	// Update is called once per frame
	void Update () {
		if(GameFlow.serverState == GameFlow.ServerState.Picking) {
			// The int cast truncates toward zero, so 4.7 seconds left shows 4; comparing with
			// mPrevSeconds keeps the text update and pulse to once per change.
			int curSeconds = (int)(GameFlow.entranceTime - Timer.gameServerTime);

			if(curSeconds != mPrevSeconds) {
				countdown.text = GameUtility.Bold(curSeconds.ToString());
				mPrevSeconds = curSeconds;

				countdown.transform.localScale = Vector3.one * 10f;
				OscillateScale.Begin(countdown.gameObject, Vector3.one, Vector3.zero);
			}
		} else if(GameFlow.serverState == GameFlow.ServerState.Countdown) {
			int curSeconds = (int)(GameFlow.kickoffTime - Timer.gameServerTime);

			if(curSeconds != mPrevSeconds) {
				countdown.text = GameUtility.Bold(curSeconds.ToString());
				mPrevSeconds = curSeconds;

				countdown.transform.localScale = Vector3.one * 10f;
				OscillateScale.Begin(countdown.gameObject, Vector3.one, Vector3.zero);
			}
		} else if(GameFlow.serverState == GameFlow.ServerState.Playing) {
			// DestroyImmediate removes the object within this frame rather than at frame end.
			GameObject.DestroyImmediate(gameObject);
		}
	}
}
