/*
 * Plays one sound effect for a sender and key at the sound volume. Unlike the music helper it is
 * not destroyed; it is stopped and handed back through SoundManager.RemoveSoud when a non-looping
 * clip ends, on StopSound, or after a fade.
 */
using UnityEngine;
using System.Collections;


public class SoundHelper : CustomBehaviour
{
	#region vars
	private AudioSource _audio;
	private object _sender;
	private string _key;
	private bool _isLooped;
	#endregion


	public object sender
	{
		get
		{
			return _sender;
		}
	}

	public string key
	{
		get
		{
			return _key;
		}
	}

	public bool isLooped
	{
		get
		{
			return _isLooped;
		}
	}

	private void Awake()
	{
		_audio = audio;
		_audio.ignoreListenerVolume = true;
		_audio.playOnAwake = false;
		_audio.volume = SoundManager.SOUND_VOLUME;
	}

	public void PlaySound(object sender, string key, AudioClip sound, bool loopPlay = false)
	{
		_sender = sender;
		_isLooped = loopPlay;
		_key = key;

		_audio.loop = loopPlay;
		_audio.clip = sound;
		_audio.Play();

		if (!loopPlay)
		{
			StartCoroutine(AutoReturn());
		}
	}

	#region fade
	public void StopSound()
	{
        StopAllCoroutines ();
        _audio.Stop ();
        SoundManager.RemoveSoud(this);
	}

	public void StopSoundWithFade(float intensity = 2f)
	{
        // Cleared first so the sound no longer reports as looped while fading; the default rate of
        // 2 silences a full-volume clip in half a second.
        _isLooped = false;
        
        StopAllCoroutines ();
		StartCoroutine(FadeAndStop(intensity));
	}

	private IEnumerator FadeAndStop(float intensity)
	{
		while (_audio.volume > 0f)
		{
			_audio.volume -= intensity * Time.deltaTime;
			yield return null;
		}

		StopSound ();
	}

	private IEnumerator AutoReturn()
	{
		while (_audio.isPlaying)
		{
			yield return null;
		}

		StopSound();
	}
	#endregion
}
