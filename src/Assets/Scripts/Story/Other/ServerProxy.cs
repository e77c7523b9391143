using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ServerProxy : NetPeer
{
    public class PingStatus
    {
        public float mTimeStamp;
        /// <summary>
        /// A ping counts as lost until a reply with a matching timestamp arrives.
        /// </summary>
        public bool mLost = true;
        public PingStatus(float timeStamp)
        {
            this.mTimeStamp = timeStamp;

        }
    }

    public delegate void MessageHandler(BinaryReader reader);
    public delegate void DisconnectHandler();

    //ping stuffs
    public static float PingInterval = 0.5f;
    /// <summary>
    /// At most this many ping records are kept. The oldest are dropped first.
    /// </summary>
    public static int NumSampledPings = 12;
    protected List<PingStatus> mPings = new List<PingStatus>();
    protected bool mPingEnabled = false;
    protected float mPingDelta = 0;
    protected float mLatency = 0;
    protected Int32 mPacketLoss = 0;

    public void SetPingEnabled(bool enabled)
    {
        mPingEnabled = enabled;
    }
    public float GetLatency()
    {
        return mLatency;
    }
    public Int32 GetPacketLoss()
    {
        return mPacketLoss;
    }

    protected void HandlePing(byte[] packet)
    {
        MemoryStream memStream = new MemoryStream(packet);
        BinaryReader binReader = new BinaryReader(memStream);
        // Skips the total-length and message-id header fields.
        binReader.ReadUInt16();
        binReader.ReadUInt16();

        // this should match the mTimeStamp of a ping record in our mPings list.
        float timeStamp = binReader.ReadSingle();
        // Latency is in milliseconds and never negative. For example, a 0.125 s gap gives 125.
        mLatency = Mathf.Max(Time.time - timeStamp, 0) * 1000;

        // we know for sure the ping on the servre was responded to by the client - mark this ping as valid
        foreach (PingStatus ping in mPings)
        {
            // Timestamps are floats that have made a round trip, so they are compared
            // approximately. Only the first match is cleared.
            if (Mathf.Approximately(ping.mTimeStamp, timeStamp))
            {
                ping.mLost = false;
                break;
            }
        }
        RecalcPacketLoss();
        binReader.Close();
        memStream.Close();
    }
    protected void UpdatePing(float deltaTime)
    {
        if (mPingEnabled)
        {
            mPingDelta += deltaTime;
            // The delta resets to zero instead of subtracting the interval, so any overshoot is
            // dropped rather than carried into the next ping.
            if (mPingDelta > PingInterval)
            {
                float timeStamp = Time.time;
                mPings.Add(new PingStatus(timeStamp));

                while (mPings.Count > NumSampledPings)
                {
                    mPings.RemoveAt(0);
                }

                RecalcPacketLoss();
                mPingDelta = 0;
            }
        }
    }
    /// <summary>
    /// Counts lost pings and does not compute a percentage. With 12 records, at most 11 are
    /// counted.
    /// </summary>
    protected void RecalcPacketLoss()
    {
        mPacketLoss = 0;
        int nCount = mPings.Count;
        for (int i = 0; i < nCount - 1; ++i) // we do our last ping at nCount-1, because we may not receive a response yet - ping may still be in progress
        {
            if(mPings[i].mLost)
                ++mPacketLoss;
        }
    }

    // ********** C# Message Handling ***********
    protected override void OnReceive(BinaryReader reader)
    {
        if (OnMessage != null)
            OnMessage(reader);
    }
    protected override void OnUpdate(float deltaTime)
    {

    }
    protected override void OnDisconnect()
    {
        if (OnServerDisconnect != null)
            OnServerDisconnect();
    }
    #region Custom Events
    public event MessageHandler OnMessage;
    public event DisconnectHandler OnServerDisconnect;
    #endregion
}
