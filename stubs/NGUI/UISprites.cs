// Stand-in for NGUI's sprite, texture and label widgets, atlases and fonts.
using System.Collections.Generic;
using UnityEngine;

public class UISpriteData
{
	public string name = "Sprite";
	public int x, y, width, height;
	public int paddingLeft, paddingRight, paddingTop, paddingBottom;
}

public class UIAtlas : MonoBehaviour
{
	[SerializeField] Material material;
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
	[SerializeField] UIAtlas mReplacement;

	public Material spriteMaterial
	{
		get { return mReplacement != null ? mReplacement.spriteMaterial : material; }
		set { if (mReplacement != null) mReplacement.spriteMaterial = value; else material = value; }
	}

	public List<UISpriteData> spriteList
	{
		get { return mReplacement != null ? mReplacement.spriteList : mSprites; }
		set { if (mReplacement != null) mReplacement.spriteList = value; else mSprites = value; }
	}

	public UIAtlas replacement { get { return mReplacement; } set { mReplacement = value == this ? null : value; } }

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (UISpriteData s in spriteList) if (s != null && s.name == name) return s;
		return null;
	}
}

public class UIFont : MonoBehaviour
{
	[SerializeField] Material mMat;
	[SerializeField] UIFont mReplacement;

	public UIFont replacement
	{
		get { return mReplacement; }
		set
		{
			UIFont rep = value == this ? null : value;
			if (rep != null && rep.replacement == this) rep.replacement = null;
			mReplacement = rep;
		}
	}

	/// <summary>
	/// The setter always sets this font's own material, even when a replacement exists, unlike
	/// NGUI, which passes the material on to the replacement.
	/// </summary>
	public Material material { get { return mReplacement != null ? mReplacement.material : mMat; } set { mMat = value; } }
}

[PlaceholderAs(typeof(UISprite))]
public abstract class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled, Advanced }

	[SerializeField] protected Type mType = Type.Simple;
	[SerializeField] protected float mFillAmount = 1f;

	public virtual Type type { get { return mType; } set { if (mType != value) { mType = value; MarkAsChanged(); } } }

	public float fillAmount
	{
		get { return mFillAmount; }
		set { float val = Mathf.Clamp01(value); if (mFillAmount != val) { mFillAmount = val; MarkAsChanged(); } }
	}

	protected void Fill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols, Rect uv)
	{
		if (mType == Type.Filled && mFillAmount < 0.001f) return;
		int offset = verts.size;
		Vector4 v = drawingDimensions;
		Color c = color;
		c.a = finalAlpha;
		Color32 col = c;
		// Always one quad over the whole drawing rectangle with the given UVs, whatever the type
		// or fill amount, unlike NGUI, which builds sliced, tiled or partly filled geometry for
		// each type.
		verts.Add(new Vector3(v.x, v.y)); verts.Add(new Vector3(v.x, v.w)); verts.Add(new Vector3(v.z, v.w)); verts.Add(new Vector3(v.z, v.y));
		uvs.Add(new Vector2(uv.xMin, uv.yMin)); uvs.Add(new Vector2(uv.xMin, uv.yMax)); uvs.Add(new Vector2(uv.xMax, uv.yMax)); uvs.Add(new Vector2(uv.xMax, uv.yMin));
		for (int i = 0; i < 4; ++i) cols.Add(col);
		if (onPostFill != null) onPostFill(this, offset, verts, uvs, cols);
	}
}

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName = "";

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { if (mAtlas != value) { RemoveFromPanel(); mAtlas = value; MarkAsChanged(); } }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { if (mSpriteName != value) { mSpriteName = value ?? ""; MarkAsChanged(); } }
	}

	public override Material material
	{
		get { return mAtlas != null ? mAtlas.spriteMaterial : null; }
		set { if (mAtlas != null) mAtlas.spriteMaterial = value; }
	}

	public UISpriteData GetAtlasSprite() { return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null; }

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UISpriteData sp = GetAtlasSprite();
		if (sp == null || (mType != Type.Simple && mType != Type.Filled)) return;
		width = sp.width + sp.paddingLeft + sp.paddingRight;
		height = sp.height + sp.paddingTop + sp.paddingBottom;
	}

	public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols, BetterList<Vector3> normals)
	{
		Texture tex = mainTexture;
		UISpriteData sp = GetAtlasSprite();
		if (tex != null && sp != null) Fill(verts, uvs, cols, NGUIMath.ConvertToTexCoords(new Rect(sp.x, sp.y, sp.width, sp.height), tex.width, tex.height));
	}
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);
	[SerializeField] Texture mTexture;
	[SerializeField] Shader mShader;
	[SerializeField] Vector4 mBorder = Vector4.zero;

	public override Texture mainTexture
	{
		get { if (mTexture != null) return mTexture; return mMat != null ? mMat.mainTexture : null; }
		set { if (mTexture != value) { RemoveFromPanel(); mTexture = value; MarkAsChanged(); } }
	}

	public override Material material
	{
		get { return mMat; }
		set { if (mMat != value) { RemoveFromPanel(); mShader = null; mMat = value; MarkAsChanged(); } }
	}

	public Shader shader
	{
		get { if (mMat != null) return mMat.shader; return mShader; }
		set { if (mShader != value) { RemoveFromPanel(); mShader = value; if (mMat == null) MarkAsChanged(); } }
	}

	public Rect uvRect { get { return mRect; } set { if (!mRect.Equals(value)) { mRect = value; MarkAsChanged(); } } }
	public Vector4 border { get { return mBorder; } set { if (!mBorder.Equals(value)) { mBorder = value; MarkAsChanged(); } } }

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Texture tex = mainTexture;
		if (tex == null || (mType != Type.Simple && mType != Type.Filled)) return;
		width = Mathf.RoundToInt(tex.width * mRect.width);
		height = Mathf.RoundToInt(tex.height * mRect.height);
	}

	protected override void OnUpdate() { base.OnUpdate(); }

	public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols, BetterList<Vector3> normals)
	{
		if (mainTexture != null) Fill(verts, uvs, cols, mRect);
	}
}

public class UILabel : UIWidget
{
	[SerializeField] UIFont mFont;
	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Color mEffectColor = Color.black;

	public string text { get { return mText; } set { if (mText != value) { mText = value ?? ""; MarkAsChanged(); } } }
	public int fontSize { get { return mFontSize; } set { value = Mathf.Clamp(value, 0, 256); if (mFontSize != value) { mFontSize = value; MarkAsChanged(); } } }
	public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; MarkAsChanged(); } }

	public override Material material
	{
		get { if (mMat != null) return mMat; return mFont != null ? mFont.material : null; }
		set { base.material = value; }
	}

	// Size the text would print at: half the font size per visible character, one font size per line.
	public void AssumeNaturalSize()
	{
		// Only an estimate from character counts, unlike NGUI, which measures the printed text
		// with the font.
		string[] lines = (NGUIText.StripSymbols(mText) ?? "").Split('\n');
		int longest = 0;
		foreach (string l in lines) longest = Mathf.Max(longest, l.Length);
		width = Mathf.RoundToInt(longest * mFontSize * 0.5f);
		height = lines.Length * mFontSize;
		MarkAsChanged();
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		AssumeNaturalSize();
	}
}
