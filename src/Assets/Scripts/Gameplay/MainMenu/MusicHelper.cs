/*
 * Plays one music clip on its own AudioSource at the music volume, independent of listener volume,
 * and owns its GameObject's lifetime. Non-looping clips destroy it when playback ends, and looping
 * ones live until StopSound or a fade. Destruction deregisters it from SoundManager.
 */
using UnityEngine;
using System.Collections;


public class MusicHelper : CustomBehaviour
{
	#region vars

	private AudioSource _audio;
	private string _key;
	#endregion


	public string key
	{
		get
		{
			return _key;
		}
	}

	public bool isLoop
	{
		get
		{
			return _audio.loop;
		}
	}

	private void Awake()
	{
		_audio = audio;
		_audio.ignoreListenerVolume = true;
		_audio.playOnAwake = false;
		_audio.volume = SoundManager.MUSIC_VOLUME;
	}

	private void OnDestroy()
	{
		SoundManager.RemoveMsuic(this);
	}

	public void PlaySound(string key, AudioClip sound, bool throughScenes, bool loopPlay = false)
	{
		if (throughScenes)
		{
			UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
		}

		_key = key;

		_audio.loop = loopPlay;
		_audio.clip = sound;
		_audio.Play();

		if (!loopPlay)
		{
			StartCoroutine(AutoRemove());
		}
	}

	#region fade
	public void StopSound()
	{
		UnityEngine.Object.Destroy(this.gameObject);
	}

	public void StopSoundWithFade(float intensity = 0.5f)
	{
		// Stopping coroutines first keeps AutoRemove from destroying the object mid-fade; volume
		// falls by intensity per second, so 0.5 empties a full-volume track in 2 s.
		StopAllCoroutines();
		StartCoroutine(FadeAndStop(intensity));
	}

	

	private IEnumerator FadeAndStop(float intensity)
	{
		while (_audio.volume > 0f)
		{
			_audio.volume -= intensity * Time.deltaTime;
			yield return null;
		}

		UnityEngine.Object.Destroy (this.gameObject);
	}

	private IEnumerator AutoRemove()
	{
		while (_audio.isPlaying)
		{
			yield return null;
		}

		UnityEngine.Object.Destroy (this.gameObject);
	}
	#endregion
}
