/*
 * Activates only the preset that matches the platform's hardware level, either on Awake or on the
 * first read of enabledPreset.
 */
using UnityEngine;

public class QualityHelper : CustomBehaviour
{
	public Transform[] presets; // by HardwareLevel: LOW, MIDDLE, HIGH

	private Transform _enabledPreset;

	public Transform enabledPreset
	{
		get
		{
			if (_enabledPreset == null)
				EnablePreset();
			return _enabledPreset;
		}
	}

	void Awake()
	{
		EnablePreset();
	}

	void EnablePreset()
	{
		// Levels past the last preset fall back to it: with two presets, a level cast to 2 gives
		// index 1.
		int index = Mathf.Min((int)Platform.hardwareLevel, presets.Length - 1);
		for (int i = 0; i < presets.Length; i++)
			presets[i].gameObject.SetActive(i == index);
		_enabledPreset = presets[index];
	}
}
