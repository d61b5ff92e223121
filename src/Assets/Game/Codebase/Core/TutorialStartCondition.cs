/*
 * Serializable tutorial start conditions: INSTANTLY is zero and the later members count up
 * implicitly.
 */
using System;

[Serializable]
public enum TutorialStartCondition
{
	INSTANTLY = 0,
	AFTER_PLAYER,
	AFTER_ACTIVATION,
	MANUAL
}
