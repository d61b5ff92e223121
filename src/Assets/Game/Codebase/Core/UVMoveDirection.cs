/*
 * Four UV movement directions, valued RIGHT 0, LEFT 1, DOWN 2 and UP 3.
 */
using UnityEngine;

public enum UVMoveDirection
{
	RIGHT = 0,
	LEFT,
	DOWN,
	UP
}
