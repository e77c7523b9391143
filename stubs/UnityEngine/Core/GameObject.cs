// Stand-in for UnityEngine.GameObject: components, active state, lookups, tags and messages.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal Transform mTransform;
		internal bool mActive = true, isAsset, dying, placeholder;
		internal int phDepth;
		internal SceneData mScene;

		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted here, while Unity reports an error when a tag that is not defined
		/// is assigned.
		/// </summary>
		public string tag { get; set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { mScene = SceneManager.current; EngineLoop.roots.Add(this); }
		public GameObject(string name, params Type[] components) : this(name)
		{
			if (components != null) foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool unused)
		{
			this.name = name;
			tag = "Untagged";
			mTransform = new Transform();
			mTransform.go = this;
			comps.Add(mTransform);
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return mActive; } }
		public bool activeInHierarchy
		{
			get { Transform p = mTransform.mParent; return mActive && !dying && (p == null ? !isAsset : p.go.activeInHierarchy); }
		}
		public Scene scene { get { return new Scene(Root.mScene); } }
		internal GameObject Root { get { return mTransform.root.go; } }
		public bool CompareTag(string t) { return tag == t; }

		public void SetActive(bool value)
		{
			if (mActive == value) return;
			bool was = activeInHierarchy;
			mActive = value;
			if (destroyed || dying || was == activeInHierarchy) return;
			if (value) EngineLoop.Activate(this); else EngineLoop.Deactivate(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) { return EngineLoop.AddComponent(this, componentType, false); }

		internal Component Own(Type type)
		{
			foreach (Component c in comps) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		Component Auto(Component c, Type type)
		{
			if (c == null && placeholder && !destroyed && typeof(Component).IsAssignableFrom(type) && (type = Placeholder.Concrete(type)) != null && !type.ContainsGenericParameters)
				c = EngineLoop.AddComponent(this, type, true);
			return c;
		}
		/// <summary>
		/// On an object flagged placeholder, a missing component is created through
		/// Placeholder.Concrete and returned, where Unity would return null.
		/// </summary>
		public Component GetComponent(Type type) { return Auto(Own(type), type); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component[] GetComponents(Type type) { return comps.FindAll(type.IsInstanceOfType).ToArray(); }
		public T[] GetComponents<T>() { return Cast<T>(GetComponents(typeof(T))); }

		/// <summary>
		/// The same creation applies here and in GetComponentInParent when nothing is found, but
		/// only while this object is active in the hierarchy.
		/// </summary>
		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			Component c = InChildren(type, includeInactive);
			return c != null || (!includeInactive && !activeInHierarchy) ? c : Auto(null, type);
		}
		Component InChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			Component c = Own(type);
			if (c != null) return c;
			foreach (Transform ch in mTransform.children)
				if ((c = ch.go.InChildren(type, includeInactive)) != null) return c;
			return null;
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> l = new List<Component>();
			AddInChildren(type, includeInactive, l);
			return l.ToArray();
		}
		void AddInChildren(Type type, bool includeInactive, List<Component> l)
		{
			if (!includeInactive && !activeInHierarchy) return;
			l.AddRange(comps.FindAll(type.IsInstanceOfType));
			foreach (Transform ch in mTransform.children) ch.go.AddInChildren(type, includeInactive, l);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive)); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(GetComponentsInChildren<T>(includeInactive)); }

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = mTransform; t != null; t = t.mParent)
			{
				Component c = t.go.activeInHierarchy ? t.go.Own(type) : null;
				if (c != null) return c;
			}
			return activeInHierarchy ? Auto(null, type) : null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<Component> l = new List<Component>();
			for (Transform t = mTransform; t != null; t = t.mParent)
				if (includeInactive || t.go.activeInHierarchy) l.AddRange(t.go.comps.FindAll(typeof(T).IsInstanceOfType));
			return Cast<T>(l.ToArray());
		}

		static T[] Cast<T>(Component[] a) { T[] r = new T[a.Length]; for (int i = 0; i < a.Length; i++) r[i] = (T)(object)a[i]; return r; }

		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			bool fromRoot = name.StartsWith("/");
			foreach (GameObject g in EngineLoop.All(false))
			{
				if (g.name != path[path.Length - 1]) continue;
				Transform t = g.mTransform;
				int i = path.Length - 2;
				for (; i >= 0 && path[i].Length > 0; i--)
				{
					t = t.mParent;
					if (t == null || t.go.name != path[i]) break;
				}
				if (i < 0 || (path[i].Length == 0 && (!fromRoot || (i == 0 && t.mParent == null)))) return g;
			}
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag) { GameObject[] a = FindGameObjectsWithTag(tag); return a.Length > 0 ? a[0] : null; }
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		/// <summary>
		/// A tag that is not defined just matches nothing here, giving an empty array, whereas
		/// Unity throws for it.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return EngineLoop.All(false).FindAll(g => g.tag == tag).ToArray(); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!EngineLoop.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		bool Broadcast(string methodName, object value)
		{
			if (!activeInHierarchy) return false;
			bool got = EngineLoop.Send(this, methodName, value);
			foreach (Transform ch in mTransform.children.ToArray()) got |= ch.go.Broadcast(methodName, value);
			return got;
		}
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool got = false;
			for (Transform t = mTransform; t != null; t = t.mParent) got |= EngineLoop.Send(t.go, methodName, value);
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
	}
}
