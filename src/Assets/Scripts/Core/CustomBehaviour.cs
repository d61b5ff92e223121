/*
 * The common MonoBehaviour base for the game's scripts; it adds no members.
 */
using UnityEngine;

public class CustomBehaviour : MonoBehaviour {
}
