/*
 * LevelState enum plus a struct bundling a level's state, stars, time and fly flag.
 */
using UnityEngine;

public enum LevelState {
	CLOSED,
	OPENED,
	COMPLETED
}

public struct LevelStates
{
	public LevelState levelState;
	public int gotStars;
	public float time;
	public bool flyHarvested;
}
