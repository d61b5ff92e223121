/*
 * Runs the game screen's firefly button and a timed reminder. SetFireflySpawner makes the
 * spawner's OnTouch and OnTouchUp the button's press and release calls, and shows the button only
 * while a firefly is available or energy is left. ShowReminder shows the reminder for three
 * seconds.
 */
using UnityEngine;

public class GameGUI : SingleScript<GameGUI>
{
	public GameObject fireflyButton;
	public Collider fireflyButtonCollider;
	public GameObject fireflyIcon;
	public GameObject reminder;

	private const float REMINDER_TIME = 3f;

	#region Unity
	void Awake()
	{
		base.InitialiseInstance();

		reminder.SetActive(false);
	}
	#endregion

	#region Private Methods

	void OnPause()
	{
		if (InputManager.instance.isEnabled)
		{
			PopupManager.instance.ShowPopup(PopupTypes.PAUSE, true);
		}
	}

	void HideReminder()
	{
		reminder.SetActive(false);
	}
	#endregion

	#region Public Methods

	public void SetFireflySpawner(FireflySpawner spawner)
	{
		GolButton button = fireflyButtonCollider.GetComponent<GolButton>();
		button.target = spawner.gameObject;
		button.invokeOnDown = "OnTouch";
		button.invokeOnUp = "OnTouchUp";

		fireflyButton.SetActive(FireflyManager.isFireflyAvailable || FireflyManager.instance.energy > 0);
	}

	public void HideFirefly(bool hide)
	{
		fireflyIcon.SetActive(!hide);
	}

	public void ShowReminder()
	{
		reminder.SetActive(true);

		// Cancelling first restarts the three seconds when a reminder is already showing, so an
		// older timer does not hide it early.
		CancelInvoke("HideReminder");
		Invoke("HideReminder", REMINDER_TIME);
	}

	#endregion
}
