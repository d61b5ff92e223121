// Stand-in for Unity's Bounds (UnityEngine): axis-aligned box given by center and size.
namespace UnityEngine
{
	public struct Bounds
	{
		/// <summary>
		/// Read-only here; in Unity, center and size can be set after the box is made.
		/// </summary>
		public readonly Vector3 center;
		public readonly Vector3 size;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

		public Vector3 min { get { return center - size * 0.5f; } }
		public Vector3 max { get { return center + size * 0.5f; } }

		public bool Intersects(Bounds other)
		{
			Vector3 a = min, b = max, c = other.min, d = other.max;
			return a.x <= d.x && b.x >= c.x && a.y <= d.y && b.y >= c.y && a.z <= d.z && b.z >= c.z;
		}
	}
}
