/*
 * Counts a star as lit while any collider overlaps its trigger, turning raw per-step overlap into
 * on and off edges. OnTriggerStay raises a flag that the next FixedUpdate reads and always clears.
 * Edges are acted on only while StarsManager.canSet is true, and each edge switches particles,
 * animation, sound, activation and the manager's star count.
 */
using UnityEngine;


public class StarController : LevelObject 
{
	#region vars
	public AnimationProxy animModel;

	protected bool _isActive;
	protected bool _thisFrameActive;
	protected bool _prevFrameActive;

	public ParticleSystem actParticles;
	public ParticleSystem flyingParticles;
	public ParticleSystem placeParticles;

	#endregion


	public override LevelObjectTypes objectType
	{
		get
		{
			return LevelObjectTypes.STAR;
		}
	}


    private void OnTriggerStay(Collider other)
    {
        _thisFrameActive = true;
    }

	private void FixedUpdate()
	{
		if (StarsManager.canSet)
		{
			// Switches off on the first step without overlap after a lit step, and on at the first
			// overlapping step after an unlit one; a steady state does nothing.
			if (!_thisFrameActive && _isActive && _prevFrameActive)
            {
                _isActive = false;
                actParticles.Stop();
                animModel.playClip("idle");
                SoundManager.StopSound(this, "StarAct", true);
                BreakActivation();
                StarsManager.DecrementStarsCount(this);
            }
            else if(_thisFrameActive && !_isActive && !_prevFrameActive)
            {
                _isActive = true;
                actParticles.Play();
                animModel.playClip("active");
                SoundManager.PlaySound(this, "StarAct");
                StartActivation(false);
                StarsManager.IncrementStarsCount(this);
            }

            _prevFrameActive = _thisFrameActive;
        }
        _thisFrameActive = false;
	}

	public void PlayTracerParticles(bool state)
	{
		if (state)
		{
			flyingParticles.Play();
		}
		else
		{
			flyingParticles.Stop ();
		}
	}

	public void PlayFlySound()
	{
		SoundManager.PlaySound (this, "StarFly");
	}

	public void PlayInstSound()
	{
		SoundManager.PlaySound (this, "StarIns");
	}
}
