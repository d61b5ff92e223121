/*
 * Serializable tutorial event goal; COMPLETE is 0 and the later members count up implicitly.
 */
using System;

[Serializable]
public enum TutorialEventGoal
{
	COMPLETE = 0,
	REACTIVATE,
	DEACTIVATE
}
