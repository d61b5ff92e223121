/*
 * Moves a GameObject's local position in a straight line between two points on NGUI's UITweener
 * timing. Begin starts it from the object's current local position and stores a receiver object
 * and method name for the finished callback.
 */
using UnityEngine;

public class AdvancedTweener : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate (float factor, bool isFinished)
	{
		// Linear blend of the two points: factor 0 gives from and 1 gives to. For example, 0.25
		// places the object a quarter of the way along.
		transform.localPosition = from * (1f - factor) + to * factor;
	}

	static public AdvancedTweener Begin (GameObject go, float duration, Vector3 pos, GameObject target, string method)
	{
		AdvancedTweener comp = UITweener.Begin<AdvancedTweener>(go, duration);
		comp.from = go.transform.localPosition;
		comp.to = pos;
		comp.eventReceiver = target;
		comp.callWhenFinished = method;
		return comp;
	}
}
