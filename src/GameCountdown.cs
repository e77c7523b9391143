/*
 * Shows the time left until GameFlow.deadline, redrawing only when the displayed second changes.
 */
using System;
using UnityEngine;

public class GameCountdown : MonoBehaviour
{
	static readonly Color32 lastThirtySecondColor = new Color32(0xFF, 0xA2, 0x01, 0xFF);

	public UILabel label;

	private int mSeconds = -1;

	private void	Update()
	{
		if (label)
		{
            // The server-time difference is truncated to whole seconds before it is converted to
            // ticks.
            TimeSpan ttl = new TimeSpan((long)(GameFlow.deadline - Timer.gameServerTime) * TimeSpan.TicksPerSecond);

			// Stops updating once the deadline has passed.
			if (ttl.Seconds != mSeconds && ttl >= TimeSpan.Zero)
			{
				mSeconds = ttl.Seconds;

				// Above 30 s the label shows mm:ss; from 30 s down it shows bare seconds with an
				// orange pop. Below 10 it plays a tick each second, and a final sound at 0.
				if (ttl.Minutes > 0 || ttl.Seconds > 30)
				{
					label.text = GameUtility.Bold(ttl.Minutes.ToString("00") + ":" + ttl.Seconds.ToString("00"));
				}
				else
				{
					label.text = GameUtility.Bold(ttl.Seconds.ToString());

					if (mSeconds <= 30)
					{
						label.color = lastThirtySecondColor;
						label.transform.localScale = Vector3.one * 10f;
						OscillateScale oscillate = OscillateScale.Begin(label.gameObject, Vector3.one * 1.5f, Vector3.zero);
						oscillate.strength = 1000f;
					}

					if (mSeconds < 10)
					{
						SoundEffect.Play(SfxLibrary.Get((mSeconds != 0) ? "countdown" : "countdown_end"));
					}
				}
			}
		}
	}
}
