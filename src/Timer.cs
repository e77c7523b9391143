// The server clocks: set from the server's messages, advancing with the engine's real time in between.
using System;

public static class Timer
{
	public const int SEC_OF_DAY = 86400;

	/// <summary>
	/// Each clock keeps the last server value and the real time it arrived. Reads add the real time
	/// elapsed since then.
	/// </summary>
	static double mGameBase, mGameAt, mSysAt;
	/// <summary>
	/// Until SetServerSysTime runs, the base is the device's UTC clock, read on first use of the
	/// class, with mSysAt at 0.
	/// </summary>
	static long mSysBase = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	static float mGameStamp;

	static double now { get { return UnityEngine.Time.realtimeSinceStartup; } }

	// seconds on the game server's clock (match times are given on it)
	public static double gameServerTime { get { return mGameBase + (now - mGameAt); } }

	// the game server time last received, fixed until the next one
	public static float gameServerTimeStamp { get { return mGameStamp; } }

	// the server's unix time, in seconds
	public static long sysTime { get { return mSysBase + (long)(now - mSysAt); } }

	/// <summary>
	/// Converted from UTC to the device's local time zone.
	/// </summary>
	public static DateTime ServerTime { get { return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(sysTime).ToLocalTime(); } }

	public static void SetGameServerTime(float time)
	{
		mGameBase = mGameStamp = time;
		mGameAt = now;
	}

	public static void SetServerSysTime(long time)
	{
		mSysBase = time;
		mSysAt = now;
	}
}
