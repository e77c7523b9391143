/*
 * Maintains one TCP connection. A background thread blocks on the socket and appends each received
 * chunk to a NetBuffer under mLock. The main thread calls Update, which under the same lock cuts
 * the buffer into length-prefixed packets, passes each to OnReceive, and then calls OnUpdate.
 * Subclasses override OnReceive, OnDisconnect and OnUpdate; Close sets mSocket to null, which is
 * also how the receive thread learns to stop.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.IO;
using UnityEngine;

public class NetPeer
{
    // Host alive monitor
    public static ulong SocketKeepAliveTime = 8000;
    public static ulong SocketKeepAliveInterval = 3000;

    // Linger time(second)
    public static int SocketLingerTime = 3;

    // Thread
    protected Socket mSocket;
    protected Thread mThread;
    /// <summary>
    /// Receive chunk: one call reads at most this many bytes, and frames may span chunks because
    /// NetBuffer joins them.
    /// </summary>
    protected byte[] mTempBuffer = new byte[16400];
    protected NetBuffer mBuffer = new NetBuffer();
    /// <summary>
    /// Guards mBuffer between the receive thread and Update.
    /// </summary>
    protected object mLock = new object();

    public Socket GetSocket()
    {
        return mSocket;
    }

    public bool Connect(string address, int port)
    {
        try
        {
            // Check Address
            IPEndPoint endPoint = null;
            IPAddress ipAddress = null;
            if (IPAddress.TryParse(address, out ipAddress))
            {
                endPoint = new IPEndPoint(ipAddress, port);
            }
            else
            {
                IPHostEntry entry = Dns.GetHostEntry(address);
                // A host name resolves to its first listed address only.
                endPoint = new IPEndPoint(entry.AddressList[0], port);
            }

            // Connect
            mSocket = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            mSocket.Connect(endPoint);
            if (null == mSocket || false == mSocket.Connected)
            {
                Close();
            }
            else
            {
                // Config
                NetUtility.SetKeepAlive(mSocket, SocketKeepAliveTime, SocketKeepAliveInterval);
                mSocket.NoDelay = true;

                // Linger
                LingerOption option = new LingerOption(true, SocketLingerTime);
                mSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, option);

                // Recv Thread
                mThread = new Thread(StartReceive);
                // Background, so this thread does not keep the process alive once the main thread
                // ends.
                mThread.IsBackground = true;
                mThread.Start();
            }
        }
        catch (System.Exception e)
        {
            Debug.LogWarning(e);

            if (e is SocketException)
            {
                var se = e as SocketException;
                Debug.LogWarning(string.Format("ErrorCode: {0}, NativeErrorCode: {1}, SocketErrorCode: {2}.",
                    se.ErrorCode, se.NativeErrorCode, se.SocketErrorCode));
            }

            Close();
        }

        // False after any exception, since Close has set mSocket to null.
        return null != mSocket && mSocket.Connected;
    }

    public bool Update(float deltaTime)
    {
        // Dispatch recv buffer
        lock (mLock)
        {
            DispatchRecvBuffer();

            // Raised only after the queued packets are dispatched; it repeats on every later
            // Update while the socket stays null and the buffer stays empty.
            if (null == mSocket && mBuffer.Size <= 0)
            {
                // Disconnected
                OnDisconnect();
            }
        }

        // Runs outside the lock, so subclass work does not block the receive thread.
        OnUpdate(deltaTime);
        return true;
    }

    protected void DispatchRecvBuffer()
    {
        try
        {
            while (true)
            {
                ushort size;
                byte[] bytes = mBuffer.Extract(out size);

                if (null != bytes)
                {
                    // Each packet gets its own reader starting at its length field, so OnReceive
                    // sees the 2-byte length first.
                    MemoryStream ms = new MemoryStream(bytes);
                    BinaryReader reader = new BinaryReader(ms);
                    OnReceive(reader);
                }
                else
                {
                    break;
                }
            }
        }
        catch (System.Exception e)
        {
            // Any exception from a handler counts as a broken connection: the socket is closed and
            // OnDisconnect is called.
            Debug.LogError(e);

            if (e is SocketException)
            {
                var se = e as SocketException;
                Debug.LogWarning(string.Format("ErrorCode: {0}, NativeErrorCode: {1}, SocketErrorCode: {2}.",
                    se.ErrorCode, se.NativeErrorCode, se.SocketErrorCode));
            }

            Close();
            OnDisconnect();
        }
    }

    public void Send(byte[] data, int offset, int size)
    {
        if (null == mSocket)
        {
            return;
        }

        try
        {
            // Zero-timeout check; when the socket is not writable, the data is dropped without
            // error.
            if (true == mSocket.Poll(0, SelectMode.SelectWrite))
            {
                mSocket.Send(data, offset, size, SocketFlags.None);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogWarning(e);

            if (e is SocketException)
            {
                var se = e as SocketException;
                Debug.LogWarning(string.Format("ErrorCode: {0}, NativeErrorCode: {1}, SocketErrorCode: {2}.",
                    se.ErrorCode, se.NativeErrorCode, se.SocketErrorCode));
            }

            Close();
            OnDisconnect();
        }
    }

    public void Close()
    {
        if (null != mSocket)
        {
            mSocket.Close();
            mSocket = null;
        }
    }

    protected virtual void OnDisconnect() { }
    protected virtual void OnReceive(BinaryReader reader) { }
    protected virtual void OnUpdate(float deltaTime) { }

    protected void StartReceive()
    {
        // Captured once, so the loop ends when Close or a new Connect replaces mSocket.
        Socket socket = mSocket;
        try
        {
            while (socket == mSocket)
            {
                // -1 waits with no timeout until data or a close is readable.
                if (true == socket.Poll(-1, SelectMode.SelectRead) && socket == mSocket)
                {
                    int receiveSize = socket.Receive(mTempBuffer);
                    if (receiveSize > 0)
                    {
                        // Push buffer
                        lock (mLock)
                        {
                            mBuffer.Push(mTempBuffer, receiveSize);
                        }
                    }
                    else
                    {
                        // A zero-byte read means the peer closed the connection.
                        Close();
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogWarning(e);

            if (e is SocketException)
            {
                var se = e as SocketException;
                Debug.LogWarning(string.Format("ErrorCode: {0}, NativeErrorCode: {1}, SocketErrorCode: {2}.",
                    se.ErrorCode, se.NativeErrorCode, se.SocketErrorCode));
            }

            // Closes only if this socket is still current, so a failure on an old socket leaves a
            // newer connection alone.
            if (socket == mSocket) Close();
        }
    }
}
