// Stand-in for Unity's AnimationEvent (UnityEngine): a message sent to the animated GameObject when the clip's time passes `time`.
namespace UnityEngine
{
	public sealed class AnimationEvent
	{
		public string functionName;
		public float time;
	}
}
