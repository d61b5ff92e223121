/*
 * Beam receiver that reflects beams hitting its reflective surface. A hit counts only on a
 * collider named "ReflectingSurface" whose normal lies within ANGLE_ACCURACY_DEG of reflSurf's
 * forward axis. The reflection is a copy of the beam placed at the hit point and sent along the
 * mirrored direction. It is updated on each ProcessBeam and destroyed when the hit stops counting
 * or the beam is released. The first activation reveals the surface, widens the collider and
 * activates control; the activation hooks play animation, sparks and sound only while still
 * DEFAULT.
 */
using UnityEngine;

public class MirrorObject : BeamReciever
{
    public AnimationProxy  animModel;
    public AnimationProxy  animStatic;
    public GameObject reflSurf;
    public CapsuleCollider collider;
    /// <summary>
    /// Maximum angle in degrees between the hit normal and the surface's forward axis for a hit to
    /// reflect.
    /// </summary>
    const float ANGLE_ACCURACY_DEG = 15.0f;

    public ParticleSystem sparksForvard;
    public ParticleSystem sparksVzad;


    public GameObject TmpColl;

    public ParticleSystem controlTutor;

    //
    // BUILT-IN
    //
    public override LevelObjectTypes objectType
    { get { return LevelObjectTypes.MIRROR; } }


    //
    // LIFECYCLE
    //
    protected override void PostConstructObject()
    {
        if (_controlProxy.controlCaps == ControlType.STATIC) 
            _controlProxy.TouchEndedOnActivated_Event += Quake;
    }

    public override void OnActivateFirst()
    {
        // First activation shows the reflecting surface, hides TmpColl and sets the capsule radius
        // to 14.
        if (reflSurf != null)
            reflSurf.SetActive(true);

		if (TmpColl)
        	TmpColl.SetActive(false);

		if (collider)
			collider.radius = 14f;

        _controlProxy.activateByParent();
        if (controlTutor != null) {
            if (_controlProxy.controlCaps == ControlType.MOVING)
                controlTutor.transform.parent.rotation = Quaternion.LookRotation(_controlProxy.axis);
            controlTutor.Play();
        }

        // The achievement key is "Ach" plus the enum name, giving "AchMIRROR".
        AchManager.instance.UpdateAchievement("Ach" + objectType);
    }

    //
    // BEHAVIOUR
    //
    public bool IsTrueSurface(string colliderName, Vector3 normal)
    {
        Vector3 surfNormal = reflSurf.transform.forward;
        return (colliderName == "ReflectingSurface" && MathExt.CompareVectorsAngle(normal, surfNormal, ANGLE_ACCURACY_DEG));
    }

	//
	// PROXIES
	//
    public override void StartBeam(BeamObject beam)
    { 
        bool isTrueSurface = IsTrueSurface(beam.currentHitInfo.collider.name, beam.currentHitInfo.normal);
        if (isTrueSurface)
        {
            // StartBeam makes no reflection while the mirror is DEFAULT; ProcessBeam has no such
            // check, so its AddReflection branch can run in any state.
            if (_objectState != LevelObjectState.DEFAULT && isBeamAmountSatisfactory) 
            {           
                AddReflection(beam);
            }
        }
    }

    public override void ProcessBeam(BeamObject beam)
    { 
        bool isTrueSurface = IsTrueSurface(beam.currentHitInfo.collider.name, beam.currentHitInfo.normal);
        if (isTrueSurface)
        {
            // An existing reflection is only moved; a new one is made when none exists and enough
            // beams are present.
            if (beam.reflection != null)
            {
                UpdateReflection(beam);
            } else if (isBeamAmountSatisfactory)
            {
                AddReflection(beam);
            }
        } else
            RemoveReflection(beam);
    }
    
    public override void ReleaseBeam(BeamObject beam)
    { 
        RemoveReflection(beam); 
    }

    //
    // BEHAVIOUR
    //
    void AddReflection(BeamObject beam)
    {
        // The copy is linked as this beam's reflection, which UpdateReflection and
        // DestroyReflection then use.
        beam.SetRelations(beam.CreateCopy(this));
        UpdateReflection(beam);
    }

    void UpdateReflection(BeamObject beam)
    {
        beam.reflection.SetOrigin(beam.currentHitInfo.point);
        // Vector3.Reflect mirrors the direction about the normal: (1, 0, -1) hitting normal (0, 0,
        // 1) becomes (1, 0, 1).
        beam.reflection.SetDirection(Vector3.Reflect(beam.direction, beam.currentHitInfo.normal)); 
        beam.reflection.Act();
    }

    void RemoveReflection(BeamObject beam)
    {
        beam.DestroyReflection();
    }

	public void Quake() 
    {
        // Unlike HoarderObject's Quake there is no guard, so every touch end on a STATIC mirror
        // plays it.
        if (useBatching) _renderProxy.RemoveFromBatcher();
        animStatic.playClip("StaticQuake", AnimPlayMode.FORWARD );
	}

    protected override void OnStartActivation()
    { 
        AnimPlay();
        SparksPlay();
        PlaySound();
    }

    protected override void OnBreakActivation()
    { 
        AnimReversePlay();
        SparksReversePlay();
        StopSound();
    }

    void AnimPlay()
    {
        if (_objectState == LevelObjectState.DEFAULT)        
            animModel.playClip("activation");
    }

    void AnimReversePlay()
    {
        if (_objectState == LevelObjectState.DEFAULT)        
            animModel.playClip("activation", AnimPlayMode.REVERSE);
    }

    void PlaySound()
    {
        if (_objectState == LevelObjectState.DEFAULT)        
        {
            SoundManager.PlaySound(this, "ObjLightUp");
            // Rotating and static mirrors use one opening sound, moving and teleporting mirrors
            // another; any other capability plays only the light-up sound.
            if (controlProxy.controlCaps == ControlType.ROTATION || controlProxy.controlCaps == ControlType.STATIC)
                SoundManager.PlaySound(this, "RMirrOpen");
            else if (controlProxy.controlCaps == ControlType.MOVING || controlProxy.controlCaps == ControlType.TELEPORTATION)
                SoundManager.PlaySound(this, "MMirrOpen");
        }
    }
    
    void StopSound()
    {
        if (_objectState == LevelObjectState.DEFAULT)        
        {
            SoundManager.StopSound(this, "ObjLightUp");
            if (controlProxy.controlCaps == ControlType.ROTATION || controlProxy.controlCaps == ControlType.STATIC)
                SoundManager.StopSound(this, "RMirrOpen");
            else if (controlProxy.controlCaps == ControlType.MOVING || controlProxy.controlCaps == ControlType.TELEPORTATION)
                SoundManager.StopSound(this, "MMirrOpen");
        }
    }

    void SparksPlay()
    {
        // Both spark systems must be assigned, or the sparks are skipped.
        if (sparksForvard == null || sparksVzad == null) return;
        
        if (_objectState == LevelObjectState.DEFAULT)        
        {
            // Only the spark system for the current direction is enabled, so the forward and
            // reverse effects never show together.
            sparksForvard.gameObject.SetActive(true);
            sparksVzad.gameObject.SetActive(false);
            sparksForvard.Play();
        }
    }

    void SparksReversePlay()
    {
        if (sparksForvard == null || sparksVzad == null) return;
        
        if (_objectState == LevelObjectState.DEFAULT)        
        {
            sparksForvard.gameObject.SetActive(false);
            sparksVzad.gameObject.SetActive(true);
            sparksVzad.Play();
        }
    }
}
