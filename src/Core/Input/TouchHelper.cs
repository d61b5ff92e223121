/*
 * Forwards touch began, moved and ended to a method on target, named in the inspector, through
 * MonoBehaviour.Invoke with zero delay. A name of "None" turns that phase off, and stationary
 * touches are never forwarded.
 */
using System;
using UnityEngine;

public class TouchHelper : InputListener {
    public MonoBehaviour target;
    public string touchBeganWrapper = "None";
    public string touchMoveWrapper = "None";
    public string touchEndedWrapper = "None";

    protected override void onTouchBegan(iPhoneTouch t, RaycastHit hitInfo, bool isReallyTouched = true) {
        if(!touchBeganWrapper.Equals("None")) {
            target.Invoke(touchBeganWrapper, 0);
        }
    }

    protected override void onTouchMoved(iPhoneTouch t, bool isSameTouchAsSelection) {
        if(!touchMoveWrapper.Equals("None")) {
            target.Invoke(touchMoveWrapper, 0);
        }
    }

    protected override void onTouchEnded(iPhoneTouch t) {
        if(!touchEndedWrapper.Equals("None")) {
            target.Invoke(touchEndedWrapper, 0);
        }
    }
}
