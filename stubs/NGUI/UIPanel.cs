// Stand-in for NGUI's UIPanel and UIRoot: clipping state, alpha, root list and broadcasts.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
	public static List<UIPanel> list = new List<UIPanel>();

	[SerializeField] float mAlpha = 1f;
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	[SerializeField] int mDepth = 0;

	public override float alpha
	{
		get { return mAlpha; }
		set { float val = Mathf.Clamp01(value); if (mAlpha != val) { mAlpha = val; Invalidate(true); } }
	}

	public override float CalculateFinalAlpha()
	{
		UIRect pt = parent;
		finalAlpha = (pt != null) ? pt.CalculateFinalAlpha() * mAlpha : mAlpha;
		return finalAlpha;
	}

	public int depth { get { return mDepth; } set { mDepth = value; } }
	public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
	public Vector2 clipSoftness { get { return mClipSoftness; } set { mClipSoftness = value; } }

	public Vector4 finalClipRegion
	{
		get
		{
			if (mClipping != UIDrawCall.Clipping.None) return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
			// Without clipping, this stub uses raw screen pixels, unlike NGUI, which scales the
			// screen size by the UIRoot pixel size adjustment.
			return new Vector4(0f, 0f, Screen.width, Screen.height);
		}
	}

	public float width { get { return finalClipRegion.z; } }
	public float height { get { return finalClipRegion.w; } }

	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		Vector4 cr = finalClipRegion;
		Vector2 soft = mClipping == UIDrawCall.Clipping.SoftClip ? mClipSoftness : Vector2.zero;
		Vector2 minArea = new Vector2(cr.x - cr.z * 0.5f + soft.x, cr.y - cr.w * 0.5f + soft.y);
		Vector2 maxArea = new Vector2(cr.x + cr.z * 0.5f - soft.x, cr.y + cr.w * 0.5f - soft.y);
		return NGUIMath.ConstrainRect(min, max, minArea, maxArea);
	}

	protected override void OnEnable() { if (!list.Contains(this)) list.Add(this); base.OnEnable(); }
	protected override void OnDisable() { list.Remove(this); base.OnDisable(); }
	protected override void OnUpdate() { }
}

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	protected void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	protected void OnDisable() { list.Remove(this); }

	public static void Broadcast(string funcName)
	{
		foreach (UIRoot root in list.ToArray()) if (root != null) root.BroadcastMessage(funcName, SendMessageOptions.DontRequireReceiver);
	}

	public static void Broadcast(string funcName, object param)
	{
		foreach (UIRoot root in list.ToArray()) if (root != null) root.BroadcastMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
	}
}
