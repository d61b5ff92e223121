// Stand-in for Unity's Time (UnityEngine): frame time advanced by the host.
namespace UnityEngine
{
	public static class Time
	{
		internal const float fixedDeltaTime = 0.02f;

		public static float time { get; private set; }
		public static float deltaTime { get; internal set; }
		internal static int frameCount;

		internal static void Advance(float dt)
		{
			frameCount++;
			deltaTime = dt;
			time += dt;
		}

		internal static void Reset()
		{
			time = deltaTime = 0f;
			frameCount = 0;
		}
	}
}
