/*
 * Draws snow as a pool of 256 quads in one dynamic mesh, simulated on the CPU. Particles strictly
 * below y = -2 are free: Update places one every spawnInterval seconds above the camera focus,
 * re-samples Perlin noise once a second per particle for a wind force, integrates weight-scaled
 * velocity with quadratic drag, then BuildMesh rewrites the vertices. The file also holds a plain
 * x/z bounds component and a wind effect that on Awake swaps transparent tree materials for a wind
 * shader and raises a static flag while it exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class SnowEffect : MonoBehaviour
{
    private const int num = 256;
    private class Instance
    {
        public Vector3 mPosition = Vector3.zero;
        public Vector3 mVelocity = Vector3.zero;
        public Vector3 mForce = Vector3.zero;
        public float mWeight = 0.0f;
        public float mTimer = 0.0f;
    };
    
    public Material material;

    public float gravity = 2.0f;
    public float spawnRadius = 10.0f;
    public float spawnHeight = 20.0f;
    public float spawnInterval = 0.1f;
    public float size = 0.1f;
    public float windForce = 10.0f;
    public float verticalForce = 0.1f;
    public float drag = 0.1f;

    Vector3[] mVerts;
    Mesh mMesh = null;
    Instance[] mInstances;
    Camera mCam;
    float mTimer;

    void Start()
    {
        mInstances = new Instance[num];
        for (int i = 0; i < num; i++)
        {
            mInstances[i] = new Instance();
            // Starting at y = -5, below the -2 cut-off, leaves all 256 slots free for Grab.
            mInstances[i].mPosition = new Vector3(0.0f, -5.0f, 0.0f);
            mInstances[i].mVelocity = Vector3.zero;
            mInstances[i].mWeight= 1.0f;
        }

        // Creates the mesh once; bounds are skipped here since every quad sits at the start point.
        BuildMesh(false);
    }

    void Update()
    {
        float dt = Time.deltaTime;

        mTimer -= dt;

        // mTimer is reset only on a successful spawn, so with no free slot or no focus a spawn is
        // retried every frame.
        if (mTimer < 0.0f)
        {
            Instance element = Grab();
            Transform follow = CameraController.focus;
            if (element != null && follow != null)
            {
                mTimer = spawnInterval;

                Vector3 pos = follow.position;
                // Spawn height is absolute, not relative to the focus; x and z scatter within a
                // square of side 2 * spawnRadius, e.g. 20 units for the default 10.
                pos.y = spawnHeight;
                pos.x += Random.Range(-spawnRadius, spawnRadius);
                pos.z += Random.Range(-spawnRadius, spawnRadius);
                element.mPosition = pos;
                element.mVelocity = Vector3.zero;
                // Force is divided by weight, so heavier flakes (up to 3) drift less.
                element.mWeight = Random.Range(0.1f, 3.0f);
                element.mTimer = 0.0f;
            }
        }

        int active = 0;
        for (int i = 0; i < num; i++)
        {
            // active?
            Vector3 p = mInstances[i].mPosition;
            // Flakes at or below -2 are frozen; Grab only reuses those strictly below -2.
            if (p.y > -2.0f)
            {
                active++;

                Vector3 f = mInstances[i].mForce;

                // update by sampling noise to obtain force
                mInstances[i].mTimer -= dt;
                if (mInstances[i].mTimer < 0.0f)
                {
                    // The force is held for one second between samples; a new flake has timer 0,
                    // so it samples on its first frame.
                    mInstances[i].mTimer = 1.0f;
                    f.x = (float) PerlinNoise.Sample(p.x, p.y, p.z, 64);
                    f.y = (float) PerlinNoise.Sample(p.x, p.y, p.z, 64);
                    f.z = (float) PerlinNoise.Sample(p.x, p.y, p.z, 64);
                    // Noise is scaled by windForce, the vertical part is further scaled by
                    // verticalForce and then gravity is subtracted, e.g. noise 0.5 gives y = 0.5 *
                    // 10 * 0.1 - 2 = -1.5.
                    f *= windForce;
                    f.y *= verticalForce;
                    f.y -= gravity;
                    mInstances[i].mForce = f;
                }

                // update by translating position with velocity
                mInstances[i].mVelocity += (f / mInstances[i].mWeight) * dt;
                // Drag grows with speed squared: at speed 3 and drag 0.1 the opposing term is 0.9
                // per second, applied against the velocity direction.
                float fv = drag * mInstances[i].mVelocity.sqrMagnitude; // f. resistance
                mInstances[i].mVelocity -= fv * (mInstances[i].mVelocity.normalized) * dt;
                mInstances[i].mPosition += mInstances[i].mVelocity * dt;
            }
        }

        // Bounds are recalculated each frame so they keep up with the moving flakes for culling.
        BuildMesh(true);
    }

    void BuildMesh(bool calcBounds)
    {
        // Quads use the camera's right axis and world up, so they turn toward the camera only
        // around the vertical axis.
        if (mCam == null)
        {
            mCam = Camera.main;
        }

        if (mMesh == null)
        {
            // Four vertices and six indices per particle; triangles 0-1-2 and 0-2-3 form each
            // quad.
            mVerts = new Vector3[num * 4];

            Vector2[] uvs = new Vector2[num * 4];
            int[] tris= new int[num * 6];

            for (int i = 0; i < num; i++)
            {
                uvs[i * 4] = new Vector2(0.0f, 0.0f);
                uvs[i * 4 + 1] = new Vector2(0.0f, 1.0f);
                uvs[i * 4 + 2] = new Vector2(1.0f, 1.0f);
                uvs[i * 4 + 3] = new Vector2(1.0f, 0.0f);

                tris[i * 6] = i * 4;
                tris[i * 6 + 1] = i * 4 + 1;
                tris[i * 6 + 2] = i * 4 + 2;
                tris[i * 6 + 3] = i * 4;
                tris[i * 6 + 4] = i * 4 + 2;
                tris[i * 6 + 5] = i * 4 + 3;
            }

            mMesh = new Mesh();

            mMesh.MarkDynamic();
            mMesh.vertices = mVerts;
            mMesh.uv = uvs;
            mMesh.SetIndices(tris, MeshTopology.Triangles, 0);

            GameObject go = new GameObject("_Snow", typeof(MeshFilter), typeof(MeshRenderer));
            go.GetComponent<MeshRenderer>().sharedMaterial = material;
            go.GetComponent<MeshFilter>().sharedMesh = mMesh;
            go.transform.SetParent(transform, false);
        }

        Vector3 right = mCam.transform.right * size;
        Vector3 up = Vector3.up * size;

        for (int i = 0; i < num; i ++)
        {
            Vector3 p = mInstances[i].mPosition;
            // Corners run top-left, top-right, bottom-right, bottom-left, matching the uv and
            // index order set at creation.
            mVerts[i * 4] = p + up - right;
            mVerts[i * 4 + 1] = p + up + right;
            mVerts[i * 4 + 2] = p - up + right;
            mVerts[i * 4 + 3] = p - up - right;
        }

        mMesh.vertices = mVerts;
        if (calcBounds)
        {
            mMesh.RecalculateBounds();
        }
    }

    /// <summary>
    /// Linear scan returning the first free slot, or null when all 256 are in flight.
    /// </summary>
    Instance Grab()
    {
        for (int i = 0; i < num; i++)
        {
            Vector3 p = mInstances[i].mPosition;
            if (p.y < -2.0f)
            {
                return mInstances[i];
            }
        }

        return null;
    }
}

/// <summary>
/// Four public x/z limits set in the Inspector; the class has no logic.
/// </summary>
public class StageBorder : MonoBehaviour
{
    public float xMin;
    public float xMax;
    public float zMin;
    public float zMax;
}

public class WindEffect : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it reads whether a WindEffect exists; with two
    /// instances the first one destroyed clears it.
    /// </summary>
    public static bool affecting = false;

    void Awake()
    {
        ApplyOnTrees();

        affecting = true;
    }

    void OnDestroy()
    {
        affecting = false;
    }

    void Update()
    {
    }

    void ApplyOnTrees()
    {
        Shader shader = Resources.Load("Shaders/TransparentWithWind") as Shader;
        Texture2D noise = GameUtility.NoiseTexture();

        // Maps an original material to the replacement array built for the first renderer that
        // used it.
        Dictionary<Material, Material[]> dict = new Dictionary<Material, Material[]>();
        MeshRenderer[] renderers = FindObjectsOfType<MeshRenderer>();
        foreach (MeshRenderer renderer in renderers)
        {
            bool found = false;
            // Any renderer holding an already converted material, whatever its name, has its whole
            // material array replaced by the cached one.
            for (int i = 0; i < renderer.sharedMaterials.Length; i++)
            {
                Material[] materials = null;
                if (dict.TryGetValue(renderer.sharedMaterials[i], out materials))
                {
                    renderer.sharedMaterials = materials;

                    found = true;
                    break;
                }
            }

            // Because of the break, only the first Transparent material on a tree renderer is
            // converted.
            if (!found && renderer.gameObject.name.Contains("TREE"))
            {
                for (int i = 0; i < renderer.sharedMaterials.Length; i++)
                {
                    if (renderer.sharedMaterials[i].shader.name.Contains("Transparent"))
                    {
                        Mesh mesh = renderer.GetComponent<MeshFilter>().sharedMesh;
                        float max = float.MinValue;
                        float min = float.MaxValue;
                        for (int j = 0; j < mesh.vertexCount; j++)
                        {
                            float x = mesh.vertices[j].x;
                            if (x < min)
                            {
                                min = x;
                            }
                            if (x > max)
                            {
                                max = x;
                            }
                        }

                        Material[] materials = renderer.sharedMaterials;
                        // Copying keeps the original's textures and properties while changing the
                        // shader; the shared original material itself is left unchanged.
                        Material m = new Material(renderer.sharedMaterials[i]);
                        m.shader = shader;
                        m.SetTexture("_Noise", noise);
                        materials[i] = m;
                        dict.Add(renderer.sharedMaterials[i], materials);
                        renderer.sharedMaterials = materials;
                        break;
                    }
                }
            }
        }
    }
}
