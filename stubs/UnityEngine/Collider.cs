// Stand-in for Unity's Collider (UnityEngine): a convex shape placed by its transform, used by Physics.
namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger;

		public Bounds bounds
		{
			get
			{
				Vector3 lo = new Vector3(Support(Vector3.left).x, Support(Vector3.down).y, Support(Vector3.back).z);
				Vector3 hi = new Vector3(Support(Vector3.right).x, Support(Vector3.up).y, Support(Vector3.forward).z);
				return new Bounds((lo + hi) * 0.5f, hi - lo);
			}
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			float t;
			Vector3 normal;
			if (!IntersectRay(ray.origin, ray.direction, out t, out normal) || t > distance) return false;
			hitInfo.point = ray.origin + ray.direction * t;
			hitInfo.normal = normal;
			hitInfo.distance = t;
			hitInfo.collider = this;
			return true;
		}

		// first entry of the ray origin + t * dir (dir normalized, t >= 0); false when missing or when the origin is inside
		internal abstract bool IntersectRay(Vector3 origin, Vector3 dir, out float t, out Vector3 normal);

		// farthest world point of the shape along dir
		internal abstract Vector3 Support(Vector3 dir);

		internal Vector3 WorldCenter(Vector3 localCenter) { return transform.TransformPoint(localCenter); }

		internal static Vector3 AbsScale(Transform t)
		{
			Vector3 s = t.lossyScale;
			return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
		}

		// ray against a sphere; false when the origin is inside
		internal static bool RaySphere(Vector3 origin, Vector3 dir, Vector3 c, float r, out float t, out Vector3 normal)
		{
			t = 0f;
			normal = Vector3.zero;
			Vector3 m = origin - c;
			float cc = Vector3.Dot(m, m) - r * r;
			if (cc <= 0f) return false;
			float b = Vector3.Dot(m, dir);
			float disc = b * b - cc;
			if (b > 0f || disc < 0f) return false;
			t = -b - Mathf.Sqrt(disc);
			normal = (origin + dir * t - c) / r;
			return true;
		}
	}
}
