using UnityEngine;
using System.Collections;

public class CSOpenCutscene : SingleScript<CSOpenCutscene>
{
	#region Public Members

	public GameObject cam;
	public MeshRenderer fadeRenderer;

	public bool isFinished { get; private set; }

	#endregion

	#region Private Members

	private const float FADE_SPEED = 1f;

	#endregion

	#region MonoBehaviour

	void Awake()
	{
		InitialiseInstance();
	}

	void Start()
	{
		fadeRenderer.gameObject.SetActive(false);

		PopupManager.instance.ShowPopup(PopupTypes.MAIN_MENU, false);
		// Looped and not kept across scenes; it is faded out when the cutscene ends.
		SoundManager.PlayMusic("Epic", false, true);

		InputManager.instance.SetEnable(true);
	}

	#endregion

	#region Public Methods

	public void StartCS()
	{
		InputManager.instance.SetEnable(false);

		StartCoroutine(PlayCS());
	}

	#endregion

	#region Private Methods

	IEnumerator PlayCS()
	{
		cam.animation.Play();

		while (cam.animation.isPlaying)
		{
			yield return null;
		}

		isFinished = true;
		SoundManager.StopMusic("Epic", true);
		fadeRenderer.gameObject.SetActive(true);

		// At FADE_SPEED 1 this takes about one second. The loop stops before alpha reaches 1.
		for (float alfa = 0f; alfa < 1f; alfa += Time.deltaTime * FADE_SPEED)
		{
			fadeRenderer.material.SetColor("_Color", new Color(0f, 0f, 0f, alfa));
			yield return null;
		}

		// The opening always leads into the first level.
		PlayerProfile.instance.SetCurrentLevel(0, 0);
		SceneLoader.LoadScene(SceneType.LEVEL);
	}

	#endregion
}
