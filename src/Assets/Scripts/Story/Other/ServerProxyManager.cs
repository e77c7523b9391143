/*
 * Unity component that owns one server connection. A coroutine opens TCP through a ServerProxy on
 * a worker thread, and UDP is negotiated through UdpActivate and UdpSetup messages. A background
 * thread copies datagrams into mUdpBuffer under mMutex, and Update drains that buffer on the main
 * thread. Both TCP and UDP messages therefore reach ProcessMessage, which dispatches them by id to
 * handlers registered with Subscribe. A second thread sends UDP pings that feed rtt. Call
 * Initialize before Open, and call ActivateUdp only once TCP is connected.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public class ServerProxyManager : MonoBehaviour
{
    public int mPort;
    /// <summary>
    /// Can hold an IP literal or a host name; a host name is resolved through DNS when UDP is
    /// activated.
    /// </summary>
    public string mIP = string.Empty;
    /// <summary>
    /// When false, ProcessMessage returns at once, so both TCP and UDP messages are consumed and
    /// dropped.
    /// </summary>
    public bool Processing = true;
    /// <summary>
    /// Caps the scout messages Update sends while activation is pending; OnMsgUdpActivate sends one
    /// more before the count starts.
    /// </summary>
    private const int MaxUdpScoutMessages = 10;

    // debug stuff
    public bool SimulateLag;
    public bool PacketTracking;
    public float Lag;
    /// <summary>
    /// These callbacks fire once: each Raise method sets its delegate to null after invoking it, so
    /// callers must assign them again before the next connect.
    /// </summary>
    public Delegates.Void OnConnect;
    public Delegates.Void OnDisconnect;
    public Delegates.Void OnError;
    private Socket mUdpSocket;
    private bool mUdpActivated;
    private bool mUdpActivating;
    /// <summary>
    /// Comes from the server's UdpActivate reply. It is written at the start of every UDP packet,
    /// both in Send and in PingThread.
    /// </summary>
    private int mUdpSessionId;
    private int mUdpMessageCount;
    private Thread mPingThread;
    /// <summary>
    /// Counts down in seconds and is reset to 0.2 after each keepalive ping.
    /// </summary>
    private float mUdpPingTimer;
    public int udpMsgCount { get { return this.mUdpMessageCount; } }
    public int PacketCount { get { return this.mPacketCount; } }
    public int PacketNumber { get { return this.mPacketNumber; } }
    public bool Connected { get { return this.mStatus == Status.Connected; } }
    public bool udpActivated { get { return this.mUdpActivated; } }

    // ping stuff
    private long mPingSendTime = 0;
    /// <summary>
    /// Measured in DateTime ticks of 100 ns, so 500000 ticks allows at most one UDP ping every 50
    /// ms.
    /// </summary>
    private long mPingInterval = 500000;
    private const int KeptPingRecord = 32;
    /// <summary>
    /// Ring buffers indexed by ping ID: mPingRecord holds each send time and mPingRTT holds the
    /// matching round trip, both in ticks.
    /// </summary>
    private long[] mPingRecord = new long[KeptPingRecord];
    private long[] mPingRTT = new long[KeptPingRecord];
    private short mPingID = 0;
    /// <summary>
    /// Averages all 32 slots, so slots that were never answered count as 0. For example, 16 slots
    /// at 500000 ticks plus 16 zero slots gives 250000 ticks, which divided by 10000 is 25 ms.
    /// </summary>
    public int rtt
    {
        get
        {
            long res = 0;
            for (int i = 0; i < KeptPingRecord; ++i)
            {
                res += this.mPingRTT[i];
            }
            res /= KeptPingRecord;
            res /= 10000;
            return (int)res;
        }
    }

    private ServerProxy mProxy = new ServerProxy();
    private Status mStatus = Status.Disconnected;
    private Status mConnectThreadStatus = Status.Disconnected;
    private enum Status
    {
        Connected   = 0,
        Disconnected= 1,
        Error       = 2,
    }
    
    /// <summary>
    /// Guards mUdpBuffer, which the receive thread writes and Update reads.
    /// </summary>
    private Mutex mMutex = new Mutex();
    /// <summary>
    /// One handler per message id; the array is sized to UserMessage.MsgMax.
    /// </summary>
    private Delegates.Message[]         mMessageHandlers = new Delegates.Message[(int)UserMessage.MsgMax];
    private int mPacketCount = 0;
    private int mPacketNumber = 0;
    private NetBuffer2 mUdpBuffer = new NetBuffer2(false);
    private Thread mReceiveThread = null;
    private int mUdpScoutMessageCount = 0;

    #region MonoBehaviour Members

    /// <summary>
    /// Runs on the main thread, so all handlers run there, whichever transport delivered the
    /// message.
    /// </summary>
    void Update()
    {
        if (Status.Connected == this.mStatus)
        {
            // ** TCP **
            mProxy.Update(Time.deltaTime);
        }

        // ** UDP **
        if (this.mMutex.WaitOne())
        {
            // Drains every complete message now buffered; Extract returns null once none is left.
            while (true)
            {
                UInt16 n;
                BinaryReader reader = this.mUdpBuffer.Extract(out n);
                if (null != reader)
                {
                    ProcessMessage(reader);
                    ++this.mUdpMessageCount;
                }
                else
                {
                    break;
                }
            }
            this.mMutex.ReleaseMutex();
        }

        // send udp setup messages if needed
        if (this.mUdpActivating && this.mUdpScoutMessageCount < MaxUdpScoutMessages)
        {
            SendUdpScoutMessage();
            ++this.mUdpScoutMessageCount;
        }

        // send udp pings if needed
        if (true == this.mUdpActivated)
        {
            // Sends a UDP ping every 0.2 s while UDP is active, to keep router NAT mappings alive.
            this.mUdpPingTimer -= Time.deltaTime;
            if (this.mUdpPingTimer < 0)
            {
                // we only use udp packets to refresh the nat table of our routers.
                NetPacket ping = NetPacket.Create(UserMessage.Ping, true);
                this.Send(ping, true);
                this.mUdpPingTimer = 0.2f; // this is the timeout of windows behind NATs, let's set it here
            }
        }
    }
    void OnDestroy()
    {
        // Close sets enabled to false, so a manager that was already closed is not closed again
        // here.
        if (this.enabled)
        {
            this.Close(false);
        }
    }
    #endregion

    /// <summary>
    /// Finish gives the total byte count. UDP writes the session id at buffer offset 0 and sends
    /// from there. TCP sends from pack.offset on. The packet is released on both paths, so callers
    /// must not touch it afterwards. forceUdp skips the activation check and needs mUdpSocket to
    /// exist.
    /// </summary>
    public void Send(NetPacket pack, bool forceUdp = false)
    {
        int numBytes = (int)pack.Finish();
        if (forceUdp == true || (pack.udp == true && this.mUdpActivated == true && this.mUdpSocket != null))
        {
            pack.Seek(0);
            pack.Push(this.mUdpSessionId);
            this.mUdpSocket.Send(pack.buffer, 0, numBytes, SocketFlags.None);
            pack.Release();
        }
        else
        {
            this.mProxy.Send(pack.buffer, pack.offset, numBytes - pack.offset);
            pack.Release();
        }
    }

    /// <summary>
    /// Replaces any handler already registered for this id.
    /// </summary>
    public void Subscribe(UserMessage messageId, Delegates.Message callback)
    {
        this.mMessageHandlers[(int)messageId] = callback;
    }
    public void Unsubscribe(UserMessage messageId)
    {
        this.mMessageHandlers[(int)messageId] = null;
    }
    /// <summary>
    /// Enables the component, hooks the proxy's events, and queues the connect coroutine under the
    /// name "Without". If the manager is already connected, OnConnect is raised at once.
    /// </summary>
    public void Open()
    {
        this.enabled = true;
        this.mProxy.OnMessage += this.OnMessage;
        this.mProxy.OnServerDisconnect += this.RaiseOnDisconnect;
        

        Coroutines.Append(this.gameObject, StateWithoutConnection(), "Without");
        if (Status.Connected == this.mStatus)
            RaiseOnConnect();
    }
    /// <summary>
    /// Unhooks the proxy, closes it and clears the coroutines before marking the manager
    /// Disconnected. DeactivateUdp then clears the UDP flags, so its deactivation packet goes
    /// through mProxy.Send.
    /// </summary>
    public void Close(bool raiseEvent = false)
    {
        UnityEngine.Debug.Log("closing connection");
        this.mProxy.OnMessage -= this.OnMessage;
        this.mProxy.OnServerDisconnect -= this.RaiseOnDisconnect;

        this.mProxy.Close();
        this.enabled = false;

        Coroutines.Clear(gameObject);
        mStatus = Status.Disconnected;
        DeactivateUdp();
        if (raiseEvent)
        {
            if (OnDisconnect != null)
                OnDisconnect();
            // Cleared after it fires, like the other one-shot callbacks.
            OnDisconnect = null;
        }
    }

    public void RetryConnect()
    {
        Coroutines.Append(gameObject, StateWithoutConnection(), "Without");
    }
    public void Initialize(string ip, int port)
    {
        this.mIP = ip;
        this.mPort = port;
    }
    private void OnMessage(BinaryReader reader)
    {
        ProcessMessage(reader);
    }
    /// <summary>
    /// Callers must position the reader at the start of a message. Reading total only advances past
    /// the length field.
    /// </summary>
    private void ProcessMessage(BinaryReader br)
    {
        if (false == this.Processing)
        {
            return;
        }
        // This is message packing:
        // |- TotalBytes(including self) -||-Command-| ... MsgData ... |
        UInt16 total = br.ReadUInt16();
        UInt16 messageId = br.ReadUInt16();
        switch (messageId)
        {
            case (UInt16)UserMessage.UdpActivate:
                OnMsgUdpActivate(br);
                break;
            case (UInt16)UserMessage.UdpSetup:
                OnMsgUdpSetup(br);
                break;
            default:
                // The Target check skips handlers whose Unity object has been destroyed, because
                // UnityEngine.Object equality treats destroyed objects as null.
                if (messageId < this.mMessageHandlers.Length && this.mMessageHandlers[messageId] != null && !this.mMessageHandlers[messageId].Target.Equals(null))
                {
                    this.mMessageHandlers[messageId](br);
                }
                break;
        }
    }

    /// <summary>
    /// Called by the proxy when the server drops the connection. It fires OnDisconnect once, then
    /// runs Close(false) so Close does not fire it again.
    /// </summary>
    private void RaiseOnDisconnect()
    {
        this.mStatus = Status.Disconnected;
        if (OnDisconnect != null)
            OnDisconnect();
        OnDisconnect = null;

        // Also close the manager
        Close(false);
    }
    private void RaiseOnConnect()
    {
        if (OnConnect != null)
            OnConnect();
        OnConnect = null;
    }
    private void RaiseOnError()
    {
        if (this.OnError != null)
            this.OnError();
        this.OnError = null;
    }

    // Activation is a contract between the server and client here,
    //   it basicly informs both of the peers of their UDP ports.
    public void ActivateUdp()
    {
        // Ignores a request made while activation is pending or already done.
        if (this.mUdpActivated || this.mUdpActivating)
        {
            return;
        }
        
        NetPacket udpActivate = NetPacket.Create(UserMessage.UdpActivate);
        // Payload 1 requests activation; DeactivateUdp sends 0 on the same message id.
        udpActivate.Push((UInt16)1);
        Send(udpActivate);
    }
    /// <summary>
    /// Server reply carrying the UDP port and session id. It opens a UDP socket to the same host,
    /// using the first DNS address for a host name. It then sends a scout message and starts the
    /// receive and ping threads. Both threads are background threads, so they do not keep the
    /// process alive.
    /// </summary>
    private void OnMsgUdpActivate(BinaryReader br)
    {
        if (this.mUdpActivating || this.mUdpActivated)
        {
            // we don't handle this for now.
            return;
        }

        // Set before the threads start, because ReceiveFunc loops only while activating or
        // activated.
        this.mUdpActivating = true;


        UInt16 port = br.ReadUInt16();
        this.mUdpSessionId = br.ReadInt32();

        IPEndPoint endpoint = null;
        IPAddress ip = null;
        if (IPAddress.TryParse(this.mIP, out ip))
        {
            endpoint = new IPEndPoint(ip, port);
        }
        else
        {
            IPHostEntry entry = Dns.GetHostEntry(this.mIP);
            endpoint = new IPEndPoint(entry.AddressList[0], port);
        }
        this.mUdpSocket = new Socket(endpoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
        this.mUdpSocket.Connect(endpoint);

        this.mUdpScoutMessageCount = 0;
        SendUdpScoutMessage();

        this.mReceiveThread = new Thread(ReceiveFunc);
        this.mReceiveThread.IsBackground = true;
        this.mReceiveThread.Start();

        this.mPingThread = new Thread(PingThread);
        this.mPingThread.IsBackground = true;
        this.mPingThread.Start();

        UnityEngine.Debug.Log("udp activated");
    }
    /// <summary>
    /// The server's confirmation. A positive value moves the manager from activating to activated,
    /// which stops the scout messages; zero or a negative value changes nothing.
    /// </summary>
    private void OnMsgUdpSetup(BinaryReader br)
    {
        bool activated = br.ReadInt16() > 0;
        if (activated)
        {
            this.mUdpActivated = activated;
            this.mUdpActivating = false;
        }
    }
    private void SendUdpScoutMessage()
    {
        NetPacket udpSetup = NetPacket.Create(UserMessage.UdpSetup, true);
        Send(udpSetup, true);
    }
    /// <summary>
    /// Clearing both flags first ends the receive loop and routes the deactivation request over
    /// TCP.
    /// </summary>
    public void DeactivateUdp()
    {
        UnityEngine.Debug.Log("udp deactivating");

        this.mUdpActivated = false;
        this.mUdpActivating = false;

        // Send the deactivation request.
        NetPacket udpActivate = NetPacket.Create(UserMessage.UdpActivate);
        udpActivate.Push((UInt16)0);
        Send(udpActivate);

        if (this.mUdpSocket != null)
        {
            // The field is set to null before the socket closes, because both worker threads exit
            // when they see it null.
            Socket so = this.mUdpSocket;
            this.mUdpSocket = null;
            so.Close();
            this.mReceiveThread = null;
            this.mPingThread = null;
        }
    }
    /// <summary>
    /// Reuses one 8192-byte buffer for every datagram and blocks in Poll with no timeout.
    /// Exceptions are printed and the loop keeps going.
    /// </summary>
    private void ReceiveFunc()
    {
        byte[] res = new byte[8192];
        MemoryStream stream = new MemoryStream(res);
        BinaryReader br = new BinaryReader(stream);

        while (this.mUdpSocket != null && (this.mUdpActivated || this.mUdpActivating))
        {
            try
            {
                if (this.mUdpSocket.Poll(-1, SelectMode.SelectRead))
                {
                    if (null != this.mUdpSocket)
                    {
                        Int32 n = this.mUdpSocket.Receive(res);
                        if (n > 0)
                        {
                            bool bHandled = false;

                            // check for ping response
                            if (n == 6)
                            {
                                stream.Seek(2, SeekOrigin.Begin);
                                ushort messageId = br.ReadUInt16();
                                if (messageId == (ushort)UserMessage.PingResponse)
                                {
                                    short pingID = br.ReadInt16();
                                    if (pingID >= 0 && pingID < KeptPingRecord)
                                    {
                                        this.mPingRTT[pingID] = DateTime.Now.Ticks - this.mPingRecord[pingID];
                                    }
                                }
                            }

                            // bHandled stays false, so every datagram, ping responses included, is
                            // queued for Update.
                            if (false == bHandled && this.mMutex.WaitOne())
                            {
                                this.mUdpBuffer.Push(res, n);
                                this.mMutex.ReleaseMutex();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MonoBehaviour.print(ex.ToString());
            }
        }
    }
    /// <summary>
    /// Builds a 12-byte template: session id at offset 0, length 8 at 4, the PingResponse id at 6
    /// and the ping id at 8. Only the session id and the ping id are rewritten before each send.
    /// </summary>
    private void PingThread()
    {
        byte[] msg = new byte[128];
        MemoryStream outStream = new MemoryStream(msg);
        BinaryWriter bw = new BinaryWriter(outStream);
        bw.Write((Int32)0);
        bw.Write((ushort)8); bw.Write((ushort)UserMessage.PingResponse); // net protocol
        bw.Write((short)0); // ping ID

        while (this.mUdpSocket != null)
        {
            Socket so = this.mUdpSocket;
            if (so == null)
            {
                break;
            }
            long t = DateTime.Now.Ticks;
            if (t - this.mPingSendTime > this.mPingInterval)
            {
                // The ping IDs run 1 through 31 and then wrap to 0, matching the 32 record slots.
                ++this.mPingID;
                if (this.mPingID >= KeptPingRecord)
                {
                    this.mPingID = 0;
                }

                outStream.Seek(0, SeekOrigin.Begin);
                bw.Write(this.mUdpSessionId);
                outStream.Seek(8, SeekOrigin.Begin);
                bw.Write(this.mPingID);

                try
                {
                    // Sends the 4-byte session id plus the 8-byte message. A socket disposed by
                    // DeactivateUdp ends the thread.
                    so.Send(msg, 0, 4 + 8, SocketFlags.None);
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                this.mPingSendTime = t;
                this.mPingRecord[this.mPingID] = t;
            }
        }
    }
    /// <summary>
    /// Runs on a worker thread. Its result goes to mConnectThreadStatus, which the coroutine reads
    /// only after Join succeeds.
    /// </summary>
    private void TryConnectThread()
    {
        mConnectThreadStatus = Status.Disconnected;
        if (mProxy.Connect(mIP, mPort))
        {
            mConnectThreadStatus = Status.Connected;
        }
        else
        {
            mConnectThreadStatus = Status.Error;
        }
    }

    #region Coroutine State Machine
    // This state handles events that will happen while we are connected to server.
    private System.Collections.IEnumerable StateWithConnection()
    {
        OnScreenLogger.LogMessage("Connected to server.", Color.white);

        // mark this state as the connected state
        this.mStatus = Status.Connected;
        // mStatus is set to Connected first, so OnConnect handlers already see Connected as true.
        RaiseOnConnect();

        yield return CoroutineUtils.OnExit;
    }

    // This state connects to the server and then goes into the "Connected" state
    private System.Collections.IEnumerable StateWithoutConnection()
    {
        // we will attempt to connect to the server
        Thread connectingThread = new Thread(TryConnectThread);
        // mProxy.Connect runs on this thread, so the coroutine only has to poll for the result.
        connectingThread.Start();

        // while our connecting thread completes we will yield one frame
        yield return CoroutineUtils.OnEnter;

        // wait for connection thread to finish but reply every 1s
        while (!connectingThread.Join(1000))
        {
            // Join(1000) returns false when the thread is still running after up to one second;
            // the coroutine then yields and tries again.
            yield return CoroutineUtils.OnUpdate;
        }

        // check for the result of the connection
        if (mConnectThreadStatus == Status.Connected)
        {
            // On success it chains into the connected state, under the name "With".
            Coroutines.Append(this.gameObject, StateWithConnection(), "With");
        }
        else
        {
            // On failure it records Error and fires the one-shot OnError.
            mStatus = Status.Error;
            RaiseOnError();
        }
    }
    #endregion

    // -- Connect
    private void OnServerConnectErrorButtonOK(object data)
    {
        // Raises the ConnectFailed event and ignores data.
        Events.Invoke(EventEnum.ConnectFailed);
    }
}
