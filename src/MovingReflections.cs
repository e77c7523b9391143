/*
 * Sweeps a UITexture's horizontal UV offset across a widget over a set lifetime, then destroys
 * itself or restarts after a pause. Play instantiates the preset from the "uieffect" bundle and
 * calls Setup, which parents the texture to the widget, matches its size and places it at the
 * widget's next depth.
 */
using UnityEngine;

public class MovingReflections : MonoBehaviour
{
	private UITexture		mTex;
	private float			mTimer;
	private float			mLifetime;
	private bool			mLooping;
	private float			mPause;

	private void Update ()
	{
		float f = mTimer / mLifetime;
		// The timer is negative only during a loop pause, so the UV offset is left unchanged while
		// it lasts.
		if (f >= 0.0f)
		{
			Rect r = mTex.uvRect;
			// The offset runs from 0.5 at f = 0 down to -0.5 at f = 1.
			r.x = -f + 0.5f;
			mTex.uvRect = r;
		}
		
		mTimer += Time.deltaTime;

		if (mTimer > mLifetime)
		{
			if (mLooping)
			{
				// The timer restarts below zero, so the next sweep begins after `pause` seconds.
				mTimer = -mPause;
			}
			else
			{
				DestroyImmediate(this.gameObject);
			}
		}
	}

	public void Setup(UIWidget w, float duration, bool looping, float pause)
	{
		mLifetime = duration;
		mLooping = looping;
		mPause = pause;

		transform.SetParent(w.transform, false);
		mTex = GetComponent<UITexture>();
		mTex.width = w.width;
		mTex.height = w.height;
		mTex.depth = NGUITools.CalculateNextDepth(w.gameObject);
	}

	public static void Play(UIWidget w, float duration, bool looping = false, float pause = 0.0f)
	{
		GameObject go = Object.Instantiate(ABM.Load<GameObject>("uieffect", "MovingReflectionPreset")) as GameObject;
		MovingReflections mr = go.GetComponent<MovingReflections>();
		mr.Setup(w, duration, looping, pause);
	}
}
