/*
 * A tutorial step component that shows or hides its resources, optionally after a delay, and
 * connects its events to a caller's callback. Awake initializes each event. LinkEvents subscribes
 * a closure to the matching LevelObject, ControlProxy or InputListener event and stores it in a
 * dictionary keyed by the target name plus an event-type string from TutorialSetBase.instance.
 * UnlinkEvents rebuilds the same key to unsubscribe. Show and Hide each cancel the other's pending
 * Invoke, so only the latest request takes effect, and _isActive tracks the requested state rather
 * than whether the resources are already visible.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TutorialStep : MonoBehaviour
{
	public string stepName = "Step";
	public TutorialEvent[] events;
	public TutorialResources resources;
	public TutorialStep nextStep;
	public TutorialStep remindStep;
	public bool instTransition;
	
	[HideInInspector] public bool isRemind;
	
	private bool _isActive;
	/// <summary>
	/// These dictionaries keep each handler so that the exact delegate instance can be removed
	/// later; a new lambda would be a different instance and would not unsubscribe.
	/// </summary>
	private Dictionary<string, Action> _levelObjectRecievers = new Dictionary<string, Action>();
	private Dictionary<string, Action<ControlType>> _controlProxyRecievers = new Dictionary<string, Action<ControlType>>();
	private Dictionary<string, Action<iPhoneTouch>> _inputListenerReciever = new Dictionary<string, Action<iPhoneTouch>>();

	
	public bool isActive { get { return _isActive; } }

	private void Awake ()
	{
		for (int i = 0; i < events.Length; i++)
		{
			events[i].Init();
		}
	}

	// Turn on
	public void Show()
	{
		// Returns early when the step is already active, so a repeated Show does not schedule a
		// second delayed show.
		if (isActive) return;

		// Cancels a delayed hide left by an earlier Hide; otherwise it would fire after this show
		// and turn the resources back off.
		CancelInvoke("_hideResources");
		// A delay of exactly zero shows the resources in this frame; any other value is scheduled
		// through Invoke by method name.
		if (resources.showDelay == 0)
		{
			_showResources();
		}
		else
		{
			Invoke("_showResources", resources.showDelay);
		}
		
		// Set before any delayed show fires, so isActive reports true while the resources are
		// still hidden.
		_isActive = true;
	}
	
	// Turn off
	public void Hide()
	{
		if (_isActive == false) return;
		
		CancelInvoke("_showResources");
		if (resources.hideDelay == 0)
		{
			_hideResources();
		}
		else
		{
			Invoke("_hideResources", resources.hideDelay);
		}
		
		_isActive = false;
	}
	
	/// <summary>
	/// Unlike Hide, this ignores the active flag and hideDelay, and it does not cancel a delayed
	/// hide that is already scheduled.
	/// </summary>
	public void HideInstantly()
	{
		CancelInvoke("_showResources");
		_hideResources();
		_isActive = false;
	}

	/// <summary>
	/// Retargets every event and calls Init on each one again. Call it before LinkEvents or after
	/// UnlinkEvents, because the unlink key is built from the current target name.
	/// </summary>
	public void SetCustomTarget(GameObject target)
	{
		for (int i = 0; i < events.Length; i++)
		{
			events[i].eventTarget = target;
			events[i].Init();
		}
	}
	
	/// <summary>
	/// Linking twice without unlinking, or two events with the same target and type, throws on
	/// Dictionary.Add because the key already exists.
	/// </summary>
	public void LinkEvents(Action<TutorialStep, TutorialEvent> reciever)
	{
		for (int i = 0; i < events.Length; i++)
		{
			_linkEvent(events[i], reciever);
		}
	}
	
	public void UnlinkEvents()
	{
		for (int i = 0; i < events.Length; i++)
		{
			_unlinkEvent(events[i]);
		}
	}
	
	private void _showResources()
	{
		resources.SetVisible(true);
	}
	
	private void _hideResources()
	{
		resources.SetVisible(false);
	}
	
	private void _linkEvent(TutorialEvent e, Action<TutorialStep, TutorialEvent> reciever)
	{
		// Each case casts e.component with "as" to the type that owns the event, so a component of
		// another type gives null and the subscription throws a NullReferenceException.
		switch (e.eventType)
		{
			case TutorialEventType.ACTIVATION_COMPLETE:
				// The closure captures this step and the event, so the receiver learns which step
				// and which event fired.
				Action activationCompleteHandler = () => reciever(this, e);
				(e.component as LevelObject).ActivationCompleteEvent += activationCompleteHandler;
				_levelObjectRecievers.Add(e.eventTarget.name + TutorialSetBase.instance[e.eventType], activationCompleteHandler);
				break;
			case TutorialEventType.ACTIVATION_START:
				Action activationStartHandler = () => reciever(this, e);
				(e.component as LevelObject).ActivationStartEvent += activationStartHandler;
				_levelObjectRecievers.Add(e.eventTarget.name + TutorialSetBase.instance[e.eventType], activationStartHandler);
				break;
			case TutorialEventType.DEACTIVATION_START:
				Action deactivationStartHandler = () => reciever(this, e);
				(e.component as LevelObject).DeactivationStartEvent += deactivationStartHandler;
				_levelObjectRecievers.Add(e.eventTarget.name + TutorialSetBase.instance[e.eventType], deactivationStartHandler);
				break;
			case TutorialEventType.ACTIVATE_CONTROLS:
				// The ControlType argument is discarded; the receiver gets only the step and the
				// event.
				Action<ControlType> activateControlsHandler = (t) => reciever(this, e);
				(e.component as ControlProxy).ActivateControl_Event += activateControlsHandler;
				_controlProxyRecievers.Add(e.eventTarget.name + TutorialSetBase.instance[e.eventType], activateControlsHandler);
				break;
			case TutorialEventType.DEACTIVATE_CONTROLS:
				Action<ControlType> deactivateControlsHandler = (t) => reciever(this, e);
				(e.component as ControlProxy).DeactivateControl_Event += deactivateControlsHandler;
				_controlProxyRecievers.Add(e.eventTarget.name + TutorialSetBase.instance[e.eventType], deactivateControlsHandler);
				break;
			case TutorialEventType.TOUCH_BEGAN:
				Action<iPhoneTouch> touchBeganHandler = (t) => reciever(this, e);
				(e.component as InputListener).TouchBeganThis_Event += touchBeganHandler;
				_inputListenerReciever.Add(e.eventTarget.name + TutorialSetBase.instance[e.eventType], touchBeganHandler);
				break;
			case TutorialEventType.TOUCH_MOVED:
				Action<iPhoneTouch> touchMovedHandler = (t) => reciever(this, e);
				(e.component as InputListener).TouchMoved_Event += touchMovedHandler;
				_inputListenerReciever.Add(e.eventTarget.name + TutorialSetBase.instance[e.eventType], touchMovedHandler);
				break;
			case TutorialEventType.TOUCH_ENDED:
				Action<iPhoneTouch> touchEndedHandler = (t) => reciever(this, e);
				(e.component as InputListener).TouchEnded_Event += touchEndedHandler;
				_inputListenerReciever.Add(e.eventTarget.name + TutorialSetBase.instance[e.eventType], touchEndedHandler);
				break;
			// Unknown types are only logged and nothing is stored, so unlinking them later also
			// just logs.
			default:
				Debug.LogError("Unknown TutorialEventType - " + e.eventType);
				break;
		}
	}
	
	private void _unlinkEvent(TutorialEvent e)
	{
		// The key is rebuilt from the current target name and event type; it must equal the key
		// used when linking, or the dictionary lookup throws KeyNotFoundException.
		string key = e.eventTarget.name + TutorialSetBase.instance[e.eventType];
		
		switch (e.eventType)
		{
			case TutorialEventType.ACTIVATION_COMPLETE:
				(e.component as LevelObject).ActivationCompleteEvent -= _levelObjectRecievers[key];
				_levelObjectRecievers.Remove(key);
				break;
			case TutorialEventType.ACTIVATION_START:
				(e.component as LevelObject).ActivationStartEvent -= _levelObjectRecievers[key];
				_levelObjectRecievers.Remove(key);
				break;
			case TutorialEventType.DEACTIVATION_START:
				(e.component as LevelObject).DeactivationStartEvent -= _levelObjectRecievers[key];
				_levelObjectRecievers.Remove(key);
				break;
			case TutorialEventType.ACTIVATE_CONTROLS:
				(e.component as ControlProxy).ActivateControl_Event -= _controlProxyRecievers[key];
				_controlProxyRecievers.Remove(key);
				break;
			case TutorialEventType.DEACTIVATE_CONTROLS:
				(e.component as ControlProxy).DeactivateControl_Event -= _controlProxyRecievers[key];
				_controlProxyRecievers.Remove(key);
				break;
			case TutorialEventType.TOUCH_BEGAN:
				(e.component as InputListener).TouchBeganThis_Event -= _inputListenerReciever[key];
				_inputListenerReciever.Remove(key);
				break;
			case TutorialEventType.TOUCH_MOVED:
				(e.component as InputListener).TouchMoved_Event -= _inputListenerReciever[key];
				_inputListenerReciever.Remove(key);
				break;
			case TutorialEventType.TOUCH_ENDED:
				(e.component as InputListener).TouchEnded_Event -= _inputListenerReciever[key];
				_inputListenerReciever.Remove(key);
				break;
			default:
				Debug.LogError("Unknown TutorialEventType - " + e.eventType);
				break;
		}
	}
}
