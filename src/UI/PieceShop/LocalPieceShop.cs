/*
 * Keeps the piece shop's refresh state in static fields so any caller can read it without an
 * instance. Start subscribes to the refresh message. Each refresh overwrites the reset times, the
 * manual reset count and the sales data, then raises PieceShopUpdate. The getters only read this
 * state, except that ManualResetTimes also zeroes the count once the day has changed.
 */
using System;
using System.IO;
using DataStructure;
using UnityEngine;

public class LocalPieceShop : MonoBehaviour
{
    private static long resetTime = 0;
    private static long manualResetTime = 0;
    private static short manualResetTimes = 0;
    private static PieceShopSales mSales = new PieceShopSales();

    void Start()
    {
        Servers.Forward.Subscribe(UserMessage.PieceShopRefresh, OnMsgPieceShopRefresh);
    }
    public static long ResetTime
    {
        get { return resetTime; }
    }
    public static long ManualResetTime
    {
        get { return manualResetTime; }
    }

    public static short ManualResetTimes
    {
        get
        {
            // The count is per day: if the last manual reset was not on the same day as
            // Timer.sysTime, the stored count is zeroed here before it is returned, so this getter
            // also writes state.
            if (GameUtility.IsSameDay(Timer.sysTime, manualResetTime) == false)
                manualResetTimes = 0;
            return manualResetTimes;
        }
    }

    public static PieceShopSales Sales
    {
        get { return mSales; }
    }

    public static long NextResetTime
    {
        get
        {
            // Today before PieceShopResetHour2 gives today at that hour; from that hour on it
            // gives PieceShopResetHour1 today plus SEC_OF_DAY, which is tomorrow at that hour. The
            // result is in seconds since GameUtility.DateOrigin.
            DateTime date = DateTime.Now;
            if (date.Hour < Defines.PieceShopResetHour2)
                return (long)(new DateTime(date.Year, date.Month, date.Day, Defines.PieceShopResetHour2, 0, 0) - GameUtility.DateOrigin).TotalSeconds;
            else
                return (long)(new DateTime(date.Year, date.Month, date.Day, Defines.PieceShopResetHour1, 0, 0) - GameUtility.DateOrigin).TotalSeconds + Timer.SEC_OF_DAY;
        }
    }

    private void OnMsgPieceShopRefresh(BinaryReader br)
    {
        // The reads must stay in this order (two Int64, one Int16, the sales block, then a
        // Boolean), because that is the layout of the message.
        resetTime = br.ReadInt64();
        manualResetTime = br.ReadInt64();
        manualResetTimes = br.ReadInt16();
        mSales.Read(br);
        bool isPaid = br.ReadBoolean();
        // isPaid goes to listeners and is not stored in this class.
        Events.Invoke(EventEnum.PieceShopUpdate, isPaid);
    }
}
