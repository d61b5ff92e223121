using UnityEngine;

public class PausePopup : PopupBase
{
	private bool _isSceneOut;

	#region INHERITED_METHODS

	public override void BuildGUI()
	{
		SingleScript<GameGUI>.instance.gameObject.SetActive(false);

		SingleScript<GameManager>.instance.OnPause();

		AnalyticsManager.LogEventSimple("Pause menu");
	}

	protected override void CloseGUI()
	{
		SingleScript<GameManager>.instance.OnResume();

		if(!_isSceneOut)
		{
			SingleScript<GameGUI>.instance.gameObject.SetActive(true);
		}
	}
	#endregion
	
	public void OnResume()
	{
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}

	public void OnMenu()
	{
		_isSceneOut = true;
        NonScriptableSingleton<RateManager>.instance.IncreaseTransitionCounter();

		SingleScript<InputManager>.instance.SetEnable(false);
		SingleScript<GameManager>.instance.OnFinish();
		MainMenuManager.EnableMainMenuOnLoad(false);
    	SingleScript<GameManager>.instance.UnloadWithFade(SceneType.MENU);
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
		SoundManager.StopMusic("Embient", true);
	}

	public void OnRestart()
	{
		_isSceneOut = true;
		
		SingleScript<InputManager>.instance.SetEnable(false);

		SingleScript<GameManager>.instance.UnloadWithFade(SceneType.LEVEL);
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}
}
