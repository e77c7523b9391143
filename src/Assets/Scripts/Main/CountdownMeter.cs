/*
 * Fills a progress bar from empty to full over a set time, then destroys its object. Create
 * instantiates the template under the first UI root, and Setup must run before the first Update,
 * which uses the progress bar Setup fetches.
 */
using UnityEngine;

public class CountdownMeter : MonoBehaviour 
{
	UIProgressBar	mProgressBar;
	float 			mTimer;
	float			mTotalTime;

	void Update () 
	{
		// Unscaled time keeps the countdown running when Time.timeScale is 0; with 10 s total and
		// 4 s left the bar reads 0.6.
		mTimer -= Time.unscaledDeltaTime;
		mProgressBar.value = Mathf.Clamp01(1 - mTimer / mTotalTime);
		if (mTimer < 0)
		{
			Destroy(gameObject);
		}
	}
	
	public void Setup(float time)
	{
		mProgressBar = GetComponent<UIProgressBar>();
		mTimer = mTotalTime = time;
	}
	
	public static CountdownMeter Create()
	{
		GameObject o = Object.Instantiate(Resources.Load("Templates/Game/CountdownMeter") as GameObject);
		
		if (UIRoot.list != null && UIRoot.list.Count > 0)
		{
			o.transform.SetParent(UIRoot.list[0].transform, false);
		}
		CountdownMeter meter = o.AddMissingComponent<CountdownMeter>();

		return meter;
	}
}
