// Stand-in-only: builds what an absent scene or prefab would have held (serialized fields filled, components added on demand).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class PlaceholderAsAttribute : Attribute { public readonly Type type; public PlaceholderAsAttribute(Type type) { this.type = type; } }

	public static class Placeholder
	{
		public const int MaxDepth = 3;

		public static T Create<T>(string name) where T : Component { return (T)Create(typeof(T), name); }
		public static Component Create(Type type, string name)
		{
			GameObject g = new GameObject(name);
			g.mActive = false;
			g.placeholder = true;
			Component c = EngineLoop.AddComponent(g, type, true);
			g.SetActive(true);
			return c;
		}

		public static GameObject CreateObject(string name) { GameObject g = new GameObject(name); g.placeholder = true; return g; }

		public static GameObject Prefab(string name)
		{
			GameObject g = new GameObject(name, false);
			g.isAsset = g.placeholder = true;
			EngineLoop.assets.Add(g);
			return g;
		}

		public static Object Asset(Type type, string name)
		{
			if (type == typeof(GameObject) || type == typeof(Object)) return Prefab(name);
			if (typeof(Component).IsAssignableFrom(type)) return type.IsAbstract ? null : Prefab(name).GetComponent(type);
			if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
			Object o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		// An abstract component class asked of a placeholder: the concrete class its prefab would hold (PlaceholderAs), else none.
		public static Type Concrete(Type t)
		{
			if (!t.IsAbstract) return t;
			PlaceholderAsAttribute a = (PlaceholderAsAttribute)Attribute.GetCustomAttribute(t, typeof(PlaceholderAsAttribute), false);
			return a != null ? a.type : null;
		}

		public static bool IsPlaceholder(GameObject go) { return go != null && go.placeholder; }
		public static void Mark(GameObject go) { go.placeholder = true; }

		public static void Fill(Component c) { Fill(c, c.gameObject, c.gameObject.phDepth); }

		internal static void Fill(object target, GameObject owner, int depth)
		{
			foreach (FieldInfo f in Serial.Fields(target.GetType()))
			{
				if (Serial.IsStub(f.DeclaringType.Assembly)) continue;
				Type ft = f.FieldType;
				object v = f.GetValue(target);
				if (ft == typeof(string)) { if (v == null) f.SetValue(target, ""); }
				else if (ft.IsArray && ft.GetArrayRank() == 1)
				{
					Array a = (Array)v ?? Array.CreateInstance(ft.GetElementType(), 0);
					for (int i = 0; i < a.Length; i++)
						if (Missing(a.GetValue(i))) a.SetValue(Make(ft.GetElementType(), owner, f.Name + i, depth), i);
					f.SetValue(target, a);
				}
				else if (Serial.IsList(ft))
				{
					IList l = (IList)v ?? (IList)Activator.CreateInstance(ft);
					for (int i = 0; i < l.Count; i++)
						if (Missing(l[i])) l[i] = Make(ft.GetGenericArguments()[0], owner, f.Name + i, depth);
					f.SetValue(target, l);
				}
				else if (Missing(v)) { object m = Make(ft, owner, f.Name, depth); if (m != null) f.SetValue(target, m); }
				else if (Serial.IsPlainClass(ft) && depth < MaxDepth) Fill(v, owner, depth + 1);
			}
		}

		static bool Missing(object v) { return v == null || (v is Object && !(Object)v); }

		static object Make(Type t, GameObject owner, string name, int depth)
		{
			if (typeof(Component).IsAssignableFrom(t) && t != typeof(Transform))
				for (Transform a = owner.transform; a != null; a = a.mParent)
				{
					Component c = a.go.Own(t);
					if (c != null) return c;
				}
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				if (depth >= MaxDepth || (t = Concrete(t)) == null) return null;
				GameObject g = new GameObject(name, false);
				g.placeholder = true;
				g.phDepth = depth + 1;
				g.mActive = false;
				g.transform.mParent = owner.transform;
				owner.transform.children.Add(g.transform);
				Object r = t == typeof(GameObject) ? g : t == typeof(Transform) ? g.transform : (Object)EngineLoop.AddComponent(g, t, true);
				g.SetActive(true);
				return r;
			}
			if (typeof(Object).IsAssignableFrom(t)) return Asset(t, name);
			if (!Serial.IsPlainClass(t) || depth >= MaxDepth) return null;
			object o = Serial.New(t);
			Fill(o, owner, depth + 1);
			return o;
		}
	}
}
