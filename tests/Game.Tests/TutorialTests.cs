// Tutorials (J14): an event's goal hides or reshows its step; a reminder comes after its time and goes on a touch.
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
	// a tutorial as a level's prefab holds it, built inactive so that its steps wake with their events set
	internal static TutorialSetDefault TutorialSet()
	{
		var root = new GameObject("Tutorial");
		root.SetActive(false);
		var set = root.AddComponent<TutorialSetDefault>();
		// Starts the set as soon as its object is active.
		set.startContition = TutorialStartCondition.INSTANTLY;
		return set;
	}

	// a step of the set whose hand shows while the step does
	internal static TutorialStep Step(TutorialSetDefault set, string name, params TutorialEvent[] events)
	{
		var go = new GameObject(name);
		go.transform.parent = set.transform;
		var step = go.AddComponent<TutorialStep>();
		step.stepName = name;
		step.events = events;
		step.resources = new TutorialResources { modelObject = new GameObject(name + "Hand") };
		// The hand starts hidden, so it shows only once the step shows it.
		step.resources.modelObject.SetActive(false);
		return step;
	}

	internal static TutorialEvent On(GameObject target, TutorialEventType type, TutorialEventGoal goal, bool completesStep = false)
	{
		return new TutorialEvent { eventTarget = target, eventType = type, eventGoal = goal, additionalCall = "", isCompleteEvent = completesStep };
	}

	internal static void StartTutorial(TutorialSetDefault set, TutorialStep first)
	{
		// Only the first step is listed; the reminder is reached through remindStep.
		set.tutorialSteps = new[] { first };
		set.gameObject.SetActive(true);
		// Activating the root wakes the set and its steps, and one step lets them start.
		Play.Step();
	}

	[Fact]
	public void DeactivateHidesReactivateReshowsAndTheReminderComesBack()
	{
		StartLevel();
		GameObject player = Player.instance.gameObject;
		TutorialSetDefault set = TutorialSet();
		TutorialStep step = Step(set, "Rotate",
			On(player, TutorialEventType.TOUCH_BEGAN, TutorialEventGoal.DEACTIVATE),
			On(player, TutorialEventType.TOUCH_ENDED, TutorialEventGoal.REACTIVATE));
		step.remindStep = Step(set, "RotateRemind", On(player, TutorialEventType.TOUCH_BEGAN, TutorialEventGoal.COMPLETE));
		StartTutorial(set, step);
		GameObject hand = step.resources.modelObject, remind = step.remindStep.resources.modelObject;
		Assert.True(hand.activeSelf);
		// The reminder stays hidden half a second before remindTime and shows half a second after
		// it.
		Play.StepSeconds(TutorialSettings.remindTime - 0.5f);
		Assert.False(remind.activeSelf);
		Play.StepSeconds(1f);
		Assert.True(remind.activeSelf);

		Vector2 at = Play.ScreenPoint(player.transform.position + Vector3.up * 30f);
		Play.Touch(at, TouchPhase.Began);
		// A touch on the player hides both the hand and the reminder.
		Assert.False(hand.activeSelf);
		Assert.False(remind.activeSelf);
		Play.Touch(at, TouchPhase.Ended);
		// Letting go shows the hand again with the step still active, and the reminder returns
		// after another full remindTime.
		Assert.True(hand.activeSelf && step.isActive);
		Play.StepSeconds(TutorialSettings.remindTime + 0.5f);
		Assert.True(remind.activeSelf);
	}
}
