// Stand-in for Unity's ParticleSystem (UnityEngine): plays (with its child systems) for its duration, or until stopped when looping; no particles are simulated.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		private bool _playing;
		private float _startTime;

		public bool loop { get; set; } = true;
		public float duration { get; set; } = 5f;
		public bool enableEmission { get; set; } = true;
		public Color startColor { get; set; } = Color.white;

		public bool isPlaying { get { return _playing && (loop || Time.time - _startTime < duration); } }

		public void Play()
		{
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
			{
				if (!ps.isPlaying)
					ps._startTime = Time.time;
				ps._playing = true;
			}
		}

		public void Stop()
		{
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
				ps._playing = false;
		}
	}
}
