/*
 * Drives a beam-emitting level object: on first activation it creates a BeamObject and aims it
 * horizontally from the object's centre through outputPimple. It re-aims the beam on every touch
 * move and teleport, and re-runs it when the level announces a new beam. Activation start and
 * break play the activation clip forwards or backwards with sounds, but only in the DEFAULT state.
 * The renderer leaves the batcher while an animation plays and is pushed back once the animation
 * or the control ends.
 */
using UnityEngine;

public class SpotlightObject : BeamReciever
{
	#region vars
	public Transform outputPimple;

	public AnimationProxy animModel;
	public AnimationProxy animStatic;
	public TextureMover uvMover;
	public GameObject[] indicators;
	public ParticleSystem controlTutor;
	public BeamType beamType = BeamType.NORMAL;
	public BeamColor beamColor;
	public BeamIntensity beamFatness;

	private BeamObject _outputBeam;
	private string _soundName;

	#endregion


	/// <summary>
	/// Ice and dark beams get their own types; NORMAL and any other value report the ordinary
	/// spotlight type.
	/// </summary>
	public override LevelObjectTypes objectType
	{
		get
		{
			switch(beamType)
			{
			case BeamType.ICE:
				return LevelObjectTypes.SPOTLIGHT_ICE;

			case BeamType.DARK:
				return LevelObjectTypes.SPOTLIGHT_DARK;

			default:
				return LevelObjectTypes.SPOTLIGHT_ORD;
			}
		}
	}


	protected override void PostConstructObject()
	{
		if (_controlProxy.controlCaps == ControlType.STATIC)
		{
			_controlProxy.TouchEndedOnActivated_Event += Quake;
		}
		
		// Replaces DeactivateControlHandler with a handler that re-batches only once the
		// activation clip has stopped; while it plays, OnStopAnimation re-batches later.
		_controlProxy.DeactivateControl_Event -= DeactivateControlHandler;
		_controlProxy.DeactivateControl_Event += t => 
		{
			if(useBatching && !animModel.isPlaying)
			{
				_renderProxy.PushToBatcher();
			}
		};

		// If beamType matches none of these cases, _soundName stays null.
		switch(beamType)
		{
		case BeamType.NORMAL:
			_soundName = "HoardOpen";
			break;

		case BeamType.ICE:
			_soundName = "IceSPOpen";
			break;

		case BeamType.DARK:
			_soundName = "DarkSPOpen";
			break;
		}

		LevelDummyHolder.instance.NewBeam_Event += Recast;
	}

	public override void OnActivateFirst()
	{
		_controlProxy.activateByParent();
		// Shoot creates _outputBeam before the handlers that call UpdateReflection are attached,
		// and UpdateReflection assumes the beam exists.
		Shoot();
		InputManager.instance.TouchMoved_Event += MoveHandler;
		controlProxy.Teleportation_Event += UpdateReflection;
		if (controlTutor)
		{
			if (_controlProxy.controlCaps == ControlType.MOVING)
			{
				controlTutor.transform.parent.rotation = Quaternion.LookRotation(_controlProxy.axis);
			}

			controlTutor.Play ();
		}

        if(objectType != LevelObjectTypes.SPOTLIGHT_ORD)
        {
            AchManager.instance.UpdateAchievement("Ach" + objectType);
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

    public override void OnLevelCompleteCallback ()
    {
		animModel.stopPlaying ();
		if (useBatching)
		{
			_renderProxy.PushToBatcher();
		}
    }

    public void OnStopAnimation()
	{
        // Re-batches only when there is no control proxy or its control is inactive, so an object
        // still under control stays unbatched.
        if (useBatching && (!_controlProxy || !_controlProxy.isControlActive))
        {
            _renderProxy.PushToBatcher();
        }
	}

	/////////////////
	/// input
	/////////////////
	public void Quake()
	{
		if (useBatching)
		{
			_renderProxy.RemoveFromBatcher();
		}

        animStatic.playClip("StaticQuake");
	}
	/////////////////


	/////////////////
	/// events
	/////////////////

	private void Recast()
	{
		// Before the first activation no beam exists, so new-beam notifications are ignored.
		if (_outputBeam)
		{
			_outputBeam.Act();
		}
	}

    public void OnStaticAnimEnded()
    {
        if (useBatching)
        {
            _renderProxy.PushToBatcher();
        }
    }
	/////////////////

	private void Shoot()
	{
		uvMover.Move();
		SoundManager.PlaySound(this, "ChargeStart");

		if (beamType == BeamType.NORMAL)//spotlight
		{
			_outputBeam = BeamObject.CreateBeam(beamFatness, beamColor, this);
		}
		else//activize
		{
			_outputBeam = BeamObject.CreateBeam(beamType, this);
		}

		UpdateReflection();
	}

	private void UpdateReflection()
	{
		// The beam starts at the pimple's horizontal position but at a fixed height of 30,
		// whatever the object's own height.
		_outputBeam.SetOrigin(new Vector3(outputPimple.position.x, 30f, outputPimple.position.z));

		// Direction runs from the object's centre to the pimple, flattened to the horizontal
		// plane: centre (0,0,0) and pimple (1,2,0) give (1,0,0).
		Vector3 dir = outputPimple.position - transform.position;
		dir.y = 0f;

		_outputBeam.SetDirection(dir);
		_outputBeam.Act();
	}

	private void MoveHandler(iPhoneTouch t)
	{
		UpdateReflection();
	}

	private void SwitchIndicator(BeamColor color)
	{
		foreach (GameObject obj in indicators)
		{
			obj.SetActive(false);
		}

		// The colour's enum value is the index, so indicators needs more entries than that value.
		indicators[(int)color].SetActive(true);
	}

	//anim
	private void AnimPlay()
	{
		if (_objectState == LevelObjectState.DEFAULT)
		{
			if (useBatching)
			{
				_renderProxy.RemoveFromBatcher();
			}

			animModel.playClip("activation");
		}
	}

	private void AnimReversePlay()
	{
		if (_objectState == LevelObjectState.DEFAULT)
		{
			if (useBatching)
			{
				_renderProxy.RemoveFromBatcher();
			}

			animModel.playClip("activation", AnimPlayMode.REVERSE);
		}
	}
	//anim
	
	//sound
	private void PlaySound()
	{
		if (_objectState == LevelObjectState.DEFAULT)
		{
			SoundManager.PlaySound(this, "ObjLightUp");
			SoundManager.PlaySound(this, _soundName);
		}
	}

	private void StopSound()
	{
		if (_objectState == LevelObjectState.DEFAULT)
		{
			SoundManager.StopSound(this, "ObjLightUp", true);
			SoundManager.StopSound(this, _soundName, true);
		}
	}
	//sound
}
