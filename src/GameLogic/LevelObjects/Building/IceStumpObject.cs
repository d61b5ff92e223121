/*
 * Beam receiver that counts as activated from construction. It reflects beams like a mirror and
 * slows the controllable object each beam came from. SlowDown walks the beam's source chain to the
 * nearest object whose control is neither TELEPORTATION nor STATIC, slows it and records the
 * beam-to-proxy pair. SpeedUp removes the pair and restores speed only when no other recorded beam
 * still maps to that proxy.
 */
using UnityEngine;
using System.Collections.Generic;
public class IceStumpObject : BeamReciever 
{
    bool _isActivated;

    Dictionary<BeamObject, ControlProxy> _slowPokes = new Dictionary<BeamObject, ControlProxy>();


    //
    // BUILT-IN
    //
    public override LevelObjectTypes objectType
    { get { return LevelObjectTypes.ICE_STUMP; } }

    //
    // LIFECYCLE
    //
    protected override void PostConstructObject()
    {
        // Written directly, so StateChangeHandler does not run; ActivateHandler later finds the
        // state ACTIVATED and skips first-activation setup.
        _objectState = LevelObjectState.ACTIVATED;
    }

	//
	// PROXIES
	//
    public override void StartBeam(BeamObject beam)
    { 
        // ActivateHandler runs only for the first beam ever received.
        if (!_isActivated)
        {
            _isActivated = true;
            ActivateHandler();
        }
        SlowDown(beam);
        if (isBeamAmountSatisfactory) 
        { 
            AddReflection(beam);
        }
    }

    public override void ProcessBeam(BeamObject beam)
    { 
        if (beam.reflection != null)
        {
            UpdateReflection(beam);
        } else if (isBeamAmountSatisfactory)
        {
            AddReflection(beam);
        }
    }
    
    public override void ReleaseBeam(BeamObject beam)
    { 
        SpeedUp(beam);
        RemoveReflection(beam); 
    }

    //
    // BEHAVIOUR
    //
    void AddReflection(BeamObject beam)
    {
        beam.SetRelations(beam.CreateCopy(this));
        UpdateReflection(beam);
    }

    void UpdateReflection(BeamObject beam)
    {
        beam.reflection.SetOrigin(beam.currentHitInfo.point);
        beam.reflection.SetDirection(Vector3.Reflect(beam.direction, beam.currentHitInfo.normal)); 
        beam.reflection.Act();
    }

    void RemoveReflection(BeamObject beam)
    {
        beam.DestroyReflection();
    }

    void SlowDown(BeamObject beam)
    {
        // Follows sourceBeam links back through reflections until a slowable proxy is found or the
        // chain ends.
        for (BeamObject b = beam; b != null; b = b.sourceBeam)
        {
            ControlProxy proxy =  b.sourceObject.controlProxy;
            if (proxy && proxy.controlCaps != ControlType.TELEPORTATION && proxy.controlCaps != ControlType.STATIC)
            {
                // A beam already recorded is not slowed twice; the walk stops at the first
                // slowable source either way.
                if (!_slowPokes.ContainsKey(b))
                {
                    proxy.SlowDown(0.1f);
                    _slowPokes.Add(b, proxy);
                }
                return;
            }
        }
    }

    void SpeedUp(BeamObject beam)
    {
        for (BeamObject b = beam; b != null; b = b.sourceBeam)
        {
            // The walk stops at another ice stump, whose own reflections are handled by that
            // stump.
            if (b.sourceObject is IceStumpObject) return;

            if (_slowPokes.ContainsKey(b))
            {
                ControlProxy proxy = _slowPokes[b];
                _slowPokes.Remove(b);
                // Example: two beams from one mirror both map to its proxy, so it regains speed
                // only after both are released.
                if (!_slowPokes.ContainsValue(proxy)) proxy.SpeedUp();                
                return;
            }
        }
    }
}
