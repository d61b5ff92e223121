// Stand-in for Unity's AnimationEvent (UnityEngine): a message sent to the animated GameObject when the clip's time passes `time`.
namespace UnityEngine
{
	public sealed class AnimationEvent
	{
		public string functionName;
		public float time;
		public string stringParameter;
		public float floatParameter;
		public int intParameter;

		// the one parameter a stand-in SendMessage can pass: the first set of string, float, int
		internal object parameter
		{
			get
			{
				if (stringParameter != null)
					return stringParameter;
				if (floatParameter != 0f)
					return floatParameter;
				if (intParameter != 0)
					return intParameter;
				return null;
			}
		}
	}
}
