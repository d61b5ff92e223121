/*
 * Declares shared input types: a gamepad axis snapshot, static holders for device settings and
 * touch input, and InputListener, the base component that InputManager drives. InputListener
 * registers itself with InputManager in Start. Each touch notification runs an overridable hook
 * unless touches are ignored, then raises the matching event.
 */
using UnityEngine;

#region GamepadState

public class GamepadAxisState {
    public GamepadAxisControl control;

    public Vector2 direction;
    public GamepadPressState pressed;

    public GamepadAxisState(GamepadAxisControl ctrl, Vector2 dir, GamepadPressState prs) {
        control = ctrl;
        direction = dir;
        pressed = prs;
    }
}
#endregion

public static class iPhoneSettings {
    public static bool screenCanDarken = true;

    /// <summary>
    /// All device identity strings default to "PC" and are plain mutable statics.
    /// </summary>
    public static string uniqueIdentifier = "PC";
    public static string name = "PC";
    public static string model = "PC";
    public static string systemName = "PC";
    public static string systemVersion = "PC";

}

public static class iPhoneInput {
    /// <summary>
    /// All possible touches
    /// </summary>
    public static iPhoneTouch[] touches;


    public static int touchCount;
    /// <summary>
    /// Used in order to process multitouches
    /// </summary>
    public static bool multiTouchEnabled;
    public static iPhoneOrientation orientation;

    /// <summary>
    /// Indexes the array directly, so an unset array or an index at or past its length throws.
    /// </summary>
    public static iPhoneTouch GetTouch(int index) {
        return touches[index];
    }
}

public class InputListener : CustomBehaviour {
    /// <summary>
    /// Suppresses only the overridable on-hooks; the public events below still fire while this is
    /// set.
    /// </summary>
    protected bool _isIgnoreTouches;

    public event System.Action<iPhoneTouch> TouchBegan_Event;
    /// <summary>
    /// Raised when the touch actually hit this listener's collider; TouchBegan_Event is raised
    /// instead when the listener is told as the activated one without a hit.
    /// </summary>
    public event System.Action<iPhoneTouch> TouchBeganThis_Event;
    public event System.Action<iPhoneTouch> TouchMoved_Event;
    public event System.Action<iPhoneTouch> TouchStationary_Event;
    public event System.Action<iPhoneTouch> TouchEnded_Event;
    //--------------------------------
    #region Unity methods
    void Awake() {
        Init();
    }

    void Start() {
        // Registered in Start rather than Awake, so InputManager.instance has been initialised in
        // its own Awake for objects present at scene load.
        InputManager.instance.RegisterListener(this);
        LateInit();
    }

    void OnDestroy() {
        CleanOnDestroy();
    }
    #endregion
    //--------------------------------
    #region Abstract methods
    protected virtual void Init() { }

    protected virtual void LateInit() { }

    protected virtual void CleanOnDestroy() { }

    public void IgnoreTouches(bool value) {
        _isIgnoreTouches = value;
    }
    #endregion
    //--------------------------------
    #region Touch notifications
    public void OnTouchBegan(iPhoneTouch t, RaycastHit hitInfo, bool isReallyTouched = true) {
        // The subclass hook receives isReallyTouched too, so it can tell a direct hit from an
        // activated-listener notification.
        if(!_isIgnoreTouches) {
            onTouchBegan(t, hitInfo, isReallyTouched);
        }

        if(isReallyTouched && TouchBeganThis_Event != null) {
            TouchBeganThis_Event(t);
        } else if(!isReallyTouched && TouchBegan_Event != null) {
            TouchBegan_Event(t);
        }
    }

    public void OnTouchMoved(iPhoneTouch t, bool isSameTouch) {
        if(!_isIgnoreTouches) {
            onTouchMoved(t, isSameTouch);
        }

        if(TouchMoved_Event != null) {
            TouchMoved_Event(t);
        }
    }

    public void OnTouchStationary(iPhoneTouch t) {
        if(!_isIgnoreTouches) {
            onTouchStationary(t);
        }

        if(TouchStationary_Event != null) {
            TouchStationary_Event(t);
        }
    }

    public void OnTouchEnded(iPhoneTouch t) {
        if(!_isIgnoreTouches) {
            onTouchEnded(t);
        }

        if(TouchEnded_Event != null) {
            TouchEnded_Event(t);
        }
    }
    #endregion
    //--------------------------------
    #region Methods
    public virtual void Deactivate() { }
    #endregion
    //--------------------------------
    #region Protected methods
    protected virtual void onTouchBegan(iPhoneTouch t, RaycastHit hitInfo, bool isReallyTouched = true) { }

    protected virtual void onTouchMoved(iPhoneTouch t, bool isSameTouchAsSelection = false) { }

    protected virtual void onTouchStationary(iPhoneTouch t) { }

    protected virtual void onTouchEnded(iPhoneTouch t) { }
    #endregion
}
