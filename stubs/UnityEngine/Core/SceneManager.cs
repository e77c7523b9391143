// Stand-in for UnityEngine.SceneManagement: scenes are built by actions the host registers.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	internal sealed class SceneData
	{
		static int lastHandle;
		public readonly string name;
		public readonly int handle = ++lastHandle;
		public bool loaded = true;
		public SceneData(string name) { this.name = name; }
	}

	public struct Scene
	{
		internal readonly SceneData d;
		internal Scene(SceneData d) { this.d = d; }
		public string name { get { return d != null ? d.name : null; } }
		public bool isLoaded { get { return d != null && d.loaded; } }
		public int handle { get { return d != null ? d.handle : 0; } }
		public bool IsValid() { return d != null; }
		public GameObject[] GetRootGameObjects() { SceneData s = d; return EngineLoop.roots.FindAll(g => g.mScene == s && !g.destroyed).ToArray(); }
		public static bool operator ==(Scene a, Scene b) { return a.d == b.d; }
		public static bool operator !=(Scene a, Scene b) { return a.d != b.d; }
		public override bool Equals(object o) { return o is Scene && ((Scene)o).d == d; }
		public override int GetHashCode() { return handle; }
	}

	public static class SceneManager
	{
		sealed class Load : AsyncOperation
		{
			public string name; public LoadSceneMode mode; public bool done; public int frame = Time.frameCount;
			public override bool isDone { get { return done; } }
			public override float progress { get { return done ? 1f : Time.frameCount > frame ? 0.9f : 0f; } }
		}
		sealed class Unload : AsyncOperation
		{
			public SceneData scene;
			public override bool isDone { get { return EngineLoop.roots.TrueForAll(g => g.mScene != scene); } }
		}

		static readonly Dictionary<string, Action> registry = new Dictionary<string, Action>();
		static readonly List<SceneData> loaded = new List<SceneData>();
		static readonly List<Load> pending = new List<Load>();
		static SceneData active, building;
		internal static SceneData ddol;
		internal static SceneData current { get { return building ?? active; } }

		static SceneManager() { Reset(); }

		public static void Register(string sceneName, Action build) { registry[sceneName] = build; }

		public static int sceneCount { get { return loaded.Count; } }
		public static Scene GetSceneAt(int index) { return new Scene(loaded[index]); }
		public static Scene GetActiveScene() { return new Scene(active); }
		public static bool SetActiveScene(Scene scene) { if (!scene.isLoaded) return false; active = scene.d; return true; }
		public static Scene GetSceneByName(string name) { return new Scene(loaded.Find(s => s.name == name)); }

		public static void LoadScene(string scene, LoadSceneMode mode = LoadSceneMode.Single) { LoadSceneAsync(scene, mode); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			Load op = new Load { name = sceneName, mode = mode };
			pending.Add(op);
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			SceneData s = loaded.Find(x => x.name == sceneName);
			if (s == null) return null;
			s.loaded = false;
			loaded.Remove(s);
			// The last loaded scene can be unloaded here, leaving no active scene, while Unity
			// refuses to unload the last loaded scene.
			if (active == s) active = loaded.Count > 0 ? loaded[0] : null;
			foreach (GameObject g in EngineLoop.roots.ToArray()) if (g.mScene == s) Object.Destroy(g);
			return new Unload { scene = s };
		}

		internal static void ProcessPending()
		{
			for (int n = pending.Count; n > 0 && pending.Count > 0 && pending[0].allowSceneActivation; n--)
			{
				Load op = pending[0];
				pending.RemoveAt(0);
				Open(op.name, op.mode);
				op.done = true;
			}
		}

		static void Open(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (SceneData s in loaded) s.loaded = false;
				loaded.Clear();
				foreach (GameObject g in EngineLoop.roots.ToArray()) if (g.mScene != ddol) EngineLoop.DestroyNow(g);
				Time.levelLoadTime = Time.time;
			}
			SceneData sc = new SceneData(name);
			loaded.Add(sc);
			if (mode == LoadSceneMode.Single || active == null) active = sc;
			Action build;
			SceneData before = building;
			building = sc;
			try
			{
				// A name with no registered builder opens as an empty scene with only a log line,
				// where Unity reports an error and loads nothing for a scene missing from the
				// build.
				if (registry.TryGetValue(name, out build)) build();
				else Debug.Log("Scene '" + name + "' is not registered: loaded empty.");
			}
			catch (Exception e) { EngineLoop.Report(e); }
			finally { building = before; }
		}

		internal static void Reset()
		{
			loaded.Clear();
			pending.Clear();
			building = null;
			ddol = new SceneData("DontDestroyOnLoad");
			active = new SceneData("");
			loaded.Add(active);
		}
	}
}
