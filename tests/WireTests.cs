/*
 * Runs the client's ServerProxyManager against a loopback TcpListener whose accepted socket writes
 * handcrafted frames. The tests step EngineLoop until the MailLoad and StatsLoad subscribers have
 * recorded what they were handed. Got and Expect reduce both sides to "name, stream length,
 * payload base64" so whole lists can be compared. Buffered reads the peer's private receive buffer
 * to see bytes held back from dispatch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

// The client's own wire code (NetPeer, NetBuffer, ServerProxyManager) on loopback, against a raw listener that writes the bytes.
[Collection("EngineLoop")]
public class WireTests : IDisposable
{
	/// <summary>
	/// Port 0 lets the system choose a free port, which is read back before connecting.
	/// </summary>
	readonly TcpListener mListener = new TcpListener(IPAddress.Loopback, 0);
	readonly ServerProxyManager mProxy;
	readonly Socket mServer;
	readonly List<string> mGot = new List<string>();

	public WireTests()
	{
		EngineLoop.Reset();
		mListener.Start();
		mProxy = Placeholder.Create<ServerProxyManager>("Forward");
		mProxy.Initialize("127.0.0.1", ((IPEndPoint)mListener.LocalEndpoint).Port);
		bool connected = false;
		mProxy.OnConnect = () => connected = true;
		mProxy.Open();
		StepUntil(() => connected);
		Assert.True(mProxy.Connected);
		// The connection is already pending once OnConnect fired, so AcceptSocket returns without
		// waiting for a new client.
		mServer = mListener.AcceptSocket();
		mProxy.Subscribe(UserMessage.MailLoad, br => Got("mail", br));
		mProxy.Subscribe(UserMessage.StatsLoad, br => Got("stats", br));
	}

	public void Dispose()
	{
		mProxy.Close();
		mServer.Close();
		mListener.Stop();
		EngineLoop.Reset();
	}

	void Got(string who, BinaryReader br)
	{
		long total = br.BaseStream.Length;
		// Recording the stream's full length together with the rest of the bytes checks that
		// subscribers get a stream the size of the whole frame, positioned past its 4-byte header.
		mGot.Add(who + " " + total + " " + Convert.ToBase64String(br.ReadBytes((int)(total - br.BaseStream.Position))));
	}

	static string Expect(string who, byte[] frame)
	{
		return who + " " + frame.Length + " " + Convert.ToBase64String(frame, 4, frame.Length - 4);
	}

	static void StepUntil(Func<bool> done)
	{
		// Gives at most 300 rounds of a 5 ms sleep and one 0.02 engine step, then fails if the
		// condition still does not hold.
		for (int i = 0; i < 300 && !done(); i++) { Thread.Sleep(5); EngineLoop.Step(0.02f); }
		Assert.True(done());
	}

	static byte[] Frame(ushort id, int payload)
	{
		byte[] f = new byte[4 + payload];
		// The header is a 2-byte total length that includes itself, followed by the 2-byte id. A
		// 40000-byte payload makes 40004, which still fits a ushort.
		BitConverter.GetBytes((ushort)f.Length).CopyTo(f, 0);
		BitConverter.GetBytes(id).CopyTo(f, 2);
		// Payload bytes depend on position and id, so bytes from a wrong offset or a different
		// frame would not match.
		for (int i = 4; i < f.Length; i++) f[i] = (byte)(i * 7 + id);
		return f;
	}

	static byte[] Join(params byte[][] parts)
	{
		MemoryStream ms = new MemoryStream();
		foreach (byte[] p in parts) ms.Write(p, 0, p.Length);
		return ms.ToArray();
	}

	int Buffered()
	{
		object peer = typeof(ServerProxyManager).GetField("mProxy", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mProxy);
		return ((NetBuffer)typeof(NetPeer).GetField("mBuffer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(peer)).Size;
	}

	[Fact]
	public void AFrameSplitAcrossReadsReachesItsSubscriberWholeOnce()
	{
		byte[] mail = Frame((ushort)UserMessage.MailLoad, 300);
		mServer.Send(mail, 0, 3, SocketFlags.None);
		// Three bytes are less than a header, so the bytes must sit in the buffer undispatched.
		StepUntil(() => Buffered() == 3);
		mServer.Send(mail, 3, 150, SocketFlags.None);
		StepUntil(() => Buffered() == 153);
		// One more step with 153 of 304 bytes still must dispatch nothing.
		EngineLoop.Step(0.02f);
		Assert.Empty(mGot);

		mServer.Send(mail, 153, mail.Length - 153, SocketFlags.None);
		StepUntil(() => mGot.Count > 0);
		EngineLoop.Step(0.02f);
		Assert.Equal(new[] { Expect("mail", mail) }, mGot);
		Assert.Equal(0, Buffered());

		// a frame longer than NetPeer's 16400-byte receive buffer takes several reads
		byte[] big = Frame((ushort)UserMessage.StatsLoad, 40000);
		mServer.Send(big);
		StepUntil(() => mGot.Count > 1);
		Assert.Equal(new[] { Expect("mail", mail), Expect("stats", big) }, mGot);
	}

	[Fact]
	public void SeveralFramesInOneReadEachReachTheirSubscriberWhole()
	{
		// Frame b has an empty payload, so it is exactly 4 header bytes.
		byte[] a = Frame((ushort)UserMessage.StatsLoad, 10), b = Frame((ushort)UserMessage.MailLoad, 0), c = Frame((ushort)UserMessage.StatsLoad, 57);
		mServer.Send(Join(a, b, c));
		StepUntil(() => mGot.Count >= 3);
		EngineLoop.Step(0.02f);
		Assert.Equal(new[] { Expect("stats", a), Expect("mail", b), Expect("stats", c) }, mGot);
	}

	[Fact]
	public void AMessageIdAtOrPastMsgMaxIsDroppedAndTheStreamGoesOn()
	{
		List<Exception> thrown = new List<Exception>();
		EngineLoop.onException = thrown.Add;
		byte[] after = Frame((ushort)UserMessage.MailLoad, 8);
		// The three bad ids surround a valid frame. The valid frame alone must arrive, with no
		// exception, the connection open and the buffer drained.
		mServer.Send(Join(Frame((ushort)UserMessage.MsgMax, 6), Frame(ushort.MaxValue, 2), Frame((ushort)(UserMessage.MsgMax + 1), 0), after));
		StepUntil(() => mGot.Count > 0);
		EngineLoop.Step(0.02f);
		EngineLoop.onException = null;
		Assert.Equal(new[] { Expect("mail", after) }, mGot);
		Assert.Empty(thrown);
		Assert.True(mProxy.Connected);
		Assert.Equal(0, Buffered());
	}
}
