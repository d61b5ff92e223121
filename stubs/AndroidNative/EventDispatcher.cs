// Stand-in for the Android Native plugin's event dispatcher: listeners by event name, Action or Action<CEvent>, called in the order added.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class EventDispatcher : MonoBehaviour
{
	private Dictionary<string, List<Delegate>> _listeners = new Dictionary<string, List<Delegate>>();

	public void addEventListener(string eventName, Action listener)
	{
		Add(eventName, listener);
	}

	public void addEventListener(string eventName, Action<CEvent> listener)
	{
		Add(eventName, listener);
	}

	public void removeEventListener(string eventName, Action listener)
	{
		List<Delegate> list;
		if (_listeners.TryGetValue(eventName, out list))
			list.Remove(listener);
	}

	public void dispatch(string eventName, object data = null)
	{
		List<Delegate> list;
		if (!_listeners.TryGetValue(eventName, out list))
			return;

		CEvent e = new CEvent(data);
		foreach (Delegate listener in list.ToArray())
		{
			if (listener is Action)
				((Action)listener)();
			else
				((Action<CEvent>)listener)(e);
		}
	}

	// the plugins answer from the device later: the answer is worked out and dispatched on the next frame
	protected void NextFrame(Action answer)
	{
		StartCoroutine(Later(answer));
	}

	private IEnumerator Later(Action answer)
	{
		yield return null;
		answer();
	}

	private void Add(string eventName, Delegate listener)
	{
		List<Delegate> list;
		if (!_listeners.TryGetValue(eventName, out list))
			_listeners[eventName] = list = new List<Delegate>();
		list.Add(listener);
	}
}
