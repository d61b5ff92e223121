// Stand-in for Unity's SphereCollider (UnityEngine): sphere of radius around center, scaled by the largest axis of the transform.
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		float worldRadius
		{
			get
			{
				Vector3 s = AbsScale(transform);
				return radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z));
			}
		}

		internal override bool IntersectRay(Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
		{
			return RaySphere(origin, dir, WorldCenter(center), worldRadius, out t, out normal);
		}

		internal override Vector3 Support(Vector3 dir)
		{
			return WorldCenter(center) + dir.normalized * worldRadius;
		}
	}
}
