/*
 * Three states for a level object, with DEFAULT as the zero value.
 */
using UnityEngine;

public enum LevelObjectState
{
	DEFAULT,
	DISCOVERED,
	ACTIVATED
}
