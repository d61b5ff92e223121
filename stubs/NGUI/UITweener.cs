// Stand-in for NGUI's UITweener: a factor from 0 to 1 over `duration`, shaped by `method`, handed to OnUpdate, then `callWhenFinished` sent to `eventReceiver`.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseInOut
	}

	public Method method = Method.Linear;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;

	private float _time;

	protected abstract void OnUpdate(float factor, bool isFinished);

	private void Update()
	{
		// This stub always uses scaled time, so a zero time scale freezes the tween, whereas NGUI
		// by default ignores the time scale.
		_time += Time.deltaTime;
		float t = duration > 0f ? Mathf.Clamp01(_time / duration) : 1f;
		bool isFinished = t >= 1f;

		if (method == Method.EaseInOut)
			t -= Mathf.Sin(t * 2f * Mathf.PI) / (2f * Mathf.PI);

		OnUpdate(t, isFinished);

		if (isFinished)
		{
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
		}
	}

	static public T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
			comp = go.AddComponent<T>();

		comp._time = 0f;
		comp.duration = duration;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.enabled = true;
		return comp;
	}
}
