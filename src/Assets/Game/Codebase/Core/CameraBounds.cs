/*
 * Plain value struct holding four float edges: left, right, top and bottom.
 */
using UnityEngine;

public struct CameraBounds
{
	public float left;
	public float right;
	public float top;
	public float bottom;
}
