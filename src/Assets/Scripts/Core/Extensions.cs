using System.Collections.Generic;
using UnityEngine;

public static class Extensions {
    /// <summary>
    /// Direct children only, in sibling order. Returns an empty array when there are none.
    /// </summary>
    public static Transform[] GetTopChildren(this Transform transform) {
        var children = new Transform[transform.childCount];
        for (int i = 0; i < children.Length; i++)
            children[i] = transform.GetChild(i);
        return children;
    }

    /// <summary>
    /// Depth-first: each child comes before its own descendants.
    /// </summary>
    public static Transform[] GetAllChildren(this Transform transform) {
        var children = new List<Transform>();
        foreach (Transform child in transform.GetTopChildren()) {
            children.Add(child);
            children.AddRange(child.GetAllChildren());
        }
        return children.ToArray();
    }

    public static string GetTimeStringFromSeconds(this float seconds) {
        // Fractions are truncated and minutes never roll into hours: 125.9 gives "2:05", 3700
        // gives "61:40".
        int total = (int)seconds;
        return total / 60 + ":" + (total % 60).ToString("00");
    }

    public static iPhoneTouch ToEmulTouch(this Touch touch) {
        // Previous position is rebuilt as current position minus this frame's delta.
        return touch.ToEmulTouch(touch.position - touch.deltaPosition);
    }

    public static iPhoneTouch ToEmulTouch(this Touch touch, Vector2 prevPosition) {
        // Phase is cast by integer value, so iPhoneTouchPhase must keep TouchPhase's order.
        return new iPhoneTouch {
            fingerId = touch.fingerId,
            position = touch.position,
            prevPosition = prevPosition,
            deltaPosition = touch.deltaPosition,
            timeDelta = touch.deltaTime,
            tapCount = touch.tapCount,
            phase = (iPhoneTouchPhase)(int)touch.phase
        };
    }
}
