/*
 * Receiver on the extra collider of dark and ice beams. When another beam hits it, it spawns a
 * copy of that beam as a reflection, updates it as the hit moves and destroys it when the beam
 * leaves. Ice mirrors the incoming direction about the hit normal. Dark moves the origin through
 * the collider's thickness and aims along the sum of the incoming and core beam directions.
 */
using UnityEngine;

using System;

public class ReceivingBeam : BeamReciever
{
	BeamObject 		_coreBeam;
	float			_thickness;

	Action<BeamObject> _updateReflection;

	public override LevelObjectTypes objectType
	{
		get { return _objectType; }
	}

	LevelObjectTypes _objectType;

	public void SetUp(BeamType type, BeamObject coreBeam)
	{
		_coreBeam = coreBeam;

		switch (type)
		{
			case BeamType.ICE:
				_objectType = LevelObjectTypes.ICE_BEAM;
				_updateReflection = UpdateReflectionIce;
				break;
			case BeamType.DARK:
				_objectType = LevelObjectTypes.DARK_BEAM;
				_updateReflection = UpdateReflectionDark;
			break;
		}
	}

	protected override void PreConstructObject()
	{
		useHalo = false;
	}

	protected override void PostConstructObject()
	{
		_objectState = LevelObjectState.ACTIVATED;
		// Thickness is the box collider's y size.
		_thickness = (collider as BoxCollider).size.y;
	}

	protected override void ClearOnDestroy()
	{
		//after destruction some other beams may be still connected
		var backup = _recievedBeams.ToArray();
		for (int i = 0; i < backup.Length; i++)
			backup[i].DestroyReflection();
	}

	public override void StartBeam(BeamObject beam)
	{
		// Once more than ten beams are held, no new reflections are made.
		if (isBeamAmountSatisfactory)
			AddReflection(beam);
	}

	public override void ProcessBeam(BeamObject beam)
	{
		// Only beams that already have a reflection are updated.
		if (beam.reflection)
			_updateReflection(beam);
	}

	public override void ReleaseBeam(BeamObject beam)
	{
		RemoveReflection(beam);
	}

	void AddReflection(BeamObject beam)
	{
		beam.SetRelations(beam.CreateCopy(this));
		_updateReflection(beam);
	}

	void UpdateReflectionIce(BeamObject beam)
	{
		beam.reflection.SetOrigin(beam.currentHitInfo.point);
		beam.reflection.SetDirection(Vector3.Reflect(beam.direction, beam.currentHitInfo.normal));
		beam.reflection.Act();
	}

	void UpdateReflectionDark(BeamObject beam)
	{
		float angle = Vector3.Angle(beam.direction, -beam.currentHitInfo.normal);
		// Path length through the slab: at 60 degrees to the inward normal, a thickness of 2 gives
		// 2 / 0.5 = 4.
		float coeff = _thickness / Mathf.Cos(angle * Mathf.PI / 180f);

		Vector3 point = beam.currentHitInfo.point + beam.direction * coeff;

		beam.reflection.SetOrigin(point);
		beam.reflection.SetDirection(beam.direction + _coreBeam.direction);
		beam.reflection.Act();
	}

	void RemoveReflection(BeamObject beam)
	{
		beam.DestroyReflection();
	}
}
