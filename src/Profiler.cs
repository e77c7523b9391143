/*
 * Draws three on-screen text lines: the average frame time over roughly 0.2 second windows, the
 * packet traffic and loss summed over all players during a match, and the value of
 * Batcher.batched.
 */
using UnityEngine;

public class Profiler : SingletonMonoBehavior<Profiler>
{
	GUIText mFrametime;
	GUIText mPacketLoss;
	GUIText mTimestampDuration;
	float mLastTime;
	float mTimer;
	int mFrameCount;
	AsyncOperation mAsync;

	void Start()
	{
		mFrametime = SetupText(0.05f);
		mPacketLoss = SetupText(0.08f);
		mTimestampDuration = SetupText(0.11f);

		mLastTime = RealTime.time;
		mTimer = 0;
		mFrameCount = 0;
	}

	GUIText SetupText(float height)
	{
		GUIText txt = (new GameObject("Profile", typeof(GUIText))).GetComponent<GUIText>();
		txt.gameObject.hideFlags = HideFlags.HideInHierarchy;
		txt.transform.position = new Vector3(0, height, 0);
		txt.gameObject.layer = 11;
		txt.fontSize = 20;
		GameUtility.Parent(txt.transform, transform);
		return txt;
	}

	void Update()
	{
		mFrameCount++;
		mTimer += Time.deltaTime;

		if (mTimer > 0.2f)
		{
			mTimer -= 0.2f;

			float time = RealTime.time;

			// Real time elapsed divided by frames counted, e.g. 0.2 s over 12 frames shows about
			// 0.0167.
			mFrametime.text = ((time - mLastTime) / mFrameCount).ToString();
			mLastTime = time;
			mFrameCount = 0;
		}

		if (Matchup.inGame)
		{
			int totalPacket = 0, totalLoss = 0;

			foreach (Player player in Player.map.Values)
			{
				// Negative timestamps count as zero packets.
				totalPacket += Mathf.Max(0, player.timestamp);
				totalLoss += player.packetLost;
			}

			mPacketLoss.text = "traffic: " + (totalPacket - totalLoss) + "/" + totalPacket;
			// With no packets the loss ratio is 0 instead of a division by zero.
			float lossRatio = totalPacket <= 0 ? 0 : (float)totalLoss / (float)totalPacket;
			mPacketLoss.text += " packet loss:" + (lossRatio*100).ToString("0.0");
			mPacketLoss.text += "%";
		}

		mTimestampDuration.text = Batcher.batched.ToString();
	}
}
