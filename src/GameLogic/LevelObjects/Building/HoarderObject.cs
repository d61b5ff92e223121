/*
 * Beam receiver that stores charge from incoming beams and, when touched at full charge, releases
 * it as its own output beam. Update runs a three-state machine: CHARGING raises the charge while
 * beams arrive, IDLE drains a partial charge when none arrive, and SHINING emits the output beam,
 * recharging while beams arrive and draining over PROCESSING_TIME once they stop. The "charge"
 * clip plays forward or in reverse with its speed scaled to match each phase. The last received
 * beam's colour, intensity and type shape the output beam.
 */
using UnityEngine;

public class HoarderObject : BeamReciever
{
    enum HoarderState
    {
        IDLE,
        CHARGING,
        SHINING
    }

    /// <summary>
    /// Charge runs from 0 to MAX_CHARGE_LEVEL: CHARGING adds 3 per second (full in 1 s), IDLE
    /// drains 1 per second, and SHINING without beams drains 0.3 per second (10 s from full).
    /// </summary>
    const float CHARGING_TIME = 1.0f;
    const float DISCHARGING_TIME = 3.0f;	
    const float PROCESSING_TIME = 10.0f;
    const float MAX_CHARGE_LEVEL = 3.0f;

    public Transform outputPimple;
    public AnimationProxy  animModel;
    public AnimationProxy  animStatic;
    public TextureMover uvMover;
    /// <summary>
    /// Indexed by (int)BeamColor, so there must be one entry for each colour, in enum order.
    /// </summary>
    public GameObject[] indicators;

    public ParticleSystem controlTutor;
    
    public ParticleSystem particleSystem;

    private float _currentChargeLevel;
    private float _chargeAnimLength;
    private HoarderState _currentState;

    private BeamColor _lastRecievedColour;
    private BeamIntensity _lastRecievedFatness;
    private BeamType _lastRecievedType;

    private BeamObject _outputBeam;
 
    /// <summary>
    /// These flags make each charge clip start once per phase rather than on every frame.
    /// </summary>
    private bool _isChargingPlaying;
    private bool _isDischargingPlaying;
    private bool _isProcessingPlaying;
    /// <summary>
    /// Set at level completion; from then on Update does nothing.
    /// </summary>
    private bool _isFinished;
    //
    // BUILT-IN
    //
    public override LevelObjectTypes objectType
    { get { return LevelObjectTypes.HOARDER; } }

    //
    // LIFECYCLE
    //
    protected override void PostConstructObject()
    {
        // On STATIC objects the same touch both tries to shoot and plays the quake animation.
        _controlProxy.TouchEndedOnActivated_Event += Shoot;
        if (_controlProxy.controlCaps == ControlType.STATIC) 
            _controlProxy.TouchEndedOnActivated_Event += Quake;
        // Replaces the base handler with one that stays out of the batcher while animModel is
        // still playing; the anonymous delegate cannot be unsubscribed later.
        _controlProxy.DeactivateControl_Event -= DeactivateControlHandler;
        _controlProxy.DeactivateControl_Event += delegate(ControlType t) {
            if (useBatching && !animModel.isPlaying)
                _renderProxy.PushToBatcher();
        };

        LevelDummyHolder.instance.NewBeam_Event += Recast;

        // The model must have a "charge" clip; its length sets the playback speed for each phase.
        _chargeAnimLength = animModel.animation["charge"].length;
    }


    public override void OnActivateFirst() 
    { 
        _controlProxy.activateByParent();
        if (controlTutor != null) {
            if (_controlProxy.controlCaps == ControlType.MOVING)
                controlTutor.transform.parent.rotation = Quaternion.LookRotation(_controlProxy.axis);
            controlTutor.Play();
        }
    }


    //
    // Main logic
    private void Update()
    {
        if (_isFinished) return;

        // This if has no braces and wraps the whole state chain, so no charging logic runs while
        // the object is still DEFAULT.
        if (_objectState != LevelObjectState.DEFAULT)
        if (_currentState == HoarderState.CHARGING)
        {
			// Charging stops at full charge or when beams stop; at full charge IDLE does not
			// drain, so the charge is held until Shoot.
			if (_currentChargeLevel < MAX_CHARGE_LEVEL && _recievedBeams.Count > 0)
            {
                // At 60 fps a frame adds 3 × 0.0167 ≈ 0.05, so about 60 frames reach 3.0. The last
                // step can overshoot slightly.
                _currentChargeLevel += MAX_CHARGE_LEVEL / CHARGING_TIME * Time.deltaTime;
                if (!_isChargingPlaying)
                {
                    _isChargingPlaying = true;
                    _isDischargingPlaying = false;
                    if (useBatching) _renderProxy.RemoveFromBatcher();
                    // A speed of length/CHARGING_TIME makes the whole clip last 1 s; a 2 s clip
                    // plays at speed 2.
                    animModel.playClip("charge", _chargeAnimLength / CHARGING_TIME, AnimPlayMode.FORWARD );
                }   
            } else
            {
                _currentState = HoarderState.IDLE;
            }
        }
        else if (_currentState == HoarderState.IDLE)
        {
            if (_recievedBeams.Count == 0 )
            {
			    if (_currentChargeLevel < MAX_CHARGE_LEVEL && _currentChargeLevel > 0.0f)
                {
                    // Drains at 1 per second, so a charge of 1.5 is gone in 1.5 s, while the
                    // reversed clip spans DISCHARGING_TIME (3 s).
                    _currentChargeLevel -= 1 * Time.deltaTime;
                    if (!_isDischargingPlaying)
                    {
                        _isChargingPlaying = false;
                        _isDischargingPlaying = true;
                        if (useBatching) _renderProxy.RemoveFromBatcher();
                        animModel.playClip("charge", _chargeAnimLength / DISCHARGING_TIME, AnimPlayMode.REVERSE );
                    }
                }
            } else
            {
                _currentState = HoarderState.CHARGING;
            }
        }
        else if (_currentState == HoarderState.SHINING)
        {
            if (_recievedBeams.Count > 0)
            {
                // While beams still arrive, the output beam is repositioned each frame and the
                // charge tops back up.
                UpdateReflection();
			    if (_currentChargeLevel < MAX_CHARGE_LEVEL)
                {
                    _currentChargeLevel += MAX_CHARGE_LEVEL / CHARGING_TIME * Time.deltaTime;
                    if (!_isChargingPlaying)
                    {
                        _isChargingPlaying = true;
                        _isProcessingPlaying = false;
                        if (useBatching) _renderProxy.RemoveFromBatcher();
                        animModel.playClip("charge", _chargeAnimLength / CHARGING_TIME, AnimPlayMode.FORWARD );
                    }   
                } 
            }
            else
            {
                if (_currentChargeLevel > 0)
                {
                    // Without input the output keeps shining while the charge drains; from 3.0
                    // this lasts 10 s.
                    _currentChargeLevel -= MAX_CHARGE_LEVEL / PROCESSING_TIME * Time.deltaTime;
                    UpdateReflection();  
                    if (!_isProcessingPlaying)
                    {
                        _isChargingPlaying = false;
                        _isProcessingPlaying = true;
                        particleSystem.Stop();
                        if (useBatching) _renderProxy.RemoveFromBatcher();
                        animModel.playClip("charge", _chargeAnimLength / PROCESSING_TIME, AnimPlayMode.REVERSE );
                    }
                } else
                {
                    // Once the charge reaches 0, the output beam is destroyed and the state
                    // returns to IDLE.
                    RemoveReflection(); 
                    _currentState = HoarderState.IDLE;
                    _isProcessingPlaying = false;
                }
            }
        }
    }

    protected override void OnStartActivation()
    {
        AnimPlay();
        PlaySound();
    }

    protected override void OnBreakActivation()
    {
        AnimReversePlay();
        StopSound();
    }

    public override void OnLevelCompleteCallback()
    {
        _isFinished = true;
        animModel.stopPlaying ();
        if (useBatching) _renderProxy.PushToBatcher();
    }
    //
    // PROXIES
    //
    
    /// BEAM LOGIC
    public override void StartBeam(BeamObject beam)
    {
        // Beams arriving while the object is DEFAULT are ignored. With exactly one beam tracked,
        // that beam picks the indicator colour.
        if (_objectState != LevelObjectState.DEFAULT)
        {
            if (_recievedBeams.Count == 1) 
            { 
                SwitchIndicator(beam.Colour);
                SetBeamParams(beam);
            }

            // While shining, a new beam does not replace the stored output parameters unless it is
            // the only one.
            if (_currentState != HoarderState.SHINING)
            {
                SetBeamParams(beam);
                if (_currentChargeLevel < MAX_CHARGE_LEVEL) _currentState = HoarderState.CHARGING;
            }
        }
    }


    /// <summary>
    /// Unlike StartBeam, this has no DEFAULT check.
    /// </summary>
    public override void ProcessBeam(BeamObject beam)
    {
        if (_recievedBeams.Count == 1) 
        { 
            SwitchIndicator(beam.Colour);
            SetBeamParams(beam);
        }
        if (_currentState != HoarderState.SHINING)
        {
            if (_currentChargeLevel < MAX_CHARGE_LEVEL)  _currentState = HoarderState.CHARGING;
        }
    }


    public override void ReleaseBeam(BeamObject beam)
    {
        // Only once the last beam is gone does charging give way to IDLE; SHINING keeps its own
        // draining logic.
        if (_currentState != HoarderState.SHINING && _recievedBeams.Count == 0)
        {
            _currentState = HoarderState.IDLE;
        }
    }

    void Recast()
    {
        // Called on every new-beam event so that the live output beam recomputes its path.
        if (_outputBeam) _outputBeam.Act();
    }

    /// ANIM
    public void OnStopAnimation()
    {
        // Runs when a charge clip ends; the object returns to the batcher unless it is under
        // control.
        if (useBatching && (_controlProxy == null || !_controlProxy.isControlActive))
            _renderProxy.PushToBatcher();

        // Reaching full charge starts the particles and sound that signal it can shoot. Shoot
        // stops the particles again.
        if (_currentChargeLevel >= MAX_CHARGE_LEVEL) 
        {
            particleSystem.Play();
            SoundManager.PlaySound(this, "FullCharge");          
        }
    }

    public void Quake()
    {
        // A shining hoarder, or one charged above MAX_CHARGE_LEVEL, does not quake.
        if (_currentState == HoarderState.SHINING || _currentChargeLevel > MAX_CHARGE_LEVEL) return;
        if (useBatching) _renderProxy.RemoveFromBatcher();
        animStatic.playClip("StaticQuake", AnimPlayMode.FORWARD );
    }

    public void OnStaticAnimEnded()
    {
        if (useBatching) _renderProxy.PushToBatcher();
    }

    public void Shoot()
    {   
        // Requires a charge of at least MAX_CHARGE_LEVEL and not already SHINING, so repeated
        // touches while shining do nothing.
        if (_currentChargeLevel >= MAX_CHARGE_LEVEL && _currentState != HoarderState.SHINING)
        {
            particleSystem.Stop();
            _currentState = HoarderState.SHINING;
            uvMover.Move();
            SoundManager.PlaySound(this, "ChargeStart");

            AddReflection();

            // The achievement key is "Ach" plus the enum name, giving "AchHOARDER".
            AchManager.instance.UpdateAchievement("Ach" + objectType);
        }
    }


    //
    // REFLECT
    //
    void AddReflection()
    {
        // A NORMAL input beam is recreated from its intensity and colour; any other type is
        // recreated from the type alone.
        if (_lastRecievedType == BeamType.NORMAL)
            _outputBeam = BeamObject.CreateBeam(_lastRecievedFatness, _lastRecievedColour, this);
        else 
            _outputBeam = BeamObject.CreateBeam(_lastRecievedType, this);
            
        UpdateReflection();
    }

    void UpdateReflection()
    {
        // The beam starts at the output point's XZ position at the standard beam height.
        _outputBeam.SetOrigin(new Vector3(outputPimple.position.x, BeamObject.HEIGHT_POSITION, outputPimple.position.z));
        // Points horizontally from the object's centre through the output point.
        Vector3 forward = outputPimple.position - transform.position;
        forward.y = 0.0f;
        _outputBeam.SetDirection(forward); 
        _outputBeam.Act();
    }

    void RemoveReflection()
    {
        if (_outputBeam != null)
        {
            _outputBeam.DestroySelf();
            _outputBeam = null;
        }
    }

    void SwitchIndicator(BeamColor color)
    {
        foreach (GameObject obj in indicators) obj.SetActive(false);
        indicators[(int)color].SetActive(true);
    }


    void SetBeamParams(BeamObject beam)
    {
        _lastRecievedColour = beam.Colour;
        _lastRecievedFatness = beam.Intensity;
        _lastRecievedType = beam.RayType;
        // A live output beam is recoloured and reweighted immediately; otherwise the values wait
        // for AddReflection.
        if (_outputBeam) 
        { 
            _outputBeam.SetColor(beam.Colour);
            _outputBeam.SetIntensity(beam.Intensity);
        }
    }

    void AnimPlay()
    {
        // The activation clip and its sounds play only before the first activation has completed.
        if (_objectState == LevelObjectState.DEFAULT)
        {
            if (useBatching) _renderProxy.RemoveFromBatcher();
            animModel.playClip("activation");
        }
    }

    void AnimReversePlay()
    {
        if (_objectState == LevelObjectState.DEFAULT)
        {
            if (useBatching) _renderProxy.RemoveFromBatcher();
            animModel.playClip("activation", AnimPlayMode.REVERSE);
        }
    }

    void PlaySound()
    {
        if (_objectState == LevelObjectState.DEFAULT)
        {
            SoundManager.PlaySound(this, "ObjLightUp");
            SoundManager.PlaySound(this, "HoardOpen");
        }
    }

    void StopSound()
    {
        if (_objectState == LevelObjectState.DEFAULT)
        {
            SoundManager.StopSound(this, "ObjLightUp");
            SoundManager.StopSound(this, "HoardOpen");
        }
    }
}
