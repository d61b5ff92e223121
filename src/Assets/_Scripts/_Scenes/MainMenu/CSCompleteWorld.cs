using UnityEngine;
using System.Collections;

public class CSCompleteWorld : SingleScript<CSCompleteWorld>
{
	#region Public Members

	/// <summary>
	/// Static so it survives the scene load; SetStart sets it before the menu loads.
	/// </summary>
	public static OpenWorld worldCompleted { get; private set; }

	#endregion

	#region Private Members

	private int _completedWorld;

	#endregion

	#region MonoBehaviour

	void Awake()
	{
		InitialiseInstance();
	}

	void Start()
	{
		if (worldCompleted != OpenWorld.NONE)
		{
			StartCoroutine(ShowCompletion());
		}
	}

	#endregion

	#region Public Methods

	public static void SetStart(OpenWorld open)
	{
		worldCompleted = open;
	}

	public void MoveToWorld(int world)
	{
		// A negative world means the one after the completed world.
		StartCoroutine(Move(world < 0 ? _completedWorld + 1 : world));
	}

	#endregion

	#region Private Methods

	IEnumerator ShowCompletion()
	{
		// Waits until the camera is neither moving nor fading, so the popup appears after the
		// fade-in.
		while (CameraController.instance.loadingForbidden)
		{
			yield return null;
		}

		MainMenuManager menu = MainMenuManager.instance;
		_completedWorld = menu.currentWorldNum;

		if (worldCompleted == OpenWorld.MOVE_N_OPEN)
		{
			ResourcesManager.instance.UpdateLigthmap();
			ResourcesManager.instance.SetCSLightmap(_completedWorld);
		}

		menu.currentWorld.mainSun.SetActive(true);

		PopupManager.instance.ShowPopup(_completedWorld == menu.lastWorld.number ? PopupTypes.COMPLETE_GAME : PopupTypes.COMPLETE);
	}

	IEnumerator Move(int world)
	{
		CameraController cam = CameraController.instance;
		cam.MoveToWorld(world);

		while (cam.isViewChanging)
		{
			yield return null;
		}

		if (worldCompleted == OpenWorld.MOVE_N_OPEN)
		{
			ResourcesManager.instance.UpdateLigthmap();
		}
		// Reset before showing the GUI; while it is not NONE, CameraController keeps the GUI
		// hidden and input off.
		worldCompleted = OpenWorld.NONE;

		foreach (MainMenuWorldItem item in MainMenuManager.instance)
		{
			item.mainSun.SetActive(PlayerProfile.IsWorldFull(item.number));
		}

		MenuGUI.instance.Show();
		InputManager.instance.SetEnable(true);
	}

	#endregion
}
