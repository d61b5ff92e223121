/*
 * Touch lifecycle phases, valued from Began 0 through Canceled 4 in order.
 */
using UnityEngine;

public enum iPhoneTouchPhase
{
    Began = 0,
    Moved = 1,
    Stationary = 2,
    Ended = 3,
    Canceled = 4,
}
