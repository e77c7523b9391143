/*
 * Merges the meshes of this object's direct children into one mesh drawn by its own MeshRenderer,
 * and hides the children's renderers while this component is enabled. Start runs Collect, which
 * registers every child that has both a MeshFilter and a MeshRenderer. AddObject and RemoveObject
 * only set mNeedRebuild. The next Update combines the meshes in this object's local space and then
 * rebuilds one triangle list per material. The static batched counter tracks how many child
 * renderers are currently hidden by all batchers together.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class Batcher : MonoBehaviour
{
	/// <summary>
	/// Shared by every Batcher: incremented per child hidden in Collect, and adjusted by the whole
	/// list size on enable and disable.
	/// </summary>
	public static int batched;
	private MeshRenderer mRenderer;
	private MeshFilter mFilter;
	private List<BatchedObject> mBatchedObjects = new List<BatchedObject>();
	private bool mNeedRebuild = false;
	private Material mRefMaterial;

	private class BatchedObject
	{
		public GameObject mObject;
		public Animation mAnimation;
		public BatchedObject(GameObject obj, Animation anim)
		{
			mObject = obj;
			mAnimation = anim;
		}
	};


	// Use this for initialization
	void Start()
	{
		mRenderer = GetComponent<MeshRenderer>();
		mFilter = GetComponent<MeshFilter>();
		// Gives this filter its own empty mesh, which each rebuild clears and refills.
		mFilter.mesh = new Mesh();
		mRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		mRenderer.receiveShadows = false;
		Collect();
	}

	void OnEnable()
	{
		// On the first enable OnEnable runs before Start, while mRenderer is still null, so that
		// first count comes from Collect instead.
		if (mRenderer)
		{
			foreach (BatchedObject obj in mBatchedObjects)
			{
				obj.mObject.GetComponent<MeshRenderer>().enabled = false;
			}
			mRenderer.enabled = true;
			batched += mBatchedObjects.Count;
		}
	}

	void OnDisable()
	{
		if (mRenderer)
		{
			foreach (BatchedObject obj in mBatchedObjects)
			{
				obj.mObject.GetComponent<MeshRenderer>().enabled = true;
			}
			mRenderer.enabled = false;
			batched -= mBatchedObjects.Count;
		}
	}

	void Collect()
	{
		foreach (Transform t in transform)
		{
			MeshFilter mf = t.GetComponent<MeshFilter>();
			if (!mf)
			{
				continue;
			}
			MeshRenderer mr = t.GetComponent<MeshRenderer>();
			if (!mr)
			{
				continue;
			}
			mr.enabled = false;
			batched++;
			// Only the first qualifying child supplies materials; the combined mesh is drawn with
			// that child's material list, and later children's materials are not consulted.
			if (mRefMaterial == null)
			{
				mRenderer.sharedMaterials = mr.sharedMaterials;
				mRefMaterial = mr.sharedMaterial;
			}
			AddObject(t.gameObject);
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (mNeedRebuild)
		{
			CombineInstance[] ci = new CombineInstance[mBatchedObjects.Count];
			for (int i = 0; i < mBatchedObjects.Count; ++i)
			{
				ci[i].mesh = mBatchedObjects[i].mObject.GetComponent<MeshFilter>().mesh;
				Transform t = mBatchedObjects[i].mObject.transform;
				// Uses each child's local TRS, so the combined vertices sit in this object's space
				// and its own transform places them in the world.
				ci[i].transform = Matrix4x4.TRS(t.localPosition,
					t.localRotation,
					t.localScale);
				ci[i].subMeshIndex = 0;
			}

			mFilter.mesh.Clear();
			mFilter.mesh.subMeshCount = mRenderer.sharedMaterials.Length;
			// Merging submeshes first yields one index list; MergeTriangles then replaces it with
			// per-material lists taken from each source mesh's submeshes.
			mFilter.mesh.CombineMeshes(ci, true, true);
			MergeTriangles(ci);

			mNeedRebuild = false;
		}

		UpdateAnimatedVertices();
	}

	void AddObject(GameObject obj, Animation anim = null)
	{
		mBatchedObjects.Add(new BatchedObject(obj, anim));
		mNeedRebuild = true;
	}

	void RemoveObject(GameObject obj)
	{
		int index = 0;
		for (; index < mBatchedObjects.Count; ++index)
		{
			if (obj == mBatchedObjects[index].mObject)
			{
				break;
			}
		}
		if (index < mBatchedObjects.Count)
		{
			mBatchedObjects.RemoveAt(index);
			mNeedRebuild = true;
		}
	}

	/// <summary>
	/// Rebuilds submesh j of the combined mesh from submesh j of every source mesh. The first pass
	/// counts indices per submesh to size the arrays. The counts are then reset and reused as write
	/// cursors. The second pass shifts each mesh's indices by the vertices of all earlier meshes.
	/// Example: mesh A has 4 vertices and mesh B has triangles [0,2,3]; B is written as [4,6,7].
	/// </summary>
	void MergeTriangles(CombineInstance[] meshes)
	{
		int[] triCounts = new int[mRenderer.sharedMaterials.Length];
		int j;
		for (j = 0; j < triCounts.Length; ++j)
		{
			triCounts[j] = 0;
		}
		int i, k;
		for (i = 0; i < meshes.Length; ++i)
		{
			for (k = 0; k < triCounts.Length; ++k)
			{
				triCounts[k] += meshes[i].mesh.GetTriangles(k).Length;
			}
		}
		int[][] tris = new int[triCounts.Length][];
		for (j = 0; j < triCounts.Length; ++j)
		{
			tris[j] = new int[triCounts[j]];
		}
		int offset = 0;
		for (int h = 0; h < triCounts.Length; ++h)
		{
			triCounts[h] = 0;
		}

		for (i = 0; i < meshes.Length; ++i)
		{
			for (j = 0; j < triCounts.Length; ++j)
			{
				int[] tmp = meshes[i].mesh.GetTriangles(j);

				for (k = 0; k < tmp.Length; ++k)
				{
					tris[j][k + triCounts[j]] = offset + tmp[k];
				}

				triCounts[j] += tmp.Length;
			}
			// Relies on the combined vertex order following the order of the CombineInstance
			// array.
			offset += meshes[i].mesh.vertexCount;
		}

		mFilter.mesh.subMeshCount = triCounts.Length;
		for (j = 0; j < triCounts.Length; ++j)
		{
			mFilter.mesh.SetTriangles(tris[j], j);
		}
	}

	void UpdateAnimatedVertices()
	{
		// Skips the vertex rewrite entirely unless at least one entry has an Animation that is
		// playing.
		bool refresh = false;
		foreach (BatchedObject obj in mBatchedObjects)
		{
			if (obj.mAnimation != null)
			{
				if (obj.mAnimation.isPlaying)
				{
					refresh = true;
					break;
				}
			}
		}

		if (refresh)
		{
			Vector3[] verts = mFilter.mesh.vertices;
			int offset = 0;
			// The offset advances for every entry, animated or not, so each object's block lines
			// up with its place in the combined vertex array.
			foreach (BatchedObject obj in mBatchedObjects)
			{
				Mesh m = obj.mObject.GetComponent<MeshFilter>().mesh;
				if (obj.mAnimation != null)
				{
					if (obj.mAnimation.isPlaying)
					{
						Matrix4x4 mat = obj.mObject.transform.localToWorldMatrix;
						for (int i = 0; i < m.vertexCount; ++i)
						{
							verts[i + offset] = mat.MultiplyPoint(m.vertices[i]);
						}
					}
				}
				offset += m.vertexCount;
			}
			mFilter.mesh.vertices = verts;
		}
	}

	/// <summary>
	/// Does nothing when the object has no parent, or when its parent has no Batcher.
	/// </summary>
	public static void Remove(GameObject obj)
	{
		Transform t = obj.transform.parent;
		if (t)
		{
			Batcher bt = t.GetComponent<Batcher>();
			if (bt)
			{
				bt.RemoveObject(obj);
			}
		}
	}
}
