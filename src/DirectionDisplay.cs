/*
 * Draws a three-segment strip of quads under the controlled tank that follows the analog stick.
 * Start builds a dynamic mesh once. Update parents the strip to the tank the first time it finds
 * one, eases length and offset toward stick-driven targets, and rewrites vertex positions and
 * colors every frame.
 */
using UnityEngine;

public class DirectionDisplay : MonoBehaviour
{
	private const int Segments = 3;

	private static readonly Color32 forwardColor = new Color32(32, 222, 64, 160);

	private static readonly Color32 backColor = new Color32(222, 64, 16, 160);

	public float elevation;

	public float length;

	public float lengthFalloff;

	public float segmentLength;

	public float segmentMinWidth;

	public float segmentMaxWidth;

	public float test;

	public float offset;

	private Transform mTank;

	private MeshFilter mFilter;

	private Mesh mMesh;

	private Vector3[] mVertices;

	private Color32[] mColors;

	private float mCurrentLength;

	private float mCurrentOffset;

	private void Start()
	{
		mFilter = base.gameObject.AddComponent<MeshFilter>();
		// Three segments of four corners each give 12 vertices, and two triangles per segment give
		// 18 indices.
		mVertices = new Vector3[12];
		Vector2[] uvs = new Vector2[12];
		mColors = new Color32[12];
		int[] indices = new int[18];
		int vertex = 0;
		int index = 0;
		for (int i = 0; i < Segments; i++)
		{
			mVertices[vertex] = mVertices[vertex + 1] = mVertices[vertex + 2] = mVertices[vertex + 3] = Vector3.zero;
			mColors[vertex] = mColors[vertex + 1] = mColors[vertex + 2] = mColors[vertex + 3] = forwardColor;
			uvs[vertex] = new Vector2(0f, 0f);
			uvs[vertex + 1] = new Vector2(1f, 0f);
			uvs[vertex + 2] = new Vector2(0f, 1f);
			uvs[vertex + 3] = new Vector2(1f, 1f);
			indices[index] = vertex;
			indices[index + 1] = vertex + 3;
			indices[index + 2] = vertex + 1;
			indices[index + 3] = vertex;
			indices[index + 4] = vertex + 2;
			indices[index + 5] = vertex + 3;
			index += 6;
			vertex += 4;
		}
		mMesh = new Mesh();
		mMesh.hideFlags = HideFlags.HideAndDontSave;
		mMesh.MarkDynamic();
		mMesh.vertices = mVertices;
		mMesh.uv = uvs;
		mMesh.colors32 = mColors;
		mMesh.SetIndices(indices, MeshTopology.Triangles, 0);
		mFilter.mesh = mMesh;
	}

	private void Update()
	{
		if (!mTank)
		{
			mTank = Player.controlled.transform;
			base.transform.SetParent(mTank, false);
		}
		if (mTank)
		{
			// These work out to curve = -|x|·test and bend = x·test: with x = 0.5 and test = 0.4
			// they are -0.2 and 0.2.
			float curve = (0f - Mathf.Abs(AnalogStick.value.x)) * test;
			float bend = Mathf.Sign(AnalogStick.value.x);
			bend *= 0f - curve;
			float y = AnalogStick.value.y;
			// lengthFalloff blends between full and reduced length by stick y. With length 10 and
			// lengthFalloff 0.5, |y| = 1 gives 10 and y = 0 gives 5; backing scales the result by
			// a further 0.7.
			float targetLength = length * (Mathf.Abs(y) * lengthFalloff + 1f - lengthFalloff);
			if (AnalogStick.backing < 0)
			{
				targetLength *= 0.7f;
			}
			mCurrentLength = Mathf.Lerp(mCurrentLength, targetLength, Time.deltaTime * 10f);
			mCurrentOffset = Mathf.Lerp(mCurrentOffset, offset * Mathf.Abs(y), Time.deltaTime * 10f);
			float step = 0.5f;
			float t = 0f;
			int vertex = 0;
			for (int i = 0; i < Segments; i++)
			{
				// Quads are placed only while stick y is below zero; otherwise each quad collapses
				// to the origin and draws nothing.
				if (y < 0f)
				{
					// Backing mirrors the whole path through the tank's origin and switches to the
					// reddish color.
					float sign = ((AnalogStick.backing >= 0) ? 1f : (-1f));
					// t is 0, 0.5 and 1 for the three segments, tracing z = curve·t² + t and x =
					// bend·t before scaling by the smoothed length.
					float z = curve * t * t + t;
					float x = bend * t;
					Vector3 position = new Vector3(x * sign, 0.1f, z * sign);
					position *= mCurrentLength;
					// This vector is perpendicular to the path's tangent (bend, 0, 2·curve·t + 1),
					// so each quad spans across the path. Its width grows from segmentMinWidth at
					// t = 0 to segmentMaxWidth at t = 1.
					Vector3 side = new Vector3(2f * curve * t + 1f, 0f, 0f - bend) * sign;
					side.Normalize();
					side *= t * (segmentMaxWidth - segmentMinWidth) + segmentMinWidth;
					Vector3 along = Vector3.Cross(side, Vector3.up).normalized * segmentLength;
					position.z += mCurrentOffset * sign;
					mVertices[vertex] = position - side - along;
					mVertices[vertex + 1] = position + side - along;
					mVertices[vertex + 2] = position - side + along;
					mVertices[vertex + 3] = position + side + along;
					mColors[vertex] = mColors[vertex + 1] = mColors[vertex + 2] = mColors[vertex + 3] = ((AnalogStick.backing >= 0) ? forwardColor : backColor);
				}
				else
				{
					mVertices[vertex] = mVertices[vertex + 1] = mVertices[vertex + 2] = mVertices[vertex + 3] = Vector3.zero;
				}
				vertex += 4;
				t += step;
			}
		}
		mMesh.vertices = mVertices;
		mMesh.colors32 = mColors;
		mFilter.mesh = mMesh;
	}
}
