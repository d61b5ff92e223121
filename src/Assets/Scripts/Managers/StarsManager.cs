/*
 * Tracks the stars registered in the current level and tells listeners the count. Stars add and
 * remove themselves through the increment and decrement methods, and each call raises
 * StarCountChanged_Event with the new count. Loading a level clears the list and allows setting
 * again until DepricateSet blocks it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class StarsManager : NonScriptableSingleton<StarsManager>
{
	public StarsManager()
	{
		SceneLoader.StartScene_Event += SceneLoadHandler;
		_stars = new List<StarController>(3);
	}

	private List<StarController> _stars;
	private bool _canSet = true;
	public static bool canSet { get { return instance._canSet; } }

	public static int StarsCount { get { return instance._stars.Count; } }

	public static StarController GetStar(int index)
	{
		return instance._stars[index];
	}

	public static void DepricateSet()
	{
		instance._canSet = false;
	}

	public static Action<int> StarCountChanged_Event = null;

	public static void IncrementStarsCount(StarController star)
	{
		instance._stars.Add(star);
		if(StarCountChanged_Event != null)
			StarCountChanged_Event(instance._stars.Count);
	}

	public static void DecrementStarsCount(StarController star)
	{
		// Removing a star that isn't in the list leaves the count unchanged but still raises the
		// event.
		instance._stars.Remove(star);
		if(StarCountChanged_Event != null)
			StarCountChanged_Event(instance._stars.Count);
	}

	private void SceneLoadHandler(SceneType sceneType, SceneType prev)
	{
		if (sceneType == SceneType.LEVEL)
		{
			_stars.Clear();
			_canSet = true;
		}
	}
}
