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
			_mainCamera = SingleScript<CameraController>.instance.camera;
			_labelCamera = SingleScript<CameraController>.instance.transform.Find("Camera").gameObject.camera;

			_mainCamera.enabled = false;
			_labelCamera.enabled = false;
		}
		else
		{
			SingleScript<CSOpenCutscene>.instance.cam.camera.enabled = false;
		}

		AnalyticsManager.LogEventSimple("Go to credits");
		ver.text = "Version " + GlobalConfig.VERSION;
	}

	protected override void CloseGUI()
	{
		if (Application.loadedLevelName != "CSOpening")
		{
			_mainCamera.enabled = true;
			_labelCamera.enabled = true;
		}
		else
		{
			SingleScript<CSOpenCutscene>.instance.cam.camera.enabled = true;
		}

		if(!SingleScript<InputManager>.isNull) SingleScript<InputManager>.instance.SetEnable(true);
	}

	private void OnBack()
	{
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}
}
