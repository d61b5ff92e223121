// Stand-in for Unity's Screen (UnityEngine): screen size in pixels, set by the host.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; internal set; }
		public static int height { get; internal set; }
	}
}
