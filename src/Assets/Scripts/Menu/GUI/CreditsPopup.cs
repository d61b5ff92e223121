/*
 * Credits popup that turns off the scene's cameras while shown and turns them back on when closed,
 * also re-enabling input; which cameras it uses depends on whether the opening cutscene scene is
 * loaded.
 */
using UnityEngine;

public class CreditsPopup : PopupBase
{
	public TextMesh ver;

	private Camera _mainCamera;
	private Camera _labelCamera;

	public override void BuildGUI()
	{
		if (Application.loadedLevelName != "CSOpening")
		{
			_mainCamera = CameraController.instance.camera;
			_labelCamera = CameraController.instance.transform.Find("Camera").gameObject.camera;

			_mainCamera.enabled = false;
			_labelCamera.enabled = false;
		}
		else
		{
			CSOpenCutscene.instance.cam.camera.enabled = false;
		}

		AnalyticsManager.LogEventSimple("Go to credits");
		ver.text = "Version " + GlobalConfig.VERSION;
	}

	protected override void CloseGUI()
	{
		if (Application.loadedLevelName != "CSOpening")
		{
			// These fields are set only by BuildGUI, so CloseGUI relies on BuildGUI having run
			// first in the same scene.
			_mainCamera.enabled = true;
			_labelCamera.enabled = true;
		}
		else
		{
			CSOpenCutscene.instance.cam.camera.enabled = true;
		}

		if(!InputManager.isNull) InputManager.instance.SetEnable(true);
	}

	private void OnBack()
	{
		PopupManager.instance.HidePopup(this);
	}
}
