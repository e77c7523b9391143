/*
 * Moves a texture strip from the left to the right edge of a widget once every period, looping.
 * The strip's width swells toward the widget width at mid-period and shrinks back, scaled by t0,
 * with t3 as its base width. Setup insets the strip 12 units from the widget and delays the first
 * sweep by starting the timer below zero.
 */
using UnityEngine;

public class MovingReflections2 : MonoBehaviour
{
	public float	t0 = 1.0f;
	public float	t3 = 5.0f;
	public float	period;
	public bool		t1;

	UITexture		mTex;
	float			mTimer;
	int				mWidgetWidth;

	void Update ()
	{
		// Clamp01 holds t at 0 while the timer is negative during the initial delay.
		float t = Mathf.Clamp01(mTimer / period);

		if (t >= 0.0f)
		{
			float val0 = t < 0.5f ? MathU.Coserp(t * 2.0f) : MathU.Coserp(2.0f - 2.0f * t);
			// With val0 = 0 the width is t3. With val0 = 1 and t0 = 1 it is t3 + (mWidgetWidth -
			// t3), which equals mWidgetWidth.
			float width = (float)((val0 * (mWidgetWidth - t3)) * t0 + t3);

			float t2 = t1 ? MathU.Coserp(t) : t;
			float pos = (float)(t2 * mWidgetWidth);
			// Shifts the range from [0, width] to [-width/2, width/2] around the widget centre.
			// For a width of 200, t2 = 0 gives -100.
			pos -= mWidgetWidth * 0.5f;
			
			mTex.width = (int)width;
			Vector3 localp = transform.localPosition;
			localp.x = pos;
			transform.localPosition = localp;
		}
		
		mTimer += RealTime.deltaTime;

		if (mTimer > period)
		{
			// The timer resets to 0, not to -delay, so the delay applies only before the first
			// sweep.
			mTimer = 0.0f;
		}
	}

	public void Setup(UIWidget w, float delay)
	{
		transform.SetParent(w.transform, false);
		mTex = GetComponent<UITexture>();
		mWidgetWidth = w.width - 12;
		mTex.height = w.height - 12;
		mTex.width = 0;
		mTex.depth = NGUITools.CalculateNextDepth(w.gameObject);
		mTimer = -delay;
	}

	public static MovingReflections2 Play(UIWidget w, float delay = 0.0f)
	{
		GameObject go = Object.Instantiate(ABM.Load<GameObject>("uieffect", "MovingReflectionPreset2")) as GameObject;
		MovingReflections2 mr = go.GetComponent<MovingReflections2>();
		mr.Setup(w, delay);
		return mr;
	}
}
