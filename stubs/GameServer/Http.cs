// Stand-in for the game's plain HTTP files: the server list and the asset list and bundles ABM asks for.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
	public partial class StandInServer
	{
		HttpListener mHttp;

		// Port 0: a free one; another process may take it between the probe and the bind, then the next probe's.
		int StartHttp(int port)
		{
			for (int tries = port == 0 ? 10 : 1; ; tries--) {
				int p = port;
				if (p == 0) {
					TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
					probe.Start(); p = ((IPEndPoint)probe.LocalEndpoint).Port; probe.Stop();
				}
				mHttp = new HttpListener();
				mHttp.Prefixes.Add("http://127.0.0.1:" + p + "/");
				try { mHttp.Start(); port = p; break; } catch (HttpListenerException) { if (tries <= 1) throw; }
			}
			Thread t = new Thread(() => {
				try {
					while (mHttp.IsListening) {
						HttpListenerContext ctx = mHttp.GetContext();
						ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
					}
				} catch (HttpListenerException) { } catch (ObjectDisposedException) { } catch (InvalidOperationException) { }
			});
			t.IsBackground = true; t.Start();
			return port;
		}

		void StopHttp() { if (mHttp != null) mHttp.Close(); }

		public string ServerList()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(State.servers.Count.ToString());
			foreach (ServerEntry s in State.servers) {
				sb.AppendLine(s.zoneId.ToString()); sb.AppendLine(s.name); sb.AppendLine("127.0.0.1");
				sb.AppendLine(LoginPort.ToString()); sb.AppendLine(((int)s.status).ToString()); sb.AppendLine(s.recommend ? "1" : "0");
			}
			return sb.ToString();
		}

		static byte[] Zip(string dir)
		{
			MemoryStream ms = new MemoryStream();
			using (ZipArchive z = new ZipArchive(ms, ZipArchiveMode.Create, true))
				foreach (string f in Directory.GetFiles(dir)) z.CreateEntryFromFile(f, Path.GetFileName(f));
			return ms.ToArray();
		}

		void Serve(HttpListenerContext ctx)
		{
			string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
			byte[] body = null;
			lock (Lock) Log.Add("GET " + path);
			if (path == "/download/ServerList.txt" || path == "/download/ServerList.php") {
				body = Encoding.UTF8.GetBytes(ServerList());
			} else if (path.StartsWith("/AssetBundles/") && AssetFolder != null) {
				string rel = path.Substring("/AssetBundles/".Length);
				int slash = rel.IndexOf('/');   // the platform folder (x86/, Android/, iOS/) all serve the same files
				string file = Path.GetFullPath(Path.Combine(AssetFolder, slash >= 0 ? rel.Substring(slash + 1) : rel));
				bool inside = file.StartsWith(Path.GetFullPath(AssetFolder));
				if (inside && File.Exists(file)) body = File.ReadAllBytes(file);
				else if (inside && Directory.Exists(file)) body = Zip(file);   // a bundle kept as a folder goes out as a zip, which the engine stand-in opens
			}
			ctx.Response.StatusCode = body == null ? 404 : 200;
			if (body != null) ctx.Response.OutputStream.Write(body, 0, body.Length);
			ctx.Response.Close();
		}
	}
}
