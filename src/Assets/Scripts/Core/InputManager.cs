/*
 * Turns raw touches into gameplay notifications each frame, after first giving on-screen GUI
 * buttons a chance to claim the touch. Update runs GUI_Input, which raycasts through guiCam and
 * presses or releases GolButton components, and passes its verdict to UpdateInput. When input is
 * enabled and no GUI or popup took the touch, a single touch goes to the activated InputListener,
 * to the listener on the collider hit through cam, and to the TouchX events. Two touches fire only
 * the multi-touch events. Listeners given to SetEnable(false, ...) still get single touches while
 * input is blocked.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InputManager : SingleScript<InputManager> {
    //===
    #region Public properties
    public Camera cam;
    /// <summary>
    /// GUI hits are raycast through this camera against Layers.GUI_MASK; gameplay hits use cam
    /// against Layers.TOUCH_COLLIDER_MASK.
    /// </summary>
    public Camera guiCam;
    /// <summary>
    /// Fraction of Screen.height a touch must travel from its start before it counts as moved (see
    /// Awake and Verify).
    /// </summary>
    public float sensFactor;
    /// <summary>
    /// Milliseconds a touch may last before it counts as moved, even without travelling.
    /// </summary>
    public int timeFactor;
    /// <summary>
    /// MultiTouchEnded_Event and the frame it consumes are skipped only when this is
    /// SceneType.LEVEL.
    /// </summary>
    public SceneType sceneType;
    #endregion
    //===
    #region Events
    public event Action<iPhoneTouch, RaycastHit> TouchBegan_Event;
    public event Action<iPhoneTouch> TouchMoved_Event;
    public event Action<iPhoneTouch> TouchStationary_Event;
    public event Action<iPhoneTouch> TouchEnded_Event;

    public event Action<iPhoneTouch, iPhoneTouch> MultiTouchBegan_Event;
    public event Action<iPhoneTouch, iPhoneTouch> MultiTouchMoved_Event;
    public event Action MultiTouchEnded_Event;
    #endregion
    #region Private variables
    private List<InputListener> _listeners = new List<InputListener>();

    /// <summary>
    /// Listener that gets every single-touch phase, whether or not the touch hits its collider;
    /// replaced through ActivateListener.
    /// </summary>
    private InputListener _currentActivated;

    private DateTime _startTime;
    private Vector2 _startTouch;
    /// <summary>
    /// Both thresholds are copied from the inspector values in Awake and read only by Verify.
    /// </summary>
    private int SINGLE_TOUCH_TIME;
    private float SINGLE_TOUCH_LEN;
    /// <summary>
    /// Latch that Verify sets once a touch passes the time or distance threshold; only a Began
    /// phase resets it, so Moved notifications keep flowing after the first crossing.
    /// </summary>
    private bool _hasMoved;
    private bool _guiMoved;
    private bool _wasStat;
    //--
    private RaycastHit _hitInfo;
    private bool _isEnable;
    /// <summary>
    /// Positions from the previous processed frame, passed to ToEmulTouch; index 1 is written only
    /// while two touches are down.
    /// </summary>
    private Vector2[] _prevTouchPos = new Vector2[2];
    private int _prevTouchCount;
    //--
    private bool _isListenerActivated;
    /// <summary>
    /// While input is disabled or the GUI claims the touch, only these listeners get OnTouchBegan
    /// from a raycast hit; they are appended by SetEnable(false, ...) and cleared only by
    /// SetEnable(true).
    /// </summary>
    private List<InputListener> _impudentListeners = new List<InputListener>();
    //--
    private GolButton _cachedButton;
    private bool _guiBegun;
    #endregion
    //===
    #region Properties
    public InputListener currentActivated {
        get { return _currentActivated; }
    }

    public bool hasMoved {
        get { return _hasMoved; }
    }

    public bool guiMoved {
        get { return _guiMoved; }
    }

    public bool wasStat {
        get { return _wasStat; }
    }

    public Vector2 currentTouchPos { get; private set; }

    public RaycastHit currentHitInfo {
        get { return _hitInfo; }
    }

    public bool isEnabled {
        get { return _isEnable; }
    }
    #endregion
    //===
    #region Unity methods
    void Awake() {
        InitialiseInstance();
        // Example: on an 800-pixel-tall screen with sensFactor 0.05, a touch must move more than
        // 40 pixels.
        SINGLE_TOUCH_LEN = Screen.height * sensFactor;
        SINGLE_TOUCH_TIME = timeFactor;
        Input.multiTouchEnabled = true;
        _isListenerActivated = false;

        if(cam == null) {
            // Falls back to the camera tagged MainCamera when none is set in the inspector.
            cam = Camera.main;
        }
    }

    /// <summary>
    /// GUI_Input must run first, because its result decides whether gameplay listeners see this
    /// frame's touch.
    /// </summary>
    void Update() {
        UpdateInput(GUI_Input());
        UpdateBackButton();
    }
    #endregion
    //===
    #region Methods
    public void SetEnable(bool enable, params InputListener[] listeners) {
        _isEnable = enable;

        if(enable) {
            _impudentListeners.Clear();
        } else if(listeners != null && listeners.Length > 0) {
            foreach(InputListener listener in listeners) {
                _impudentListeners.Add(listener);
            }
        }
    }

    public void RegisterListener(InputListener listener) {
        _listeners.Add(listener);
    }

    public void UnregisterListener(InputListener listener) {
        _listeners.Remove(listener);
    }

    /// <summary>
    /// The previous listener is deactivated only when it differs from the new one.
    /// _isListenerActivated is set so moves of the touch in progress report as the same touch; the
    /// next Began recomputes it.
    /// </summary>
    public void ActivateListener(InputListener listener) {
        if(_currentActivated != null && _currentActivated != listener) {
            _currentActivated.Deactivate();
        }

        _currentActivated = listener;
        _isListenerActivated = true;
    }

    /// <summary>
    /// Looks only at the first touch. It returns true while that touch is over a GUI collider, or
    /// on release if it both began and ended on GUI. It also returns true whenever a popup is
    /// showing.
    /// </summary>
    bool GUI_Input() {
        bool res = false;

        if(Input.touchCount > 0) {
            iPhoneTouch tyc = Input.touches[0].ToEmulTouch();

            if(tyc.phase == iPhoneTouchPhase.Began) {
                RaycastHit hitInfo;
                // A GUI press also resets _guiMoved, so callers can tell a tap from a drag over
                // the GUI.
                if(Physics.Raycast(guiCam.ScreenPointToRay(tyc.position), out hitInfo, Mathf.Infinity, Layers.GUI_MASK)) {
                    res = true;
                    _guiBegun = true;
                    _guiMoved = false;
                    _cachedButton = hitInfo.collider.gameObject.GetComponent<GolButton>();
                    if(_cachedButton != null) _cachedButton.OnTouchDown();
                }
            } else if(tyc.phase == iPhoneTouchPhase.Moved) {
                if(Physics.Raycast(guiCam.ScreenPointToRay(tyc.position), Mathf.Infinity, Layers.GUI_MASK)) {
                    res = true;
                    _guiMoved = true;
                }
            } else if(tyc.phase == iPhoneTouchPhase.Stationary) {
                if(Physics.Raycast(guiCam.ScreenPointToRay(tyc.position), Mathf.Infinity, Layers.GUI_MASK)) {
                    res = true;
                }
            } else if(tyc.phase == iPhoneTouchPhase.Ended || tyc.phase == iPhoneTouchPhase.Canceled) {
                RaycastHit hitInfo;
                if(Physics.Raycast(guiCam.ScreenPointToRay(tyc.position), out hitInfo, Mathf.Infinity, Layers.GUI_MASK)) {
                    GolButton btn = hitInfo.collider.gameObject.GetComponent<GolButton>();

                    // Releasing over a different button than the one pressed triggers no
                    // OnTouchUp, so a press can be cancelled by sliding off.
                    if(btn != null && btn == _cachedButton) {
                        btn.OnTouchUp();
                    }

                    // A touch that began on gameplay and ends over GUI is not claimed, so gameplay
                    // still sees its Ended phase.
                    if(_guiBegun) res = true;
                }
                // The pressed button is freed even when the release raycast misses every GUI
                // collider.
                if(_cachedButton != null) {
                    _cachedButton.OnFree();
                    _cachedButton = null;
                }

                _guiBegun = false;
            }
        }
        return res || PopupManager.instance.isPopup;
    }

    /// <summary>
    /// The first branch is normal gameplay input. The else branch runs when input is disabled or
    /// the GUI claimed the touch, and it serves only the listeners in _impudentListeners.
    /// </summary>
    void UpdateInput(bool gui) {
        if(_isEnable && !gui) {
            // GameManager may be absent, for example outside gameplay scenes, so its checks are
            // guarded by isNull.
            if(!GameManager.isNull) {
                if(GameManager.instance.isFinished) return;
            }

            // Example: two fingers down last frame and one now in a menu scene;
            // MultiTouchEnded_Event fires and this frame's single touch is dropped. The next frame
            // then sees _prevTouchCount of 1.
            if(sceneType != SceneType.LEVEL && _prevTouchCount == 2 && Input.touchCount != 2) {
                if(MultiTouchEnded_Event != null) {
                    MultiTouchEnded_Event();
                }
                _prevTouchCount = Input.touchCount;
                return;
            }

            if(Input.touchCount == 1) {
                // Right after a two-finger gesture, the stored position belongs to that gesture,
                // so the touch's own position is passed instead.
                iPhoneTouch tyc = Input.touches[0].ToEmulTouch(_prevTouchCount >= 2 ? Input.touches[0].position : _prevTouchPos[0]);
                if(!GameManager.isNull) {
                    GameManager.instance.ResetRemindTimer();
                }

                currentTouchPos = tyc.position;

                if(tyc.phase == iPhoneTouchPhase.Began) {
                    _hasMoved = false;
                    _startTime = DateTime.Now;
                    _startTouch = tyc.position;
                    _isListenerActivated = false;

                    // The activated listener is told first, with an empty hit and isReallyTouched
                    // false, so it can react to touches anywhere. If the same listener also owns
                    // the hit collider, it is notified a second time with the real hit.
                    if(_currentActivated != null) {
                        _currentActivated.OnTouchBegan(tyc, new RaycastHit(), false);
                    }

                    // _hitInfo is overwritten by this raycast and exposed through currentHitInfo
                    // and TouchBegan_Event even when nothing was hit.
                    if(Physics.Raycast(cam.ScreenPointToRay(tyc.position), out _hitInfo, Mathf.Infinity, Layers.TOUCH_COLLIDER_MASK)) {
                        InputListenerHolder holder = _hitInfo.collider.gameObject.GetComponent<InputListenerHolder>();

                        if(holder != null) {
                            holder.listener.OnTouchBegan(tyc, _hitInfo);

                            if(holder.listener == _currentActivated) {
                                _isListenerActivated = true;
                            }
                        }
                    }

                    if(TouchBegan_Event != null) {
                        TouchBegan_Event(tyc, _hitInfo);
                    }
                } else if(tyc.phase == iPhoneTouchPhase.Moved) {
                    Verify(tyc);
                    _wasStat = false;

                    // Moves below both thresholds are swallowed. Example: with 40 pixels and 300
                    // ms, a 30-pixel drag after 200 ms sends nothing; after 300 ms it does.
                    if(_hasMoved) {
                        if(_currentActivated != null) {
                            _currentActivated.OnTouchMoved(tyc, _isListenerActivated);
                        }

                        if(TouchMoved_Event != null) {
                            TouchMoved_Event(tyc);
                        }
                    }
                } else if(tyc.phase == iPhoneTouchPhase.Stationary) {
                    // Stationary notifications are sent whether or not _hasMoved is set; Verify
                    // still runs so elapsed time can trip the latch.
                    Verify(tyc);
                    _wasStat = true;

                    if(_currentActivated != null) {
                        _currentActivated.OnTouchStationary(tyc);
                    }

                    if(TouchStationary_Event != null) {
                        TouchStationary_Event(tyc);
                    }
                } else if(tyc.phase == iPhoneTouchPhase.Ended || tyc.phase == iPhoneTouchPhase.Canceled) {
                    // Cleared before notifying, so a new Began must re-establish whether the touch
                    // hit the activated listener.
                    _isListenerActivated = false;

                    if(_currentActivated != null) {
                        _currentActivated.OnTouchEnded(tyc);
                    }

                    if(TouchEnded_Event != null) {
                        TouchEnded_Event(tyc);
                    }
                }

                _prevTouchPos[0] = tyc.position;
            } else if(Input.touchCount == 2) {
                iPhoneTouch[] tycs = new iPhoneTouch[] { Input.touches[0].ToEmulTouch(_prevTouchPos[0]), Input.touches[1].ToEmulTouch(_prevTouchPos[1]) };

                // A Began on either finger wins over Moved in the same frame. Frames where both
                // fingers are stationary or ended fire nothing.
                if(tycs[0].phase == iPhoneTouchPhase.Began || tycs[1].phase == iPhoneTouchPhase.Began) {
                    if(MultiTouchBegan_Event != null) {
                        MultiTouchBegan_Event(tycs[0], tycs[1]);
                    }
                } else if(tycs[0].phase == iPhoneTouchPhase.Moved || tycs[1].phase == iPhoneTouchPhase.Moved) {
                    if(MultiTouchMoved_Event != null) {
                        MultiTouchMoved_Event(tycs[0], tycs[1]);
                    }
                }

                for(int i = 0; i < 2; ++i) {
                    _prevTouchPos[i] = tycs[i].position;
                }
            }

            _prevTouchCount = Input.touchCount;
        } else if(_impudentListeners.Count > 0 && Input.touchCount == 1) {
            iPhoneTouch tyc = Input.touches[0].ToEmulTouch(_prevTouchPos[0]);

            if(tyc.phase == iPhoneTouchPhase.Began) {
                _hasMoved = false;
                _startTime = DateTime.Now;
                _startTouch = tyc.position;

                if(Physics.Raycast(cam.ScreenPointToRay(tyc.position), out _hitInfo, Mathf.Infinity, Layers.TOUCH_COLLIDER_MASK)) {
                    InputListenerHolder holder = _hitInfo.collider.gameObject.GetComponent<InputListenerHolder>();

                    // A hit listener not in the allowed list gets nothing, but TouchBegan_Event
                    // below still fires for every touch.
                    if(holder != null && _impudentListeners.Contains(holder.listener)) {
                        holder.listener.OnTouchBegan(tyc, _hitInfo);
                    }
                }

                if(TouchBegan_Event != null) {
                    TouchBegan_Event(tyc, _hitInfo);
                }
            } else if(tyc.phase == iPhoneTouchPhase.Moved) {
                Verify(tyc);
                _wasStat = false;

                if(_hasMoved && TouchMoved_Event != null) {
                    TouchMoved_Event(tyc);
                }
            } else if(tyc.phase == iPhoneTouchPhase.Stationary) {
                Verify(tyc);
                _wasStat = true;

                if(TouchStationary_Event != null) {
                    TouchStationary_Event(tyc);
                }
            } else if(tyc.phase == iPhoneTouchPhase.Ended || tyc.phase == iPhoneTouchPhase.Canceled) {
                if(TouchEnded_Event != null) {
                    TouchEnded_Event(tyc);
                }
            }

            _prevTouchPos[0] = tyc.position;
        }
    }

    /// <summary>
    /// Handles the Escape key (the Android back button), only while input is enabled, and acts by
    /// loaded scene name. In each scene an open popup is handled first, and scenes with other names
    /// are ignored.
    /// </summary>
    void UpdateBackButton() {
        if(_isEnable && Input.GetKeyDown(KeyCode.Escape)) {
            // In GameScene, back from the win popup goes to the menu, other popups close, and with
            // no popup the pause popup opens.
            if(Application.loadedLevelName == "GameScene") {
                if(PopupManager.instance.isPopup) {
                    if(PopupManager.instance.currentPopup is WinPopup) {
                        (PopupManager.instance.currentPopup as WinPopup).OnMenu();
                    } else {
                        PopupManager.instance.HideCurrentPopup(true);
                    }
                } else {
                    PopupManager.instance.ShowPopup(PopupTypes.PAUSE, true);
                }
            } else if(Application.loadedLevelName == "MenuScene") {
                if(PopupManager.instance.isPopup) {
                    if(PopupManager.instance.currentPopup is MainMenuPopup) {
                        PopupManager.instance.ShowPopup(PopupTypes.EXIT, true);
                    } else {
                        PopupManager.instance.HideCurrentPopup(true);
                    }
                } else if(CameraController.instance.isWorldView && !CameraController.instance.isViewChanging) {
                    MenuGUI.instance.Hide();
                    PopupManager.instance.ShowPopup(PopupTypes.MAIN_MENU, true);
                } else {
                    CameraController.instance.OutZoom();
                }
            } else if(Application.loadedLevelName == "CSOpening") {
                if(PopupManager.instance.isPopup) {
                    if(PopupManager.instance.currentPopup is MainMenuPopup) {
                        PopupManager.instance.ShowPopup(PopupTypes.EXIT, true);
                    } else {
                        PopupManager.instance.HideCurrentPopup(true);
                    }
                } else {
                    PopupManager.instance.ShowPopup(PopupTypes.MAIN_MENU, true);
                }
            }
        }
    }

    /// <summary>
    /// Sets the latch once elapsed milliseconds since Began exceed SINGLE_TOUCH_TIME or the
    /// distance from the start point exceeds SINGLE_TOUCH_LEN; after that it never clears it.
    /// </summary>
    void Verify(iPhoneTouch tyc) {
        if(!_hasMoved) _hasMoved = ((DateTime.Now - _startTime).TotalMilliseconds > SINGLE_TOUCH_TIME) || ((tyc.position - _startTouch).magnitude > SINGLE_TOUCH_LEN);
    }
    #endregion
}
