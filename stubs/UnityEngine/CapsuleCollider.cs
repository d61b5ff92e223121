// Stand-in for Unity's CapsuleCollider (UnityEngine): capsule of radius and height along direction (0 = x, 1 = y, 2 = z).
namespace UnityEngine
{
	/// <summary>
	/// Shape turns the capsule into a world segment and radius; a ray hit is the nearest entry into
	/// the side cylinder or either end sphere, and an origin inside gives no hit.
	/// </summary>
	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;

		// world segment ends and radius
		void Shape(out Vector3 p0, out Vector3 p1, out float r)
		{
			Vector3 s = AbsScale(transform);
			float along = s[direction];
			r = radius * Mathf.Max(s[(direction + 1) % 3], s[(direction + 2) % 3]);
			float half = Mathf.Max(height * along * 0.5f - r, 0f);
			Vector3 axis = Vector3.zero;
			axis[direction] = 1f;
			axis = transform.rotation * axis;
			Vector3 c = WorldCenter(center);
			p0 = c - axis * half;
			p1 = c + axis * half;
		}

		internal override bool IntersectRay(Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
		{
			Vector3 p0, p1;
			float r;
			Shape(out p0, out p1, out r);
			t = float.PositiveInfinity;
			normal = Vector3.zero;
			Vector3 seg = p1 - p0;
			float len = seg.magnitude;
			Vector3 a = len > 1E-06f ? seg / len : Vector3.up;
			Vector3 m = origin - p0;
			float s0 = Mathf.Clamp(Vector3.Dot(m, a), 0f, len);
			if ((origin - (p0 + a * s0)).sqrMagnitude <= r * r) return false;
			if (len > 1E-06f)
			{
				Vector3 dp = dir - a * Vector3.Dot(dir, a), mp = m - a * Vector3.Dot(m, a);
				float qa = Vector3.Dot(dp, dp), qb = Vector3.Dot(mp, dp), qc = Vector3.Dot(mp, mp) - r * r;
				float disc = qb * qb - qa * qc;
				if (qa > 1E-12f && disc >= 0f)
				{
					float tc = (-qb - Mathf.Sqrt(disc)) / qa;
					float s = Vector3.Dot(m + dir * tc, a);
					if (tc >= 0f && s >= 0f && s <= len)
					{
						t = tc;
						normal = (mp + dp * tc) / r;
					}
				}
			}
			float ts;
			Vector3 ns;
			if (RaySphere(origin, dir, p0, r, out ts, out ns) && ts < t) { t = ts; normal = ns; }
			if (RaySphere(origin, dir, p1, r, out ts, out ns) && ts < t) { t = ts; normal = ns; }
			return !float.IsPositiveInfinity(t);
		}

		internal override Vector3 Support(Vector3 dir)
		{
			Vector3 p0, p1;
			float r;
			Shape(out p0, out p1, out r);
			return (Vector3.Dot(dir, p1 - p0) >= 0f ? p1 : p0) + dir.normalized * r;
		}
	}
}
