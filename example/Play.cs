// A player's hand on the stand-in engine: frames go by, touches land where the cameras show things.
using System;
using UnityEngine;

public static class Play
{
	public const float FrameTime = 1f / 30f;

	public static Action OnFrame;

	public static void Step()
	{
		Host.Step(FrameTime);
		if (OnFrame != null)
			OnFrame();
	}

	public static void StepSeconds(float seconds)
	{
		for (float t = 0f; t < seconds; t += FrameTime)
			Step();
	}

	// steps until `done` holds; false when it does not within `seconds`
	public static bool StepUntil(Func<bool> done, float seconds)
	{
		for (float t = 0f; t < seconds; t += FrameTime)
		{
			if (done())
				return true;
			Step();
		}
		return done();
	}

	public static Vector2 ScreenPoint(Vector3 world, Camera cam = null)
	{
		return (cam ?? InputManager.instance.cam).WorldToScreenPoint(world);
	}

	public static void Touch(Vector2 position, TouchPhase phase, Vector2 delta = default(Vector2))
	{
		Host.SetTouches(new Touch { position = position, deltaPosition = delta, deltaTime = FrameTime, phase = phase, tapCount = 1 });
		Step();
	}

	public static void TapScreen(Vector2 position)
	{
		Touch(position, TouchPhase.Began);
		Touch(position, TouchPhase.Ended);
		Step();
	}

	// a tap on what the scene's camera (or the given one) shows at `world`
	public static void Tap(Vector3 world, Camera cam = null)
	{
		TapScreen(ScreenPoint(world, cam));
	}

	// a tap on an object: GUI ones through the GUI camera
	public static void Tap(GameObject target)
	{
		Collider collider = target.GetComponent<Collider>();
		Vector3 at = collider != null ? collider.bounds.center : target.transform.position;
		Tap(at, target.layer == LayerMask.NameToLayer("GUI") ? InputManager.instance.guiCam : null);
	}

	// a finger put down at `from`, moved to `to` in `steps` frames, held a moment and lifted
	public static void Drag(Vector3 from, Vector3 to, int steps = 10, Camera cam = null)
	{
		Vector2 a = ScreenPoint(from, cam), b = ScreenPoint(to, cam), last = a;
		Touch(a, TouchPhase.Began);
		for (int i = 1; i <= steps; i++)
		{
			Vector2 p = a + (b - a) * ((float)i / steps);
			Touch(p, TouchPhase.Moved, p - last);
			last = p;
		}
		Touch(b, TouchPhase.Stationary);
		Touch(b, TouchPhase.Ended);
		Step();
	}

	// level 1-1: wakes the player with a tap and turns its beam onto the mirror
	public static void AimAtMirror()
	{
		Tap(Scenes.PlayerPos + Vector3.up * 30f);
		StepSeconds(1f);
		Drag(Scenes.PlayerPos, Scenes.MirrorAim, 12);
	}

	// level 1-1: aims at the mirror and waits until the bud and a star are lit
	public static bool LightLevel_1_1()
	{
		AimAtMirror();
		BudObject bud = UnityEngine.Object.FindObjectOfType<BudObject>();
		bool lit = StepUntil(() => bud.objectState == LevelObjectState.ACTIVATED && StarsManager.StarsCount > 0, 10f);
		StepSeconds(0.5f);
		return lit;
	}

	// the uppermost active GUI button that sends `method`
	public static GolButton FindButton(string method)
	{
		GolButton found = null;
		foreach (GolButton b in UnityEngine.Object.FindObjectsOfType<GolButton>())
			if (b.invokeOnUp == method && (found == null || b.transform.position.y > found.transform.position.y))
				found = b;
		return found;
	}

	public static bool TapButton(string method)
	{
		GolButton button = FindButton(method);
		if (button == null)
			return false;
		Tap(button.gameObject);
		return true;
	}
}
