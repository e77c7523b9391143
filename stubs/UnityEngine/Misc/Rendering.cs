// Stand-in for Unity's rendering types: cameras, renderers, materials, shaders, textures, meshes, lights. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
	[Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }
	public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7 }
	public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }
	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
	public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
		public RenderTexture targetTexture;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public int cullingMask = -1;
		public bool useOcclusionCulling = true, hdr;
		public DepthTextureMode depthTextureMode;
		public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
		public Rect rect = new Rect(0, 0, 1, 1);
		Matrix4x4? mProjection;

		/// <summary>
		/// When no enabled, active camera is tagged MainCamera, this stub returns the first
		/// enabled, active camera it finds; Unity returns null in that case.
		/// </summary>
		public static Camera main
		{
			get
			{
				Camera any = null;
				foreach (Camera c in FindObjectsOfType<Camera>())
				{
					if (!c || !c.enabled || !c.gameObject.activeInHierarchy) continue;
					if (c.gameObject.tag == "MainCamera") return c;
					if (any == null) any = c;
				}
				return any;
			}
		}

		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : (int)(Screen.width * rect.width); } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : (int)(Screen.height * rect.height); } }
		public float aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } }
		public Matrix4x4 projectionMatrix
		{
			get { return mProjection ?? Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); }
			set { mProjection = value; }
		}

		float TanHalf { get { return Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f); } }

		/// <summary>
		/// Always uses a perspective mapping from fieldOfView and aspect and ignores a
		/// projectionMatrix set by hand, unlike Unity, which uses the camera's actual projection.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float t = TanHalf;
			return new Vector3(0.5f + v.x / (v.z * t * aspect) * 0.5f, 0.5f + v.y / (v.z * t) * 0.5f, v.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * pixelWidth + rect.x * Screen.width, v.y * pixelHeight + rect.y * Screen.height, v.z);
		}

		Vector3 ViewDir(Vector3 v)
		{
			float t = TanHalf;
			return new Vector3((v.x - 0.5f) * 2f * t * aspect, (v.y - 0.5f) * 2f * t, 1f);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v) { return transform.position + transform.rotation * (ViewDir(v) * v.z); }

		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 d = transform.rotation * ViewDir(v);
			return new Ray(transform.position + d * nearClipPlane, d);
		}

		public void Render()
		{
			gameObject.SendMessage("OnPreCull", SendMessageOptions.DontRequireReceiver);
			gameObject.SendMessage("OnPreRender", SendMessageOptions.DontRequireReceiver);
			gameObject.SendMessage("OnPostRender", SendMessageOptions.DontRequireReceiver);
		}

		public void CopyFrom(Camera o)
		{
			fieldOfView = o.fieldOfView; nearClipPlane = o.nearClipPlane; farClipPlane = o.farClipPlane; depth = o.depth;
			targetTexture = o.targetTexture; backgroundColor = o.backgroundColor; clearFlags = o.clearFlags; cullingMask = o.cullingMask;
			useOcclusionCulling = o.useOcclusionCulling; hdr = o.hdr; depthTextureMode = o.depthTextureMode; renderingPath = o.renderingPath;
			rect = o.rect; mProjection = o.mProjection;
			transform.position = o.transform.position; transform.rotation = o.transform.rotation;
			gameObject.layer = o.gameObject.layer;
		}
	}

	public class Renderer : Component
	{
		[SerializeField] Material[] mMaterials;
		bool mInstanced;
		public bool enabled = true, receiveShadows = true;
		public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;

		public Material[] sharedMaterials
		{
			get { if (mMaterials == null) mMaterials = new Material[] { new Material(Shader.Find("Standard")) { name = "Default-Material" } }; return (Material[])mMaterials.Clone(); }
			set { mMaterials = value != null ? (Material[])value.Clone() : new Material[0]; mInstanced = false; }
		}

		public Material sharedMaterial
		{
			get { Material[] m = sharedMaterials; return m.Length > 0 ? m[0] : null; }
			set { Material[] m = sharedMaterials; if (m.Length == 0) m = new Material[1]; m[0] = value; sharedMaterials = m; }
		}

		public Material material
		{
			get
			{
				if (!mInstanced)
				{
					Material[] m = sharedMaterials;
					for (int i = 0; i < m.Length; i++) if (m[i] != null) m[i] = new Material(m[i]) { name = m[i].name + " (Instance)" };
					mMaterials = m;
					mInstanced = true;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; mInstanced = true; }
		}
	}

	public class MeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public Color startColor = Color.white, endColor = Color.white;
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, Texture> sGlobalTextures = new Dictionary<string, Texture>();

		/// <summary>
		/// Any name gives a shader, created and cached on first request; Unity returns null for a
		/// shader it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			lock (sShaders)
				if (!sShaders.TryGetValue(name, out s) || !s) sShaders[name] = s = new Shader { name = name };
			return s;
		}

		public static void SetGlobalTexture(string name, Texture value) { sGlobalTextures[name] = value; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> mProps = new Dictionary<string, object>();
		public Shader shader;

		Material() { name = ""; shader = Shader.Find("Standard"); }
		public Material(Shader shader) { this.shader = shader; name = ""; }
		public Material(Material source)
		{
			shader = source.shader; name = source.name;
			foreach (KeyValuePair<string, object> kv in source.mProps) mProps[kv.Key] = kv.Value;
		}

		public void SetFloat(string n, float v) { mProps[n] = v; }
		public void SetInt(string n, int v) { mProps[n] = (float)v; }
		public void SetColor(string n, Color v) { mProps[n] = v; }
		public void SetVector(string n, Vector4 v) { mProps[n] = v; }
		public void SetTexture(string n, Texture v) { mProps[n] = v; }
		public Texture GetTexture(string n) { object o; mProps.TryGetValue(n, out o); return o as Texture; }
		public void SetTextureOffset(string n, Vector2 v) { mProps[n + "_ST.offset"] = v; }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public TextureWrapMode wrapMode;
	}

	public class Texture2D : Texture
	{
		Color[] mPixels, mPending;
		public Texture2D(int width, int height) { this.width = width; this.height = height; mPixels = new Color[width * height]; }
		public void SetPixels(Color[] colors) { mPending = (Color[])colors.Clone(); }
		public void Apply() { if (mPending != null) mPixels = mPending; mPending = null; }
	}

	public class RenderTexture : Texture
	{
		bool mCreated;
		public int depth;
		public RenderTextureFormat format;
		public bool autoGenerateMips = true, useMipMap;

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; this.depth = depth; this.format = format; }

		/// <summary>
		/// Only flags the texture as created; no GPU memory is allocated as in Unity.
		/// </summary>
		public bool Create() { return mCreated = true; }
		public bool IsCreated() { return mCreated; }
		public void Release() { mCreated = false; }
		public void DiscardContents() { if (!mCreated) Create(); }
	}

	public static class Graphics
	{
		/// <summary>
		/// Ignores source and material and copies no pixels; it only makes sure dest is created.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
			if (dest != null && !dest.IsCreated()) dest.Create();
		}
	}

	public static class RenderSettings
	{
		public static bool fog;
		public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f), ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static float fogDensity = 0.01f, fogStartDistance, fogEndDistance = 300f, ambientIntensity = 1f;
		public static FogMode fogMode = FogMode.ExponentialSquared;
		public static Material skybox;
	}

	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public float intensity = 1f;
		public int cullingMask = -1;
	}

	public class GUIText : Behaviour
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
	}

	public class RectTransform : Transform { }

	public static class Gizmos
	{
		/// <summary>
		/// Empty, so nothing is drawn in the scene view, unlike Unity.
		/// </summary>
		public static void DrawRay(Ray r) { }
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	public class MeshFilter : Component
	{
		[SerializeField] Mesh mShared;
		bool mInstanced;
		public Mesh sharedMesh
		{
			get { if (mShared == null) mShared = new Mesh(); return mShared; }
			set { mShared = value; mInstanced = false; }
		}
		public Mesh mesh
		{
			get
			{
				if (!mInstanced || !mShared) { mShared = mShared ? mShared.Copy() : new Mesh(); mInstanced = true; }
				return mShared;
			}
			set { mShared = value; mInstanced = true; }
		}
	}

	public sealed class Mesh : Object
	{
		Vector3[] mVerts = new Vector3[0], mNormals = new Vector3[0];
		Vector2[] mUv = new Vector2[0];
		Color32[] mColors = new Color32[0];
		List<int[]> mIndices = new List<int[]> { new int[0] };
		List<MeshTopology> mTopology = new List<MeshTopology> { MeshTopology.Triangles };
		Bounds mBounds;

		static T[] Dup<T>(T[] a) { return a != null ? (T[])a.Clone() : new T[0]; }

		public Vector3[] vertices { get { return Dup(mVerts); } set { mVerts = Dup(value); } }
		public Vector3[] normals { get { return Dup(mNormals); } set { mNormals = Dup(value); } }
		public Vector2[] uv { get { return Dup(mUv); } set { mUv = Dup(value); } }
		public Color32[] colors32 { get { return Dup(mColors); } set { mColors = Dup(value); } }
		public int vertexCount { get { return mVerts.Length; } }
		public Bounds bounds { get { return mBounds; } set { mBounds = value; } }

		public int subMeshCount
		{
			get { return mIndices.Count; }
			set
			{
				while (mIndices.Count > value && mIndices.Count > 1) { mIndices.RemoveAt(mIndices.Count - 1); mTopology.RemoveAt(mTopology.Count - 1); }
				while (mIndices.Count < value) { mIndices.Add(new int[0]); mTopology.Add(MeshTopology.Triangles); }
			}
		}

		internal Mesh Copy()
		{
			Mesh m = new Mesh { name = name + " Instance" };
			m.mVerts = Dup(mVerts); m.mNormals = Dup(mNormals); m.mUv = Dup(mUv); m.mColors = Dup(mColors); m.mBounds = mBounds;
			m.mIndices = new List<int[]>(); foreach (int[] ix in mIndices) m.mIndices.Add(Dup(ix));
			m.mTopology = new List<MeshTopology>(mTopology);
			return m;
		}

		public void MarkDynamic() { }

		public void Clear()
		{
			mVerts = new Vector3[0]; mNormals = new Vector3[0]; mUv = new Vector2[0]; mColors = new Color32[0];
			mIndices = new List<int[]> { new int[0] }; mTopology = new List<MeshTopology> { MeshTopology.Triangles }; mBounds = new Bounds();
		}

		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			if (submesh >= subMeshCount) subMeshCount = submesh + 1;
			mIndices[submesh] = Dup(indices);
			mTopology[submesh] = topology;
			RecalculateBounds();
		}

		public void SetTriangles(int[] triangles, int submesh) { SetIndices(triangles, MeshTopology.Triangles, submesh); }
		public int[] GetIndices(int submesh) { return Dup(mIndices[submesh]); }
		public int[] GetTriangles(int submesh) { return mTopology[submesh] == MeshTopology.Triangles ? Dup(mIndices[submesh]) : new int[0]; }

		public void RecalculateBounds()
		{
			if (mVerts.Length == 0) { mBounds = new Bounds(); return; }
			Bounds b = new Bounds(mVerts[0], Vector3.zero);
			foreach (Vector3 v in mVerts) b.Encapsulate(v);
			mBounds = b;
		}

		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[mVerts.Length];
			for (int s = 0; s < mIndices.Count; s++)
			{
				if (mTopology[s] != MeshTopology.Triangles) continue;
				int[] t = mIndices[s];
				for (int i = 0; i + 2 < t.Length; i += 3)
				{
					Vector3 f = Vector3.Cross(mVerts[t[i + 1]] - mVerts[t[i]], mVerts[t[i + 2]] - mVerts[t[i]]);
					n[t[i]] += f; n[t[i + 1]] += f; n[t[i + 2]] += f;
				}
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			mNormals = n;
		}

		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			List<Vector3> verts = new List<Vector3>(), norms = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<Color32> cols = new List<Color32>();
			List<int[]> subs = new List<int[]>();
			List<int> merged = new List<int>();
			foreach (CombineInstance ci in combine)
			{
				Mesh m = ci.mesh;
				if (m == null) continue;
				int offset = verts.Count, n = m.mVerts.Length;
				Matrix4x4 mat = useMatrices ? ci.transform : Matrix4x4.identity;
				for (int i = 0; i < n; i++)
				{
					verts.Add(mat.MultiplyPoint(m.mVerts[i]));
					norms.Add(i < m.mNormals.Length ? mat.MultiplyVector(m.mNormals[i]).normalized : Vector3.zero);
					uvs.Add(i < m.mUv.Length ? m.mUv[i] : Vector2.zero);
					cols.Add(i < m.mColors.Length ? m.mColors[i] : new Color32(255, 255, 255, 255));
				}
				int[] src = m.mIndices[Mathf.Clamp(ci.subMeshIndex, 0, m.mIndices.Count - 1)], dst = new int[src.Length];
				for (int i = 0; i < src.Length; i++) dst[i] = src[i] + offset;
				if (mergeSubMeshes) merged.AddRange(dst); else subs.Add(dst);
			}
			mVerts = verts.ToArray(); mNormals = norms.ToArray(); mUv = uvs.ToArray(); mColors = cols.ToArray();
			if (mergeSubMeshes || subs.Count == 0) subs = new List<int[]> { merged.ToArray() };
			mIndices = subs;
			mTopology = new List<MeshTopology>();
			foreach (int[] s in subs) mTopology.Add(MeshTopology.Triangles);
			RecalculateBounds();
		}
	}
}
