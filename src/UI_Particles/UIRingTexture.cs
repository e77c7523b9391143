/*
 * Draws a ring or arc outline as a row of quads, one quad for each step of up to mMinAngle degrees
 * around the widget's centre. The arc covers mFillAmount of a full turn. Every vertex uses the
 * same tint and samples one middle column of the texture.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu( "NGUI/UI/NGUI Ring Texture" )]
public class UIRingTexture : UITexture {

	[SerializeField]
	[HideInInspector]
	private float mMaxPropertion = 0.05f;

	[SerializeField]
	[HideInInspector]
	private float mStrokeWidth = 12f;

	[SerializeField]
	[HideInInspector]
	private float mMinAngle = 20f;

    protected override void OnUpdate() {
        // Marks the widget changed every update so the ring is rebuilt each frame.
        MarkAsChanged();
        base.OnUpdate();
    }

    public override void OnFill( BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols, BetterList<UnityEngine.Vector3> normals ) {

        Color c = color;
        c.a = this.finalAlpha;
        Color32 col = c;
        // A fill of 1 with mMinAngle 20 gives 18 quads of 20 degrees each, and a fill of 0.5 gives
        // 9.
        int quadCount = Mathf.CeilToInt( mFillAmount * 360 / mMinAngle );
        float m = mFillAmount / quadCount;
        m *= Mathf.PI * 2;

        float startR = 0;
        float endR = m;

        float radius = this.width / 2f;
        // Both radii are kept at least radius times mMaxPropertion.
        float outR = Mathf.Max( radius + mStrokeWidth * 0.5f, radius * mMaxPropertion );
        float inR = Mathf.Max( radius - mStrokeWidth * 0.5f, radius * mMaxPropertion );

        for ( int i = 0; i < quadCount; ++i ) {
            float sinStart = Mathf.Sin( startR );
            float sinEnd = Mathf.Sin( endR );
            float cosStart = Mathf.Cos( startR );
            float cosEnd = Mathf.Cos( endR );

            // Angles start at +y and move clockwise, since x uses sin and y uses cos.
            verts.Add( new Vector3( sinStart * inR, cosStart * inR ) );
            verts.Add( new Vector3( sinStart * outR, cosStart * outR ) );
            verts.Add( new Vector3( sinEnd * outR, cosEnd * outR ) );
            verts.Add( new Vector3( sinEnd * inR, cosEnd * inR ) );

            // U stays at 0.5, with v = 0 on the inner edge and 1 on the outer edge.
            uvs.Add( new Vector2( 0.5f, 0 ) );
            uvs.Add( new Vector2( 0.5f, 1 ) );
            uvs.Add( new Vector2( 0.5f, 1 ) );
            uvs.Add( new Vector2( 0.5f, 0 ) );

            cols.Add( col );
            cols.Add( col );
            cols.Add( col );
            cols.Add( col );

            startR += m;
            endR += m;
        }
    }
}
