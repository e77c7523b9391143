/*
 * Merges separate wheel meshes into one mesh on a child object. SetWheels collects the left and
 * then the right wheels. Build hides the originals, bakes each wheel's local transform into its
 * vertices and offsets its indices. When dynamic, Update re-bakes the vertices from the wheels'
 * current local transforms each frame, so Build must run before Update.
 */
using UnityEngine;

public class WheelBatcher : MonoBehaviour
{
    /// <summary>
    /// When true, Build keeps the untransformed wheel vertices and marks the mesh dynamic, so
    /// Update can reposition them.
    /// </summary>
    public bool dynamic = false;

    Transform[] wheels;
    /// <summary>
    /// Start of each wheel's vertices in the merged arrays.
    /// </summary>
    int[] mWheelVertIndex;
    Vector3[] mVerts;
    /// <summary>
    /// Untransformed wheel vertices, filled only when dynamic.
    /// </summary>
    Vector3[] mWheelVerts;
    Mesh mMesh;

    void Update()
    {
        if (dynamic && wheels != null)
        {
            for (int j = 0; j < wheels.Length; ++j)
            {
                int v0 = mWheelVertIndex[j];
                // A wheel's range ends where the next one begins, or at the array end for the
                // last; wheels of 10 and 12 vertices give ranges 0..10 and 10..22.
                int v1 = j != wheels.Length - 1 ? mWheelVertIndex[j + 1] : mVerts.Length;
                Matrix4x4 m = Matrix4x4.TRS(wheels[j].localPosition, wheels[j].localRotation, wheels[j].localScale);
                for (int i = v0; i < v1; ++i)
                {
                    mVerts[i] = m.MultiplyPoint3x4(mWheelVerts[i]);
                }
            }
            // Normals keep their build-time values; only positions are updated.
            mMesh.vertices = mVerts;
        }
    }

    public void SetWheels(Transform[] lWheels, Transform[] rWheels)
    {
        // The array is replaced only when both sides are non-empty; otherwise the previous wheels
        // stay.
        if (lWheels != null && rWheels != null && lWheels.Length > 0 && rWheels.Length > 0)
        {
            int lc = lWheels.Length;
            int rc = rWheels.Length;
            wheels = new Transform[lc + rc];
            for (int i = 0; i < lc; ++i)
                wheels[i] = lWheels[i];
            for (int i = 0; i < rc; ++i)
                wheels[lc + i] = rWheels[i];
        }
    }

    public void Build()
    {
        if (wheels == null)
            return;

        // Gather 
        int totalVertCount = 0;
        int totalIndexCount = 0;
        MeshFilter[] meshFilter = new MeshFilter[wheels.Length];
        mWheelVertIndex = new int[wheels.Length];
        for (int i = 0; i < wheels.Length; ++i)
        {
            // The originals are deactivated so only the merged mesh draws them; Update still reads
            // their transforms.
            wheels[i].gameObject.SetActive(false);
            meshFilter[i] = wheels[i].GetComponent<MeshFilter>();
            mWheelVertIndex[i] = totalVertCount;
            Mesh mesh = meshFilter[i].sharedMesh;
            totalVertCount += mesh.vertexCount;
            // Only submesh 0 of each wheel is merged.
            totalIndexCount += mesh.GetIndices(0).Length;
        }
        mVerts = new Vector3[totalVertCount];
        if (dynamic)
            mWheelVerts = new Vector3[totalVertCount];
        Vector2[] texs = new Vector2[totalVertCount];
        int[] indices = new int[totalIndexCount];

        // splice together
        int curVert = 0;
        int curIndex = 0;
        for (int j = 0; j < wheels.Length; ++j)
        {
            Matrix4x4 m = Matrix4x4.TRS(wheels[j].localPosition, wheels[j].localRotation, wheels[j].localScale);
            Mesh mesh = meshFilter[j].sharedMesh;
            Vector3[] verts = mesh.vertices;
            Vector2[] uvs = mesh.uv;
            int[] ids = mesh.GetIndices(0);

            for (int i = 0; i < verts.Length; ++i)
            {
                if (dynamic)
                    mWheelVerts[curVert + i] = verts[i];
                mVerts[curVert + i] = m.MultiplyPoint3x4(verts[i]);
                texs[curVert + i] = uvs[i];
            }

            for (int i = 0; i < ids.Length; ++i)
                indices[curIndex + i] = ids[i] + curVert;

            curVert += verts.Length;
            curIndex += ids.Length;
        }

        // create slab as child
        GameObject newGO = new GameObject("_Wheels", new System.Type[]{typeof(MeshFilter), typeof(MeshRenderer)});
        // Parented with worldPositionStays false, so the child sits at identity under this object
        // and the baked vertices are read in this object's space.
        newGO.transform.SetParent(transform, false);
        MeshFilter filter = newGO.GetComponent<MeshFilter>();
        MeshRenderer renderer = newGO.GetComponent<MeshRenderer>();

        mMesh = new Mesh();
        mMesh.vertices = mVerts;
        mMesh.uv = texs;
        mMesh.SetIndices(indices, MeshTopology.Triangles, 0);
        mMesh.RecalculateNormals();
        if (dynamic)
            mMesh.MarkDynamic();

        filter.mesh = mMesh;
        // All wheels are drawn with the first wheel's materials.
        renderer.sharedMaterials = wheels[0].GetComponent<MeshRenderer>().sharedMaterials;
    }
}
