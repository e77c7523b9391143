// Stand-in for Unity's asset loading: AssetBundle (a folder, or a zip of one), TextAsset, Hash128, WWW and UnityWebRequest (real HTTP and file reads in the background).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] mBytes;
		public TextAsset() { mBytes = new byte[0]; }
		internal TextAsset(byte[] bytes, string name) { mBytes = bytes ?? new byte[0]; this.name = name; }
		public byte[] bytes { get { return (byte[])mBytes.Clone(); } }
		public string text { get { return Download.Text(mBytes); } }
		public override string ToString() { return text; }
	}

	public struct Hash128
	{
		byte[] mBytes;

		public static Hash128 Parse(string hashString)
		{
			byte[] b = new byte[16];
			for (int i = 0; hashString != null && i < 16 && i * 2 + 1 < hashString.Length; i++)
				if (!byte.TryParse(hashString.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber, null, out b[i])) return new Hash128 { mBytes = new byte[16] };
			return new Hash128 { mBytes = b };
		}

		public override string ToString() { return BitConverter.ToString(mBytes ?? new byte[16]).Replace("-", "").ToLowerInvariant(); }
	}

	public class AssetBundle : Object
	{
		string mDir;
		Dictionary<string, byte[]> mZip;
		bool mUnloaded;
		readonly Dictionary<string, Object> mLoaded = new Dictionary<string, Object>();

		public static AssetBundle LoadFromFile(string path)
		{
			if (Directory.Exists(path)) return new AssetBundle { mDir = path, name = Path.GetFileName(path.TrimEnd('/', '\\')) };
			if (File.Exists(path))
			{
				try
				{
					Dictionary<string, byte[]> files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
					using (ZipArchive zip = ZipFile.OpenRead(path))
						foreach (ZipArchiveEntry e in zip.Entries)
						{
							if (e.FullName.EndsWith("/")) continue;
							using (Stream s = e.Open()) using (MemoryStream m = new MemoryStream()) { s.CopyTo(m); files[e.FullName] = m.ToArray(); }
						}
					return new AssetBundle { mZip = files, name = Path.GetFileName(path) };
				}
				catch (InvalidDataException) { }
			}
			Debug.LogError("Unable to open archive file: " + path);
			return null;
		}

		/// <summary>
		/// The bundle is opened at once, before the request exists, unlike Unity, which loads in
		/// the background; isDone only turns true once the frame count passes the frame of this
		/// call, and progress jumps from 0 to 1.
		/// </summary>
		public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest(LoadFromFile(path)); }

		static readonly string[] sText = { "", ".txt", ".bytes", ".json", ".csv", ".xml" };

		bool Find(string name, out string ext, out byte[] data)
		{
			foreach (string e in sText) if (Read(name + e, out data)) { ext = e; return true; }
			IEnumerable<string> all = mZip != null ? mZip.Keys : Directory.Exists(mDir) ? Directory.GetFiles(mDir) : new string[0];
			foreach (string f in all)
			{
				string fn = Path.GetFileName(f);
				if (string.Equals(Path.GetFileNameWithoutExtension(fn), Path.GetFileName(name), StringComparison.OrdinalIgnoreCase) && Read(fn, out data))
				{
					ext = Path.GetExtension(fn).ToLowerInvariant();
					return true;
				}
			}
			ext = null; data = null;
			return false;
		}

		bool Read(string rel, out byte[] data)
		{
			data = null;
			if (mZip != null) return mZip.TryGetValue(rel, out data);
			string p = Path.Combine(mDir, rel);
			if (!File.Exists(p)) return false;
			data = File.ReadAllBytes(p);
			return true;
		}

		static Type KindOf(string ext)
		{
			if (Array.IndexOf(sText, ext) >= 0) return typeof(TextAsset);
			switch (ext)
			{
				case ".mat": return typeof(Material);
				case ".png": case ".jpg": case ".tga": return typeof(Texture2D);
				case ".wav": case ".ogg": case ".mp3": return typeof(AudioClip);
				case ".shader": return typeof(Shader);
				default: return typeof(GameObject);
			}
		}

		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

		public Object LoadAsset(string name, Type type)
		{
			if (mUnloaded || string.IsNullOrEmpty(name)) return null;
			string key = name.ToLowerInvariant() + "|" + type.FullName;
			Object o;
			if (mLoaded.TryGetValue(key, out o) && o) return o;
			string ext;
			byte[] data;
			bool found = Find(name, out ext, out data);
			Type kind = type != typeof(Object) ? type : found ? KindOf(ext) : typeof(GameObject);
			if (kind == typeof(TextAsset)) o = found ? new TextAsset(data, name) : null;
			else if (kind == typeof(Shader)) o = Shader.Find(name);
			else if (kind == typeof(Texture2D) || kind == typeof(Texture) || kind == typeof(Material))
			{
				// An empty texture, or a material with no shader, is made whether or not a file
				// was found, and found bytes are never decoded; Unity gives null for a name the
				// bundle does not hold.
				o = kind == typeof(Material) ? new Material((Shader)null) : (Object)new Texture2D(0, 0);
				o.name = name;
			}
			else o = Placeholder.Asset(kind, name);
			if (o != null) mLoaded[key] = o;
			return o;
		}

		public AssetBundleRequest LoadAssetAsync(string name) { return new AssetBundleRequest(LoadAsset(name)); }

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (Object o in mLoaded.Values) if (o) DestroyImmediate(o);
			mLoaded.Clear();
			mZip = null;
			mUnloaded = true;
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		readonly int mFrame = Time.frameCount;
		readonly AssetBundle mBundle;
		internal AssetBundleCreateRequest(AssetBundle b) { mBundle = b; }
		public AssetBundle assetBundle { get { return mBundle; } }
		public override bool isDone { get { return Time.frameCount > mFrame; } }
		public override float progress { get { return isDone ? 1f : 0f; } }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		readonly int mFrame = Time.frameCount;
		readonly Object mAsset;
		internal AssetBundleRequest(Object asset) { mAsset = asset; }
		public Object asset { get { return mAsset; } }
		public override bool isDone { get { return Time.frameCount > mFrame; } }
		public override float progress { get { return isDone ? 1f : 0f; } }
	}

	internal sealed class Download
	{
		static readonly HttpClient sHttp = new HttpClient();
		readonly CancellationTokenSource mCancel = new CancellationTokenSource();
		volatile bool mDone;
		public byte[] data;
		public string error;
		public bool networkError;
		public long received, total = -1, status;
		public bool done { get { return mDone; } }

		public Download(string url) { Task.Run(() => Run(url)); }

		public static string Text(byte[] b)
		{
			if (b == null) return "";
			int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(b, skip, b.Length - skip);
		}

		static string LocalPath(string url)
		{
			if (!url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) return Path.IsPathRooted(url) ? url : null;
			string p = Uri.UnescapeDataString(url.Substring(5)).TrimStart('/');
			return Path.DirectorySeparatorChar == '/' ? "/" + p : p;
		}

		async Task Run(string url)
		{
			try
			{
				string local = LocalPath(url);
				if (local != null)
				{
					if (!File.Exists(local)) { error = "Couldn't open file " + local; networkError = true; return; }
					data = File.ReadAllBytes(local);
					received = total = data.Length;
					status = 200;
					return;
				}
				using (HttpResponseMessage r = await sHttp.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, mCancel.Token))
				{
					status = (int)r.StatusCode;
					total = r.Content.Headers.ContentLength ?? -1;
					using (Stream s = await r.Content.ReadAsStreamAsync())
					using (MemoryStream m = new MemoryStream())
					{
						byte[] buf = new byte[16384];
						int n;
						while ((n = await s.ReadAsync(buf, 0, buf.Length, mCancel.Token)) > 0) { m.Write(buf, 0, n); Interlocked.Add(ref received, n); }
						data = m.ToArray();
					}
					if (!r.IsSuccessStatusCode) error = status + " " + r.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = e is OperationCanceledException ? "Request aborted" : e.Message;
				networkError = true;
			}
			finally { mDone = true; }
		}

		public float progress { get { return mDone ? 1f : total > 0 ? (float)Interlocked.Read(ref received) / total : 0f; } }
		public void Cancel() { if (!mDone) mCancel.Cancel(); }
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly Download mDl;
		public WWW(string url) { this.url = url; mDl = new Download(url); }
		/// <summary>
		/// The version is ignored and nothing is cached, unlike Unity: each call starts a fresh
		/// plain download.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
		public string url { get; private set; }
		public bool isDone { get { return mDl.done; } }
		public float progress { get { return mDl.progress; } }
		public string error { get { return mDl.done ? mDl.error : null; } }
		public byte[] bytes { get { return mDl.done && mDl.data != null ? mDl.data : new byte[0]; } }
		public string text { get { return mDl.done ? Download.Text(mDl.data) : ""; } }
		public override bool keepWaiting { get { return !mDl.done; } }
		public void Dispose() { mDl.Cancel(); }
	}
}

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		internal Download mDl;
		public byte[] data { get { return mDl != null && mDl.done ? mDl.data : null; } }
		public string text { get { return mDl != null && mDl.done ? Download.Text(mDl.data) : ""; } }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		readonly UnityWebRequest mRequest;
		internal UnityWebRequestAsyncOperation(UnityWebRequest r) { mRequest = r; }
		public UnityWebRequest webRequest { get { return mRequest; } }
		public override bool isDone { get { return mRequest.isDone; } }
		public override float progress { get { return mRequest.downloadProgress; } }
	}

	public class UnityWebRequest : IDisposable
	{
		Download mDl;
		public string url;
		public DownloadHandler downloadHandler = new DownloadHandler();

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest { url = uri }; }

		public UnityWebRequestAsyncOperation Send()
		{
			if (mDl == null) downloadHandler.mDl = mDl = new Download(url);
			return new UnityWebRequestAsyncOperation(this);
		}

		public bool isDone { get { return mDl != null && mDl.done; } }
		public bool isError { get { return isDone && mDl.networkError; } }
		public string error { get { return isDone ? mDl.error : null; } }
		public ulong downloadedBytes { get { return mDl != null ? (ulong)Interlocked.Read(ref mDl.received) : 0; } }
		public float downloadProgress { get { return mDl != null ? mDl.progress : 0f; } }
		public void Dispose() { if (mDl != null) mDl.Cancel(); }
	}
}
