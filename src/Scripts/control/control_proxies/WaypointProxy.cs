/*
 * Holds a blocked flag for a waypoint and raises UnblockEvent when it is unblocked.
 */
using System;
using UnityEngine;

public class WaypointProxy : CustomBehaviour
{
    private bool _isBlocked;
    public bool isBlocked { get { return _isBlocked; } }

    public event Action UnblockEvent;

    public void Block()
    {
        _isBlocked = true;
    }

    /// <summary>
    /// The event fires before the flag is cleared, so handlers still see isBlocked as true.
    /// </summary>
    public void Unblock()
    {
        if (UnblockEvent != null) { UnblockEvent(); }
        _isBlocked = false;

    }
}
