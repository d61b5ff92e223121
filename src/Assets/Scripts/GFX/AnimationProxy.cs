using UnityEngine;

public class AnimationProxy : CustomBehaviour
{
	private Animation _animation;

	public new Animation animation
	{
		get
		{
			if (_animation == null)
				_animation = GetComponentInChildren<Animation>();
			return _animation;
		}
	}

	public bool isPlaying
	{
		get { return animation.isPlaying; }
	}

	public bool isPlayingNow(string clipName)
	{
		return animation.IsPlaying(clipName);
	}

	public void playClip(string clipName)
	{
		playClip(clipName, 1f, AnimPlayMode.FORWARD);
	}

	public void playClip(string clipName, AnimPlayMode mode)
	{
		playClip(clipName, 1f, mode);
	}

	public void playClip(string clipName, AnimPlayMode mode, float time)
	{
		playClip(clipName, 1f, mode);
		animation[clipName].time = time;
	}

	// a clip that is playing goes on from where it is, only its direction changes
	public void playClip(string clipName, float speed, AnimPlayMode mode)
	{
		bool wasPlaying = animation.IsPlaying(clipName);
		animation.Play(clipName);

		AnimationState state = animation[clipName];
		switch (mode)
		{
			case AnimPlayMode.FORWARD:
				state.speed = speed;
				if (!wasPlaying) state.time = 0f;
				break;
			case AnimPlayMode.REVERSE:
				state.speed = -speed;
				if (!wasPlaying) state.time = state.length;
				break;
			default:
				state.speed = state.speed < 0f ? -speed : speed;
				break;
		}
	}

	public void stopPlaying()
	{
		animation.Stop();
	}
}
