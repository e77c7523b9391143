/*
 * Draws a radar chart as a custom NGUI widget: each sample becomes a wedge from the centre to two
 * neighbouring points, whose distance from the centre follows value divided by threshold. The
 * property setters mark the widget changed, and NGUI then calls OnFill, which runs FillVert to
 * rebuild vertices, UVs and colours. In Adaptive mode the chart is drawn at radius 10, then scaled
 * and recentred to fit the widget's width and height. In Radius mode it is drawn at mRadius around
 * the local origin.
 */
using UnityEngine;
using System;

public class TankRadarGraph : UIWidget
{
    public enum FillType
    {
        Adaptive,	// auto : the texture of the radar graph will change due to the feature of the tank
        Radius, // fixed
    }

    [SerializeField]
    private FillType mFillType;

    [SerializeField]
    private Material mMaterial;

    // radius of the graph, reset to the default when adaptive
    [SerializeField]
	private float mRadius = 10f;

    // total 5 sample
    [HideInInspector]
    [SerializeField] 
    private float[] mValues = new float[5];
    [SerializeField]
    public float[] mThresholds = new float[5];

    [Range(0f, 1f)]
    [SerializeField]
    public float mMinimum = 0.01f;

    // Type
    public FillType Type
    {
        get
        {
            return mFillType;
        }
        set
        {
            if (value != mFillType)
            {
                mFillType = value;
                MarkAsChanged();
            }
        }
    }

    public float Radius
    {
        get
        {
            return mRadius;
        }
        set
        {
            if (value != mRadius)
            {
                mRadius = value;
                MarkAsChanged();
            }
        }
    }

    // Material used by the widget
    override public Material material
    {
        get
        {
            return mMaterial;
        }
        set
        {
            mMaterial = value;
            MarkAsChanged();
        }
    }

    public float[] Values
    {
        get
        {
            return mValues;
        }
        set
        {
            // Compares references only, so editing the current array in place needs a separate
            // MarkAsChanged call before the chart redraws.
            if (value != mValues)
            {
                mValues = value;
                MarkAsChanged();
            }
        }
    }

    public float[] Thresholds
    {
        get
        {
            return mThresholds;
        }
        set
        {
            if (value != mThresholds)
            {
                mThresholds = value;
                MarkAsChanged();
            }
        }
    }

    public float Minimum
    {
        get
        {
            return mMinimum;
        }
        set
        {
            if (value != mMinimum)
            {
                mMinimum = value;
                MarkAsChanged();
            }
        }
    }

    void FillVert(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
    {
        verts.Clear();
        uvs.Clear();
        cols.Clear();

        // Adaptive mode always starts from radius 10 because the previous fill multiplied mRadius
        // by its fit factor.
        if (mFillType == FillType.Adaptive)
            mRadius = 10f;

        // verts
        int n = mThresholds.Length;

        // normalize the size of values
        if (mValues.Length < mThresholds.Length)
        {						
			// Pads missing values with zero so every threshold has a sample; the padded copy
			// replaces mValues.
			float[] values = new float[mThresholds.Length];

			Array.Copy(mValues,values,mValues.Length);

			mValues = values;
        }

        float deltaAngle = 360 / n;

        for (int i = 0; i < n; ++i)
        {
            // The ratio is clamped to 0.05..1: value 4 over threshold 10 gives 0.4, so with radius
            // 10 the point sits at distance 4, and a value of 0 still gets 0.05. The next line
            // keeps the distance at no less than mMinimum times the radius.
            float scale = Mathf.Clamp(mValues[i] / mThresholds[i], 0.05f, 1);
            float r = Mathf.Clamp(mRadius * scale, mMinimum * mRadius, mRadius);

            // Points start straight up and step clockwise about Z; with five thresholds the step
            // is 72 degrees.
            Quaternion q = Quaternion.AngleAxis(-i * deltaAngle, new Vector3(0, 0, 1));
            Vector3 v1 = q * (new Vector3(0, r, 0));
            
            int j = i + 1;

            if (j >= n)
                j = 0;

            float scale2 = Mathf.Clamp(mValues[j] / mThresholds[j], 0.05f, 1);
            r = Mathf.Clamp(mRadius * scale2, mMinimum * mRadius, mRadius);

            q = Quaternion.AngleAxis(-j * deltaAngle, new Vector3(0, 0, 1));
            
            Vector3 v2 = q * (new Vector3(0, r, 0));

            // Each wedge is a four-vertex quad whose last two corners repeat v2, so it forms a
            // triangle. Its UVs carry the two ratios, and its fourth colour is transparent white.
            verts.Add(Vector3.zero);
            verts.Add(v1);
            verts.Add(v2);
            verts.Add(v2);


            // uv for shader
            uvs.Add(new Vector2(0f, 0f));
            uvs.Add(new Vector2(1f, scale));
            uvs.Add(new Vector2(0f, scale2));
            uvs.Add(new Vector2(0f, scale2));

            // color
            cols.Add(color);
            cols.Add(color);
            cols.Add(color);
            cols.Add(new Color(1f, 1f, 1f, 0.0f));
        }

        float minX = 0, maxX = 0;
        float maxY = 0, minY = 0;

        foreach (var v in verts)
        {
            if (v.x < minX)
            {
                minX = v.x;
            }
            else if (v.x > maxX)
            {
                maxX = v.x;
            }
            if (v.y > maxY)
            {
                maxY = v.y;
            }
            else if (v.y < minY)
            {
                minY = v.y;
            }
        }

        float xlen = maxX - minX;
        float ylen = maxY - minY;

        float scalex = 1;

        Vector3 v0 = Vector2.zero;

        if (mFillType == FillType.Adaptive)
        {
            // Picks the limiting side: if the chart's width-to-height ratio exceeds the widget's,
            // width sets the scale, otherwise height does.
            if (xlen * height > width * ylen)
            {
                scalex = width / xlen;
            }
            else
            {
                scalex = height / ylen;
            }

            mRadius *= scalex;

            // v0 is the centre of the bounding box; it is subtracted before scaling so the chart
            // is centred on the widget.
            v0 = new Vector3(maxX - 0.5f * xlen, maxY - 0.5f * ylen, 0);
        }

        var vv = verts.buffer;

        for (int i = 0; i < vv.Length; ++i)
        {
            vv[i] = (vv[i] - v0) * scalex;
        }
    }

    public void SetValue(float[] in_values, float[] in_threholds)
    {

        mValues = in_values;
        mThresholds = in_threholds;

        MarkAsChanged();
    }

    // Fill the geometry
    override public void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols, BetterList<Vector3> normals)
    {
        FillVert(verts, uvs, cols);

        if (onPostFill != null) onPostFill(this, verts.size, verts, uvs, cols);
    }
}
