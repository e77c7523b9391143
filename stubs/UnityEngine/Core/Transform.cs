// Stand-in for UnityEngine.Transform: hierarchy and parent-composed position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform mParent;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
		public Vector3 position
		{
			get { return mParent == null ? lp : mParent.TransformPoint(lp); }
			set { lp = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return mParent == null ? lr : mParent.rotation * lr; }
			set { lr = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// This is the componentwise product of the local scales, ignoring rotation; Unity derives
		/// lossyScale from the world matrix, so results differ under rotated parents with
		/// non-uniform scale.
		/// </summary>
		public Vector3 lossyScale { get { return mParent == null ? ls : Mul(mParent.lossyScale, ls); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Matrix4x4 localToWorldMatrix
		{
			get { Matrix4x4 m = Matrix4x4.TRS(lp, lr, ls); return mParent == null ? m : mParent.localToWorldMatrix * m; }
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		internal static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
		internal static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z)); }

		public Vector3 TransformPoint(Vector3 p) { Vector3 q = lp + lr * Mul(ls, p); return mParent == null ? q : mParent.TransformPoint(q); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = mParent == null ? p : mParent.InverseTransformPoint(p);
			return Div(Quaternion.Inverse(lr) * (q - lp), ls);
		}
		public Vector3 TransformVector(Vector3 v) { Vector3 q = lr * Mul(ls, v); return mParent == null ? q : mParent.TransformVector(q); }
		public Vector3 InverseTransformVector(Vector3 v)
		{
			Vector3 q = mParent == null ? v : mParent.InverseTransformVector(v);
			return Div(Quaternion.Inverse(lr) * q, ls);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		public Transform parent { get { return mParent; } set { SetParent(value); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == mParent) return;
			if (p != null && p.IsChildOf(this)) { Debug.LogError("SetParent: '" + name + "' cannot be parented under its own child"); return; }
			GameObject g = go;
			bool was = g.activeInHierarchy;
			Vector3 wp = position, wsc = lossyScale;
			Quaternion wr = rotation;
			SceneManagement.SceneData sc = g.Root.mScene;
			if (mParent != null) mParent.children.Remove(this); else { EngineLoop.roots.Remove(g); EngineLoop.assets.Remove(g); }
			g.isAsset = false;
			mParent = p;
			if (p != null) p.children.Add(this);
			else { g.mScene = sc ?? SceneManagement.SceneManager.current; EngineLoop.roots.Add(g); }
			if (worldPositionStays) { position = wp; rotation = wr; ls = p == null ? wsc : Div(wsc, p.lossyScale); }
			if (g.destroyed || g.dying || was == g.activeInHierarchy) return;
			if (was) EngineLoop.Deactivate(g); else EngineLoop.Activate(g);
		}

		public Transform root { get { Transform t = this; while (t.mParent != null) t = t.mParent; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.mParent) if (t == p) return true; return false; }
		public Transform FindChild(string n) { return Find(n); }
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform hit = null;
				foreach (Transform c in t.children) if (c.go.name == part) { hit = c; break; }
				if ((t = hit) == null) return null;
			}
			return t;
		}
		public int GetSiblingIndex() { return mParent != null ? mParent.children.IndexOf(this) : EngineLoop.roots.IndexOf(go); }
		public void SetSiblingIndex(int index)
		{
			// Root objects keep their order here, while Unity can reorder root objects within
			// their scene.
			if (mParent == null) return;
			mParent.children.Remove(this);
			mParent.children.Insert(Mathf.Clamp(index, 0, mParent.children.Count), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		public void DetachChildren() { foreach (Transform c in children.ToArray()) c.SetParent(null); }
	}
}
