/*
 * Bends a track mesh over the terrain. At start the mesh is re-cut so no triangle spans more than
 * a meter along z. Eight joints are then placed on four z-planes along the bottom left and right
 * edges, and every vertex and wheel gets blend weights for the two joints around it on its side.
 * Each frame the joints sample terrain height and either ease down or snap up, and the blended,
 * clamped heights move vertex y and wheel local y away from their stored elevations. Set must run
 * before Start, since PlaceJoints reads the wheel array and Update reads the rig's clamp limits.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrackIK : MonoBehaviour
{
    /// <summary>
    /// Four z-planes, each with a left and a right joint, give the eight entries of mJoints and
    /// mJointHeight.
    /// </summary>
    private const int numJoints = 4;
    private const float maxLinkLength = 1.0f; // Maximum link length in meters

    /// <summary>
    /// Rate, in meters per second, at which a joint sinks toward lower ground; rises are applied at
    /// once.
    /// </summary>
    private const float jointSpeed = 1.8f;

    /// <summary>
    /// Clamp on a rising joint height: at most 0.9 m up and at least 2 m down.
    /// </summary>
    private const float maxCompression = 0.9f;
    private const float maxDroop = 2;

    private const float range = 25;

    MeshFilter mFilter;
    TankAnimation mRig;

    Mesh mMesh;
    /// <summary>
    /// Blend record for one vertex or wheel: two joint indices with weights, the original y to
    /// offset from, and whether it lies in the upper half of the mesh bounds, which picks the upper
    /// ascension limit.
    /// </summary>
    struct WeightedVertex
    {
        public bool mUpper;
        public float mElevation;
        public int mIndex0;
        public int mIndex1;
        public float mWeight0;
        public float mWeight1;
    }
    /// <summary>
    /// One entry per vertex of mVertices, in the same order.
    /// </summary>
    WeightedVertex[] mWeights;
    Transform[] mWheels;
    /// <summary>
    /// One entry per wheel, in the same order as mWheels.
    /// </summary>
    WeightedVertex[] mWeightedWheels;

    /// <summary>
    /// Joint 2k sits at minimum x of plane k, and joint 2k+1 at maximum x.
    /// </summary>
    Transform[] mJoints = new Transform[numJoints * 2];
    /// <summary>
    /// Current height offset of each joint relative to its own position, eased over frames.
    /// </summary>
    float[] mJointHeight = new float[numJoints * 2];

    /// <summary>
    /// Unindexed positions of the re-cut mesh, rewritten and uploaded every frame.
    /// </summary>
    BetterList<Vector3> mVertices = new BetterList<Vector3>();

    void Start()
    {
        mFilter = GetComponent<MeshFilter>();
        // PlaceLinks must come first, because PlaceJoints weighs the vertices it builds and reads
        // bounds from the mesh it installs.
        PlaceLinks();
        PlaceJoints();
    }

    void Update()
    {
        Terrain terrain = Terrain.activeTerrain;
        if (terrain)
        {
            // Determine joint heights
            for (int i = 0; i < numJoints * 2; ++i)
            {
                // Ground height under the joint minus the joint's own height, plus 10 cm, gives
                // how far the track should move at that joint.
                float height = terrain.SampleHeight(mJoints[i].position) - mJoints[i].position.y + 0.10f;
                // If the ground dropped, the joint sinks by jointSpeed per second but never past
                // the target; from 0.5 toward 0.2 with a 0.1 s frame it goes to 0.32. Otherwise it
                // jumps straight to the target clamped to [-2, 0.9].
                if (height - mJointHeight[i] < 0)
                {
                    mJointHeight[i] -= jointSpeed * Time.deltaTime;
                    if (mJointHeight[i] < height)
                        mJointHeight[i] = height;
                }
                else
                    mJointHeight[i] = Mathf.Clamp(height, -maxDroop, maxCompression);
            }

            // Apply to mesh
            for (int i = 0; i < mVertices.size; ++i)
            {
                Vector3 v = mVertices[i];
                // For a vertex between two planes the weights sum to 1, so this interpolates the
                // joint heights along z.
                float height = (mJointHeight[mWeights[i].mIndex0] * mWeights[i].mWeight0 + mJointHeight[mWeights[i].mIndex1] * mWeights[i].mWeight1);
                // Upper-half vertices may rise to trackAscensionUpper and the rest only to
                // trackAscension; both stop at trackDescension.
                if (mWeights[i].mUpper)
                    height = Mathf.Clamp(height, mRig.trackDescension, mRig.trackAscensionUpper);
                else
                    height = Mathf.Clamp(height, mRig.trackDescension, mRig.trackAscension);
                // The offset is added to the build-time y, not to last frame's value, so it does
                // not accumulate.
                v.y = mWeights[i].mElevation + height;
                mVertices[i] = v;
            }
            // The whole array is uploaded each frame; the mesh was marked dynamic for this.
            mMesh.vertices = mVertices.ToArray();

            // Apply to wheels
            for (int i = 0; i < mWheels.Length; ++i)
            {
                Vector3 v = mWheels[i].localPosition;
                float height = (mJointHeight[mWeightedWheels[i].mIndex0] * mWeightedWheels[i].mWeight0 + mJointHeight[mWeightedWheels[i].mIndex1] * mWeightedWheels[i].mWeight1);
                // Wheels always use the upper ascension limit, whatever their mUpper says.
                height = Mathf.Clamp(height, mRig.trackDescension, mRig.trackAscensionUpper);
                v.y = mWeightedWheels[i].mElevation + height;
                mWheels[i].localPosition = v;
            }
        }
    }

    /// <summary>
    /// Must be called before Start, since the wheels are weighed once in PlaceJoints and the rig's
    /// limits are read every Update.
    /// </summary>
    public void Set(TankAnimation rig, Transform[] wheels)
    {
        mRig = rig;
        mWheels = wheels;
    }

    /// <summary>
    /// Rebuilds submesh 0 as an unindexed mesh. Triangles longer than maxLinkLength along z are cut
    /// into equal z-slices, and each slice is emitted as a fan, so there are vertices along the
    /// track for the joints to bend. Shorter triangles are copied with their per-vertex normals.
    /// </summary>
    void PlaceLinks()
    {
        Mesh mesh = mFilter.mesh;
        Vector3[] vertices = mesh.vertices;
        Vector3[] normals = mesh.normals;
        Vector2[] texcoords = mesh.uv;
        int[] indices = mesh.GetIndices(0);

        mVertices.Clear();
        List<Vector3> normalList = new List<Vector3>();
        List<Vector2> texcoordList = new List<Vector2>();
        List<int> indexList = new List<int>();

        for (int tri = 0, indexEnd = indices.Length / 3; tri < indexEnd; ++tri)
        {
            Vector3 v0 = vertices[indices[tri * 3 + 0]];
            Vector3 v1 = vertices[indices[tri * 3 + 1]];
            Vector3 v2 = vertices[indices[tri * 3 + 2]];

            Vector2 t0 = texcoords[indices[tri * 3 + 0]];
            Vector2 t1 = texcoords[indices[tri * 3 + 1]];
            Vector2 t2 = texcoords[indices[tri * 3 + 2]];

            float minZ = Mathf.Min(v0.z, Mathf.Min(v1.z, v2.z));
            float maxZ = Mathf.Max(v0.z, Mathf.Max(v1.z, v2.z));

            // Only long triangles are cut; a 2.5 m extent gives steps = 3 and slices of about 0.83
            // m.
            if (maxZ - minZ > maxLinkLength)
            {
                int steps = Mathf.CeilToInt((maxZ - minZ) / maxLinkLength);
                float delta = (maxZ - minZ) / steps;

                // Cut points at a slice's far edge are kept here and reused as the near edge of
                // the next slice.
                Vector3[] interp = {Vector3.zero, Vector3.zero};
                Vector2[] tinterp = {Vector2.zero, Vector2.zero};
                for (int step = 0; step < steps; ++step)
                {
                    float st = step * delta + minZ;
                    float ed = st + delta;

                    List<Vector3> tri_vertices = new List<Vector3>();
                    List<Vector2> tri_texcoords = new List<Vector2>();
                    int i;
                    // The first slice starts from the triangle's corners that lie before its far
                    // edge; later slices start from the previous cut.
                    if (step > 0)
                    {
                        tri_vertices.Add(interp[0]);
                        tri_vertices.Add(interp[1]);
                        tri_texcoords.Add(tinterp[0]);
                        tri_texcoords.Add(tinterp[1]);
                    }
                    else
                    {
                        for (i = 0; i < 3; ++i)
                            if (vertices[indices[tri * 3 + i]].z < ed)
                            {
                                tri_vertices.Add(vertices[indices[tri * 3 + i]]);
                                tri_texcoords.Add(texcoords[indices[tri * 3 + i]]);
                            }
                    }

                    if (step < steps - 1)
                    {
                        // Create interpolated split points
                        float d0 = (ed - v0.z) / (v1.z - v0.z);
                        float d1 = (ed - v0.z) / (v2.z - v0.z);
                        float d2 = (ed - v1.z) / (v2.z - v1.z);

                        int count = 0;
                        // Only crossings strictly inside an edge count, and at most two are kept.
                        if (d0 > 0 && d0 < 1)
                        {
                            interp[count] = v0 + (v1 - v0) * d0;
                            tinterp[count] = t0 + (t1 - t0) * d0;
                            count++;
                        }
                        if (d1 > 0 && d1 < 1)
                        {
                            interp[count] = v0 + (v2 - v0) * d1;
                            tinterp[count] = t0 + (t2 - t0) * d1;
                            count++;
                        }
                        if (d2 > 0 && d2 < 1 && count < 2)
                        {
                            interp[count] = v1 + (v2 - v1) * d2;
                            tinterp[count] = t1 + (t2 - t1) * d2;
                            count++;
                        }

                        tri_vertices.Add(interp[0]);
                        tri_vertices.Add(interp[1]);
                        tri_texcoords.Add(tinterp[0]);
                        tri_texcoords.Add(tinterp[1]);

                        // Corners strictly between the slice's two planes are added as well.
                        for (i = 0; i < 3; ++i)
                        {
                            float z = vertices[indices[tri * 3 + i]].z;
                            if (z > st && z < ed)
                            {
                                tri_vertices.Add(vertices[indices[tri * 3 + i]]);
                                tri_texcoords.Add(texcoords[indices[tri * 3 + i]]);
                            }
                        }
                    }
                    else
                    {
                        // The last slice takes the triangle's corners beyond its near plane.
                        for (i = 0; i < 3; ++i)
                            if (vertices[indices[tri * 3 + i]].z > st)
                            {
                                tri_vertices.Add(vertices[indices[tri * 3 + i]]);
                                tri_texcoords.Add(texcoords[indices[tri * 3 + i]]);
                            }
                    }

                    // Output
                    int startIndex = mVertices.size;
                    // The centroid and the source triangle's first normal drive the ordering pass
                    // below.
                    Vector3 center = Vector3.zero;
                    Vector3 normal = normals[indices[tri * 3 + 0]];
                    for (i = 0; i < tri_vertices.Count; ++i)
                        center += tri_vertices[i];
                    center /= tri_vertices.Count;
                    // This pass swaps any pair of points whose cross product about the centroid
                    // points against the source normal; the fan below takes the points in the
                    // resulting order.
                    for (i = 0; i < tri_vertices.Count - 1; ++i)
                    {
                        for (int j = i + 1; j < tri_vertices.Count; ++j)
                        {
                            float sign = Vector3.Dot(Vector3.Cross(tri_vertices[i] - center, tri_vertices[j] - center), normal);
                            if (sign < 0) // reverse order
                            {
                                Vector3 v = tri_vertices[i];
                                tri_vertices[i] = tri_vertices[j];
                                tri_vertices[j] = v;
                                Vector2 t = tri_texcoords[i];
                                tri_texcoords[i] = tri_texcoords[j];
                                tri_texcoords[j] = t;
                            }
                        }
                    }
                    // The fan starts at the first point, so n points give n-2 triangles, indexed
                    // from the current vertex count.
                    for (i = 0; i < tri_vertices.Count - 2; ++i)
                    {
                        indexList.Add(startIndex);
                        indexList.Add(startIndex + i + 1);
                        indexList.Add(startIndex + i + 2);
                    }
                    // All vertices of a slice share one flat normal, computed from its first three
                    // points.
                    normal = Vector3.Cross(tri_vertices[1] - tri_vertices[0], tri_vertices[2] - tri_vertices[0]).normalized;
                    for (i = 0; i < tri_vertices.Count; ++i)
                    {
                        mVertices.Add(tri_vertices[i]);
                        texcoordList.Add(tri_texcoords[i]);
                        normalList.Add(normal);
                    }
                }
            }
            else
            {
                int startIndex = mVertices.size;
                indexList.Add(startIndex);
                indexList.Add(startIndex + 1);
                indexList.Add(startIndex + 2);
                mVertices.Add(v0);
                mVertices.Add(v1);
                mVertices.Add(v2);
                texcoordList.Add(t0);
                texcoordList.Add(t1);
                texcoordList.Add(t2);
                normalList.Add(normals[indices[tri * 3 + 0]]);
                normalList.Add(normals[indices[tri * 3 + 1]]);
                normalList.Add(normals[indices[tri * 3 + 2]]);
            }
        }

        // The new mesh replaces the filter's mesh and is hidden and not saved; MarkDynamic is set
        // because Update rewrites its vertices every frame.
        mMesh = new Mesh();
        mMesh.hideFlags = HideFlags.HideAndDontSave;
        mMesh.MarkDynamic();
        mMesh.vertices = mVertices.ToArray();
        mMesh.uv = texcoordList.ToArray();
        mMesh.normals = normalList.ToArray();
        mMesh.SetIndices(indexList.ToArray(), MeshTopology.Triangles, 0);

        mFilter.mesh = mMesh;
    }

    /// <summary>
    /// Puts numJoints planes at the centers of equal z-sections of the mesh bounds and creates a
    /// child joint at the bottom-left and bottom-right of each. It then weighs every vertex and
    /// wheel against the two planes around it.
    /// </summary>
    void PlaceJoints()
    {
        // Create joints at planes
        float[] planes = new float[numJoints];
        // With four joints the planes sit at fractions 0.125, 0.375, 0.625 and 0.875 of the
        // length.
        float delta = 1.0f / numJoints;
        for (int i = 0; i < numJoints; ++i)
            planes[i] = delta * 0.5f + i * delta;

        // sharedMesh is now the mesh PlaceLinks just installed.
        Bounds bounds = mFilter.sharedMesh.bounds;
        Vector3 minp = bounds.min;
        Vector3 maxp = bounds.max;

        for (int i = 0; i < numJoints; ++i)
        {
            planes[i] = planes[i] * (maxp.z - minp.z) + minp.z;

            // Sit them on the edges
            Vector3 p = new Vector3(minp.x, minp.y, planes[i]);
            GameObject joint = new GameObject("joint");
            joint.transform.parent = transform;
            joint.transform.localPosition = p;
            mJoints[i * 2] = joint.transform;

            p.x = maxp.x;
            joint = new GameObject("joint");
            joint.transform.parent = transform;
            joint.transform.localPosition = p;
            mJoints[i * 2 + 1] = joint.transform;
        }

        // delta becomes the plane spacing in meters; an 8 m mesh has planes 1, 3, 5 and 7 m past
        // min z, and delta = 2.
        delta *= maxp.z - minp.z;

        // Weigh all vertices & wheels
        mWeights = new WeightedVertex[mVertices.size];
        for (int i = 0; i < mVertices.size; ++i)
        {
            int index = 0;
            // Points nearer max x use the odd, right-hand joints.
            bool reverse = mVertices[i].x - minp.x > maxp.x - mVertices[i].x;
            // index becomes the first plane beyond the vertex, so the vertex lies between planes
            // index-1 and index.
            for (; index < numJoints; ++index)
            {
                if (mVertices[i].z < planes[index])
                    break;
            }
            mWeights[i].mUpper = mVertices[i].y - minp.y > maxp.y - mVertices[i].y;

            if (index > 0)
            {
                mWeights[i].mIndex0 = (index - 1) * 2;
                if (reverse)
                    mWeights[i].mIndex0++;
                // Weights fall off linearly with distance to each plane. With planes at 3 and 5,
                // delta 2 and z = 3.5, joint 2 gets 0.75 and joint 4 gets 0.25.
                mWeights[i].mWeight0 = 1 - (mVertices[i].z - planes[index - 1]) / delta;
            }
            if (index < numJoints)
            {
                mWeights[i].mIndex1 = index * 2;
                if (reverse)
                    mWeights[i].mIndex1++;
                mWeights[i].mWeight1 = 1 - (planes[index] - mVertices[i].z) / delta;
            }
            // Before the first plane or past the last, only one real joint applies. The vertex
            // then takes half that joint's height, and the other slot points at joint 0 with
            // weight 0.
            if (index == 0)
            {
                mWeights[i].mIndex0 = 0;
                mWeights[i].mWeight0 = 0;
                mWeights[i].mWeight1 = 0.5f;
            }
            else if (index == numJoints)
            {
                mWeights[i].mIndex1 = 0;
                mWeights[i].mWeight1 = 0;
                mWeights[i].mWeight0 = 0.5f;
            }
            // The original y is kept so that Update offsets from it rather than from last frame.
            mWeights[i].mElevation = mVertices[i].y; // remember vertex height
        }

        // Wheels are weighed the same way from their local positions, but in the end regions they
        // take the nearest joint's full height (weight 1) rather than half.
        mWeightedWheels = new WeightedVertex[mWheels.Length];
        for (int i = 0; i < mWheels.Length; ++i)
        {
            Vector3 v = mWheels[i].localPosition;
            int index = 0;
            bool reverse = v.x - minp.x > maxp.x - v.x;
            for (; index < numJoints; ++index)
            {
                if (v.z < planes[index])
                    break;
            }
            mWeightedWheels[i].mUpper = v.y - minp.y > maxp.y - v.y;

            if (index > 0)
            {
                mWeightedWheels[i].mIndex0 = (index - 1) * 2;
                if (reverse)
                    mWeightedWheels[i].mIndex0++;
                mWeightedWheels[i].mWeight0 = 1 - (v.z - planes[index - 1]) / delta;
            }
            if (index < numJoints)
            {
                mWeightedWheels[i].mIndex1 = index * 2;
                if (reverse)
                    mWeightedWheels[i].mIndex1++;
                mWeightedWheels[i].mWeight1 = 1 - (planes[index] - v.z) / delta;
            }
            if (index == 0)
            {
                mWeightedWheels[i].mIndex0 = 0;
                mWeightedWheels[i].mWeight0 = 0;
                mWeightedWheels[i].mWeight1 = 1;
            }
            else if (index == numJoints)
            {
                mWeightedWheels[i].mIndex1 = 0;
                mWeightedWheels[i].mWeight1 = 0;
                mWeightedWheels[i].mWeight0 = 1;
            }
            mWeightedWheels[i].mElevation = v.y; // remember wheel height
        }
    }
}
