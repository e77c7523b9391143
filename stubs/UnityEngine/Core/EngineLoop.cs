// Stand-in-only frame loop (the host plays the engine) and UnityEngine.Time, which follows it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		/// <summary>
		/// Follows the frame clock, the sum of the deltas passed to Step, unlike Unity, where it
		/// reads real elapsed time even in the middle of a frame.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		/// <summary>
		/// Equals time here, while in Unity it advances in fixedDeltaTime steps.
		/// </summary>
		public static float fixedTime { get { return time; } }
		/// <summary>
		/// There is no smoothing here: this is the last deltaTime as is, where Unity gives a
		/// smoothed value.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		internal static float levelLoadTime;
	}

	public static class EngineLoop
	{
		internal sealed class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; public bool done; }

		internal static readonly List<GameObject> roots = new List<GameObject>(), assets = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<Type, Dictionary<string, Msg>> methods = new Dictionary<Type, Dictionary<string, Msg>>();
		static bool endOfFrame;

		public static Action<Exception> onException;

		public static void Step(float deltaTime)
		{
			Reap();
			Time.frameCount++;
			Time.unscaledDeltaTime = deltaTime;
			Time.unscaledTime += deltaTime;
			// Not capped by maximumDeltaTime, unlike Unity, which clamps deltaTime to it. Step(1f)
			// with timeScale 1 gives deltaTime 1 here and about 0.333 in Unity.
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			SceneManager.ProcessPending();
			MonoBehaviour[] all = behaviours.ToArray();
			foreach (MonoBehaviour b in all)
				if (!b.started && b.awoken && b.isActiveAndEnabled && !b.destroyed)
				{
					b.started = true;
					IEnumerator r = Call(b, "Start") as IEnumerator;
					if (r != null) StartCoroutine(b, r, "Start");
				}
			// FixedUpdate runs exactly once per Step whatever the delta, unlike Unity, which runs
			// it as many times as fixedDeltaTime fits into the elapsed time, possibly zero.
			Each(all, "FixedUpdate");
			Each(all, "Update");
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.done || Time.time < i.at) continue;
				if (i.owner.destroyed) { i.done = true; continue; }
				if (i.repeat > 0f) i.at += i.repeat; else i.done = true;
				CallNamed(i.owner, i.method, null, false);
			}
			RunCoroutines();
			Each(all, "LateUpdate");
			endOfFrame = true;
			try { RunCoroutines(); } finally { endOfFrame = false; }
			Reap();
			behaviours.RemoveAll(b => b.destroyed);
			coroutines.RemoveAll(c => c.done);
			invokes.RemoveAll(i => i.done);
		}

		static void Reap()
		{
			for (int i = 0; i < doomed.Count; i++)
				if (doomed[i].Value <= Time.time) { Object o = doomed[i].Key; doomed.RemoveAt(i--); DestroyNow(o); }
		}

		public static void Reset()
		{
			List<GameObject> l = new List<GameObject>(roots);
			l.AddRange(assets);
			foreach (GameObject g in l) DestroyNow(g);
			roots.Clear(); assets.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); doomed.Clear();
			Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = Time.levelLoadTime = 0f;
			Time.frameCount = 0; Time.timeScale = 1f; Time.fixedDeltaTime = 0.02f;
			SceneManager.Reset();
			Resources.Reset();
			Input.Reset();
		}

		static void Each(MonoBehaviour[] all, string message)
		{
			foreach (MonoBehaviour b in all)
				if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, message);
		}

		internal static void Report(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			if (onException != null) onException(e);
			Debug.LogException(e);
		}

		sealed class Msg { public MethodInfo none; public readonly List<MethodInfo> one = new List<MethodInfo>(); }

		static Dictionary<string, Msg> MethodsOf(Type t)
		{
			Dictionary<string, Msg> d;
			if (methods.TryGetValue(t, out d)) return d;
			d = new Dictionary<string, Msg>();
			for (Type x = t; x != null && x != typeof(MonoBehaviour) && x != typeof(Object); x = x.BaseType)
				foreach (MethodInfo m in x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int n = m.GetParameters().Length;
					if (m.IsGenericMethodDefinition || n > 1) continue;
					Msg g;
					if (!d.TryGetValue(m.Name, out g)) d[m.Name] = g = new Msg();
					if (n == 0) { if (g.none == null) g.none = m; }
					else if (!g.one.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition())) g.one.Add(m);
				}
			return methods[t] = d;
		}

		static MethodInfo Pick(Component c, string name, object value, bool withValue)
		{
			Msg g;
			if (!MethodsOf(c.GetType()).TryGetValue(name, out g)) return null;
			if (withValue)
				foreach (MethodInfo m in g.one)
				{
					Type pt = m.GetParameters()[0].ParameterType;
					if (value == null ? !pt.IsValueType : pt.IsInstanceOfType(value)) return m;
				}
			return g.none;
		}

		static object Invoke(Component c, MethodInfo m, object value)
		{
			try { return m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new object[] { value }, null); }
			catch (Exception e) { Report(e); return null; }
		}

		internal static object Call(MonoBehaviour b, string message)
		{
			MethodInfo m = Pick(b, message, null, false);
			if (m == null) return null;
			try { return m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null); }
			catch (Exception e) { Report(e); return null; }
		}

		internal static object CallNamed(MonoBehaviour b, string name, object value, bool withValue)
		{
			MethodInfo m = Pick(b, name, value, withValue);
			if (m == null) { Debug.LogError("Trying to call method " + b.GetType().Name + "." + name + " which couldn't be found."); return null; }
			return Invoke(b, m, value);
		}

		internal static bool Send(GameObject g, string name, object value)
		{
			bool got = false;
			foreach (Component c in g.comps.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				MethodInfo m = b != null && !b.destroyed ? Pick(b, name, value, true) : null;
				if (m != null) { got = true; Invoke(b, m, value); }
			}
			return got;
		}

		internal static void CallEnable(MonoBehaviour b) { b.enableCalled = true; Call(b, "OnEnable"); }
		internal static void CallDisable(MonoBehaviour b) { b.enableCalled = false; Call(b, "OnDisable"); }

		internal static void Activate(GameObject g)
		{
			foreach (Component c in g.comps.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.destroyed) continue;
				if (!g.activeInHierarchy) return;
				if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
				if (b.mEnabled && !b.enableCalled && !b.destroyed && g.activeInHierarchy) CallEnable(b);
			}
			foreach (Transform t in g.transform.children.ToArray())
				if (t.go.activeInHierarchy) Activate(t.go);
		}

		internal static void Deactivate(GameObject g)
		{
			foreach (Component c in g.comps.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null) continue;
				StopCoroutines(b, x => true);
				if (b.enableCalled) CallDisable(b);
			}
			foreach (Transform t in g.transform.children.ToArray())
				if (t.go.mActive) Deactivate(t.go);
		}

		internal static Component AddComponent(GameObject g, Type type, bool fill)
		{
			if (type == typeof(Transform)) return g.transform;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type rt in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (rt != null && g.Own(rt) == null && Placeholder.Concrete(rt) != null) AddComponent(g, Placeholder.Concrete(rt), fill);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = g;
			g.comps.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null) behaviours.Add(b);
			int n0 = g.transform.children.Count;
			bool hold = fill && g.mActive;
			if (hold) g.mActive = false;
			if (fill) Placeholder.Fill(c, g, g.phDepth);
			if (hold) g.mActive = true;
			if (b != null && g.activeInHierarchy && !b.destroyed)
			{
				b.awoken = true;
				Call(b, "Awake");
				if (b.mEnabled && !b.destroyed && g.activeInHierarchy) CallEnable(b);
			}
			List<Transform> ch = g.transform.children;
			if (hold) for (int i = n0; i < ch.Count; i++) if (ch[i].go.activeInHierarchy) Activate(ch[i].go);
			return c;
		}

		internal static void ScheduleDestroy(Object o, float t) { doomed.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.destroyed) return;
			GameObject g = o as GameObject;
			Component c = o as Component;
			if (g != null)
			{
				if (g.dying) return;
				bool was = g.activeInHierarchy;
				SetDying(g);
				if (was) Deactivate(g);
				DestroyTree(g);
				Transform p = g.transform.mParent;
				if (p != null) p.children.Remove(g.transform); else { roots.Remove(g); assets.Remove(g); }
			}
			else if (c is Transform) Debug.LogError("Can't destroy Transform component of '" + c.name + "'. Destroy the game object instead.");
			else if (c != null)
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null) Retire(b, true);
				c.destroyed = true;
				if (c.go != null) c.go.comps.Remove(c);
			}
			else o.destroyed = true;
		}

		static void SetDying(GameObject g) { g.dying = true; foreach (Transform t in g.transform.children) SetDying(t.go); }

		static void DestroyTree(GameObject g)
		{
			foreach (Component c in g.comps.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null) Retire(b, false);
				c.destroyed = true;
			}
			foreach (Transform t in g.transform.children.ToArray()) DestroyTree(t.go);
			g.destroyed = true;
		}

		static void Retire(MonoBehaviour b, bool disable)
		{
			StopCoroutines(b, x => true);
			invokes.ForEach(i => { if (i.owner == b) i.done = true; });
			if (disable && b.enableCalled) CallDisable(b);
			if (b.awoken && !b.destroyed) Call(b, "OnDestroy");
		}

		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator r, string name)
		{
			if (r == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
			if (b.destroyed || !b.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(b, r, name);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour b, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in coroutines) if (c.owner == b && which(c)) c.done = true;
		}

		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				if (co.stack.Count == 0) { co.done = true; return; }
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Report(e); co.done = true; return; }
				if (co.done) return;
				if (!more) { co.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator && !(y is CustomYieldInstruction)) { co.stack.Push((IEnumerator)y); continue; }
				co.wait = y;
				co.frame = Time.frameCount;
				co.waitedAtEnd = endOfFrame;
				if (y is WaitForSeconds) co.until = Time.time + ((WaitForSeconds)y).seconds;
				else if (y is WaitForSecondsRealtime) co.until = Time.unscaledTime + ((WaitForSecondsRealtime)y).seconds;
				return;
			}
		}

		static bool Ready(Coroutine co)
		{
			object w = co.wait;
			if (w is WaitForEndOfFrame) return endOfFrame && (co.frame < Time.frameCount || !co.waitedAtEnd);
			if (endOfFrame || co.frame >= Time.frameCount) return false;
			if (w == null) return true;
			if (w is WaitForSeconds) return Time.time >= co.until;
			if (w is WaitForSecondsRealtime) return Time.unscaledTime >= co.until;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
			PropertyInfo p = w.GetType().GetProperty("isDone", typeof(bool));
			return p == null || (bool)p.GetValue(w);
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
				if (Ready(co)) Advance(co);
			}
		}

		internal static List<GameObject> All(bool includeInactive)
		{
			List<GameObject> l = new List<GameObject>();
			foreach (GameObject r in roots.ToArray()) Walk(r, includeInactive, l);
			if (includeInactive) foreach (GameObject r in assets) Walk(r, true, l);
			return l;
		}
		static void Walk(GameObject g, bool includeInactive, List<GameObject> l)
		{
			if (g.destroyed || (!includeInactive && !g.activeInHierarchy)) return;
			l.Add(g);
			foreach (Transform t in g.transform.children) Walk(t.go, includeInactive, l);
		}

		internal static T[] Collect<T>(bool includeInactive, Type type = null) where T : Object
		{
			type = type ?? typeof(T);
			List<T> l = new List<T>();
			foreach (GameObject g in All(includeInactive))
				if (type.IsInstanceOfType(g)) l.Add((T)(Object)g);
				else foreach (Component c in g.comps) if (type.IsInstanceOfType(c)) l.Add((T)(Object)c);
			return l.ToArray();
		}
	}
}
