/*
 * Drapes a flat ambient-occlusion decal over drivable ground: Build creates a child mesh of a 9 by
 * 9 vertex grid textured with aoMap, and Update reshapes it. Once the object tagged MainDrivable
 * is found, each grid vertex is raycast straight down onto its collider and set to the hit height
 * plus elevation. Snapping runs only while the main camera was within 50 units at the last check,
 * made once per second.
 */
using UnityEngine;

public class DecalAO : MonoBehaviour
{
    /// <summary>
    /// Compared squared against the camera distance, so the limit is 2500 square units.
    /// </summary>
    private const float StartUpdateDistance = 50;
    private const float DistanceCheckInterval = 1.0f;

    private const float RayOriginElevation = 5;
    private const float RayDistance = 100;

    public Material decalMat;
	public Texture2D aoMap;
    public Vector2 bounds;
	public Vector3 offset;
	public float elevation;

	const int subdivision = 8;
	
	Terrain  mTerrain;

	Material mMaterial;
	Transform mMeshPose;
	Mesh mMesh;
    MeshFilter mFilter;
    Vector3[] mVerts;
    Vector3[] mVertOrig;
	Vector2[] mTexcoords;
	int[] mIndices;

    private Collider mDrivableCollider;

    private bool mShouldUpdate = true;
    private bool mBuilt;
    private bool mWithinDistance = true;

    private float mDistanceCheckTimer;

	void Start()
	{
        if (!mBuilt)
        {
		    Build();
        }
	}

    public bool shouldUpdate { get { return mShouldUpdate;} set { mShouldUpdate = value; } }

    void Update()
    {
        // When shouldUpdate is false the mesh keeps its last shape.
        if (!mShouldUpdate) return;

        // Need to find the drivable collider after the map is instantiated.
        if (!mDrivableCollider)
        {
            GameObject c = GameObject.FindGameObjectWithTag("MainDrivable");

            if (c)
            {
                mDrivableCollider = c.GetComponent<Collider>();
            }
        }

        if (mDrivableCollider)
        {
            mDistanceCheckTimer -= Time.deltaTime;

            // The timer starts at zero, so the first distance check happens on the first frame the
            // collider is known.
            if (mDistanceCheckTimer < 0)
            {
                mDistanceCheckTimer = DistanceCheckInterval;

                if (Camera.main != null)
                {
                    float distanceSqr = (transform.position - Camera.main.transform.position).sqrMagnitude;

                    if (distanceSqr < StartUpdateDistance * StartUpdateDistance)
                    {
                        mWithinDistance = true;
                    }
                    else
                    {
                        mWithinDistance = false;
                    }
                }
            }

            if (mWithinDistance)
            {
                for (int y = 0; y < subdivision + 1; ++y)
                {
                    for (int x = 0; x < subdivision + 1; ++x)
                    {
                        // Rows are stored with a stride of 9, the same as subdivision + 1.
                        Vector3 pointWS = transform.TransformPoint(mVertOrig[y * 9 + x]);

                        pointWS.y += RayOriginElevation;

                        RaycastHit hit;

                        // A miss leaves the point at its raised height, 5 units above the flat
                        // grid.
                        if (mDrivableCollider.Raycast(new Ray(pointWS, -Vector3.up), out hit, RayDistance))
                        {
                            pointWS.y = hit.point.y;
                        }

                        // Converted into the child mesh's space because the mesh vertices are
                        // local to it; elevation then lifts the decal off the surface.
                        pointWS = mMeshPose.InverseTransformPoint(pointWS);
                        pointWS.y += elevation;

                        mVerts[y * 9 + x] = pointWS;
                    }
                }

                mMesh.vertices = mVerts;
            }
        }
    }
	
	public void Build()
	{
        // Set first so Start skips building when Build was already called from outside.
        mBuilt = true;
		GameObject mesh = new GameObject("_AOMesh", typeof(MeshFilter), typeof(MeshRenderer));
		mMeshPose = mesh.transform;
        mFilter = mesh.GetComponent<MeshFilter>();
		mesh.transform.SetParent(transform, false);

		int numVert = (subdivision+1) * (subdivision+1);
		mVerts = new Vector3[numVert];
		mVertOrig = new Vector3[numVert];
		mTexcoords = new Vector2[numVert];
		mIndices = new int[subdivision * subdivision * 6];

		for( int y = 0; y < subdivision + 1; ++y )
		{
            // Row index y runs along local x and column index x along local z, both centred; e.g.
            // bounds (4,6) gives x from -2 to 2 in steps of 0.5 and z from -3 to 3 in steps of
            // 0.75.
            float xVertOrig = y * 1.0f / subdivision;
            xVertOrig *= bounds.x;
            xVertOrig -= bounds.x * 0.5f;

            for ( int x = 0; x < subdivision + 1; ++x )
            {
                float zVertOrig = x * 1.0f / subdivision;
                zVertOrig *= bounds.y;
                zVertOrig -= bounds.y * 0.5f;

                mVerts[y * 9 + x] = mVertOrig[y * 9 + x] = new Vector3(xVertOrig, 0, zVertOrig);
                mTexcoords[y * 9 + x] = new Vector2(y * 1.0f / subdivision, x * 1.0f / subdivision);
            }
		}

		for( int x = 0; x < subdivision; ++x )
		{
			for( int y = 0; y < subdivision; ++y )
			{
				// Each cell's four corners form two triangles (i0,i1,i3) and (i0,i3,i2), giving 8
				// × 8 × 6 = 384 indices.
				int i0 = x * (subdivision + 1) + y;
				int i1 = x * (subdivision + 1) + y + 1;
				int i2 = (x + 1) * (subdivision + 1) + y;
				int i3 = (x + 1) * (subdivision + 1) + y + 1;
				
				int ii = (x * subdivision + y) * 6;
				mIndices[ii] = i0;
				mIndices[ii+1] = i1;
				mIndices[ii+2] = i3;
				mIndices[ii+3] = i0;
				mIndices[ii+4] = i3;
				mIndices[ii+5] = i2;
			}
		}

        mMesh = new Mesh();
        mMesh.MarkDynamic();
        mMesh.vertices = mVerts;
        mMesh.uv = mTexcoords;
        mMesh.SetIndices(mIndices, MeshTopology.Triangles, 0);
        mFilter.mesh = mMesh;
        // A per-instance copy of decalMat, so assigning aoMap leaves the shared material
        // unchanged.
        mMaterial = new Material(decalMat);
        mMaterial.mainTexture = aoMap;

		MeshRenderer renderer = mesh.GetComponent<MeshRenderer>(); 
		renderer.sharedMaterial = mMaterial;

        transform.localPosition = offset;
    }

    public Transform GetAOMesh()
    {
        return mMeshPose;
    }

    public void UpdatePose()
    {
        // Uses this object's world position as the child's local position and keeps only the yaw
        // of this object's rotation.
        Vector3 localPos = transform.position;

		mMeshPose.localPosition = localPos; 
		mMeshPose.localRotation = Quaternion.AngleAxis(transform.eulerAngles.y, Vector3.up );
    }

    public void SetScale(float scale)
    {
        transform.localScale = Vector3.one * scale;
    }
}
