/*
 * A tutorial set that uses the base behaviour with no custom hooks.
 */
using UnityEngine;

public class TutorialSetDefault : TutorialSetBase
{
    
}
