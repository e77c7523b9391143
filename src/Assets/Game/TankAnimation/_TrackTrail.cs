/*
 * Keeps trail marks as quads in shared vertex, texcoord, color and index lists. Insert reuses an
 * expired link, or appends four vertices and two triangles, and places the quad between two points
 * offset sideways by the rig's trail width. Extend moves an existing link's far edge. Set must
 * supply the rig before either call, since both read trailWidth.
 */
using UnityEngine;

public class TrackTrail : MonoBehaviour
{
    private const float Alpha = 0.65f;
    private const float LinkLife = 3.0f;
    private const float FadeOutKickIn = 1.0f;
    private const float MaxDistanceIntervalSq = 1.0f;
    private const float Elevation = 0.01f;

    private GameObject mTrailGO;
    private MeshFilter mFilter;
    private Mesh mMesh;
    private Vector3 mLastLinkPosition;
    private Vector3 mLastPosition;
    private Vector3 mLastRight;

    private TankAnimation mRig;

    /// <summary>
    /// A link's four vertices start at mIndex in the shared lists; it counts as reusable once
    /// mLifeStart + mLifeSpan drops below zero.
    /// </summary>
    private class Link
    {
        public float mLifeStart;
        public float mLifeSpan;
        public int mIndex;
    };
    BetterList<Link> mLinks = new BetterList<Link>();
    BetterList<Vector3> mVertices = new BetterList<Vector3>();
    BetterList<Vector2> mTexcoords = new BetterList<Vector2>();
    BetterList<Color32> mColors = new BetterList<Color32>();
    BetterList<int> mIndices = new BetterList<int>();

    void Start()
    {
    }

    void OnEnable()
    {
    }

    void Update()
    {
    }

    public void Set(TankAnimation rig)
    {
        mRig = rig;
    }

    /// <summary>
    /// Moves a link's far edge (vertices 2 and 3) to a new point and sets the span so that
    /// lifeStart + lifeSpan equals LinkLife.
    /// </summary>
    void Extend(Link link, Vector3 at, Vector3 right)
    {
        float width = mRig.trailWidth;
        if (width > 0.4f)
            width = 0.4f;

        mVertices[link.mIndex + 2] = at + right * mRig.trailWidth;
        mVertices[link.mIndex + 3] = at - right * mRig.trailWidth;

        link.mLifeSpan = LinkLife - link.mLifeStart;
    }

    Link Insert(Vector3 from, Vector3 to, Vector3 fromRight, Vector3 toRight)
    {
        Link link = null;

        // Find a reusable link
        foreach (Link cand in mLinks)
        {
            if (cand.mLifeStart + cand.mLifeSpan < 0)
                link = cand;
        }

        // Create a new one
        if (link == null)
        {
            link = new Link();
            link.mIndex = mVertices.size;
            mLinks.Add(link);
            mVertices.Add(Vector3.zero);
            mVertices.Add(Vector3.zero);
            mVertices.Add(Vector3.zero);
            mVertices.Add(Vector3.zero);
            // u runs from 0 to 5 along a link, so the texture repeats five times per quad.
            mTexcoords.Add(new Vector2(0, 0));
            mTexcoords.Add(new Vector2(0, 1));
            mTexcoords.Add(new Vector2(5, 1));
            mTexcoords.Add(new Vector2(5, 0));
            mColors.Add(Color.white);
            mColors.Add(Color.white);
            mColors.Add(Color.white);
            mColors.Add(Color.white);
            // Triangles 0-1-2 and 0-2-3 cover the quad; the indices are absolute positions in the
            // shared vertex list.
            mIndices.Add(link.mIndex + 0);
            mIndices.Add(link.mIndex + 1);
            mIndices.Add(link.mIndex + 2);
            mIndices.Add(link.mIndex + 0);
            mIndices.Add(link.mIndex + 2);
            mIndices.Add(link.mIndex + 3);
        }

        link.mLifeStart = LinkLife;
        // Vertices 0 and 3 sit on the minus-right side and vertices 1 and 2 on the plus-right
        // side, matching the triangle order above.
        mVertices[link.mIndex + 0] = from - fromRight * mRig.trailWidth;
        mVertices[link.mIndex + 1] = from + fromRight * mRig.trailWidth;
        mVertices[link.mIndex + 2] = to + toRight * mRig.trailWidth;
        mVertices[link.mIndex + 3] = to - toRight * mRig.trailWidth;
        mColors[link.mIndex + 3] = mColors[link.mIndex + 2] = mColors[link.mIndex + 1] = mColors[link.mIndex] = new Color(1, 1, 1, Alpha);

        return link;
    }
};
