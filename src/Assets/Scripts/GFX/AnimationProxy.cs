/*
 * Plays clips by name, forward or backward, on the Animation found on this object or below it.
 * Every playClip overload funnels into the speed-and-mode one, which starts a clip that isn't
 * already playing from its start, or from its end when reversed. ActivateHandler and
 * DeactivateHandler receive clip-end events and pass them to the nearest LevelObject above, unless
 * this object has its own LevelObject.
 */
using UnityEngine;

public class AnimationProxy : CustomBehaviour
{
	private Animation _animation;

	public new Animation animation
	{
		get
		{
			// The lookup is cached after the first find and repeated when the cached one tests
			// null, for example once destroyed.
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
		// The time is set after playClip, so it overrides the start position chosen there.
		animation[clipName].time = time;
	}

	// a clip that is playing goes on from where it is, only its direction changes
	public void playClip(string clipName, float speed, AnimPlayMode mode)
	{
		bool wasPlaying = animation.IsPlaying(clipName);
		animation.Play(clipName);

		AnimationState state = animation[clipName];
		bool reverse = mode == AnimPlayMode.REVERSE;
		state.speed = reverse ? -speed : speed;
		if (!wasPlaying)
			state.time = reverse ? state.length : 0f;
	}

	public void stopPlaying()
	{
		animation.Stop();
	}

	// clip-end events reach the animated model; a model below its level object hands them on
	private LevelObject levelObject
	{
		get
		{
			// A LevelObject on this same object receives the event itself, so returning null keeps
			// it from being called a second time.
			if (GetComponent<LevelObject>() != null)
				return null;
			for (Transform parent = transform.parent; parent != null; parent = parent.parent)
			{
				LevelObject found = parent.GetComponent<LevelObject>();
				if (found != null)
					return found;
			}
			return null;
		}
	}

	private void ActivateHandler()
	{
		LevelObject owner = levelObject;
		if (owner != null)
			owner.ActivateHandler();
	}

	private void DeactivateHandler()
	{
		LevelObject owner = levelObject;
		if (owner != null)
			owner.DeactivateHandler();
	}
}
