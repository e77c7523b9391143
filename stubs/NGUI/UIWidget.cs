// Stand-in for NGUI's UIRect and UIWidget: state only, geometry filled into lists, nothing drawn.
using System;
using UnityEngine;

/// <summary>
/// Keeps NGUI-style widget state (color, pivot, size, depth, material, panel link). Once the widget
/// has started, LateUpdate clears the UIGeometry lists and has OnFill refill them whenever mChanged
/// is set. No mesh or draw call is ever built from them.
/// </summary>
[PlaceholderAs(typeof(UIWidget))]
public abstract class UIRect : MonoBehaviour
{
	protected GameObject mGo;
	protected Transform mTrans;
	protected bool mChanged = true;
	protected bool mStarted = false;
	[NonSerialized] public float finalAlpha = 1f;

	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }
	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
	public UIRect parent { get { return NGUITools.FindInParents<UIRect>(cachedTransform.parent); } }
	public UIRoot root { get { return NGUITools.FindInParents<UIRoot>(cachedTransform); } }

	public abstract float alpha { get; set; }
	public abstract float CalculateFinalAlpha();

	public void Invalidate(bool includeChildren)
	{
		mChanged = true;
		CalculateFinalAlpha();
		if (includeChildren) foreach (UIWidget w in GetComponentsInChildren<UIWidget>()) if (w != this) w.Invalidate(false);
	}

	protected virtual void Awake() { mGo = gameObject; mTrans = transform; }
	protected virtual void OnEnable() { if (mStarted) OnInit(); }
	protected virtual void OnDisable() { }
	protected void Start() { mStarted = true; OnInit(); }
	public void Update() { if (mStarted) OnUpdate(); }

	protected virtual void OnInit() { mChanged = true; }
	protected abstract void OnUpdate();
}

/// <summary>
/// This class is empty beyond the Clipping enum, whereas NGUI's UIDrawCall builds and renders the
/// batched mesh for a panel.
/// </summary>
public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None = 0, SoftClip = 3, ConstrainButDontClip = 4 }
}

public class UIGeometry
{
	public BetterList<Vector3> verts = new BetterList<Vector3>();
	public BetterList<Vector2> uvs = new BetterList<Vector2>();
	public BetterList<Color32> cols = new BetterList<Color32>();
	public BetterList<Vector3> normals = new BetterList<Vector3>();
	public void Clear() { verts.Clear(); uvs.Clear(); cols.Clear(); normals.Clear(); }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
	public delegate void OnPostFillCallback(UIWidget widget, int bufferOffset, BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols);

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;
	[SerializeField] protected Material mMat;

	[NonSerialized] public UIPanel panel;
	[NonSerialized] public UIDrawCall drawCall;
	[NonSerialized] public UIGeometry geometry = new UIGeometry();
	/// <summary>
	/// Nothing in this stub invokes onPostFill, while NGUI calls it after a widget's geometry has
	/// been written.
	/// </summary>
	public OnPostFillCallback onPostFill;

	public Color color
	{
		get { return mColor; }
		set { if (mColor != value) { mColor = value; Invalidate(true); } }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { if (mColor.a != value) { mColor.a = value; Invalidate(true); } }
	}

	public override float CalculateFinalAlpha()
	{
		UIRect pt = parent;
		finalAlpha = (pt != null) ? pt.CalculateFinalAlpha() * mColor.a : mColor.a;
		return finalAlpha;
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value) return;
			Vector2 before = pivotOffset;
			mPivot = value;
			Vector2 after = pivotOffset;
			Transform t = cachedTransform;
			Vector3 d = new Vector3((after.x - before.x) * mWidth, (after.y - before.y) * mHeight);
			t.localPosition += t.localRotation * Vector3.Scale(d, t.localScale);
			mChanged = true;
		}
	}

	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

	public int width { get { return mWidth; } set { value = Mathf.Max(value, 2); if (mWidth != value) { mWidth = value; mChanged = true; } } }
	public int height { get { return mHeight; } set { value = Mathf.Max(value, 2); if (mHeight != value) { mHeight = value; mChanged = true; } } }

	public int depth
	{
		get { return mDepth; }
		set { if (mDepth != value) { mDepth = value; mChanged = true; } }
	}

	public virtual Vector4 drawingDimensions
	{
		get
		{
			Vector2 offset = pivotOffset;
			float x0 = -offset.x * mWidth, y0 = -offset.y * mHeight;
			return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
		}
	}

	public Vector3[] worldCorners
	{
		get
		{
			Vector4 v = drawingDimensions;
			Transform t = cachedTransform;
			return new Vector3[] { t.TransformPoint(new Vector3(v.x, v.y)), t.TransformPoint(new Vector3(v.x, v.w)), t.TransformPoint(new Vector3(v.z, v.w)), t.TransformPoint(new Vector3(v.z, v.y)) };
		}
	}

	public virtual Material material
	{
		get { return mMat; }
		set { if (mMat != value) { RemoveFromPanel(); mMat = value; MarkAsChanged(); } }
	}

	public virtual Texture mainTexture
	{
		get { Material mat = material; return mat != null ? mat.mainTexture : null; }
		set { throw new NotImplementedException(GetType() + " has no mainTexture setter"); }
	}

	protected virtual bool useTransform { get { return false; } }

	public virtual void MarkAsChanged() { mChanged = true; }

	public UIPanel CreatePanel()
	{
		if (mStarted && panel == null && enabled && NGUITools.GetActive(gameObject))
		{
			panel = NGUITools.FindInParents<UIPanel>(cachedTransform);
			if (panel == null)
			{
				Transform t = cachedTransform;
				while (t.parent != null) t = t.parent;
				panel = t.gameObject.AddComponent<UIPanel>();
			}
			mChanged = true;
		}
		return panel;
	}

	public void RemoveFromPanel()
	{
		// Only the references are cleared here; NGUI's RemoveFromPanel also takes the widget out
		// of the panel's widget list.
		if (panel != null) { panel = null; drawCall = null; }
		mChanged = true;
	}

	public virtual void MakePixelPerfect()
	{
		Transform t = cachedTransform;
		Vector3 pos = t.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		t.localPosition = pos;
		Vector3 ls = t.localScale;
		t.localScale = new Vector3(Mathf.Sign(ls.x), Mathf.Sign(ls.y), 1f);
	}

	protected override void OnInit()
	{
		base.OnInit();
		RemoveFromPanel();
		CreatePanel();
	}

	protected override void OnDisable()
	{
		RemoveFromPanel();
		base.OnDisable();
	}

	protected override void OnUpdate()
	{
		if (panel == null) CreatePanel();
	}

	protected void LateUpdate() { if (mStarted) UpdateGeometry(); }

	public bool UpdateGeometry()
	{
		if (!mChanged) return false;
		mChanged = false;
		geometry.Clear();
		CalculateFinalAlpha();
		if (enabled && finalAlpha > 0.001f && (material != null || mainTexture != null))
			OnFill(geometry.verts, geometry.uvs, geometry.cols, geometry.normals);
		return true;
	}

	public virtual void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols, BetterList<Vector3> normals) { }
}
