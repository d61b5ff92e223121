// Stand-in for Unity's Ray (UnityEngine): origin and normalized direction.
namespace UnityEngine
{
	public struct Ray
	{
		public readonly Vector3 origin;
		public readonly Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}
}
