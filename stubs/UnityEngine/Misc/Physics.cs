// Stand-in for Unity's physics types and Terrain: they hold what is set on them; nothing is simulated and a query finds no collider.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }
	}

	public class BoxCollider : Collider { public Vector3 size = Vector3.one; }
	public class MeshCollider : Collider { }
	public class TerrainCollider : Collider { }

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public bool isKinematic, useGravity = true;
	}

	public struct ContactPoint
	{
		public Vector3 normal;
		public float separation;
	}

	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts = new ContactPoint[0];
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
	}

	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = new RaycastHit(); return false; }
	}

	public struct LayerMask
	{
		static readonly List<string> sNames = new List<string>();
		static readonly string[] sBuiltin = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
		const int FirstUserLayer = 12, LastUserLayer = 26;
		public int value;

		public static int NameToLayer(string name)
		{
			if (string.IsNullOrEmpty(name)) return -1;
			int i = System.Array.IndexOf(sBuiltin, name);
			if (i >= 0) return i;
			lock (sNames)
			{
				i = sNames.IndexOf(name);
				// An unknown name takes the next free layer from 12 to 26; Unity returns -1 for
				// any undefined name.
				if (i < 0 && FirstUserLayer + sNames.Count <= LastUserLayer) { sNames.Add(name); i = sNames.Count - 1; }
				return i < 0 ? -1 : FirstUserLayer + i;
			}
		}

		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
	}

	public class Terrain : Behaviour
	{
		public float basemapDistance = 1000f, heightmapPixelError = 5f;

		public static Terrain activeTerrain
		{
			get
			{
				foreach (Terrain t in FindObjectsOfType<Terrain>()) if (t && t.enabled) return t;
				return null;
			}
		}

		/// <summary>
		/// Always 0 here; Unity samples the heightmap.
		/// </summary>
		public float SampleHeight(Vector3 worldPosition) { return 0f; }
	}
}
