// Stand-in for Unity's AnimationState (UnityEngine): the play state of one clip of an Animation.
namespace UnityEngine
{
	public sealed class AnimationState
	{
		public string name { get; }
		public AnimationClip clip { get; }
		public bool enabled { get; set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;

		public float length { get { return clip.length; } }

		internal AnimationState(string name, AnimationClip clip)
		{
			this.name = name;
			this.clip = clip;
		}
	}
}
