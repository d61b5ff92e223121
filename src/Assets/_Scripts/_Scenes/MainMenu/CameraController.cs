using UnityEngine;
using System.Collections;

public class CameraController : SingleScript<CameraController>
{
	#region Public Members

	public MeshRenderer fadeRenderer;
	public MeshRenderer skyStarsRenderer;
	public GameObject comets;

	public bool isWorldView { get { return _isWorldView; } }

	public bool isViewChanging { get { return _isViewChanging; } }

	/// <summary>
	/// True while the camera moves or fades.
	/// </summary>
	public bool loadingForbidden { get { return _isViewChanging || _isFading; } }

	#endregion

	#region Private Members

	private const float MOVE_TIME = 1f;
	private const float FADE_SPEED = 1f;

	private bool _isWorldView = true;
	private bool _isViewChanging;
	private bool _isFading;

	#endregion

	#region MonoBehaviour

	void Awake()
	{
		InitialiseInstance();
	}

	#endregion

	#region Public Methods

	public void SetUp(bool zoomed)
	{
		MainMenuWorldItem world = MainMenuManager.instance.currentWorld;
		SetView(world, world.openedLevel, zoomed);
	}

	public void SetUp(int world, int level)
	{
		SetView(MainMenuManager.instance[world], level, true);
	}

	public void ZoomToCurrent()
	{
		if (!_isViewChanging)
		{
			MainMenuWorldItem world = MainMenuManager.instance.currentWorld;
			StartCoroutine(MoveTo(world, GetFocus(world, world.openedLevel), true));
		}
	}

	public void OutZoom()
	{
		if (!_isViewChanging && !_isWorldView)
		{
			MainMenuWorldItem world = MainMenuManager.instance.currentWorld;
			StartCoroutine(MoveTo(world, world.remoteness, false));
		}
	}

	public void MoveToNext()
	{
		MoveToWorld(MainMenuManager.instance.currentWorldNum + 1);
	}

	public void MoveToPrev()
	{
		MoveToWorld(MainMenuManager.instance.currentWorldNum - 1);
	}

	public void MoveToWorld(int index)
	{
		MainMenuManager menu = MainMenuManager.instance;

		// Moves only from world view, when no move is running, and to an index in
		// 0..lastWorld.number.
		if (!_isViewChanging && _isWorldView && index >= 0 && index <= menu.lastWorld.number)
		{
			menu.SetCurrentWorld(index);
			StartCoroutine(MoveTo(menu.currentWorld, menu.currentWorld.remoteness, false));
		}
	}

	public void UnloadWithFade(SceneType scene)
	{
		// Input is not turned back on here; the scene load follows the fade.
		InputManager.instance.SetEnable(false);

		StartCoroutine(FadeDown(scene));
	}

	#endregion

	#region Private Methods

	void SetView(MainMenuWorldItem world, int level, bool zoomed)
	{
		_isWorldView = !zoomed;

		if (zoomed)
		{
			transform.position = GetFocus(world, level);
			world.SwitchLevelsOn();
		}
		else
		{
			transform.position = world.remoteness;
			world.SwitchLevelsOff();
		}

		SetZoom(world, zoomed ? 1f : 0f);
		StartCoroutine(FadeUp());
	}

	Vector3 GetFocus(MainMenuWorldItem world, int level)
	{
		Vector3 pos = world[level].transform.position;
		CameraBounds bounds = world.bounds;

		// x and y are held inside the world's bounds, with right passed as the lower limit; z
		// always comes from proximity.
		return new Vector3(Mathf.Clamp(pos.x, bounds.right, bounds.left), Mathf.Clamp(pos.y, bounds.bottom, bounds.top), world.proximity.z);
	}

	void SetZoom(MainMenuWorldItem world, float zoom)
	{
		world.SetStuffFade(1f - zoom);
		skyStarsRenderer.material.SetColor("_Color", new Color(1f, 1f, 1f, 1f - zoom));
		comets.SetActive(zoom < 1f);
	}

	IEnumerator MoveTo(MainMenuWorldItem world, Vector3 target, bool zoomed)
	{
		_isViewChanging = true;
		MenuGUI.instance.Hide();
		world.SwitchLevelsOff();

		Vector3 start = transform.position;
		float startZoom = _isWorldView ? 0f : 1f;
		float endZoom = zoomed ? 1f : 0f;

		for (float t = 0f; t < 1f; t += Time.deltaTime / MOVE_TIME)
		{
			// Smoothstep easing: t = 0.25 gives 0.15625, t = 0.5 gives 0.5.
			float k = t * t * (3f - 2f * t);
			transform.position = Vector3.Lerp(start, target, k);
			SetZoom(world, Mathf.Lerp(startZoom, endZoom, k));
			yield return null;
		}

		// The loop ends before t reaches 1, so the end state is set exactly here.
		transform.position = target;
		SetZoom(world, endZoom);

		// The view flag changes only after arrival; until then _isViewChanging blocks other moves.
		_isWorldView = !zoomed;
		if (zoomed)
		{
			world.SwitchLevelsOn();
		}
		_isViewChanging = false;

		// While a world completion is pending, the GUI stays hidden; CSCompleteWorld.Move shows
		// it.
		if (CSCompleteWorld.worldCompleted == OpenWorld.NONE)
		{
			MenuGUI.instance.Show();
		}
	}

	IEnumerator FadeUp()
	{
		_isFading = true;
		fadeRenderer.gameObject.SetActive(true);

		for (float alfa = 1f; alfa > 0f; alfa -= Time.deltaTime * FADE_SPEED)
		{
			fadeRenderer.material.SetColor("_Color", new Color(0f, 0f, 0f, alfa));
			yield return null;
		}

		fadeRenderer.gameObject.SetActive(false);
		_isFading = false;

		// Input stays off during a pending completion; CSCompleteWorld.Move enables it.
		if (CSCompleteWorld.worldCompleted == OpenWorld.NONE)
		{
			InputManager.instance.SetEnable(true);

			if (SceneLoader.prevSceneType == SceneType.LEVEL)
			{
				RateManager.instance.CheckRatePopup();
			}
		}
	}

	IEnumerator FadeDown(SceneType scene)
	{
		_isFading = true;
		fadeRenderer.gameObject.SetActive(true);

		for (float alfa = 0f; alfa < 1f; alfa += Time.deltaTime * FADE_SPEED)
		{
			fadeRenderer.material.SetColor("_Color", new Color(0f, 0f, 0f, alfa));
			yield return null;
		}

		// The loop ends below 1, so full black is set before loading.
		fadeRenderer.material.SetColor("_Color", new Color(0f, 0f, 0f, 1f));
		SceneLoader.LoadScene(scene);
	}

	#endregion
}
