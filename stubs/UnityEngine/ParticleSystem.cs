// Stand-in for Unity's ParticleSystem (UnityEngine): plays (with its child systems) until stopped; no particles are simulated.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool enableEmission { get; set; } = true;
		public Color startColor { get; set; } = Color.white;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
				ps.isPlaying = true;
		}

		public void Stop()
		{
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
				ps.isPlaying = false;
		}
	}
}
