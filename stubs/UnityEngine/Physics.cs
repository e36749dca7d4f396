// Stand-in for UnityEngine's physics: colliders are world-space boxes (a BoxCollider's center and size under its
// transform) and Physics.Raycast/Linecast test them; a Rigidbody keeps its velocity.
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.one); } }

		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBounds;
				var b = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
				Vector3 e = local.extents;
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}

		/// <summary>
		/// This stub tests the ray against the collider's world-space axis-aligned bounds, so a
		/// rotated box reports hits in its corners, unlike Unity, which tests the collider's actual
		/// shape.
		/// </summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			float d;
			hitInfo = new RaycastHit();
			if (!bounds.IntersectRay(ray, out d) || d > maxDistance)
				return false;
			hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = this };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }

		public Vector3 size { get; set; } = Vector3.one;

		internal override Bounds LocalBounds { get { return new Bounds(center, size); } }
	}

	/// <summary>
	/// This stub only stores velocity; nothing ever moves the body, unlike Unity, whose physics
	/// steps move the body by its velocity.
	/// </summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }

		public float distance { get; set; }

		public Collider collider { get; set; }
	}

	/// <summary>
	/// This LayerMask holds no value and has no int conversion, unlike Unity's.
	/// </summary>
	public struct LayerMask
	{
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = hits.Length == 0 ? new RaycastHit() : hits.OrderBy(h => h.distance).First();
			return hits.Length > 0;
		}

		// Every enabled collider on the mask's layers that the ray meets within that distance (NGUI's camera picks among them).
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			var hits = new System.Collections.Generic.List<RaycastHit>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0))
			{
				RaycastHit h;
				if (c.Raycast(ray, out h, maxDistance))
					hits.Add(h);
			}
			return hits.ToArray();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, DefaultRaycastLayers);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
		{
			RaycastHit hit;
			return Raycast(new Ray(start, end - start), out hit, (end - start).magnitude, layerMask);
		}
	}
}
