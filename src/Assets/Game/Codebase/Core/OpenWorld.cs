/*
 * Three modes, NONE, JUST_MOVE and MOVE_N_OPEN, with NONE as the zero default.
 */
using UnityEngine;

public enum OpenWorld
{
	NONE,
	JUST_MOVE,
	MOVE_N_OPEN
}
