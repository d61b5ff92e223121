/*
 * Pause popup that hides the game GUI and pauses on build, then resumes on close, showing the GUI
 * again unless Menu or Restart is leaving the scene.
 */
using UnityEngine;

public class PausePopup : PopupBase
{
	private bool _isSceneOut;

	#region INHERITED_METHODS

	public override void BuildGUI()
	{
		GameGUI.instance.gameObject.SetActive(false);

		GameManager.instance.OnPause();

		AnalyticsManager.LogEventSimple("Pause menu");
	}

	protected override void CloseGUI()
	{
		GameManager.instance.OnResume();

		if(!_isSceneOut)
		{
			GameGUI.instance.gameObject.SetActive(true);
		}
	}
	#endregion
	
	public void OnResume()
	{
		PopupManager.instance.HidePopup(this);
	}

	public void OnMenu()
	{
		// Set before HidePopup, so that a close path run from it does not show the GUI of a scene
		// being unloaded; input is also disabled for the fade.
		_isSceneOut = true;
        RateManager.instance.IncreaseTransitionCounter();

		InputManager.instance.SetEnable(false);
		GameManager.instance.OnFinish();
		MainMenuManager.EnableMainMenuOnLoad(false);
    	GameManager.instance.UnloadWithFade(SceneType.MENU);
		PopupManager.instance.HidePopup(this);
		SoundManager.StopMusic("Embient", true);
	}

	public void OnRestart()
	{
		_isSceneOut = true;
		
		InputManager.instance.SetEnable(false);

		GameManager.instance.UnloadWithFade(SceneType.LEVEL);
		PopupManager.instance.HidePopup(this);
	}
}
