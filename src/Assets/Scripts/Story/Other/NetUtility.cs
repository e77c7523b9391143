/*
 * Socket and stream helpers. SetKeepAlive enables TCP keepalive and hands an on flag, an idle time
 * and a probe interval to the socket's keepalive-values control; it logs socket errors and
 * swallows every exception. The ReadString overloads read a 16-bit byte count, then decode that
 * many bytes.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

public static class NetUtility
{
    public static void SetKeepAlive(Socket socket, ulong time, ulong interval)
    {
        try
        {
            // resulting structure
            ulong[] keepAlive = new ulong[] { time == 0 || interval == 0 ? 0UL : 1UL, time, interval };
            // create bytes
            byte[] inOptionValues = new byte[12];
            // Packs each value as a little-endian 32-bit word and keeps only its low 32 bits; for
            // example, time 5000 (0x1388) becomes bytes 88 13 00 00 at offsets 4 to 7.
            for (int i = 0; i < keepAlive.Length; i++)
            {
                inOptionValues[i * 4 + 3] = (byte)((keepAlive[i] >> 24) & 0xff);
                inOptionValues[i * 4 + 2] = (byte)((keepAlive[i] >> 16) & 0xff);
                inOptionValues[i * 4 + 1] = (byte)((keepAlive[i] >> 8) & 0xff);
                inOptionValues[i * 4 + 0] = (byte)((keepAlive[i] >> 0) & 0xff);
            }

            // write SIO_VALS to Socket IOControl
            byte[] outValue = BitConverter.GetBytes(0);
            // The keepalive option is always set to true here, even when a zero time or interval
            // has made the first word 0.
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
            socket.IOControl(IOControlCode.KeepAliveValues, inOptionValues, outValue);
        }
        catch (Exception e)
        {
            if (e is SocketException)
            {
                SocketException se = e as SocketException;
                UnityEngine.Debug.Log(string.Format("ErrorCode: {0}, NativeErrorCode: {1}, SocketErrorCode: {2}.",
                         se.ErrorCode, se.NativeErrorCode, se.SocketErrorCode));
            }
        }
    }

    /// <summary>
    /// The prefix counts bytes, not characters: under UTF-16 a length of 6 decodes to three
    /// characters. At the end of the stream ReadBytes can return fewer bytes than requested.
    /// </summary>
    public static string ReadString(BinaryReader br)
    {
        UInt16 Length = br.ReadUInt16();
        return Encoding.Unicode.GetString(br.ReadBytes(Length));
    }

    public static string ReadString(this BinaryReader br, Encoding encoding)
    {
        UInt16 Length = br.ReadUInt16();
        return encoding.GetString(br.ReadBytes(Length));
    }
}
