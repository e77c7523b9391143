// Stand-in for UnityEngine.Resources: the project's Resources folder is absent, so loads give named placeholders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string[][] kinds = { new[] { "Shaders/", "UnityEngine.Shader" }, new[] { "Audio/SFX/", "UnityEngine.AudioClip" }, new[] { "Audio/Master", "UnityEngine.Audio.AudioMixer" } };

		public static Object Load(string path)
		{
			foreach (string[] k in kinds)
				if (path.StartsWith(k[0])) return Load(path, typeof(Object).Assembly.GetType(k[1]) ?? typeof(GameObject));
			return Load(path, typeof(GameObject));
		}
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.FullName + ":" + path;
			Object o;
			if (cache.TryGetValue(key, out o) && o) return o;
			// A path with no asset still yields a new named placeholder in this stub, unlike
			// Unity's Resources.Load, which returns null.
			return cache[key] = Placeholder.Asset(systemTypeInstance, path.Substring(path.LastIndexOf('/') + 1));
		}
		public static T[] FindObjectsOfTypeAll<T>() where T : Object { return EngineLoop.Collect<T>(true); }
		internal static void Reset() { cache.Clear(); }
	}
}
