/*
 * Fills one battle-history row from a record. Setup keeps the record for the read-only record
 * property, then writes its fields into the labels. The private helpers turn the result code, mode
 * and start time into text.
 */
using System;
using UnityEngine;

public class BattleRecordItem : MonoBehaviour
{
    public UILabel pResult;
    public UILabel pMvp;
    public UILabel pMode;
    public UILabel pStartTime;
    public UILabel pEliminations;
    public UILabel pKills;
    public UILabel pDestroyed;

    private DataStructure.BattleHistory mRecord;

    public DataStructure.BattleHistory record
    {
        get { return mRecord; }
    }

    public void Setup(DataStructure.BattleHistory record)
    {
        mRecord = record;
        pResult.text = GetResult(record.mResult);
        // The MVP label is shown only when the flag equals 1; any other value hides it.
        pMvp.gameObject.SetActive(record.mIsMvp == 1);
        pMode.text = GetMode(record.mMode);
        pStartTime.text = GetTime(record.mStartTime);
        pEliminations.text = record.mEliminations.ToString();
        pKills.text = record.mKills.ToString();
        pDestroyed.text = record.mDestroyed.ToString();
    }

    /// <summary>
    /// Maps 1, 0 and -1 to win, draw and lose text; any other code yields an empty string.
    /// </summary>
    private string GetResult(short result)
    {
        string text = string.Empty;
        if (result == 1)
        {
            text = Localization2.Get("userinfo_win");
        }
        if (result == 0)
        {
            text = Localization2.Get("userinfo_draw");
        }
        if (result == -1)
        {
            text = Localization2.Get("userinfo_lose");
        }
        return text;
    }

    /// <summary>
    /// Modes other than these two produce an empty label.
    /// </summary>
    private string GetMode(GameMode mode)
    {
        string text = string.Empty;
        switch (mode)
        {
        case GameMode.Deathmatch:
            text = Localization2.Get("userinfo_battlemode1");
            break;
        case GameMode.Competitive:
            text = Localization2.Get("userinfo_battlemode2");
            break;
        }
        return text;
    }

    private string GetTime(long timeSeconds)
    {
        // Seconds times 10,000,000 gives TimeSpan ticks of 100 ns, so 90 seconds becomes
        // 900,000,000 ticks.
        TimeSpan value = new TimeSpan(timeSeconds * 10000000);
        // Start time is read as seconds since the Unix epoch, shown in local time.
        DateTime d = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        return d.Add(value).ToString();
    }
}
