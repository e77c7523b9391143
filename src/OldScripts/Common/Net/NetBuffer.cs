/*
 * Collects received stream bytes in a growable array. Extract returns one whole frame, whose
 * leading UInt16 length counts the frame including that field, and then removes it.
 */
using System;

public class NetBuffer
{
    protected int mSize;
    protected byte[] mBuffer = new byte[0];

    public byte[] Base { get { return mBuffer; } }
    public int Size { get { return mSize; } }

    public void Clear()
    {
        mBuffer = new byte[0];
        mSize = 0;
    }
    public void Push(byte[] bytes, int len)
    {
        int total = mSize + len;

        if (total > mBuffer.Length)
        {
            byte[] bf = new byte[total];
            Buffer.BlockCopy(mBuffer, 0, bf, 0, mSize);
            mBuffer = bf;
        }

        Buffer.BlockCopy(bytes, 0, mBuffer, mSize, len);
        mSize = total;
    }
    public void Pop(int len)
    {
        len = Math.Min(len, mSize);
        int remaining = mSize - len;
        // Shifts the unread bytes to the front; the array keeps its size.
        Buffer.BlockCopy(mBuffer, len, mBuffer, 0, remaining);
        mSize = remaining;
    }
    public byte[] Extract(out ushort size)
    {
        size = 0;

        if (mSize < 2)
            return null;

        ushort len = BitConverter.ToUInt16(mBuffer, 0);

        // Waits for the full frame: a prefix of 10 with 7 bytes buffered returns null until more
        // bytes arrive.
        if (mSize < len || len == 0)
            return null;

        size = len;

        byte[] bytes = new byte[size];
        Buffer.BlockCopy(mBuffer, 0, bytes, 0, size);
        Pop(size);
        return bytes;
    }
}
