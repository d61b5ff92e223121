// Tutorials (J14): an event's goal hides or reshows its step; a reminder comes after its time and goes on a touch.
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
	static TutorialStep Step(Transform root, string name, params TutorialEvent[] events)
	{
		var go = new GameObject(name);
		go.transform.parent = root;
		var step = go.AddComponent<TutorialStep>();
		step.stepName = name;
		step.events = events;
		step.resources = new TutorialResources { modelObject = new GameObject(name + "Hand") };
		step.resources.modelObject.SetActive(false);
		return step;
	}

	static TutorialEvent On(GameObject target, TutorialEventType type, TutorialEventGoal goal)
	{
		return new TutorialEvent { eventTarget = target, eventType = type, eventGoal = goal, additionalCall = "" };
	}

	[Fact]
	public void DeactivateHidesReactivateReshowsAndTheReminderComesBack()
	{
		StartLevel();
		GameObject player = Player.instance.gameObject;
		var root = new GameObject("Tutorial");
		root.SetActive(false);
		TutorialStep step = Step(root.transform, "Rotate",
			On(player, TutorialEventType.TOUCH_BEGAN, TutorialEventGoal.DEACTIVATE),
			On(player, TutorialEventType.TOUCH_ENDED, TutorialEventGoal.REACTIVATE));
		step.remindStep = Step(root.transform, "RotateRemind", On(player, TutorialEventType.TOUCH_BEGAN, TutorialEventGoal.COMPLETE));
		var set = root.AddComponent<TutorialSetDefault>();
		set.tutorialSteps = new[] { step };
		set.startContition = TutorialStartCondition.INSTANTLY;
		root.SetActive(true);
		Play.Step();
		GameObject hand = step.resources.modelObject, remind = step.remindStep.resources.modelObject;
		Assert.True(hand.activeSelf);
		Play.StepSeconds(TutorialSettings.remindTime - 0.5f);
		Assert.False(remind.activeSelf);
		Play.StepSeconds(1f);
		Assert.True(remind.activeSelf);

		Vector2 at = Play.ScreenPoint(player.transform.position + Vector3.up * 30f);
		Play.Touch(at, TouchPhase.Began);
		Assert.False(hand.activeSelf);
		Assert.False(remind.activeSelf);
		Play.Touch(at, TouchPhase.Ended);
		Assert.True(hand.activeSelf && step.isActive);
		Play.StepSeconds(TutorialSettings.remindTime + 0.5f);
		Assert.True(remind.activeSelf);
		Assert.Empty(Host.Errors);
	}
}
