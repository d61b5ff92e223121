// Stand-in for Unity's AudioSource (UnityEngine): plays its clip for the clip's length, or until stopped when looping; no sound.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		private bool _playing;
		private float _time;
		private int _awakeOwner;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public bool playOnAwake { get; set; } = true;
		public bool ignoreListenerVolume { get; set; }

		public bool isPlaying { get { return _playing && enabled && gameObject.activeInHierarchy; } }

		public void Play()
		{
			_playing = clip != null;
			_time = 0f;
		}

		public void Stop()
		{
			_playing = false;
			_time = 0f;
		}

		internal override void EngineTick()
		{
			// the first frame this source (or a clone of it) is active stands for its wake-up
			if (_awakeOwner != GetInstanceID())
			{
				_awakeOwner = GetInstanceID();
				if (playOnAwake && clip != null)
					Play();
			}
			if (!_playing || loop)
				return;
			_time += Time.deltaTime;
			if (clip == null || _time >= clip.length)
				Stop();
		}
	}
}
