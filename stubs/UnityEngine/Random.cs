// Stand-in for Unity's Random (UnityEngine): seedable random numbers.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random _random = new System.Random();

		public static int seed { set { _random = new System.Random(value); } }
		public static float value { get { return (float)_random.NextDouble(); } }
		public static int Range(int min, int max) { return max <= min ? min : _random.Next(min, max); }
		public static float Range(float min, float max) { return min + (max - min) * value; }
	}
}
