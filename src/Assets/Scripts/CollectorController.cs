using System;
using System.Linq;
using System.Collections;
using UnityEngine;


public class CollectorController: BeamReciever
{
    public Transform glow;

    public bool coloredEggs;        //for fake part at the game beginning

    public BeamColor firstEggColour;    //colors of input beams
    public BeamColor secondEggColour;

    public BeamType beamType;       
    public BeamColor beamColor;     //attributes of output beam

    public Transform firstEggPos;       //screen position of eggs
    public Transform secondEggPos;

    public GameObject[] firstColors;        //first out of two prefabs
    public GameObject[] secondColors;       //second out of two prefabs

    public GameObject[] firstEdging;        //outdrawing of input surfaces
    public GameObject[] secondEdging;       

    public TextureMover uvMuver;
    
    public Transform inputSurface1;     //input surface 1..2
    public Transform inputSurface2;

    public Transform outputSurface;        //knife
    
    private BeamObject _inputBeam1;     //beams 1..2
    private BeamObject _inputBeam2;

    private BeamObject _finalBeam;      //result

    private const float EGG_SHIELD_SIZE = 40f;
    private const float GLOW_SCALE_TIME = 0.25f;

    private bool _isGrownUp;



    public override LevelObjectTypes objectType
    {
        get { return LevelObjectTypes.COLLECTOR; }
    }

    
    protected override void PreConstructObject()
    {
        firstColors[(int)firstEggColour].SetActive(true);       //drawing appropriate variation
        secondColors[(int)secondEggColour].SetActive(true);
    }


    protected override void PostConstructObject()
    {
        _objectState = LevelObjectState.ACTIVATED;      

        if (coloredEggs)        //creating fake part of prism
        {
            CreateShield(firstEggColour, firstEggPos.position, EGG_SHIELD_SIZE);
            CreateShield(secondEggColour, secondEggPos.position, EGG_SHIELD_SIZE);
        }        
    }


    #region Action

    private void CheckEnteredBeam(BeamObject beam)
    {
        if (beam.currentHitInfo.collider.gameObject.name 
            == "inputSurface1")     //check if beam collides first input surface
        {
            if (_inputBeam1 == null)            //we are first
            {
                _inputBeam1 = beam;
                firstEdging[(int) firstEggColour].SetActive(true);      //draw input surface
                SoundManager.PlaySound("CollEgg", false);
            }
        }
        else if (beam.currentHitInfo.collider.gameObject.name 
                 == "inputSurface2" && _inputBeam2 == null)     //similarly for second surface
        {
            _inputBeam2 = beam;
            secondEdging[(int)secondEggColour].SetActive(true);
            SoundManager.PlaySound("CollEgg", false);
        }
    }


    public override void StartBeam(BeamObject beam)
    {
        CheckEnteredBeam(beam);     //check if beams enter input surfaces

        if (_inputBeam1 != null && _inputBeam2 != null
            && _finalBeam == null)      //reflect at once if both slots are full but no final beam reflected
        {
            if (_isGrownUp)     //glow is ready
            {
                AddReflection();
            }
            else
            {
                SwitchOnGlow();
            }
        }      
    }


    public override void ProcessBeam(BeamObject beam)
    {
        CheckEnteredBeam(beam);     //check if beams enter input surfaces

        if (_inputBeam1 != null && _inputBeam2 != null) //both slots are full..
        {
            if (_finalBeam == null)     //..but no final reflection
            {
                if (_isGrownUp)
                {
                    AddReflection();
                }
                else
                {
                    SwitchOnGlow();
                }
            }
            else if (beam == _inputBeam1 || beam == _inputBeam2)    //..final beam is already reflected and updating required
            {
                UpdateReflection();
            }
        }
    }


    public override void ReleaseBeam(BeamObject beam)
    {
        RemoveReflection(beam);     //destroying reflections and releasing input beams
        SwitchOffGlow();
    }

    #endregion


    #region Reflections

    private void AddReflection() //reflecting from prism
    {
        ActivationCompleteEventWrapper();
        BeamRayBornActivate();

        BeamIntensity intensity; // result reflection intensity

        if (_inputBeam1.Intensity == BeamIntensity.FAT
            && _inputBeam2.Intensity == BeamIntensity.FAT)
        {
            intensity = BeamIntensity.FAT;
        }
        else
        {
            intensity = BeamIntensity.NORMAL;
        }

        if (beamType == BeamType.NORMAL)
        {
            _finalBeam = BeamObject.CreateBeam(intensity, beamColor, this); //creating reflection
        }
        else
        {
            _finalBeam = BeamObject.CreateBeam(beamType, this); //creating reflection
        }


        UpdateReflection();
    }


    void UpdateReflection()
    {
        _finalBeam.SetOrigin(new Vector3(outputSurface.position.x, BeamObject.HEIGHT_POSITION, outputSurface.position.z));  //connecting to prism
        Vector3 direction = outputSurface.position - transform.position;        //refracting signal
        direction.y = 0;
        _finalBeam.SetDirection(direction);
        _finalBeam.Act();                       //setting attributes
    }

    void RemoveReflection(BeamObject beam)
    {
        bool changed = false;

        if (beam == _inputBeam1)            //if any of exit surface beams is going anymore..
        {
            _inputBeam1 = null;                 //..null input reference
            firstEdging[(int)firstEggColour].SetActive(false);      //hide surface
            changed = true;         //inform about changes
        }
        else if (beam == _inputBeam2)
        {
            _inputBeam2 = null;                 //..null input reference
            secondEdging[(int)secondEggColour].SetActive(false);        //hide surface
            changed = true;         //inform about changes
        }

        if (changed && _finalBeam != null)      //if anything have been changed and final beam is now reflecting..
        {
            _finalBeam.DestroySelf();           //..we must destroy final beam
            _finalBeam = null;
        }
    }

    #endregion


    void BeamRayBornActivate()
    {
        uvMuver.Move();     //offset coordinates of texture to make glowing
        SoundManager.PlaySound(this, "CollShot", false);        //sound
    }


    private void SwitchOffGlow()        //turns off glow on body if one of rays escaped
    {
        if (_recievedBeams.Count == 0
            || _recievedBeams.All(x => x.reflection == null))       //we don't recieve any beams 
            // OR they may exist, but they aren't reflecting
        {
            StopAllCoroutines();
            StartCoroutine(ScaleGlow(false));
        }
    }


    private void SwitchOnGlow()         //turns on glow on body if all rays are recieved, but reflection is absent
    {
        StopAllCoroutines();
        StartCoroutine(ScaleGlow(true));
    }


    private IEnumerator ScaleGlow(bool up)      
    {
        _isGrownUp = false;

        float curScale = glow.transform.localScale.x;       //glow have the same scale along all axes, so x-component is enough

        while (true)
        {
            if (up && curScale < 1)         //if we are scaling up and it's not the entire yet
            {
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
                LevelDummyHolder.instance.GenerateNewBeamEvent();

                yield break;
            }
            if (!up && curScale <= 0)       //died off
            {
                glow.localScale = new Vector3(0, 0, 1);

                yield break;
            }

            glow.localScale = new Vector3(curScale, curScale, 1);

            yield return null;
        }
    }
}
