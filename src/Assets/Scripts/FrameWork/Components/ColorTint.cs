/*
 * Multiplies a tint into the colors of the UIWidgets under this object. The first Set caches each
 * widget's original color, and each label's effect color, so every later tint is applied to those
 * originals instead of compounding; widgets added or recolored after that are not picked up. Child
 * widgets keep their original alpha, while this object's own widget also takes the tint's alpha.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Set color to all UI parameters of children GoObject.
/// </summary>
public class ColorTint : MonoBehaviour
{
	public Color value
	{
		get
		{
			return mTint;
		}
		set
		{
			mTint = value;
			Set();
		}
	}
	
	/// <summary>
	/// Notification sent by ActiveAnimation when the tweening is finished.
	/// </summary>
	public void Reset()
	{
		Set();
	}
	
	void OnEnable() { Set(); }
	
	/// <summary>
	/// Make all inactive game objects update their colors based on the current tint.
	/// </summary>
	void Set()
	{
		if (null == mCache)
		{
			Cache();
		}
		
		foreach(CachedChild child in mCache)
		{
			// Example: (1, 0.5, 0, 1) under the gray tint (0.3, 0.3, 0.3, 0.5) becomes (0.3, 0.15,
			// 0, 1).
			Color color = child.mColor * mTint;
			color.a = child.mColor.a;
			child.mWidget.color = color;

			UILabel label = child.mWidget as UILabel;

			if (null != label)
			{
				Color effect = child.mEffectColor * mTint;
				effect.a = child.mEffectColor.a;
				label.effectColor = effect;
			}
		}
		
		if (mWidget)
		{
			mWidget.color = mColor * mTint;
		}
	}
	
	void Cache()
	{
		mCache = new List<CachedChild>();

		List<UIWidget> widgets = new List<UIWidget>();
		GameUtility.CollectComponents<UIWidget>(transform, widgets);

		mWidget = GetComponent<UIWidget>();
		
		if (mWidget)
		{
			mColor = mWidget.color;
		}
		
		foreach(UIWidget widget in  widgets)
		{
			CachedChild child = new CachedChild();
			child.mWidget = widget;
			child.mColor = widget.color;

			UILabel label = child.mWidget as UILabel;

			if (null != label)
			{
				child.mEffectColor = label.effectColor;
			}

			mCache.Add(child);
		}
	}

	public static void Set(GameObject go, Color col)
	{
		// Adds the component when absent, so a tint can be set on any object.
		ColorTint tint = NGUITools.AddMissingComponent<ColorTint>(go);
		tint.value = col;
	}

	public static void SetGray(GameObject go, bool gray)
	{
		Set(go, gray ? new Color(0.3f, 0.3f, 0.3f, 0.5f) : Color.white);
	}
	
	public static void SetGray(GameObject go, Color gray)
	{
		Set(go, gray);
	}
	
	class CachedChild
	{
		public UIWidget mWidget;
		public Color mColor;
		public Color mEffectColor;
	};
	
	List<CachedChild> mCache;
	UIWidget mWidget;
	Color mColor;
	
	/// <summary>
	/// Serialized so a tint set in the editor is kept and reapplied on OnEnable.
	/// </summary>
	[SerializeField][HideInInspector]
	Color mTint = Color.white;
}
