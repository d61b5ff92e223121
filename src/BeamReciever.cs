/*
 * Base for objects that react to beams. OnRecieveBeam, OnMoveBeam and OnLostBeam filter by colour
 * when the object is colour dependent, keep the list of received beams and call the StartBeam,
 * ProcessBeam and ReleaseBeam hooks. LateUpdate starts activation when the list becomes non-empty
 * and breaks it when the list empties.
 */
using UnityEngine;

using System.Collections.Generic;

public abstract class BeamReciever : LevelObject
{
	protected bool _recieved;

	protected List<BeamObject> _recievedBeams = new List<BeamObject>();

	public BeamObject anyBeam
	{
		get { return _recievedBeams.Count > 0 ? _recievedBeams[0] : null; }
	}

	public bool isBeamAmountSatisfactory
	{
		// True while ten or fewer beams are held.
		get { return _recievedBeams.Count <= 10; }
	}

	public virtual void StartBeam(BeamObject beam) { }
	
	public virtual void ProcessBeam(BeamObject beam) { }
	
	public virtual void ReleaseBeam(BeamObject beam) { }

	public void OnRecieveBeam(BeamObject beam)
	{
		if (!isColorDependent || dependColor == beam.Colour)
		{
			// A duplicate beam is not added again, but StartBeam still runs.
			if (!_recievedBeams.Contains(beam))
				_recievedBeams.Add(beam);

			StartBeam(beam);
		}
	}

	public void OnMoveBeam(BeamObject beam)
	{
		if (!isColorDependent || dependColor == beam.Colour)
		{
			if (_objectState == LevelObjectState.ACTIVATED || 
				_objectState == LevelObjectState.DISCOVERED)
			{
				ProcessBeam(beam);
			}
		}

	}

	public void OnLostBeam(BeamObject beam)
	{		
		if (!isColorDependent || dependColor == beam.Colour)
		{
			_recievedBeams.Remove(beam);
			ReleaseBeam(beam);
		}
	}

	void LateUpdate()
	{
		if (!_recieved && _recievedBeams.Count > 0)
		{
			_recieved = true;
			StartActivation();

			ActivationStartEventWrapper();
		}	
		else if (_recieved && _recievedBeams.Count == 0)
		{
			DeactivationStartEventWrapper();
			_recieved = false;
			BreakActivation();
		}
	}
}
