/*
 * Bends beams that reach the black hole through a simulated gravity field and either swallows them
 * or sends a new reflected beam out from where the bent path leaves the field. StartBeam registers
 * each incoming beam with its own render and halo nodes and slows the control proxy that feeds it.
 * ProcessBeam traces the curved path, redraws it through RendererUpdate, and then removes, updates
 * or creates the reflection. ReleaseBeam undoes all of this. Before the first activation, beams
 * are only registered; OnActivateFirst widens the collider and hooks each received beam's graphics
 * event so its path is drawn once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class BlackHoleObject : BeamReciever {
    private const int MAX_TRAJECTORY_STEPS = 100; //should be enough for big trajectories
    private const float TIME_BETWEEN_TRAJECTORY_STEPS = 4.0f; //divisible by 0.5f
    private const float FORCE_RADIUS = 70.0f;
    private const float EVENT_HORIZ_RADIUS = 20.0f;

    public AnimationProxy animModel;
    public AnimationProxy animSpiralModel;
    public AnimationProxy animSpiralModel2;
    public UnityEngine.ParticleSystem parts;
    public CapsuleCollider beamCollider; //not recommend to define in nested prefabs

    /// <summary>
    /// Per-beam drawing state. points holds the last traced path and is reused; ProcessBeam clears
    /// it on each pass.
    /// </summary>
    protected class BeamInfo {
        public BeamRenderNode beamNode;
        public BeamHaloRenderNode haloNode;
        public List<Vector3> points;
    }
    /// <summary>
    /// Keyed by incoming beam. StartBeam adds with Dictionary.Add, so a beam started twice without
    /// a release throws.
    /// </summary>
    private Dictionary<BeamObject, BeamInfo> _dictBeamInfos = new Dictionary<BeamObject, BeamInfo>();
    /// <summary>
    /// Maps each beam whose source proxy this hole slowed to that proxy, so SpeedUp can tell
    /// whether any other beam still holds the same proxy slowed.
    /// </summary>
    private Dictionary<BeamObject, ControlProxy> _slowPokes = new Dictionary<BeamObject, ControlProxy>();

    private Vector3 _blackHoleCenterPosition;

    /// <summary>
    /// Throws KeyNotFoundException for a beam that has not gone through StartBeam.
    /// </summary>
    public BeamRenderNode this[BeamObject beam] { get { return _dictBeamInfos[beam].beamNode; } }
    
    public override LevelObjectTypes objectType {
        get {
            return LevelObjectTypes.BLACK_HOLE;
        }
    }

    protected override void PostConstructObject() {
        // The center is moved to the beam plane's height so that the distance checks measure only
        // the horizontal offset from the hole.
        _blackHoleCenterPosition = transform.position;
        _blackHoleCenterPosition.y = BeamObject.HEIGHT_POSITION;
        // Until activation the collider covers only the event horizon; OnActivateFirst widens it
        // to the full force radius.
        beamCollider.radius = EVENT_HORIZ_RADIUS;
    }

    protected override void LateConstructObject() {
        // The two spirals turn at 90 and 300 degrees per second, each until the object is
        // destroyed.
        StartCoroutine(RotateSpiral(animSpiralModel.transform.parent, 90.0f));
        StartCoroutine(RotateSpiral(animSpiralModel2.transform.parent, 300.0f));
    }
    
    public override void StartBeam(BeamObject beam) {
        SlowDown(beam);

        // Both nodes start from the single hit point. The real shape is set later by
        // RendererUpdate.
        BeamInfo info = new BeamInfo() {
            beamNode = new BeamRenderNode(new Vector3[] { beam.currentHitInfo.point }, 3.0f, 28.0f),
            haloNode = new BeamHaloRenderNode(new Vector3[] { beam.currentHitInfo.point }, 160.0f),
            points = new List<Vector3>()
        };

        info.beamNode.SwitchGags(false);
        info.beamNode.SetColor(beam.Colour);
        info.beamNode.SetIntensity(beam.Intensity);

        _dictBeamInfos.Add(beam, info);
        
        // Before activation the incoming beam keeps its normal look and is not bent. After
        // activation it is traced at once and its gags are turned off.
        if(objectState != LevelObjectState.DEFAULT) {
            ProcessBeam(beam);
            beam.renderNode.SwitchGags(false);
        }
    }

	public override void ProcessBeam(BeamObject beam) {
        List<Vector3> trajectory = _dictBeamInfos[beam].points;
		trajectory.Clear();

        bool endInHole = false;
		Vector3 currPoint = beam.currentHitInfo.point;
		Vector3 currDir = beam.direction;
        // Each step advances 4 units along the current direction plus a pull toward the center.
        // The loop stops when the next point leaves the 70-unit field or enters the 20-unit
        // horizon. After 100 steps with neither, the path ends where it is and counts as escaping.
        for(int i = 0; i < MAX_TRAJECTORY_STEPS; i++) {
			Vector3 nextPoint = CalculateNexPoint(currPoint, currDir);
            currDir = (nextPoint - currPoint).normalized;
            bool inScopeNext = InGravityScope(nextPoint);
            bool insideNext = InEventHorizon(nextPoint);
            if(inScopeNext && !insideNext) {
                endInHole = false;
                trajectory.Add(currPoint);
                currPoint = nextPoint;
            } else {
                // Escaping paths always end with two points, which UpdateReflection needs to aim
                // the outgoing beam.
                if(!inScopeNext) {
                    trajectory.Add(currPoint);
                    trajectory.Add(nextPoint);
                    break;
                } else if(insideNext) {
                    endInHole = true;
                    trajectory.Add(currPoint);
                    for(int k = 0; k < 6; k++) { //next points are nearly in one point
                        nextPoint = CalculateFallPoint(currPoint, currDir);
                        currDir = (nextPoint - currPoint).normalized;
                        trajectory.Add(nextPoint);
                        currPoint = nextPoint;
                    }
                    break;
                }
            }
        }

		RendererUpdate(beam);

		// A swallowed beam loses any reflection. An escaping one reuses its reflection, or gets a
		// new one only once enough beams satisfy the receiver.
		if(endInHole) {
			beam.DestroyReflection();
			SoundManager.PlaySound(this, "HoleAbsorb", true);
		} else {
            if(beam.reflection != null) {
                UpdateReflection(beam);
            } else {
                if(isBeamAmountSatisfactory) {
                    AddReflection(beam);
                }
            }
        }
	}

	public override void ReleaseBeam(BeamObject beam) {
        // The absorb sound loops while any received beam is being swallowed. It stops here once
        // every received beam's reflection tests true.
        if(_recievedBeams.All(x => x.reflection)) {
            SoundManager.StopSound(this, "HoleAbsorb", true);
        }

        // Gags are restored only on beams not emitted by a black hole, since those were turned off
        // when this hole was entered.
        if((beam.sourceObject is BlackHoleObject) == false)
            beam.renderNode.SwitchGags(true);

		SpeedUp(beam);

		beam.UpdateGraphics_Event -= GrphUpdHandler;
        beam.DestroyReflection();
        BeamInfo info = _dictBeamInfos[beam];
        if(info != null) {
            info.beamNode.CleanUp();
            info.haloNode.CleanUp();
            _dictBeamInfos.Remove(beam);
        }
	}

	private void RendererUpdate(BeamObject beam) {
        BeamInfo info = _dictBeamInfos[beam];
        Vector3[] trPositions = _dictBeamInfos[beam].points.ToArray();
        info.beamNode.SetUVStart(beam.renderNode.uvCurrentStart);
        info.beamNode.SetShape(trPositions);
        info.haloNode.SetShape(trPositions);
	}

	private Vector3 CalculateNexPoint(Vector3 prevPoint, Vector3 prevDir) {
		Vector3 currPoint = prevPoint;
		Vector3 currDir = prevDir;
        Vector3 toCenter = (_blackHoleCenterPosition - currPoint).normalized;
        // Half of acceleration times step squared. For a point 35 units from the center the pull
        // is (1 - 35/70) * 0.06 = 0.03, so the offset is 0.03 * 16 / 2 = 0.24 units toward the
        // center per step.
        Vector3 gravitationAdj = toCenter * GravitationInPoint(currPoint) * Mathf.Pow(TIME_BETWEEN_TRAJECTORY_STEPS, 2) / 2.0f;
        Vector3 nextPoint = currPoint + currDir * TIME_BETWEEN_TRAJECTORY_STEPS + gravitationAdj;

		return nextPoint;
	}

    private Vector3 CalculateFallPoint(Vector3 prevPoint, Vector3 prevDir) {
        Vector3 currPoint = prevPoint;
        Vector3 currDir = prevDir;
        Vector3 toCenter = (_blackHoleCenterPosition - currPoint).normalized;
        // Unlike CalculateNexPoint, the pull here is a fixed unit vector, whatever the distance.
        Vector3 nextPoint = currPoint + currDir * TIME_BETWEEN_TRAJECTORY_STEPS + toCenter;

        return nextPoint;
    }

	private bool InGravityScope(Vector3 point) {
        return (point - _blackHoleCenterPosition).magnitude < FORCE_RADIUS;
	}

    private bool InEventHorizon(Vector3 point) {
        return (point - _blackHoleCenterPosition).magnitude < EVENT_HORIZ_RADIUS;
    }
    
    private float GravitationInPoint(Vector3 point) {
        float result = 0;
        if(InGravityScope(point)) {
            float dist = (_blackHoleCenterPosition - point).magnitude;
            // Falls linearly from full strength at the center to zero at FORCE_RADIUS, and is then
            // scaled by 0.06.
            result = 1.0f - dist / FORCE_RADIUS;
        }
        return result * 0.06f;
    }

	private void AddReflection(BeamObject beam) {
		beam.SetRelations(BeamObject.CreateBeam(beam.Intensity, beam.Colour, this));
        UpdateReflection(beam);
        // Once every received beam has a reflection, nothing is being absorbed, so the absorb loop
        // is stopped.
        if(_recievedBeams.All(x => x.reflection != null)) {
            SoundManager.StopSound(this, "HoleAbsorb", true);
        }
        if(!beam.hasTargetChanged)
            SoundManager.PlaySound("HoleOut", false);
    }

	private void UpdateReflection(BeamObject beam) {
        beam.reflection.renderNode.SwitchGags(false);

        List<Vector3> trajectory = _dictBeamInfos[beam].points;
        int length = trajectory.Count;
        // With fewer than two traced points the reflection keeps its previous origin and
        // direction.
        if(length > 1) {
            beam.reflection.SetOrigin(trajectory[length - 1]);
            // The outgoing direction continues the last segment of the bent path.
            beam.reflection.SetDirection(trajectory[length - 1] - trajectory[length - 2]);
            beam.reflection.Act();
        }
    }

	public override void OnActivateFirst() {
        AchManager.instance.UpdateAchievement("Ach" + objectType);

		foreach(BeamObject item in _recievedBeams) {
            item.renderNode.SwitchGags(false);
            // GrphUpdHandler draws each beam's path once and then unsubscribes itself.
            item.UpdateGraphics_Event += GrphUpdHandler;
        }

		parts.Play();
        
        // After activation the collider spans the whole gravity field and is tall enough to catch
        // beams at the beam height.
        beamCollider.radius = FORCE_RADIUS;
        beamCollider.height = 175.0f;

        beamCollider.tag = "NoParticleBeamCollider";
    }

	private void GrphUpdHandler(BeamObject beam) {
		RendererUpdate(beam);
		beam.UpdateGraphics_Event -= GrphUpdHandler;
	}

	private void TouchMovedHandler(iPhoneTouch t) {
		_blackHoleCenterPosition.y = BeamObject.HEIGHT_POSITION;
	}

	private void SlowDown(BeamObject beam) {
        // Walks back from the beam through the beams that fed it. Only the first source whose
        // proxy is neither teleport nor static is slowed to 0.2, and each beam is recorded once.
        for(BeamObject b = beam; b != null; b = b.sourceBeam) {
			ControlProxy cp = b.sourceObject.controlProxy;
			if(cp && (cp.controlCaps != ControlType.TELEPORTATION && cp.controlCaps != ControlType.STATIC)) {
				if(!_slowPokes.ContainsKey(b)) {
					cp.SlowDown(0.2f);
					_slowPokes.Add(b, cp);
				}
				break;
			}
		}
	}

	private void SpeedUp(BeamObject beam) {
		// Walks the same chain as SlowDown but stops at a beam emitted by a black hole. The proxy
		// is restored only when no remaining slowed beam shares it; for example, two beams from
		// one proxy restore it only when the second is released.
		for(BeamObject b = beam; b != null; b = b.sourceBeam) {
            if(b.sourceObject is BlackHoleObject) {
                break;
            }
			if(_slowPokes.ContainsKey(b)) {
				ControlProxy cp = _slowPokes[b];
				_slowPokes.Remove(b);
				if(!_slowPokes.ContainsValue(cp)) {
                    cp.SpeedUp();
                }
				break;
			}
		}
	}

	protected override void OnStartActivation() {
        Play();
        PlaySound();
    }

    protected override void OnBreakActivation() {
        ReversePlay();
        StopSound();
    }

    private void Play() {
        // Animations and sounds below run only in the DEFAULT state, so they play for the opening
        // transition and not once the hole is active.
        if(_objectState == LevelObjectState.DEFAULT) {
            animModel.playClip("activation");
            animSpiralModel.playClip("activation");
            animSpiralModel2.playClip("activation");
        }
    }

    private void ReversePlay() {
        if(_objectState == LevelObjectState.DEFAULT) {
            animModel.playClip("activation", AnimPlayMode.REVERSE);
            animSpiralModel.playClip("activation", AnimPlayMode.REVERSE);
            animSpiralModel2.playClip("activation", AnimPlayMode.REVERSE);
        }
    }

    private IEnumerator RotateSpiral( Transform target, float speed ) {
        while(true) {
            target.Rotate(Vector3.up, speed * Time.deltaTime);
            yield return null;
        }
    }

    private void PlaySound() {
        if(_objectState == LevelObjectState.DEFAULT) {
            SoundManager.PlaySound(this, "ObjLightUp", false);
            SoundManager.PlaySound(this, "HoleOpen", false);
        }
    }

    private void StopSound() {
        if(_objectState == LevelObjectState.DEFAULT) {
            SoundManager.StopSound(this, "ObjLightUp", true);
            SoundManager.StopSound(this, "HoleOpen", true);
        }
    }
}
