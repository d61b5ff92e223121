/*
 * Two-value serializable enum marking something as either fixable or unfixable.
 */
using UnityEngine;

[System.Serializable]
public enum ActionType
{
	FIXABLE,
	UNFIXABLE
}
