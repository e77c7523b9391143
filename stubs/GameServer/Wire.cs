// Stand-in game server: one TCP connection, framed as the client's NetPacket writes it: [u16 length incl. header][u16 UserMessage][payload], little-endian.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
	public class Connection
	{
		readonly TcpClient mClient;
		readonly NetworkStream mStream;
		readonly Socket mSocket;   // kept: a closed TcpClient drops its Client, while the socket itself throws ObjectDisposedException
		readonly object mSendLock = new object();
		public readonly StandInServer Server;
		public readonly bool Login;
		public int AccountId;
		public bool Closed;
		readonly object mIdleLock = new object();
		bool mBusy;

		// Nothing unread and no message being handled.
		public bool Idle { get { lock (mIdleLock) { try { return Closed || !mBusy && mClient.Available == 0; } catch (ObjectDisposedException) { return true; } } } }

		public Connection(StandInServer server, TcpClient client, bool login)
		{
			Server = server; mClient = client; Login = login;
			mClient.NoDelay = true;
			mStream = client.GetStream();
			mSocket = client.Client;
		}

		public void Run()
		{
			byte[] header = new byte[4];
			try {
				while (mSocket.Poll(-1, SelectMode.SelectRead)) {
					lock (mIdleLock) mBusy = true;
					bool open = true;
					Batch(() => {
						do {
							if (!(open = ReadFully(header, 4))) return;
							int len = BitConverter.ToUInt16(header, 0);
							ushort type = BitConverter.ToUInt16(header, 2);
							byte[] payload = new byte[Math.Max(0, len - 4)];
							if (!(open = len >= 4 && ReadFully(payload, payload.Length))) return;
							Server.Dispatch(this, (UserMessage)type, new BinaryReader(new MemoryStream(payload)));
						} while (mClient.Available > 0);
					});
					if (!open) return;
					lock (mIdleLock) mBusy = false;
				}
			} catch (IOException) {
			} catch (ObjectDisposedException) {
			} finally {
				Close();
			}
		}

		bool ReadFully(byte[] buf, int count)
		{
			int got = 0;
			while (got < count) {
				int n = mStream.Read(buf, got, count - got);
				if (n <= 0) return false;
				got += n;
			}
			return true;
		}

		public void Send(UserMessage msg, Action<BinaryWriter> body)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write((ushort)0); w.Write((ushort)msg);
			if (body != null) body(w);
			byte[] data = ms.ToArray();
			if (data.Length > ushort.MaxValue) throw new InvalidOperationException(msg + " too long");
			BitConverter.GetBytes((ushort)data.Length).CopyTo(data, 0);
			MemoryStream batch;
			if (sBatch != null) { if (!sBatch.TryGetValue(this, out batch)) sBatch[this] = batch = new MemoryStream(); batch.Write(data, 0, data.Length); }
			else Write(data);
		}

		void Write(byte[] data)
		{
			lock (mSendLock) {
				if (Closed) return;
				try { mStream.Write(data, 0, data.Length); return; } catch (IOException) { }
			}
			Close();
		}

		// What one request (or one tick) sends goes out as one write per connection, so the client reads it in one frame, as a real server's replies arrive.
		[ThreadStatic] static Dictionary<Connection, MemoryStream> sBatch;
		public static void Batch(Action a)
		{
			sBatch = new Dictionary<Connection, MemoryStream>();
			try { a(); }
			finally { Dictionary<Connection, MemoryStream> b = sBatch; sBatch = null; foreach (KeyValuePair<Connection, MemoryStream> kv in b) kv.Key.Write(kv.Value.ToArray()); }
		}

		public void Close()
		{
			lock (mSendLock) {
				if (Closed) return;
				Closed = true;
			}
			try { mClient.Close(); } catch (Exception) { }
			Server.Closed(this);
		}
	}

	public static class WireExt
	{
		// u16 byte length + ASCII, as NetPacket.Push(s, Encoding.ASCII)
		public static void WriteA(this BinaryWriter w, string s) { Prefixed(w, Encoding.ASCII.GetBytes(s ?? "")); }
		// u16 byte length + UTF-16LE, as NetPacket.Push(s)
		public static void WriteU(this BinaryWriter w, string s) { Prefixed(w, Encoding.Unicode.GetBytes(s ?? "")); }
		// fixed-size UTF-16LE field of `bytes` bytes, zero padded
		public static void WriteFixed(this BinaryWriter w, string s, int bytes)
		{
			byte[] b = new byte[bytes];
			byte[] t = Encoding.Unicode.GetBytes(s ?? "");
			Array.Copy(t, b, Math.Min(t.Length, bytes - 2));
			w.Write(b);
		}
		static void Prefixed(BinaryWriter w, byte[] b) { w.Write((ushort)b.Length); w.Write(b); }
		public static string ReadA(this BinaryReader r) { return Encoding.ASCII.GetString(r.ReadBytes(r.ReadUInt16())); }
		public static string ReadU(this BinaryReader r) { return Encoding.Unicode.GetString(r.ReadBytes(r.ReadUInt16())); }
	}
}
