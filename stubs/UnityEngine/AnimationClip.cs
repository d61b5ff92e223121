// Stand-in for Unity's AnimationClip (UnityEngine): a named clip of a length in seconds, its wrap mode and events; no curves.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		internal readonly List<AnimationEvent> eventList = new List<AnimationEvent>();

		public float length { get; private set; }
		public WrapMode wrapMode { get; set; }

		public AnimationClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		public void AddEvent(AnimationEvent evt)
		{
			eventList.Add(evt);
		}
	}

	public enum WrapMode
	{
		Default,
		Loop
	}
}
