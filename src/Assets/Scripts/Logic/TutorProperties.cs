/*
 * Serialized tutorial data: the remind delay, an event whose Init picks which component of its
 * target to watch, and the model and text bubble that a step shows or hides.
 */
using System;
using UnityEngine;

public abstract class TutorialSettings
{
    public const float remindTime = 3f;
}

[Serializable]
public class TutorialEvent
{
    public TutorialEventGoal eventGoal;
    public GameObject eventTarget;
    public TutorialEventType eventType;
    public string additionalCall;

    public bool isCompleteEvent = false;

    public Component component { get; private set; }

    public void Init()
    {
        // The three activation types watch the target's LevelObject; every other type watches its
        // InputListener.
        if (eventType == TutorialEventType.ACTIVATION_COMPLETE || eventType == TutorialEventType.ACTIVATION_START
            || eventType == TutorialEventType.DEACTIVATION_START)
            component = eventTarget.GetComponent<LevelObject>();
        else
            component = eventTarget.GetComponent<InputListener>();
    }
}

[Serializable]
public class TutorialResources
{
    public GameObject modelObject;
    public BubbleHelper textHelper;
    public float showDelay;
    public float hideDelay;
    public string tipKey = "#EMPTY#";

    public void SetVisible(bool visible)
    {
        if (modelObject != null)
            modelObject.SetActive(visible);

        if (textHelper != null)
        {
            textHelper.gameObject.SetActive(visible);
            // The bubble is set up on each call, but SetupBubble keeps only the first text it
            // gets.
            textHelper.SetupBubble(LocaleManager.GetText(tipKey));
        }
    }
}
