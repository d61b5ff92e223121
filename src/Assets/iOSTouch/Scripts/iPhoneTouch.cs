/*
 * Value struct carrying one touch's finger id, positions, delta, timing, tap count and phase.
 */
using UnityEngine;

public struct iPhoneTouch 
{
	public int fingerId;
	public Vector2 position;
	public Vector2 prevPosition;
	public Vector2 deltaPosition;
	public float timeDelta;
	public int tapCount;
	public iPhoneTouchPhase phase;
}
