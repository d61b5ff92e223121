/// <summary>
/// The level's firefly button and spawner, registered as FireflyManager.spawner on Awake. A tap
/// spawns a firefly when energy is left and there is none yet, shows the firefly popup when energy
/// is 0, or calls an existing firefly back to the spawn point when it is out of the zone. Releasing
/// over the zone either pushes a just-created firefly away or sends a dragged one home. The firefly
/// clears the spawner's reference through NullRef when it is destroyed.
/// </summary>
public class FireflySpawner : InputListener
{
    public System.Action<FireflyController> FireflyEnable_Event;
    public System.Action MoveToZone_Event;

    public UnityEngine.Animation animModel;

    public UnityEngine.GameObject fireflyPrefab;
    public UnityEngine.Transform fireflySpawnPoint;
    public UnityEngine.BoxCollider zoneCollider;
    public UnityEngine.ParticleSystem parts;

    private FireflyController _fireflyController;

    private void Awake()
    {
        FireflyManager.spawner = this;
    }

    protected override void CleanOnDestroy()
    {
        var level = PlayerProfile.currentLevel;
        // Level keys are zero-based, so world key 0 and level value 4 produce LevelName(1, 5).
        var levelWorld = level.Key + 1;
        var levelNumber = level.Value + 1;
        string levelName = ValuesConverter.LevelName(levelWorld, levelNumber);
        // Approximately skips the analytics event when no firefly time was used in this level.
        if (!UnityEngine.Mathf.Approximately(FireflyManager.fireflyTime, 0F))
        {
            var parameters = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "Level: ", levelName },
                    { "Time: ", FireflyManager.fireflyTime.ToString() }
                };
            AnalyticsManager.LogEventWithArgs("Use firefly", parameters, false);
        }
    }

    private FireflyController SpawnFirefly()
    {
        var firefly = UnityEngine.Object.Instantiate(
            fireflyPrefab,
            fireflySpawnPoint.position,
            fireflySpawnPoint.rotation
        ) as UnityEngine.GameObject;

        FireflyController controller = firefly.GetComponent<FireflyController>();
        // The spawned firefly needs this collider to detect entering and leaving the zone in its
        // trigger handlers.
        controller.zoneCollider = zoneCollider;

        if (FireflyEnable_Event != null)
        {
            FireflyEnable_Event(controller);
        }

        SoundManager.PlaySound(this, "FFCall");

        return controller;
    }

    public void OnTouch()
    {
        // Only one firefly exists at a time; the reference stays set until the firefly calls
        // NullRef.
        if (_fireflyController == null)
        {
            if (FireflyManager.instance.energy > 0)
            {
                InputManager.instance.ActivateListener(this);
                ActivateFirefly();
            }
            else
            {
                PopupManager.instance.ShowPopup(PopupTypes.FIREFLY, true);
            }
        }
        else
        {
            // A recall happens only when the firefly is outside the zone and not already flying.
            if (!_fireflyController.isInZone && !_fireflyController.isMoving)
            {
                if (MoveToZone_Event != null)
                {
                    MoveToZone_Event();
                }
                _fireflyController.MoveToSpawnPoint();
            }
        }
    }

    public void OnTouchUp()
    {
        if (_fireflyController && _fireflyController.isInZone && !_fireflyController.isMoving)
        {
            // A firefly released over the zone before its first drag has its touch ended with a
            // blank touch and is pushed 50 units diagonally away without being disabled. A firefly
            // that has been dragged instead flies home and disables itself.
            if (_fireflyController.justCreated)
            {
                UnityEngine.Vector3 zeroVector = UnityEngine.Vector3.zero;
                zeroVector.y = _fireflyController.transform.position.y;
                _fireflyController.TouchEndedHandler(new iPhoneTouch());
                _fireflyController.MoveFromSpawnPoint();
            }
            else
            {
                _fireflyController.MoveToSpawnPoint();
            }
        }
    }
    
    private void ActivateFirefly()
    {
        _fireflyController = SpawnFirefly();
        FireflyManager.firefly = _fireflyController;

        _fireflyController.Enable(fireflySpawnPoint.position, this);
    }

    public void HarvestHandler(int energy)
    {
        parts.Play();

        // The "3" clip plays only for a harvest of exactly one unit; particles and sound play for
        // any amount.
        if (energy == 1)
        {
            animModel.Play("3");
        }

        SoundManager.PlaySound(this, "EnFill", false);
    }

    public void NullRef()
    {
        _fireflyController = null;
    }
}
