/*
 * Draws the minimap as a single textured quad and feeds the shader a window over the terrain.
 * SetRange fixes the window size, UpdatePosition centres the window on the player, and OnUpdate
 * pushes both into the draw call material's _Prop vector each frame.
 */
using UnityEngine;


public class MinimapTexture : UITexture
{
	private const int ImageDimension = 1024;
	private float mTerrainDimension;

	private Renderer mRenderer;
	private Material mMaterial;

	private Vector4 mProportion = new Vector4(1.0f, 1.0f, 0.0f, 0.0f);

	
	public void SetRange(float range, float terrainDim)
	{
		mTerrainDimension = terrainDim;
		// Window size as a fraction of the terrain: range 250 on a 1000 terrain gives 0.5. Call
		// this before UpdatePosition, which divides by mTerrainDimension.
		mProportion.x = mProportion.y = 2.0f * range / terrainDim;
	}		

	public void UpdatePosition(Vector3 playerPos)
	{
		// Offset that puts the player at the window centre: x 500 gives 0.5 - 0.25 = 0.25.
		mProportion.z = playerPos.x / mTerrainDimension - mProportion.x * 0.5f;
		mProportion.w = playerPos.z / mTerrainDimension - mProportion.y * 0.5f;
	}		
	
	protected override void OnUpdate()
	{			
		base.OnUpdate();
		
		if (drawCall != null)
		{
			mRenderer = drawCall.GetComponent<Renderer>();
			
			if(mRenderer != null)
			{
				mMaterial = mRenderer.sharedMaterials[0];
			}
				
			if(mMaterial != null)
			{
				mMaterial.SetVector("_Prop", mProportion);
			}
		}
	}

	public override void OnFill (BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols, BetterList<Vector3> normals)
	{					
		Color c = color;
		c.a = finalAlpha;
		Color32 col = c;
		
		Vector4 v = drawingDimensions;
		Vector4 u = new Vector4(uvRect.xMin, uvRect.yMin, uvRect.xMax, uvRect.yMax);
		
		verts.Add(new Vector3(v.x, v.y));
		verts.Add(new Vector3(v.x, v.w));
		verts.Add(new Vector3(v.z, v.w));
		verts.Add(new Vector3(v.z, v.y));
		
		uvs.Add(new Vector2(u.x, u.y));
		uvs.Add(new Vector2(u.x, u.w));
		uvs.Add(new Vector2(u.z, u.w));
		uvs.Add(new Vector2(u.z, u.y));
		
		cols.Add(col);
		cols.Add(col);
		cols.Add(col);
		cols.Add(col);
	}
}
