/*
 * Touch button that swaps its on and off body objects and sends actions by method name to a target
 * via SendMessage: a down action on touch, an up action on release, and a helper action once a
 * touch is held past reactionTime.
 */
using System.Linq;
using UnityEngine;
using System;

public class GolButton : CustomBehaviour
{
    public enum ReactionType
    {
        UP,
        DOWN
    }

    public GamepadButtonControl gamepadControl; 

    public bool selectedByGamepadBtDefault;
    public bool notSelectableByGamepad;

	public GameObject target;
	public string invokeOnDown;
	public string invokeOnUp;

    public bool playSound = true;

    protected GameObject buttonOn;
    protected GameObject buttonOff;
    protected GameObject selector;

    public string helperMethod;
    /// <summary>
    /// Zero or below, the default -1 included, turns off the hold action in Update.
    /// </summary>
    public float reactionTime = -1;

	private float _startTouchTime;
	private bool _isInAction;

    public event Action OnAction_Event;

    #region UNITY_HOOKS
	public void Awake()
	{
        var children = transform.GetAllChildren();
        // Both body children must exist, since First throws when no child matches; the selector
        // child is optional and starts hidden.
        buttonOff = children.First(x => x.name == ("button_body")).gameObject;
        buttonOn = children.First(x => x.name == ("button_body_ON")).gameObject;

		
		var selectorTransform = transform.FindChild("button_selector");
		if (selectorTransform != null)
		{
			selector = selectorTransform.gameObject;
			selector.SetActive(false);
		}
	}
	
	public void OnTouchDown()
	{
		// OnAction clears _isInAction, so when invokeOnDown is set the hold timer never fires for
		// this touch.
		_isInAction = true;

		if (invokeOnDown != string.Empty)
		{
			OnAction(invokeOnDown);
		}

		SwitchButtonOn(true);
        _startTouchTime = Time.time;
	}

	public void OnTouchUp()
	{
		if(invokeOnUp != string.Empty)
		{
			OnAction(invokeOnUp);
		}

		if(playSound)
		{
			SoundManager.PlaySound("Button");
		}
		
		SwitchButtonOn(false);
	}

    void Update()
    {
		if(_isInAction && reactionTime > 0 && Time.time - _startTouchTime > reactionTime)
		{
			// Because OnAction clears _isInAction, the hold action fires once per touch; with
			// reactionTime 0.5 it fires on the first frame more than half a second after touch
			// down.
			OnAction(helperMethod);
		}
    }

	public void OnFree()
	{
		SwitchButtonOn(false);
		_isInAction = false;
	}
	#endregion

	private void OnAction(string method)
	{
		_isInAction = false;

		if (target != null)
		{
			target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			Debug.LogError("Target is null!");
		}

		SwitchButtonOn(false);

        if (OnAction_Event != null) OnAction_Event();
	}

	private void SwitchButtonOn(bool on)
	{
		if (buttonOn != null)
		{
			buttonOn.gameObject.SetActive(on);
		}

		if(buttonOff != null)
		{
			buttonOff.gameObject.SetActive(!on);
		}
	}

}
