/*
 * Builds outgoing packets in one static 64 KiB buffer shared by every packet, so only one packet
 * can be built at a time. Create rewinds the writer and writes the header, and the Push calls
 * append little-endian values. Finish fills in the length and returns the total byte count to send
 * from buffer, and Release frees the shared packet for the next Create. For UDP, a 4-byte id field
 * comes before the header, and offset points past it.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;
using System.Text;
using UnityEngine;

public class NetPacket
{
    public const int NetPacketHeaderSize = 2;//2字节长度

    private bool mUdp = false;
    private int mHeaderOffset = 0;
    private static System.IO.MemoryStream mSharedStream;
    private static System.IO.BinaryWriter mSharedWriter;
    private static NetPacket mSharedPacket = new NetPacket();
    /// <summary>
    /// True between Create and Release; while it is false, pushes and Seek log an error and write
    /// nothing.
    /// </summary>
    private static bool mReferenced = false;
    private static byte[] mSharedBuffer = new byte[65536];

    private NetPacket() { }

    public bool udp { get { return mUdp; } }
    public byte[] buffer { get { return mSharedBuffer; } }
    public int offset { get { return mHeaderOffset; } }

    public static NetPacket Create(UserMessage msg, bool udp = false)
    {
        if (mReferenced)
        {
            // Only logs; it then rewinds and rewrites the same shared buffer that the other packet
            // uses.
            Debug.LogError("cannot create netpacket while another packet is in use");
        }
        mReferenced = true;
        if (mSharedStream == null)
        {
            mSharedStream = new System.IO.MemoryStream(mSharedBuffer);
            mSharedWriter = new System.IO.BinaryWriter(mSharedStream);
        }
        mSharedWriter.Seek(0, System.IO.SeekOrigin.Begin);
        mSharedPacket.mUdp = udp;
        if (udp)
        {
            mSharedWriter.Write((Int32)0);//id
            mSharedPacket.mHeaderOffset = 4;
        }
        else
        {
            mSharedPacket.mHeaderOffset = 0;
        }
        // Placeholder for the length, which Finish overwrites.
        mSharedWriter.Write((UInt16)0);//长度
        // Message type as UInt16, right after the length field.
        mSharedWriter.Write((UInt16)msg);//类型
        return mSharedPacket;
    }

    public void Seek(int offset)
    {
        if (!mReferenced)
        {
            Debug.LogError("cannot seek when no packet is referenced");
        }
        else
        {
            // Absolute position in the shared buffer, counted from its start and including any UDP
            // id.
            mSharedWriter.Seek(offset, System.IO.SeekOrigin.Begin);
        }
    }

    public void Push(bool v)
    {
        if (!mReferenced)
        {
            Debug.LogError("cannot push when no packet is referenced");
        }
        else
        {
            mSharedWriter.Write(v);
        }
    }

    public void Push(UInt16 v)
    {
        if (!mReferenced)
        {
            Debug.LogError("cannot push when no packet is referenced");
        }
        else
        {
            mSharedWriter.Write(v);
        }
    }

    public void Push(Int16 v)
    {
        if (!mReferenced)
        {
            Debug.LogError("cannot push when no packet is referenced");
        }
        else
        {
            mSharedWriter.Write(v);
        }
    }

    public void Push(UInt32 v)
    {
        if (!mReferenced)
        {
            Debug.LogError("cannot push when no packet is referenced");
        }
        else
        {
            mSharedWriter.Write(v);
        }
    }

    public void Push(Int32 v)
    {
        if (!mReferenced)
        {
            Debug.LogError("cannot push when no packet is referenced");
        }
        else
        {
            mSharedWriter.Write(v);
        }
    }

    public void Push(UInt64 v)
    {
        if (!mReferenced)
        {
            Debug.LogError("cannot push when no packet is referenced");
        }
        else
        {
            mSharedWriter.Write(v);
        }
    }

    public void Push(Int64 v)
    {
        if (!mReferenced)
        {
            Debug.LogError("cannot push when no packet is referenced");
        }
        else
        {
            mSharedWriter.Write(v);
        }
    }

    public void Push(float v)
    {
        if (!mReferenced)
        {
            Debug.LogError("cannot push when no packet is referenced");
        }
        else
        {
            mSharedWriter.Write(v);
        }
    }

    public void Push(string v)
    {
        if (!mReferenced)
        {
            Debug.LogError("cannot push when no packet is referenced");
        }
        else
        {
            // UTF-16 bytes, prefixed by their byte count rather than the character count; "hi"
            // writes 4 and then 4 bytes.
            byte[] bytes = Encoding.Unicode.GetBytes(v);
            //字符串长2,字符串
            mSharedWriter.Write((UInt16)bytes.Length);
            mSharedWriter.Write(bytes, 0, bytes.Length);
        }
    }

    public void Push(string v, Encoding encoding)
    {
        if (!mReferenced)
        {
            Debug.LogError("cannot push when no packet is referenced");
        }
        else
        {
            byte[] bytes = encoding.GetBytes(v);
            //字符串长2,字符串
            mSharedWriter.Write((UInt16)bytes.Length);
            mSharedWriter.Write(bytes, 0, bytes.Length);
        }
    }

    public long Finish()
    {
        // Current write position, which is the packet's total size including any UDP id field.
        long size = mSharedWriter.Seek(0, SeekOrigin.Current);
        mSharedWriter.Seek(mHeaderOffset, System.IO.SeekOrigin.Begin);
        // The length leaves out the UDP id but counts its own 2 bytes and the type. TCP with one
        // Int32 is 2+2+4 = 8; UDP with the same fields plus the id gives size 12 and length 8.
        mSharedWriter.Write((UInt16)(size - mHeaderOffset));
        // Leaves the writer just after the length field, so pushing after Finish would overwrite
        // the type.
        return size;
    }

    public void Release()
    {
        if (mReferenced)
        {
            mReferenced = false;
        }
    }
}
