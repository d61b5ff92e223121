/*
 * Drives the player object that emits the level's first beam. Awake starts ambient music, attaches
 * a halo, creates the initial beam hidden and hooks level completion; Start then activates control
 * and subscribes to its events. The first activation wakes the player: it shows the beam, turns
 * input on, raises beamEnableEvent and starts the game count. After that, every touch release or
 * new beam re-runs the beam over several frames.
 */
using System.Collections;
using UnityEngine;

public class Player : SingleScript<Player>, IControlable
{
    #region IControlable

    public event System.Action beamEnableEvent;

    #endregion


    #region Public fields

    public BeamObject pureBeam;
    public SelectionProxy selectorPrefab;
    public AnimationProxy playerAnimation;
    public ParticleSystem beamActParticles;
    public TextureMover UVMover;
    public Transform defaultDirection;
    public ParticleSystem[] animPaticles;

    #endregion


    #region Private fields

    private ControlProxy _control;
    private HaloProxy _haloProxy;
    private bool _notSleeping = false;
    private BeamObject _initialBeam;
    /// <summary>
    /// Idle animations picked at random on touch. animPaticles must use the same order, because
    /// PlayClip indexes both arrays with one value.
    /// </summary>
    private string[] _animations = {"pulse", "sneeze", "color"};

    #endregion


    #region Accessors

    public ControlProxy controlProxy
    {
        get { return _control; }
    }

    public LevelObjectTypes objectType
    {
        get { return LevelObjectTypes.PLAYER; }
    }

    public bool notSleeping
    {
        get { return _notSleeping; }
    }

    public BeamObject initialBeam
    {
        get { return _initialBeam; }
    }

    /// <summary>
    /// Position on the ground plane, made of world x and z.
    /// </summary>
    public Vector2 position2D
    {
        get { return new Vector2(transform.position.x, transform.position.z); }
    }

    #endregion


    #region MonoBheaviour

    private void Awake()
    {
        InitialiseInstance();
        SoundManager.PlayMusic("Embient", true);

        _control = GetComponent<ControlProxy>();

        var haloParams = new HaloProxyParams()
        {
            activationTime = 0.5f,
            activeSize = 150.0f,
            fullSize = 300.0f
        };

        _haloProxy = gameObject.AddComponent<HaloProxy>();
        _haloProxy.Setup(haloParams);
        _haloProxy.SetSize(150f);

        CreateBeam();

        GameManager.instance.LevelComplete_Event += EndLevelHandler;
    }

    private void Start()
    {
        _control.activateByParent();

        _control.ActivateControl_Event += ActivateHandler;
        _control.TouchEndedOnActivated_Event += TouchHandlerOnActivated;

        _control.TouchMoved_Event += MovedHandler;
    }

    #endregion

    #region Handlers

    public void MovedHandler(iPhoneTouch t)
    {
        _haloProxy.UpdatePosition(transform.position);
    }

    private void UpHandler(iPhoneTouch t)
    {
        StopAllCoroutines();
        // Restarts any running recast so that only one re-run is active after a touch ends; note
        // that this stops every coroutine on this component.
        StartCoroutine(DefferedAct(3));
    }

    private void Recast()
    {
        StartCoroutine(DefferedAct(3));
    }

    /// <summary>
    /// Calls Act once per frame for the given count, starting on the next frame; for example, 3
    /// runs it on the three frames after the call.
    /// </summary>
    private IEnumerator DefferedAct(int times)
    {
        var i = 0;
        while (i < times)
        {
            yield return null;
            _initialBeam.Act();
            i++;
        }
    }


    private void TouchHandlerOnActivated()
    {
        if (playerAnimation.isPlayingNow("idle"))
            PlayClip(Random.Range(0, _animations.Length));
    }

    #endregion

    public void PlayClip(int index)
    {
        playerAnimation.playClip(_animations[index], AnimPlayMode.FORWARD, 0f);
        animPaticles[index].Play();
    }

    #region Private methods

    private void CreateBeam()
    {
        Vector3 direction;

        // Aims at defaultDirection when it is assigned, and otherwise along the object's local x
        // axis.
        if (defaultDirection)
            direction = defaultDirection.position - transform.position;
        else
            direction = transform.TransformDirection(new Vector3(1, 0, 0));

        beamActParticles.transform.rotation = Quaternion.LookRotation(direction);

        _initialBeam = BeamObject.CreateBeam(BeamIntensity.NORMAL, BeamColor.NORMAL, this);
        _initialBeam.gameObject.SetActive(false);

        var position = transform.position;
        // The beam keeps the player's x and z but sits at the shared beam height.
        position.y = BeamObject.HEIGHT_POSITION;
        _initialBeam.transform.position = position;

        _initialBeam.SetOrigin(Vector3.zero);
        _initialBeam.SetDirection(direction);
        // Control rotations are applied to the beam, not to the player body.
        _control.rotateTarget = _initialBeam.transform;

        UVMover.transform.rotation = Quaternion.LookRotation(direction);
    }

    private void BeamEnable()
    {
        _initialBeam.gameObject.SetActive(true);
        beamActParticles.enableEmission = true;
        beamActParticles.Play();

        UVMover.Move();

        InputManager.instance.SetEnable(true);
        _initialBeam.Act();
        _notSleeping = true;
    }

    public void ActivateHandler(ControlType t)
    {
        _haloProxy.GlowUp();
        playerAnimation.playClip("wakeUP");

        SoundManager.PlaySound("WakeUp");

        // Unsubscribing makes the wake-up run only once; after this, new beams and touch releases
        // trigger recasts.
        _control.ActivateControl_Event -= ActivateHandler;
        LevelDummyHolder.instance.NewBeam_Event += Recast;
        InputManager.instance.TouchEnded_Event += UpHandler;
        // Input is switched off here and back on inside BeamEnable, which also fires the first
        // Act.
        InputManager.instance.SetEnable(false);
        BeamEnable();

        if (beamEnableEvent != null) beamEnableEvent();

        GameManager.instance.StartCount();
    }

    public void OnAnimEnded()
    {
        playerAnimation.playClip("idle", AnimPlayMode.FORWARD, 0f);
    }

    private void EndLevelHandler()
    {
        SoundManager.PlaySound("Glad");
    }

    #endregion
}
