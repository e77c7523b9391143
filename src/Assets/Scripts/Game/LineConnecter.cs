/*
 * Builds and updates a dynamic mesh that draws a band from the mFrom transform to an end point.
 * The band is either straight, optionally eased toward its target each LateUpdate, or a 16-segment
 * ballistic arc that can stop at the first collider it hits. Create or CreateParabola builds the
 * object, parents it under a root and fixes the style; each SetEndPoint overload acts only for its
 * own style. Points are computed in world space and converted into mPose's local space. Vertex, UV
 * and index arrays are allocated on the first build, so SetRotateTexcoords must be called before
 * that.
 */
using UnityEngine;

public class LineConnecter : MonoBehaviour
{
	private const int parabolaSegments = 16;

  public enum Style
  {
		StraightLine,
		Parabola
  };

	private Transform mPose;
	private Transform mFrom;
	private Material[] mMaterials;
	private float mSize;
	private Vector3 mCurEndPoint;
	private Vector3 mDestination;
	private Mesh mMesh;
	private Vector3[] mVerts;
	private Vector2[] mTexcoords;
	private int[] mIndices;
	private GameObject mEndPointGO;
	private Transform mEndPointPose;
	/// <summary>
	/// Once set, LateUpdate rebuilds the straight mesh every frame until a later non-tween
	/// SetEndPoint clears it.
	/// </summary>
	private bool mTween;
	private Style mStyle;
	private Vector3 mParabolaEndPoint = Vector3.zero;
	private Vector3 mParabolaEndNormal = Vector3.up;
	private bool mAccountForCollision;
	private bool mRotateTexcoords;

	public Vector3 parabolaEndPoint { get { return mParabolaEndPoint; } }

	void Start()
	{
	}

	void LateUpdate()
	{
		if (mTween)
		{
			// Exponential easing: at 60 fps each frame closes about 10% of the remaining gap, so
			// the end point approaches the destination without ever landing on it exactly.
			mCurEndPoint = Vector3.Lerp(mCurEndPoint, mDestination, Time.deltaTime * 6f);
			BuildMesh(mCurEndPoint);
		}
	}

	void BuildMesh(Vector3 dest)
	{
		if (mVerts == null)
		{
			// Two quads with 8 vertices and 12 indices, initialised once; the UV layout chosen
			// here is kept for the rest of the component's life.
			mVerts = new Vector3[8];
			mTexcoords = new Vector2[8];
			mIndices = new int[12];
			if (!mRotateTexcoords)
			{
				mTexcoords[0] = new Vector2(0f, 0f);
				mTexcoords[1] = new Vector2(1f, 0f);
				mTexcoords[2] = new Vector2(1f, 1f);
				mTexcoords[3] = new Vector2(0f, 1f);
				mTexcoords[4] = new Vector2(0f, 0f);
				mTexcoords[5] = new Vector2(1f, 0f);
				mTexcoords[6] = new Vector2(1f, 1f);
				mTexcoords[7] = new Vector2(0f, 1f);
			}
			else
			{
				mTexcoords[0] = new Vector2(0f, 0f);
				mTexcoords[1] = new Vector2(0f, 1f);
				mTexcoords[2] = new Vector2(1f, 1f);
				mTexcoords[3] = new Vector2(1f, 0f);
				mTexcoords[4] = new Vector2(0f, 0f);
				mTexcoords[5] = new Vector2(0f, 1f);
				mTexcoords[6] = new Vector2(1f, 1f);
				mTexcoords[7] = new Vector2(1f, 0f);
			}
			mIndices[0] = 0;
			mIndices[1] = 1;
			mIndices[2] = 2;
			mIndices[3] = 0;
			mIndices[4] = 2;
			mIndices[5] = 3;
			mIndices[6] = 4;
			mIndices[7] = 5;
			mIndices[8] = 6;
			mIndices[9] = 4;
			mIndices[10] = 6;
			mIndices[11] = 7;
		}

		Vector3 from = mFrom.position;
		Vector3 to = dest;

		Matrix4x4 m = mPose.worldToLocalMatrix;
		from = m.MultiplyPoint3x4(from);
		to = m.MultiplyPoint3x4(to);

		Vector3 d = (to - from).normalized;
		// s is horizontal and perpendicular to the band, and the quads are offset along s and
		// world-up.
		Vector3 s = Vector3.Cross(Vector3.up, d).normalized;

		// Quad 0 spans the diagonal from -s-up to +s+up, and quad 1 spans the other diagonal, so
		// in cross section the band is an X and shows width from more than one side.
		mVerts[0] = from - mSize * s - mSize * Vector3.up;
		mVerts[1] = from + mSize * s + mSize * Vector3.up;
		mVerts[2] = to + mSize * s + mSize * Vector3.up;
		mVerts[3] = to - mSize * s - mSize * Vector3.up;

		mVerts[4] = from + mSize * s - mSize * Vector3.up;
		mVerts[5] = from - mSize * s + mSize * Vector3.up;
		mVerts[6] = to - mSize * s + mSize * Vector3.up;
		mVerts[7] = to + mSize * s - mSize * Vector3.up;

		if (mMesh == null)
		{
			mMesh = new Mesh();
			mMesh.MarkDynamic();
			mMesh.vertices = mVerts;
			mMesh.uv = mTexcoords;
			// Every submesh uses the same index list, so each material draws the whole geometry
			// once.
			mMesh.subMeshCount = mMaterials.Length;
			for (int i = 0; i < mMaterials.Length; ++i)
			{
				mMesh.SetIndices(mIndices, MeshTopology.Triangles, i);
			}
			GetComponent<MeshFilter>().mesh = mMesh;
			GetComponent<MeshRenderer>().sharedMaterials = mMaterials;
		}
		else
		{
			mMesh.vertices = mVerts;
		}
	}

	void BuildMeshParabola(Vector3 dir, float speed, float gravity, float t0, float t1)
	{
		if (mVerts == null)
		{
			// 16 segments of 4 vertices and 6 indices each; segments share no vertices, so each
			// one is its own flat quad.
			mVerts = new Vector3[64];
			mTexcoords = new Vector2[64];
			mIndices = new int[96];
			for (int i = 0; i < parabolaSegments; ++i)
			{
				if (!mRotateTexcoords)
				{
					mTexcoords[i * 4] = new Vector2(0f, 0f);
					mTexcoords[i * 4 + 1] = new Vector2(1f, 0f);
					mTexcoords[i * 4 + 2] = new Vector2(1f, 1f);
					mTexcoords[i * 4 + 3] = new Vector2(0f, 1f);
				}
				else
				{
					mTexcoords[i * 4] = new Vector2(0f, 0f);
					mTexcoords[i * 4 + 1] = new Vector2(0f, 1f);
					mTexcoords[i * 4 + 2] = new Vector2(1f, 1f);
					mTexcoords[i * 4 + 3] = new Vector2(1f, 0f);
				}
				mIndices[i * 6] = i * 4;
				mIndices[i * 6 + 1] = i * 4 + 1;
				mIndices[i * 6 + 2] = i * 4 + 2;
				mIndices[i * 6 + 3] = i * 4;
				mIndices[i * 6 + 4] = i * 4 + 2;
				mIndices[i * 6 + 5] = i * 4 + 3;
			}
		}

		// Divides by 15 although there are 16 steps, so the arc covers (t1-t0)*16/15 of time.
		// Example: t0=0 and t1=1.5 give dt=0.1 and 1.6 s of flight. t0 enters only through dt, and
		// the arc always starts at mFrom's current position.
		float dt = (t1 - t0) / (parabolaSegments - 1);

		Vector3 from = mFrom.position;
		Vector3 v = dir * speed;
		float t = t0;
		float tn = t + dt;

    bool hitSurface = false;
		for (int i = 0; i < parabolaSegments; ++i)
		{
			Vector3 p0 = from;
			Vector3 p1 = p0;
            // After a hit, p1 stays equal to p0, so the remaining segments collapse to zero-length
            // quads at the hit point and the vertex count stays fixed.
            if (!hitSurface)
            {
                Vector3 dp = v * dt; 
                // Adds ½·g·dt² before updating v.y, so every point lies exactly on the parabola
                // whatever dt is. gravity is signed and should be negative for a downward pull.
                dp.y += 0.5f * gravity * dt * dt;
                p1 += dp;
                v.y += gravity * dt;

                if (mAccountForCollision)
                {
                    Vector3 delta = p1 - p0;
                    float dist = delta.magnitude;
                    delta /= dist;
                    RaycastHit hitInfo;
                    // Casts against every layer except the one named "Self". A hit ends the arc at
                    // the hit point and records the surface normal for the end marker.
                    if (Physics.Raycast(p0, delta, out hitInfo, dist, ~(1 << LayerMask.NameToLayer("Self"))))
                    {
                        hitSurface = true;
                        p1 = hitInfo.point;
                        mParabolaEndNormal = hitInfo.normal;
                    }
                }
            }
            Matrix4x4 m = mPose.worldToLocalMatrix;
            Vector3 lp0 = m.MultiplyPoint3x4(p0);
            Vector3 lp1 = m.MultiplyPoint3x4(p1);

			Vector3 d = (lp1 - lp0).normalized;
			Vector3 side = Vector3.Cross(Vector3.up, d).normalized;

            // Only a sideways offset is applied here, so each arc segment is a single quad without
            // the second, crossed quad that the straight style builds.
            mVerts[i * 4] = lp0 - mSize * side;
            mVerts[i * 4 + 1] = lp0 + mSize * side;
            mVerts[i * 4 + 2] = lp1 + mSize * side;
            mVerts[i * 4 + 3] = lp1 - mSize * side;

            from = p1;
		}

        if (!hitSurface)
        {
            mParabolaEndNormal = Vector3.up;
        }
        // The end point is either the collision point or the end of the last step.
        mParabolaEndPoint = from;

		if (mMesh == null)
		{
			mMesh = new Mesh();
			mMesh.MarkDynamic();
			mMesh.vertices = mVerts;
			mMesh.uv = mTexcoords;
			mMesh.subMeshCount = mMaterials.Length;
			for (int i = 0; i < mMaterials.Length; ++i)
			{
				mMesh.SetIndices(mIndices, MeshTopology.Triangles, i);
			}
			GetComponent<MeshFilter>().mesh = mMesh;
			GetComponent<MeshRenderer>().sharedMaterials = mMaterials;
		}
		else
		{
			mMesh.vertices = mVerts;
		}
	}

	public void ShowEndPoint(GameObject template, Material material)
	{
		mEndPointGO = Instantiate(template) as GameObject;
		MeshRenderer mr = mEndPointGO.GetComponent<MeshRenderer>();
		if (mr)
		{
			mEndPointGO.GetComponent<MeshRenderer>().sharedMaterial = material;
		}
		mEndPointPose = mEndPointGO.transform;
		// Keeps the template's local values under mPose, so mPose must already be set, as Create
		// does.
		mEndPointPose.SetParent(mPose, false);
	}

	public void SetEndPoint(Vector3 pos, bool tween = false)
	{
		if (mStyle == Style.StraightLine)
		{
			mTween = tween;
			mDestination = pos;
			// With tween on, the mesh is not rebuilt here; LateUpdate moves mCurEndPoint toward
			// mDestination instead.
			if (!tween)
			{
				mCurEndPoint = mDestination;
				BuildMesh(mDestination);
				if (mEndPointPose)
				{
					mEndPointPose.localPosition = mPose.worldToLocalMatrix.MultiplyPoint3x4(mDestination);
				}
			}
		}
	}

	public void SetEndPoint(Vector3 dir, float speed, float gravity, float t0, float t1)
	{
		if (mStyle == Style.Parabola)
		{
			BuildMeshParabola(dir, speed, gravity, t0, t1);
			if (mEndPointPose)
			{
                Vector3 pos = mPose.worldToLocalMatrix.MultiplyPoint3x4(mParabolaEndPoint);
                Vector3 normal = mPose.worldToLocalMatrix.MultiplyVector(mParabolaEndNormal);
                // Lifts the marker 0.05 along mPose's local y and turns its up axis to the surface
                // normal, or to up when nothing was hit.
                pos.y += 0.05f;
                mEndPointPose.localPosition = pos;
                mEndPointPose.localRotation = Quaternion.FromToRotation(Vector3.up, normal);
			}
		}
	}

	public void SetTint(Color col)
	{
		// Only the first material is tinted. The change is made on the Material instance passed to
		// Create, so every renderer sharing it changes too.
		mMaterials[0].SetColor("_TintColor", col);
	}

	public void Remove()
	{
		Destroy(gameObject);
		if (mMesh)
		{
			// Destroy on the GameObject does not free a Mesh created in code, so the mesh is
			// destroyed separately.
			Destroy(mMesh);
		}
	}

	public void AccountForCollision()
	{
		mAccountForCollision = true;
	}

	public void AddUvAnimation(Vector2 velocity)
	{
		// Reuses an existing UVAnimation if there is one, so repeated calls only change its
		// velocity.
		UVAnimation uva = NGUITools.AddMissingComponent<UVAnimation>(gameObject);
		uva.velocity = velocity;
	}

	public void SetRotateTexcoords(bool rotate)
	{
		mRotateTexcoords = rotate;
	}

	public static LineConnecter Create(Transform root, Transform from, float width, params Material[] materials)
	{
		GameObject go = new GameObject("_LineConnecter", typeof(LineConnecter), typeof(MeshFilter), typeof(MeshRenderer));
		go.layer = LayerMask.NameToLayer("WorldOverlay");
		LineConnecter lc = go.GetComponent<LineConnecter>();
		lc.mPose = lc.transform;
		lc.mPose.SetParent(root, false);
		// Each quad's corner offset is mSize·(s+up), whose length is mSize·√2 ≈ width/2, so each
		// diagonal quad is width wide. Example: width 2 gives mSize ≈ 0.707 and corners 1 unit
		// from the centre line.
		lc.mSize = width * 0.707f * 0.5f;
		lc.mMaterials = materials;
		lc.mFrom = from;
		// The straight tween starts growing from the pose's own position. The style is left at its
		// default value, StraightLine.
		lc.mCurEndPoint = lc.mPose.position;
		return lc;
	}

	public static LineConnecter CreateParabola(Transform root, Transform from, float width, Material[] materials)
	{
		GameObject go = new GameObject("_LineConnecter", typeof(LineConnecter), typeof(MeshFilter), typeof(MeshRenderer));
		go.layer = LayerMask.NameToLayer("WorldOverlay");
		LineConnecter lc = go.GetComponent<LineConnecter>();
		lc.mPose = lc.transform;
		lc.mPose.SetParent(root, false);
		lc.mSize = width * 0.707f * 0.5f;
		lc.mMaterials = materials;
		lc.mFrom = from;
		lc.mCurEndPoint = lc.mPose.position;
		lc.mStyle = Style.Parabola;
		return lc;
	}
}
