/// <summary>
/// A draggable firefly that uses up energy while held. Enable places it at the spawn point already
/// touched, so the calling finger drags it at once. Touch-move events move it in a plane at a fixed
/// camera depth, and each move or stationary event calls UpdateEnergyState, which counts use time
/// and wasted energy. When energy reaches 0, Disable(true) plays death effects and waits for the
/// halo before destroying the firefly. Releasing it shrinks the ghost plane; a release inside the
/// spawner zone after it has been dragged sends it flying back to the spawn point, where it
/// disables itself. Input events are subscribed in Init and removed in Disable.
/// </summary>
public class FireflyController : InputListener
{
    public System.Action FireflyTap_Event;
    public System.Action<bool> FireflyDisable_Event;

    public UnityEngine.Transform ghostPlane;
    public UnityEngine.ParticleSystem selectionParticles;
    public UnityEngine.ParticleSystem diedParticles;
    public UnityEngine.BoxCollider zoneCollider;
    public UnityEngine.GameObject modelGo;
    public UnityEngine.Collider touchCollider;
    public UnityEngine.TextMesh energyLabel;

    private FireflySpawner _spawner;

    /// <summary>
    /// Camera-space depth captured at the start of a touch; ScreenToWorldPoint uses it so dragging
    /// keeps the firefly at the same distance from the camera.
    /// </summary>
    private float _offsetFromCamera;
    private ControlProxy _prevListener;
    private bool _isTouched;
    private UnityEngine.Camera _camera;

    public HaloProxyParams haloProxyParams;
    private HaloProxy _haloProxy;

    private float _touchTime;
    private int _touchTimeInt;

    private UnityEngine.Vector3 _spawnPoint;
    private bool _isInZone;
    /// <summary>
    /// True until the first drag; a release in the zone while this is set only clears it, instead
    /// of sending the firefly back.
    /// </summary>
    private bool _justCreated;
    private bool _isMoving;
    /// <summary>
    /// Set from outside this class; while true, BeginManipulation, Manipulate and
    /// FinishManipulation all do nothing.
    /// </summary>
    public bool isMovingToSpawn;

    /// <summary>
    /// Ghost plane scales: 0.2 when released and 3.4 while held; _currentScale tracks the live
    /// value so the scale coroutines can resume from any point.
    /// </summary>
    private float _hideScale = 0.2F;
    private float _showScale = 3.4F;
    private float _currentScale = 0.2F;

    private readonly float MOVE_SPEED = 500F;

    /// <summary>
    /// Seconds per unit of scale change; growing from 0.2 to 3.4 therefore takes 3.2 seconds.
    /// </summary>
    private float _scaleTime = 1F;

    public bool isTouched
    {
        get { return _isTouched; }
    }

    public bool isInZone
    {
        get { return _isInZone; }
    }

    public bool justCreated
    {
        get { return _justCreated; }
    }

    public bool isMoving
    {
        get { return _isMoving; }
    }

    protected override void Init()
    {
        _camera = UnityEngine.Camera.main;
        _justCreated = true;

        // These three subscriptions are removed in Disable; without that, events would still reach
        // a destroyed firefly.
        InputManager.instance.TouchEnded_Event += TouchEndedHandler;
        InputManager.instance.TouchMoved_Event += TouchMovedHandler;
        InputManager.instance.TouchStationary_Event += TouchStateHandler;

        _haloProxy = base.gameObject.GetComponent<HaloProxy>();
        _haloProxy.Setup(haloProxyParams);
    }

    protected override void LateInit()
    {
        int worldKey = PlayerProfile.currentLevel.Key;
        int levelValue = PlayerProfile.currentLevel.Value;

        // The fireflies achievement advances once per level; the saved flag prevents another count
        // on later uses in the same level.
        if (!SaveManager.GetFireflyUsed(worldKey, levelValue))
        {
            AchManager.instance.UpdateAchievement("AchFireflies", null);
            SaveManager.SaveFireflyUsed(worldKey, levelValue);
        }

        SolutionManager.instance.CreateSolution(
            PlayerProfile.currentLevel.Key,
            PlayerProfile.currentLevel.Value
        );
    }

    private void OnTriggerEnter(UnityEngine.Collider col)
    {
        if (col == zoneCollider)
        {
            _isInZone = true;
        }
    }

    private void OnTriggerExit(UnityEngine.Collider col)
    {
        if (col == zoneCollider)
        {
            _isInZone = false;
        }
    }

    public void Enable(UnityEngine.Vector3 pos, FireflySpawner spawnerRef)
    {
        GameGUI.instance.HideFirefly(true);

        _spawnPoint = pos;
        _spawner = spawnerRef;

        SolutionManager.instance.Enable(true);

        StartCoroutine("showCor");
        _haloProxy.GlowUp();

        UnityEngine.Vector3 pointScreen = _camera.WorldToScreenPoint(transform.position);
        _offsetFromCamera = pointScreen.z;

        // The firefly starts as touched, so move events from the finger that called it drag it
        // immediately.
        _isTouched = true;
        SoundManager.PlaySound(this, "FFMove", setLooped: true);
        SoundManager.PlaySound(this, "EnTick", setLooped: true);
    }

    public void Disable(bool byTime = false)
    {
        if (FireflyDisable_Event != null)
        {
            FireflyDisable_Event(byTime);
        }

        GameGUI.instance.HideFirefly(false);

        SolutionManager.instance.Enable(false);

        InputManager.instance.TouchEnded_Event -= TouchEndedHandler;
        InputManager.instance.TouchMoved_Event -= TouchMovedHandler;
        InputManager.instance.TouchStationary_Event -= TouchStateHandler;
        // Lets the previously active object receive touches again, reversing BeginManipulation.
        if (InputManager.instance.currentActivated != null)
        {
            InputManager.instance.currentActivated.IgnoreTouches(false);
        }

        touchCollider.enabled = false;

        // When energy runs out, destruction waits for the halo's deactivate callback after the
        // death effects. Any other disable clears the spawner reference and destroys the firefly
        // at once.
        if (byTime)
        {
            _isTouched = false;

            modelGo.SetActive(false);

            diedParticles.enableEmission = true;
            diedParticles.Play();

            _haloProxy.Deactivate_Event += DeactivateCallback;
            _haloProxy.GlowDown();

            SoundManager.PlaySound("EnEnd");
            SoundManager.StopSound(this, "FFMove", true);
            SoundManager.StopSound(this, "EnTick", true);
        }
        else
        {
            SoundManager.StopSound(this, "FFMove", false);
            SoundManager.StopSound(this, "EnTick", false);

            // Clearing the spawner's reference lets the next button tap spawn a new firefly.
            _spawner.NullRef();
            Destroy(gameObject);
        }
    }

    private void DeactivateCallback()
    {
        GameGUI.instance.fireflyButtonCollider.enabled = true;
        _spawner.NullRef();
        Destroy(gameObject);
    }

    protected override void onTouchBegan(iPhoneTouch t, UnityEngine.RaycastHit hitInfo, bool isReallyTouched = true)
    {
        // Touches are ignored while the firefly is flying under MoveTo.
        if (isReallyTouched && !_isMoving)
        {
            BeginManipulation(isReallyTouched);
        }
    }

    public void BeginManipulation(bool isReallyTouched)
    {
        if (_isMoving || isMovingToSpawn == true)
        {
            return;
        }

        UnityEngine.Vector3 pointScreen = _camera.WorldToScreenPoint(transform.position);
        _offsetFromCamera = pointScreen.z;

        energyLabel.gameObject.SetActive(true);

        if (InputManager.instance.currentActivated != null)
        {
            InputManager.instance.currentActivated.IgnoreTouches(true);
        }

        selectionParticles.enableEmission = true;
        selectionParticles.Play();

        // Stops a running hideCor so the ghost plane grows again from its current size.
        StopAllCoroutines();
        StartCoroutine("showCor");
        _haloProxy.GlowUp();

        if (FireflyTap_Event != null)
        {
            FireflyTap_Event();
        }

        GameGUI.instance.fireflyButtonCollider.enabled = false;

        UpdateEnergyState();

        _isTouched = isReallyTouched;

        SoundManager.PlaySound("FFSelect");
        SoundManager.PlaySound(this, "FFMove", setLooped: true);
        SoundManager.PlaySound(this, "EnTick", setLooped: true);
    }

    public void Manipulate(UnityEngine.Vector3 worldPos)
    {
        if (!_isTouched || isMovingToSpawn == true)
        {
            return;
        }

        _justCreated = false;

        transform.position = worldPos;
        _haloProxy.UpdatePosition(worldPos);

        UpdateEnergyState();
    }

    private void TouchMovedHandler(iPhoneTouch t)
    {
        if (_isTouched)
        {
            UnityEngine.Vector3 screenToWorldPoint = _camera.ScreenToWorldPoint(
                new UnityEngine.Vector3(
                    t.position.x,
                    t.position.y,
                    _offsetFromCamera
                )
            );

            Manipulate(screenToWorldPoint);
        }
    }

    public void FinishManipulation()
    {
        if (!_isTouched || isMovingToSpawn == true)
        {
            return;
        }

        // The guard above ensures the flag is true here, so this sets it to false.
        _isTouched = !_isTouched;
        if (InputManager.instance.currentActivated != null)
        {
            InputManager.instance.currentActivated.IgnoreTouches(false);
        }

        StopAllCoroutines();
        StartCoroutine("hideCor");
        _haloProxy.GlowDown();
        energyLabel.gameObject.SetActive(false);

        // A release in the zone after dragging flies the firefly home and disables it. A first
        // release while just created only clears the flag, so the next release in the zone sends
        // it back.
        if (_isInZone)
        {
            if (!_justCreated)
            {
                MoveToSpawnPoint();
            }
            else
            {
                _justCreated = false;
            }
        }

        SoundManager.StopSound(this, "FFMove", true);
        SoundManager.StopSound(this, "EnTick", true);

        GameGUI.instance.fireflyButtonCollider.enabled = true;
    }

    private void TouchStateHandler(iPhoneTouch t)
    {
        if (_isTouched)
        {
            UpdateEnergyState();
        }
    }

    public void TouchEndedHandler(iPhoneTouch t)
    {
        if (_isTouched)
        {
            FinishManipulation();
        }
    }

    public void MoveToSpawnPoint()
    {
        StartCoroutine(
            MoveTo(_spawnPoint)
        );

        SoundManager.PlaySound("FFBack");
    }

    public void MoveFromSpawnPoint()
    {
        UnityEngine.Vector3 fireflyPosition = transform.position;
        // Offset of 50 along negative x and negative z, about 70.7 units diagonally away from the
        // spawn point.
        UnityEngine.Vector3 delta = new UnityEngine.Vector3(-1, 0, -1) * 50;
        UnityEngine.Vector3 target = fireflyPosition + delta;
        StartCoroutine(
            MoveTo(target, false)
        );
    }

    private System.Collections.IEnumerator MoveTo(UnityEngine.Vector3 targetPos, bool needDisable = true)
    {
        _isMoving = true;
        UnityEngine.Vector3 startPosition = transform.position;
        // The loop ends once the distance travelled reaches the full path; if the firefly is
        // already at the target, the path is 0 and the loop is skipped.
        float fullPath = (targetPos - transform.position).magnitude;

        while ((transform.position - startPosition).magnitude < fullPath)
        {
            UpdatePosition(
                UnityEngine.Vector3.MoveTowards(
                    transform.position,
                    targetPos,
                    UnityEngine.Time.deltaTime * MOVE_SPEED
                )
            );

            yield return null;
        }

        UpdatePosition(targetPos);
        if (needDisable)
        {
            Disable();
        }
        _isMoving = false;
    }

    private void UpdatePosition(UnityEngine.Vector3 pos)
    {
        transform.position = pos;
        _haloProxy.UpdatePosition(transform.position);
    }

    private void UpdateEnergyState()
    {
        energyLabel.text = FireflyManager.instance.energy.ToString();
        if (FireflyManager.instance.energy > 0)
        {
            // A wasted unit is counted each time the held time crosses a whole second. For
            // example, going from 0.98 to 1.01 gives int 1 > 0, which counts one, and then
            // _touchTimeInt becomes 1. Time accrues only on frames with move or stationary touch
            // events.
            _touchTime += UnityEngine.Time.deltaTime;
            if ((int)_touchTime > _touchTimeInt)
            {
                FireflyManager.IncreaseWasted(1);
            }
            FireflyManager.IncreaseUseTime(UnityEngine.Time.deltaTime);
            _touchTimeInt = (int)_touchTime;
        }
        else
        {
            // With no energy left the firefly disables itself by time, which unsubscribes these
            // handlers, so this runs at most once per drag.
            Disable(true);
        }
    }

    private System.Collections.IEnumerator showCor()
    {
        // The duration is proportional to the remaining scale change, so a partly grown plane
        // finishes sooner.
        float timeToScale = (_showScale - _currentScale) * _scaleTime;
        float time = 0F;

        while (time < timeToScale)
        {
            float factor = time / timeToScale;
            // Each frame lerps from the already updated scale, so growth eases towards the target;
            // the assignment after the loop snaps it exactly to 3.4.
            _currentScale = UnityEngine.Mathf.Lerp(_currentScale, _showScale, factor);
            ghostPlane.localScale = new UnityEngine.Vector3(_currentScale, _currentScale, _currentScale);

            yield return null;

            time += UnityEngine.Time.deltaTime;
        }

        _currentScale = _showScale;
        ghostPlane.localScale = new UnityEngine.Vector3(_currentScale, _currentScale, _currentScale);
    }

    private System.Collections.IEnumerator hideCor()
    {
        float timeToScale = (_currentScale - _hideScale) * _scaleTime;
        float time = 0F;

        while (time < timeToScale)
        {
            float factor = time / timeToScale;
            // Same easing as showCor, towards the hidden scale; the final assignment snaps it to
            // 0.2.
            _currentScale = UnityEngine.Mathf.Lerp(_currentScale, _hideScale, factor);
            ghostPlane.localScale = new UnityEngine.Vector3(_currentScale, _currentScale, _currentScale);

            yield return null;

            time += UnityEngine.Time.deltaTime;
        }

        _currentScale = _hideScale;
        ghostPlane.localScale = new UnityEngine.Vector3(_currentScale, _currentScale, _currentScale);
    }
}
