// Stand-in for Unity's platform statics: Application, Screen, Cursor, SystemInfo, Input, Debug and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum SystemLanguage { Chinese = 6, English = 10, Russian = 30, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

	public static class Application
	{
		static string sPersistent, sStreaming, sData, sTemp;
		static readonly List<string> sOpenedUrls = new List<string>();

		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return false; } }
		public static bool isConsolePlatform { get { return false; } }

		public static RuntimePlatform platform
		{
			get
			{
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
				return RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
			}
		}

		static string Slashes(string p) { return p != null ? p.Replace('\\', '/').TrimEnd('/') : null; }

		public static string dataPath { get { return sData ?? Slashes(AppContext.BaseDirectory); } set { sData = Slashes(value); } }
		public static string streamingAssetsPath { get { return sStreaming ?? dataPath + "/StreamingAssets"; } set { sStreaming = Slashes(value); } }
		public static string persistentDataPath
		{
			get { return sPersistent ?? Slashes(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TankClient")); }
			set { sPersistent = Slashes(value); }
		}
		public static string temporaryCachePath { get { return sTemp ?? Slashes(Path.Combine(Path.GetTempPath(), "TankClient")); } set { sTemp = Slashes(value); } }

		public static SystemLanguage systemLanguage
		{
			get
			{
				CultureInfo c = CultureInfo.CurrentUICulture;
				switch (c.TwoLetterISOLanguageName)
				{
					case "ru": return SystemLanguage.Russian;
					// Any language other than Russian or Chinese reports English, unlike Unity,
					// which reports the actual language or Unknown.
					case "zh": return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
					default: return SystemLanguage.English;
				}
			}
		}

		public static bool quitRequested { get; private set; }
		public static event Action quitting;

		public static void Quit()
		{
			// Only sets the flag and raises quitting, so the process keeps running, unlike Unity's
			// Quit, which closes the player.
			quitRequested = true;
			Action h = quitting;
			if (h != null) h();
		}

		public static string[] openedUrls { get { lock (sOpenedUrls) return sOpenedUrls.ToArray(); } }
		/// <summary>
		/// Only records the URL, where Unity opens it with the system's handler.
		/// </summary>
		public static void OpenURL(string url) { lock (sOpenedUrls) sOpenedUrls.Add(url); }
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static bool fullScreen { get; set; }
		/// <summary>
		/// A fixed single entry, unlike Unity, which lists the display's supported modes.
		/// </summary>
		public static Resolution[] resolutions { get { return new[] { new Resolution { width = 1920, height = 1080, refreshRate = 60 } }; } }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width; Screen.height = height; fullScreen = fullscreen;
		}
	}

	public enum CursorLockMode { None, Locked, Confined }

	public static class Cursor
	{
		public static bool visible = true;
		public static CursorLockMode lockState;
	}

	public static class SystemInfo
	{
		static string sId;

		public static string deviceUniqueIdentifier
		{
			get
			{
				if (sId != null) return sId;
				string seed = Environment.MachineName;
				foreach (string f in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
					if (File.Exists(f)) { seed = File.ReadAllText(f).Trim(); break; }
				using (SHA1 sha = SHA1.Create())
					return sId = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(seed))).Replace("-", "").ToLowerInvariant();
			}
		}

		public static string deviceModel
		{
			get
			{
				const string f = "/sys/devices/virtual/dmi/id/product_name";
				try { if (File.Exists(f)) return File.ReadAllText(f).Trim(); } catch (Exception) { }
				return RuntimeInformation.OSDescription;
			}
		}
	}

	public enum KeyCode { None = 0, Escape = 27, Space = 32, Q = 113, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325 }
	public struct Touch
	{
		public int fingerId;
	}

	public static class Input
	{
		struct KeyState { public bool set, down; public int frame; }
		static readonly Dictionary<string, float> sAxes = new Dictionary<string, float>();
		static readonly Dictionary<KeyCode, KeyState> sKeys = new Dictionary<KeyCode, KeyState>();
		static readonly Touch[] sTouches = new Touch[0];

		public static void SetAxis(string name, float value) { lock (sAxes) sAxes[name] = value; }

		// No key or axis held: the frame count starts again, and a key set in an earlier run would read as just changed.
		internal static void Reset() { lock (sAxes) sAxes.Clear(); lock (sKeys) sKeys.Clear(); }

		public static void SetKey(KeyCode key, bool down)
		{
			lock (sKeys)
			{
				KeyState s;
				if (sKeys.TryGetValue(key, out s) && s.down == down) return;
				sKeys[key] = new KeyState { set = true, down = down, frame = Time.frameCount };
			}
		}

		/// <summary>
		/// An axis never set reads 0 here, while Unity throws ArgumentException for an axis name
		/// that is not set up.
		/// </summary>
		public static float GetAxis(string axisName) { float v; lock (sAxes) return sAxes.TryGetValue(axisName, out v) ? v : 0f; }

		static KeyState State(KeyCode key) { KeyState s; lock (sKeys) { sKeys.TryGetValue(key, out s); } return s; }
		/// <summary>
		/// Keys come only from SetKey, not from devices. SetKey between two Steps stamps frame N,
		/// the next Step raises frameCount to N+1, and GetKeyDown or GetKeyUp is true during that
		/// Step only.
		/// </summary>
		static bool Changed(KeyState s) { return s.set && Time.frameCount == s.frame + 1; }

		public static bool GetKey(KeyCode key) { return State(key).down; }
		public static bool GetKeyDown(KeyCode key) { KeyState s = State(key); return s.down && Changed(s); }
		public static bool GetKeyUp(KeyCode key) { KeyState s = State(key); return !s.down && Changed(s); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

		/// <summary>
		/// Always empty, where Unity reports the current touches.
		/// </summary>
		public static Touch[] touches { get { return (Touch[])sTouches.Clone(); } }
		public static Touch GetTouch(int index) { return sTouches[index]; }
	}

	public static class Debug
	{
		static string Text(object m) { return m != null ? m.ToString() : "Null"; }
		public static void Log(object message) { Console.WriteLine(Text(message)); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + Text(message)); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + Text(message)); }
		public static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string[]> sPrefs;
		static string sFile;

		static Dictionary<string, string[]> Prefs
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (sPrefs == null || sFile != file)
				{
					sFile = file;
					sPrefs = null;
					try { if (File.Exists(file)) sPrefs = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file)); }
					catch (Exception e) { Debug.LogWarning("PlayerPrefs: unreadable " + file + ": " + e.Message); }
					if (sPrefs == null) sPrefs = new Dictionary<string, string[]>();
				}
				return sPrefs;
			}
		}

		static void Set(string key, string type, string value)
		{
			// Every Set writes the file at once, unlike Unity, which writes prefs on Save or on
			// quit. The prefs are kept as a JSON file under persistentDataPath rather than in
			// Unity's platform storage, such as the registry on Windows.
			lock (typeof(PlayerPrefs)) { Prefs[key] = new[] { type, value }; Save(); }
		}

		static string Get(string key, string type)
		{
			string[] v;
			lock (typeof(PlayerPrefs)) return Prefs.TryGetValue(key, out v) && v.Length == 2 && v[0] == type ? v[1] : null;
		}

		public static void Save()
		{
			lock (typeof(PlayerPrefs))
			{
				Dictionary<string, string[]> p = Prefs;
				Directory.CreateDirectory(Path.GetDirectoryName(sFile));
				File.WriteAllText(sFile, JsonSerializer.Serialize(p, new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
			}
		}

		public static bool HasKey(string key) { lock (typeof(PlayerPrefs)) return Prefs.ContainsKey(key); }
		public static void SetInt(string key, int value) { Set(key, "int", value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, "string", value ?? ""); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { string v = Get(key, "int"); return v != null ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { string v = Get(key, "float"); return v != null ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, "string") ?? defaultValue; }
	}
}
