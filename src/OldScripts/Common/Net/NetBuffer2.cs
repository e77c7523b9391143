/*
 * Stores received packets in a fixed 64 KiB ring of bytes and hands them out through one
 * BinaryReader over that array. mBeginLoc marks the next unread packet, mEndLoc the write position
 * and mMedLoc the end of readable data. When writing wraps to the front, mMedLoc keeps the end of
 * the older tail, so reading finishes the tail before jumping to offset 0. Each pushed chunk is
 * checked against its own little-endian length prefix unless fragmentation is allowed.
 */
using System;
using System.IO;
using UnityEngine;

public class NetBuffer2
{
    bool mAllowFragmentation;
    const int bufferSize = 65536;
    byte[] mBuffer = new byte[bufferSize];
    int mBeginLoc = 0;//数据包起始位置
    int mMedLoc = 0;//数据包结束位置,下次读包从这里读。
    int mEndLoc = 0;//缓冲区指针>结束位置。一般用来写包。

    System.IO.MemoryStream mStream;
    System.IO.BinaryReader mReader;

    public NetBuffer2(bool allowFragmentation)
    {
        mAllowFragmentation = allowFragmentation;
        mStream = new System.IO.MemoryStream(mBuffer);
        mReader = new System.IO.BinaryReader(mStream);
    }

    ~NetBuffer2()
    {
        mReader.Close();
        mStream.Close();
    }
    public void Clear()
    {
        mStream.Seek(0, System.IO.SeekOrigin.Begin);
        mBeginLoc = mEndLoc = mMedLoc = 0;
    }

    public void Push(byte[] bytes, int len)
    {
        int startIndex = 0;
        int remainLen = len;
        while (true)
        {
            int pushLen = VerifyAndPush(bytes, startIndex, remainLen);
            // VerifyAndPush stores either the whole remainder or nothing, so the loop ends after
            // one call.
            if (pushLen == 0 || pushLen == remainLen)
            {
                break;
            }
            remainLen -= pushLen;
            startIndex += pushLen;
        }
    }

    public System.IO.BinaryReader Extract(out ushort size)
    {
        size = 0;
        if (Size < 2)
        {
            return null;
        }

        // Jumps to the wrapped data at the front once the tail segment is used up, as Pop does.
        if (mBeginLoc >= mMedLoc && mMedLoc != mEndLoc)
        {
            mBeginLoc = 0;
            mMedLoc = mEndLoc;
        }
        mStream.Seek(mBeginLoc, System.IO.SeekOrigin.Begin);
        size = mReader.ReadUInt16();
        if (size == 0 || (mMedLoc - mBeginLoc) < size)
        {
            return null;
        }
        mStream.Seek(mBeginLoc, System.IO.SeekOrigin.Begin);
        Pop(size);
        // The same shared reader, positioned at the packet's length field; a later Extract moves
        // it and later pushes may overwrite these bytes, so it must be read first.
        return mReader;
    }
    private int VerifyAndPush(byte[] bytes, int offset, int len)
    {
        if (bytes.Length <= offset + 2)
            return 0;

        int reallen = bytes[offset + 1] * 256 + bytes[offset];
        // Without fragmentation a chunk must be exactly one packet; e.g. a prefix of 0x0A 0x00
        // (10) accepts only a 10-byte chunk.
        if (reallen != len && !mAllowFragmentation)
        {
            return 0;
        }
        int pushLen = 0;

        if (mEndLoc >= mBeginLoc)
        {
            //buffer可覆写的区域-从结束位置到buffer尾部
            //buffer有效区域-开始位置到中间位置
            if (mEndLoc + len < bufferSize)
            {
                //写包；长度不够则从头部开始写。
                //一次recv只取一帧的数据，所以不会越过开始指针。
                Buffer.BlockCopy(bytes, offset, mBuffer, mEndLoc, len);
                mEndLoc += len;
                mMedLoc = mEndLoc;
                pushLen = len;
            }
            else if (len < mBeginLoc)//从头开始写。
            {
                Buffer.BlockCopy(bytes, offset, mBuffer, 0, len);
                mMedLoc = mEndLoc;
                // Wrap: new data goes to offset 0, while mMedLoc remembers where the tail's data
                // ended.
                mEndLoc = len;
                pushLen = len;
            }
            else//buffer不够大
            {
                Debug.LogWarning("NetBuffer buffersize too small! Cleared. AllowFragmentation = " + mAllowFragmentation);
                Clear();
                return 0;
            }
        }
        else if (mEndLoc + len < mBeginLoc)
        {
            Buffer.BlockCopy(bytes, offset, mBuffer, mEndLoc, len);
            mEndLoc += len;
            pushLen = len;
        }
        else//buffer不够大
        {
            Debug.LogWarning("NetBuffer buffersize too small 2! Cleared. AllowFragmentation = " + mAllowFragmentation);
            Clear();
            return 0;
        }
        return pushLen;
    }
    private void Pop(int len)
    {
        mBeginLoc += len;
        //buffer可覆写的区域-从结束位置到开始位置
        //buffer有效区域-开始位置到中间位置
        if (mBeginLoc >= mMedLoc && mMedLoc != mEndLoc)
        {
            //开始位置到达尾部-开始具有有效数据的从头开始
            mBeginLoc = 0;
            mMedLoc = mEndLoc;
        }
    }

    public int Size
    {
        get
        {
            if (mMedLoc == mEndLoc)
            {
                return mEndLoc - mBeginLoc;
            }
            // Wrapped case, tail segment plus front segment; e.g. begin 60000, med 65000 and end
            // 300 give 5000 + 300 = 5300.
            return mMedLoc - mBeginLoc + mEndLoc;
        }
    }
}
