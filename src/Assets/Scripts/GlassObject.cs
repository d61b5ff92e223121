using System.Linq;
using UnityEngine;
using System.Collections;


/// <summary>
/// Prism that passes a beam through only when it hits a face named "surface" and exits within the
/// prism width. The reflection it emits depends on type.
/// </summary>
public class GlassObject: BeamReciever
{
    public enum GlassType
    {
        COLORED_GLASS,
        LENS,
        ICE_LENS,
        DARK_LENS
    }

    private const float GLOW_SCALE_TIME = 0.25f;

    public GlassType type;      //type of glass
    public AnimationProxy animModel;    //model animator
    public AnimationProxy animStatic;   //correct state on static position animator
    public Transform glow;      //glow on prisms

    public GameObject tempCollider;
    private BeamShield _shield;     //shield for ice and dark lenses 

    public BeamColor Colour;    //glass colour
    public GameObject[] crystalls;      //different  crytal model variations
    public ParticleSystem controlTutor; //particles for controll tutor
    
    private Transform _rotationPart; //prism of turning glass
    public Transform surface1;      //surfaces of prism
    public Transform surface2;


    private float _thickness;       //incoming and outgoing surface half-diagonal
    private float _width;           //surface half-width

    private bool _isGrownUp;        //is glow scaled
    private string _soundName;



    /// <summary>
    /// Also passed to SetShield when the ice and dark lens shields are created.
    /// </summary>
    public override float shieldSize
    {
        get
        {
            return 80f;
        }
    }

    public override LevelObjectTypes objectType
    {
        get
        {
            switch (type)
            {
                case GlassType.COLORED_GLASS:
                    return LevelObjectTypes.GLASS;
                case GlassType.LENS:
                    return LevelObjectTypes.LENS;
                case GlassType.ICE_LENS:
                    return LevelObjectTypes.ICE_LENS;
                case GlassType.DARK_LENS:
                    return LevelObjectTypes.DARK_LENS;

            }

            // Reached only for values outside the four listed types.
            return LevelObjectTypes.UNKNOWN;
        }
    }



    protected override void PreConstructObject()
    {
        if (type == GlassType.COLORED_GLASS)
        {
            // crystalls is indexed by the BeamColor value, so its order must follow the enum and
            // cover every colour.
            crystalls[(int)Colour].SetActive(true); //choose right colour
        }
    }

    protected override void PostConstructObject()
    {
        if(type == GlassType.DARK_LENS || type == GlassType.ICE_LENS)
        {

            // Ice and dark lenses get a shield. It starts inactive and is on only while a
            // reflection exists.
            GameObject shieldTemp = Instantiate(Resources.Load("Prefabs/BeamShield"), transform.position, Quaternion.identity) as GameObject;
            shieldTemp.layer = LayerMask.NameToLayer("FuckingPrismCollider");
            _shield = shieldTemp.GetComponent< BeamShield >();
            _shield.SetShield(shieldSize);
            _shield.transform.parent = transform;
            _shield.ActivateShield(false);

        }

        // Thickness is the gap between the two surfaces plus one collider depth.
        _thickness = (surface1.position - surface2.position).magnitude + surface1.GetComponent<BoxCollider>().size.z;    //getting params
        _width = surface1.GetComponent<BoxCollider>().size.x;



        // Pierce measures the exit point in this transform's space, so surface1 must sit directly
        // under the rotating part.
        _rotationPart = surface1.parent;


        switch (type)
        {
            case GlassType.COLORED_GLASS:
                _soundName = "GlassOpen";
                break;
            case GlassType.LENS:
                _soundName = "LensOpen";
                break;
            case GlassType.ICE_LENS:
                _soundName = "IceLensOpen";
                break;
            case GlassType.DARK_LENS:
                _soundName = "DarkLensOpen";
                break;
        }



        // Static glasses quake when a touch ends on them while activated.
        if (_controlProxy.controlCaps == ControlType.STATIC)
        {
            _controlProxy.TouchEndedOnActivated_Event += Quake;
        }
    }


    #region Action

    public override void OnActivateFirst()
    {
        _controlProxy.activateByParent();       // starting rotation

        if (controlTutor)
        {
            if (_controlProxy.controlCaps == ControlType.MOVING)
            {
                controlTutor.transform.parent.rotation = Quaternion.LookRotation(_controlProxy.axis);
            }

            controlTutor.Play();
        }


        if (tempCollider != null)       // only for start level
        {
            tempCollider.SetActive(false);
        }

        if (type != GlassType.COLORED_GLASS)
        {
            AchManager.instance.UpdateAchievement("Ach" + this.objectType);
        }
    }

    public override void StartBeam(BeamObject beam)        // first event
    {
        Vector3 outlet; //outlet position

        // No reflection is made until the glow is full. ScaleGlow then raises a beam event, and
        // the reflection is added through ProcessBeam.
        if (_objectState != LevelObjectState.ACTIVATED
            && IsTrueSurface(beam) && Pierce(beam, out outlet))   //recieving signal
        {
            beam.SwitchMaskToFuckingShield();

            if (_isGrownUp)     //glow have grown, reflecting
            {
                AddReflection(beam, outlet);            
            }
            else        // if hasn't grow yet
            {
                SwitchOnGlow();
            }
        }
    }


    public override void ProcessBeam(BeamObject beam)       // all sonsequential events
    {
        Vector3 outlet; //outlet position

        if (IsTrueSurface(beam) && Pierce(beam, out outlet))
        {
            beam.SwitchMaskToFuckingShield();
                
            // An existing reflection is always updated. Only a new one is gated by beam amount and
            // glow.
            if(beam.reflection != null)     //we have already reflection
            {
                UpdateReflection(beam, outlet);
            }
            else if(this.isBeamAmountSatisfactory)        // no reflection before
            {
                if(_isGrownUp)      //already grown up glow
                {
                    AddReflection(beam, outlet);            
                }
                else    // not all glows, waiting
                {                   
                    SwitchOnGlow();
                }
            }
        }
        else
        {
            // Beam missed a valid face or exits outside the width. Its reflection goes, and the
            // glow dims only if no beam still reflects.
            RemoveReflection(beam);
            SwitchOffGlow();
        }
    }


    public override void ReleaseBeam(BeamObject beam)       // final event
    {
        RemoveReflection(beam);

        // Glow is dimmed on release only in ACTIVATED state.
        if (_objectState == LevelObjectState.ACTIVATED)
        {
            SwitchOffGlow();
        }
    }



    #region Reflections

    private void AddReflection(BeamObject beam, Vector3 outlet)     //reflecting from prism
    {
        switch (type)
        {
            case GlassType.COLORED_GLASS:
                beam.SetRelations(BeamObject.CreateBeam(beam.Intensity, Colour, this)); //creating reflection
                break;
            case GlassType.LENS:
                beam.SetRelations(BeamObject.CreateBeam(BeamIntensity.FAT, beam.Colour, this)); //creating fat reflection
                SoundManager.PlaySound(Player.instance, "FatRay", true);
                break;
            case GlassType.ICE_LENS:
                _shield.ActivateShield(true);
                beam.SetRelations(BeamObject.CreateBeam(BeamType.ICE, this)); //creating ice reflection
                break;
            case GlassType.DARK_LENS:
                _shield.ActivateShield(true);
                beam.SetRelations(BeamObject.CreateBeam(BeamType.DARK, this)); //creating dark reflection
                break;
        }

        // Relies on beam.reflection having just been set by SetRelations.
        UpdateReflection(beam, outlet);
    }



    void UpdateReflection(BeamObject beam, Vector3 outlet)
    {
        beam.reflection.SetOrigin(outlet);  //connecting to prism
        // Reflection keeps the incoming direction. Only its origin moves to the exit point.
        beam.reflection.SetDirection(beam.direction);        //refracting signal
        beam.reflection.Act();              //setting attributes                            
    }


    void RemoveReflection(BeamObject beam)
    {
        // Mask goes back to ordinary before the reflection is destroyed.
        beam.SwitchMaskToOrdinary();

        if((type == GlassType.DARK_LENS || type == GlassType.ICE_LENS))
        {
            _shield.ActivateShield(false);
        }

        beam.DestroyReflection();
        if (type == GlassType.LENS)
        {
            SoundManager.StopSound(Player.instance, "FatRay");
        }
    }
    #endregion

    private bool Pierce(BeamObject beam, out Vector3 outlet)    //checking if ray pierces prism by horizontal axis and calculating outlet position
    {
        Vector3 inletPosition = beam.currentHitInfo.point;     //collision
        Vector3 beamDir = beam.direction;                           //incoming beam direction
        Vector3 normal = beam.currentHitInfo.normal;         //normal of collision point

        float angle = Vector3.Angle(beamDir, -normal);      //angle between vectors

        // Path through the prism grows as the beam tilts. Thickness 20 at 60 degrees gives 20 /
        // 0.5 = 40. Angle is converted from degrees to radians.
        float deltaLength = _thickness/(Mathf.Cos(angle * Mathf.PI / 180));     //thickness without angle

        outlet = inletPosition + beamDir * deltaLength;     // outlet position of ray 

        Vector3 localOutletPosition = _rotationPart.InverseTransformPoint(outlet);   //outlet position in local coords

        // Pass only if the exit lies within half the full collider width: width 40 accepts |x| <
        // 20.
        return Mathf.Abs(localOutletPosition.x) < _width * 0.5f;     //ray is pierced
    }


    private bool IsTrueSurface(BeamObject beam)
    {
        // Face must be named "surface" and its forward must roughly match the hit normal (dot >
        // 0.1). Side and back hits fail.
        return (beam.currentHitInfo.collider.gameObject.name == "surface")  //gameobject should have name "surface"
            &&   (Vector3.Dot(beam.currentHitInfo.collider.transform.forward, beam.currentHitInfo.normal) > 0.1);  //normal cohesion
    }






    private void SwitchOffGlow()        //turns off glow on body if one of rays escaped
    {
        // Dims only when no received beam still has a reflection.
        if (_recievedBeams.Count == 0
            || _recievedBeams.All(x=>x.reflection == null))       //we don't recieve any beams 
            // OR they may exist, but they aren't reflecting
        {
            // Stops every coroutine on this component, including a running ScaleGlow, so two
            // scalings never overlap.
            StopAllCoroutines();
            StartCoroutine(ScaleGlow(false));
        }
    }


    private void SwitchOnGlow()         //turns on glow on body if all rays are recieved, but reflection is absent
    {
        StopAllCoroutines();
        StartCoroutine(ScaleGlow(true));
    }


    private IEnumerator ScaleGlow(bool up)      //animate and scaling the glow
    {
        // Cleared first, so no reflection is added while the glow is scaling. Set true only when
        // the scale reaches 1.
        _isGrownUp = false;

        float curScale = glow.transform.localScale.x;       //glow have the same scale along all axes, so x-component is enough

        if (up) SoundManager.PlaySound(this, "PrismBurn", false);       //sound
        else SoundManager.StopSound(this, "PrismBurn");

        while (true)
        {
            if (up && curScale < 1)         //if we are scaling up and it's not the entire yet
            {
                // Rate is 1 / 0.25 = 4 per second, so a full 0 to 1 takes a quarter of a second.
                curScale += (1 / GLOW_SCALE_TIME) * Time.deltaTime;
            }
            else if (!up && curScale > 0)       //if we are scaling down and it's not zero yet
            {
                curScale -=  (1 / GLOW_SCALE_TIME) * Time.deltaTime;
            }

            if (up && curScale >= 1)        //grown up
            {
                glow.localScale = Vector3.one;

                _isGrownUp = up;
                // Fresh beam event so current beams come back through ProcessBeam and now add
                // their reflection.
                LevelDummyHolder.instance.GenerateNewBeamEvent();


                yield break;
            }
            if (!up && curScale <= 0)       //died off
            {
                // Only x and y scale. z stays 1.
                glow.localScale = new Vector3(0, 0, 1);

                yield break;
            }

            glow.localScale = new Vector3(curScale, curScale, 1);

            yield return null;
        }
    }


    //smoking quake
    public void Quake()
    {
        // Out of the batcher for the quake. OnStaticAnimEnded pushes it back.
        if (useBatching)
        {
            _renderProxy.RemoveFromBatcher();
        }

        animStatic.playClip("StaticQuake");
    }


    public void OnStaticAnimEnded()
    {
        if (useBatching)
        {
            _renderProxy.PushToBatcher();
        }
    }
    #endregion


    protected override void OnStartActivation()
    {
        Play();
        PlaySound();
     }

    protected override void OnBreakActivation()
    {
        ReversePlay();
        StopSound();
    }

    private void Play()
    {
        // Plays only in DEFAULT state, unlike ConstructionObject.
        if (_objectState == LevelObjectState.DEFAULT)
        {
            animModel.playClip("activation");
        }
    }

    private void ReversePlay()
    {
        if (_objectState == LevelObjectState.DEFAULT)
        {
            animModel.playClip("activation", AnimPlayMode.REVERSE);
        }
    }



    private void PlaySound()
    {
        if (_objectState == LevelObjectState.DEFAULT)
        {
            SoundManager.PlaySound(this, "ObjLightUp", false);
            SoundManager.PlaySound(this, _soundName, false);
        }
    }


    private void StopSound()
    {
        if (_objectState == LevelObjectState.DEFAULT)
        {
            SoundManager.StopSound(this, "ObjLightUp");
            SoundManager.StopSound(this, _soundName);
        }

    }
}
