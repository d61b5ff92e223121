/*
 * Serializable playback direction with fixed values: forward 0, reverse 1, default 2.
 */
using System;

[Serializable]
public enum AnimPlayMode
{
	FORWARD = 0,
	REVERSE = 1,
	DEFAULT = 2
}
