/*
 * FadeIn and FadeOut only set static flags, and the live instance's next Update runs the fade. The
 * flags are cleared in Start.
 */
using UnityEngine;
using System.Collections;

public class LobbyTopBar : MonoBehaviour {
	public static void FadeIn() {
		mFadeIn = true;
	}

	public static void FadeOut() {
		mFadeOut = true;
	}

	static bool mFadeOut;
	static bool mFadeIn;

	public GameObject fadingWidget;

	void Start() {
		mFadeOut = mFadeIn = false;
	}

	void Update() {
		if (mFadeIn) {
			StateFadeIn();
		}
		if (mFadeOut) {
			Coroutines.Append(gameObject, StateFadeOut(), "Out");
		}
	}

	void StateFadeIn() {
		mFadeIn = false;
		fadingWidget.SetActive(true);
		TweenAlpha.Begin(fadingWidget, 0.3f, 1);
	}

	IEnumerable StateFadeOut() {
		mFadeOut = false;
		TweenAlpha.Begin(fadingWidget, 0.2f, 0);
		// The widget is turned off only after the 0.2-second tween has finished.
		yield return CoroutineUtils.Wait(0.2f);
		fadingWidget.SetActive(false);
	}
}
