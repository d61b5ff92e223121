// Stand-in for Unity's AudioClip (UnityEngine): a named sound of a length in seconds; no samples.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; private set; }

		/// <summary>
		/// Takes a length in seconds here; Unity's AudioClip.Create takes a sample count, channels
		/// and frequency.
		/// </summary>
		public static AudioClip Create(string name, float length)
		{
			return new AudioClip { name = name, length = length };
		}
	}
}
