// Stand-in for UnityEngine.Object: identity, destroyed-equals-null, Destroy, Instantiate (deep copy with remapping), Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	[Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		static int lastId;
		int id = --lastId;
		string mName = "";
		internal bool destroyed;

		public HideFlags hideFlags { get; set; }
		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return mName; }
		internal virtual void SetName(string v) { mName = v; }
		public int GetInstanceID() { return id; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return (other == null || other is Object) && Same(this, other as Object); }

		static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		static bool Same(Object a, Object b) { bool an = Dead(a), bn = Dead(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
		public static bool operator ==(Object a, Object b) { return Same(a, b); }
		public static bool operator !=(Object a, Object b) { return !Same(a, b); }
		public static implicit operator bool(Object o) { return !Dead(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!Dead(obj)) EngineLoop.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { EngineLoop.DestroyNow(obj); }
		/// <summary>
		/// The allowDestroyingAssets argument is ignored, so assets are destroyed either way, while
		/// Unity refuses to destroy an asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { EngineLoop.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			// This stub moves the whole root of the object's hierarchy, while Unity warns when the
			// object given is not a root.
			if (go != null) go.transform.root.gameObject.mScene = SceneManager.ddol;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays); }
		public static Object Instantiate(Object original) { return Clone(original, null, false); }
		public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) { return Clone(original, parent, worldPositionStays); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return EngineLoop.Collect<T>(false); }
		public static Object FindObjectOfType(Type type) { Object[] a = FindObjectsOfType(type); return a.Length > 0 ? a[0] : null; }
		public static Object[] FindObjectsOfType(Type type) { return EngineLoop.Collect<Object>(false, type); }

		static Object Clone(Object original, Transform parent, bool stays)
		{
			if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			Component comp = original as Component;
			GameObject src = original as GameObject ?? (comp != null ? comp.gameObject : null);
			if (src == null)
			{
				// In this shallow copy, reference-type fields are shared with the original, unlike
				// Unity, which copies a non-GameObject object through its serialized data.
				Object o = (Object)original.MemberwiseClone();
				o.id = --lastId; o.destroyed = false;
				o.name = original.name + "(Clone)";
				return o;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(src, map);
			foreach (KeyValuePair<object, object> kv in map)
				if (kv.Key is Component && !(kv.Key is Transform)) Serial.CopyFields(kv.Key, kv.Value, map);
			copy.name = src.name + "(Clone)";
			Transform t = copy.transform, o2 = src.transform;
			if (parent == null)
			{
				t.localPosition = o2.position; t.localRotation = o2.rotation;
				copy.mScene = SceneManager.current;
				EngineLoop.roots.Add(copy);
			}
			else
			{
				t.mParent = parent;
				parent.children.Add(t);
				if (stays) { t.position = o2.position; t.rotation = o2.rotation; t.localScale = Transform.Div(o2.lossyScale, parent.lossyScale); }
			}
			if (copy.activeInHierarchy) EngineLoop.Activate(copy);
			return comp != null ? (Object)map[comp] : copy;
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			GameObject g = new GameObject(src.name, false);
			g.mActive = src.mActive; g.layer = src.layer; g.tag = src.tag; g.hideFlags = src.hideFlags;
			g.placeholder = src.placeholder; g.phDepth = src.phDepth;
			Transform st = src.transform, gt = g.transform;
			gt.localPosition = st.localPosition; gt.localRotation = st.localRotation; gt.localScale = st.localScale;
			map[src] = g; map[st] = gt;
			foreach (Component c in src.comps)
			{
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g;
				g.comps.Add(n);
				Behaviour b = n as Behaviour;
				if (b != null) b.mEnabled = ((Behaviour)c).mEnabled;
				if (n is MonoBehaviour) EngineLoop.behaviours.Add((MonoBehaviour)n);
				map[c] = n;
			}
			foreach (Transform ch in st.children)
			{
				GameObject cg = CopyTree(ch.gameObject, map);
				cg.transform.mParent = gt;
				gt.children.Add(cg.transform);
			}
			return g;
		}
	}

	// Unity's serialization rules, used by Instantiate (copy) and placeholders (fill).
	internal static class Serial
	{
		static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
		internal static readonly object Skip = new object();

		internal static bool IsStub(Assembly a) { string n = a.GetName().Name; return n == "UnityEngine" || n == "NGUI" || n == "Sdk"; }

		internal static FieldInfo[] Fields(Type t)
		{
			FieldInfo[] r;
			if (cache.TryGetValue(t, out r)) return r;
			List<FieldInfo> l = new List<FieldInfo>();
			for (Type x = t; x != null && x != typeof(MonoBehaviour) && x != typeof(Behaviour) && x != typeof(Component) && x != typeof(Object) && x != typeof(object); x = x.BaseType)
				foreach (FieldInfo f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType) || f.FieldType.IsPointer) continue;
					bool backing = f.Name.EndsWith("k__BackingField") && IsStub(x.Assembly);
					// Auto-property backing fields of types in the named stub assemblies are kept
					// too, though Unity serializes a backing field only when it carries
					// SerializeField.
					if (f.IsPublic || backing || f.IsDefined(typeof(SerializeField), false)) l.Add(f);
				}
			return cache[t] = l.ToArray();
		}

		internal static object New(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
		internal static bool IsPlainClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsSerializable && t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);
		}

		static bool Element(Type t) { return typeof(Object).IsAssignableFrom(t) || t.IsValueType || t == typeof(string) || IsPlainClass(t); }

		internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth = 0)
		{
			foreach (FieldInfo f in Fields(src.GetType()))
			{
				object v = Copy(f.GetValue(src), f.FieldType, map, depth);
				if (v != Skip) f.SetValue(dst, v);
			}
		}

		static object Copy(object v, Type declared, Dictionary<object, object> map, int depth)
		{
			if (declared.IsInterface || depth > 7) return Skip;
			if (typeof(Object).IsAssignableFrom(declared))
			{
				object m;
				return v != null && map.TryGetValue(v, out m) ? m : v;
			}
			if (declared.IsValueType || declared == typeof(string)) return v;
			if (declared.IsArray && declared.GetArrayRank() == 1)
			{
				Type et = declared.GetElementType();
				if (!Element(et)) return Skip;
				// A null array or list field stays null here, while Unity's serializer turns it
				// into an empty one.
				if (v == null) return null;
				Array a = (Array)v, n = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) { object e = Copy(a.GetValue(i), et, map, depth + 1); if (e != Skip) n.SetValue(e, i); }
				return n;
			}
			if (IsList(declared))
			{
				Type et = declared.GetGenericArguments()[0];
				if (!Element(et)) return Skip;
				if (v == null) return null;
				IList n = (IList)Activator.CreateInstance(declared);
				foreach (object e in (IList)v) { object c = Copy(e, et, map, depth + 1); n.Add(c == Skip ? null : c); }
				return n;
			}
			if (!IsPlainClass(declared)) return Skip;
			// A null field of a plain serializable class also stays null, where Unity's serializer
			// creates an instance.
			if (v == null) return null;
			object r = New(v.GetType());
			CopyFields(v, r, map, depth + 1);
			return r;
		}
	}
}
