/*
 * Every interval seconds, refreshes the frame-rate label from the last frame's duration and the
 * ping label with half the forward server's round-trip time, picking one of three status sprites.
 */
using UnityEngine;

public class PerformanceTracker : MonoBehaviour 
{
	public UILabel fps;
	public UILabel ping;
	public UISprite pingStatus;
	public float interval;
	public float pingInterval;

	float mTimer;

	void OnEnable()
	{
		// Starting at interval makes the first Update after enabling refresh at once.
		mTimer = interval;
	}

	void Update() 
	{
		mTimer += Time.deltaTime;
		if(mTimer > interval)
		{
			if(fps)
			{
				fps.text = ((int)(1.0F / RealTime.deltaTime)).ToString();
			}
			if(ping)
			{
				int rtt = Servers.Forward.rtt;
				ping.text = (rtt / 2).ToString();
				if(pingStatus)
				{
					if(rtt < 150)
					{
						pingStatus.spriteName = "ping_lv";
					}
					else if(rtt < 300)
					{
						pingStatus.spriteName = "ping_huang";
					}
					else
					{
						pingStatus.spriteName = "ping_hong";
					}
				}
			}
			mTimer = 0;
		}
	}
}
