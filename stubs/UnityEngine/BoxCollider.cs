// Stand-in for Unity's BoxCollider (UnityEngine): box of size around center, oriented and scaled by the transform.
namespace UnityEngine
{
	/// <summary>
	/// The ray goes into the box's local frame and a slab test keeps the latest entry axis for the
	/// normal; Support adds each signed half-extent to reach the farthest corner.
	/// </summary>
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		Vector3 halfExtents { get { return Vector3.Scale(size, AbsScale(transform)) * 0.5f; } }

		internal override bool IntersectRay(Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
		{
			t = 0f;
			normal = Vector3.zero;
			Quaternion rot = transform.rotation, inv = Quaternion.Inverse(rot);
			Vector3 o = inv * (origin - WorldCenter(center)), d = inv * dir, h = halfExtents;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1;
			float side = 0f;
			bool inside = true;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(o[i]) > h[i]) inside = false;
				if (Mathf.Abs(d[i]) < 1E-08f)
				{
					if (Mathf.Abs(o[i]) > h[i]) return false;
					continue;
				}
				float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > tmin) { tmin = t1; axis = i; side = d[i] > 0f ? -1f : 1f; }
				if (t2 < tmax) tmax = t2;
			}
			if (inside || axis < 0 || tmin > tmax || tmin < 0f) return false;
			Vector3 n = Vector3.zero;
			n[axis] = side;
			t = tmin;
			normal = rot * n;
			return true;
		}

		internal override Vector3 Support(Vector3 dir)
		{
			Quaternion rot = transform.rotation;
			Vector3 h = halfExtents, p = WorldCenter(center);
			Vector3 r = rot * Vector3.right, u = rot * Vector3.up, f = rot * Vector3.forward;
			p += r * (Vector3.Dot(dir, r) >= 0f ? h.x : -h.x);
			p += u * (Vector3.Dot(dir, u) >= 0f ? h.y : -h.y);
			p += f * (Vector3.Dot(dir, f) >= 0f ? h.z : -h.z);
			return p;
		}
	}
}
