/*
 * Models one light beam. After Act is called, LateUpdate raycasts once from the origin along the
 * direction, both given in the beam's local space, and records the hit. It then tells receivers,
 * through the holder on the hit object, when the beam arrives, moves or leaves. Finally it
 * stretches the collider, halo particles and render nodes between the start and end points. The
 * static factories build beams by instantiating the player's beam prefab, running Setup and
 * parenting the beam under a shared "Beams" object. A beam can own one reflection beam, linked
 * both ways by SetRelations.
 */
using UnityEngine;

using System;

public class BeamObject : CustomBehaviour
{
	public GameObject beamCollider;
	public GameObject haloPartilcles;

	public const float HEIGHT_POSITION = 30f;
	/// <summary>
	/// Size given to the end halo when the beam end is shown; a size of zero hides it.
	/// </summary>
	private const float BEAM_END_HALO_SIZE = 140f;
	/// <summary>
	/// A hit holder with this tag suppresses the end halo and the halo particles; see CheckTag.
	/// </summary>
	private const string NON_PART_TAG = "NoParticleBeamCollider";
	/// <summary>
	/// Length, in local units before TransformPoint, used for the end point when the raycast hits
	/// nothing.
	/// </summary>
	private const float MAX_BEAM_LENGTH = 750f;		

	/// <summary>
	/// Raised at the end of each UpdateGraphics pass, after the shape and halos have been set.
	/// </summary>
	public event Action<BeamObject> UpdateGraphics_Event;

	public BeamColor Colour {
		get;
		private set;
	}

	public BeamIntensity Intensity {
		get;
		private set;
	}

	public BeamType RayType {
		get;
		private set;
	}

	/// <summary>
	/// Shared parent for every beam that CreateNewBeam makes; it is created lazily and created
	/// again if it has been destroyed.
	/// </summary>
	static Transform _beams;
	/// <summary>
	/// Chosen from RayType and Colour by SwitchMaskToOrdinary or SwitchMaskToFuckingShield.
	/// </summary>
	int _rayCastMask;
	RaycastHit _currentHitInfo;

	/// <summary>
	/// _origin and _direction are in this object's local space; RaycastProccess converts them to
	/// world space.
	/// </summary>
	Vector3	_origin;
	Vector3 _direction = Vector3.zero;
	
	BeamObject _reflection;
	BeamObject _sourceBeam;

	IControlable _sourceObject;

	float 		_length;
	Vector3 	_startPoint;
	Vector3 	_endPoint;

	BeamRenderNode	 _beamRenderNode;
	BeamHaloRenderNode _haloRenderNode;
	RectangularRenderNode _endHalo;

	BeamRecieverHolder _currentRecieverHolder;
	/// <summary>
	/// Set by each raycast, and by DestroySelf, to show whether the holder under the beam changed.
	/// </summary>
	bool _hasTargetChanged;

	/// <summary>
	/// Set by Act and cleared in LateUpdate, so several Act calls in one frame produce a single
	/// cast.
	/// </summary>
	bool _needCast;
	/// <summary>
	/// Cleared when the raycast misses and recomputed by CheckTag on a hit; it controls the end
	/// halo and the particles.
	/// </summary>
	bool _needBeamEnd;

	Transform _beamColliderTransform;
	Transform _haloParticlesTransform;	
	Transform _additionalBeamColliderTransform;

	#region  Getters
	public RaycastHit currentHitInfo
	{
		get { return _currentHitInfo; }
	}

	public Vector3 origin
	{
		get { return _origin; }
	}

	/// <summary>
	/// Derived from the last cast's start and end points rather than from _direction; it is the
	/// zero vector before the first cast.
	/// </summary>
	public Vector3 direction {
		get { return (_endPoint - _startPoint).normalized; }
	}

	public BeamObject reflection
	{
		get { return _reflection; }
	}

	public BeamObject sourceBeam
	{
		get { return _sourceBeam; }
	}
	
	public IControlable sourceObject
	{
		get { return _sourceObject; }
	}

	public BeamReciever targetObject
	{
		get { return _currentRecieverHolder ? _currentRecieverHolder.reciever : null; }
	}

	public BeamRenderNode renderNode {
		get { return _beamRenderNode; }
	}

	public BeamRecieverHolder currentRecieverHolder {
		get { return _currentRecieverHolder; }
	}

	public bool hasTargetChanged {
		get { return _hasTargetChanged; }
	}
#endregion 

	void Awake()
	{
		// Render nodes start as zero-length segments at the object's position. Awake runs during
		// Instantiate, so the nodes exist before Setup colours them.
		_beamRenderNode = new BeamRenderNode(new Vector3[] { transform.position, transform.position }, 3f, 28f);
		_haloRenderNode = new BeamHaloRenderNode(new Vector3[] { transform.position, transform.position }, 160f);
		_endHalo = new RectangularRenderNode(transform.position);
	}

	void Start()
	{
		// The birth sound plays only for beams whose source is a player, collector, prism or
		// hoarder.
		bool canPlay = sourceObject.objectType == LevelObjectTypes.PLAYER ||
							sourceObject.objectType == LevelObjectTypes.COLLECTOR ||
							sourceObject.objectType == LevelObjectTypes.PRISM ||
							sourceObject.objectType == LevelObjectTypes.HOARDER; 
		if (canPlay)
			SoundManager.PlaySound("RayBorn");
	}

	void OnDestroy()
	{
		// Balances the Increase call that Setup makes for normal beams only.
		if (RayType == BeamType.NORMAL)
			BeamCounter.instance.Decrease(this);
	}

	void LateUpdate()
	{
		if (_needCast)
		{
			_needCast = false;

			// The cast runs first so that UpdateGraphics uses fresh points and a fresh length.
			RaycastProccess();
			UpdateGraphics();
		}
	}

	public void SetOrigin(Vector3 origin)
	{
		_origin = origin;
	}

	public void SetDirection(Vector3 dir)
	{
		// A zero vector stays zero after normalizing.
		_direction = dir.normalized;
	}

	public void SetColor(BeamColor rayColor)
	{
		Colour = rayColor;

		_beamRenderNode.SetColor(rayColor);
		_haloRenderNode.SetColor(rayColor);
		_endHalo.SetColor(rayColor);
	}

	public void SetIntensity(BeamIntensity rayIntensity)
	{
		Intensity = rayIntensity;
		_beamRenderNode.SetIntensity(rayIntensity);
	}

	public void SetRelations(BeamObject reflection)
	{
		// The reflection points back to this beam as its source beam.
		_reflection = reflection;
		reflection._sourceBeam = this;
	}

	public void Act()
	{
		_needCast = true;
	}

	/// <summary>
	/// Normal beams get the prism-adjusted mask for their colour, and dark and ice beams get the
	/// active mask. A colour outside the three cases leaves the mask unchanged.
	/// </summary>
	public void SwitchMaskToOrdinary()
	{
		if (RayType == BeamType.NORMAL)
		{
			switch (Colour)
			{
				case BeamColor.NORMAL:
					_rayCastMask = Layers.GetFuckingPrismMask(Layers.BEAM_NORMAL_MASK);
				break;
				case BeamColor.COLOR1:	
					_rayCastMask = Layers.GetFuckingPrismMask(Layers.BEAM_COLOR1_MASK);
				break;
				case BeamColor.COLOR2:
					_rayCastMask = Layers.GetFuckingPrismMask(Layers.BEAM_COLOR2_MASK);
				break;
			}
		}
		else
			_rayCastMask = Layers.GetFuckingPrismMask(Layers.BEAM_ACTIVE_MASK);
	}

	/// <summary>
	/// The same choice as SwitchMaskToOrdinary, but it uses the raw masks without the prism
	/// adjustment.
	/// </summary>
	public void SwitchMaskToFuckingShield()
	{
		if (RayType == BeamType.NORMAL)
		{
			switch (Colour)
			{
				case BeamColor.NORMAL:
					_rayCastMask = Layers.BEAM_NORMAL_MASK;
				break;
				case BeamColor.COLOR1:	
					_rayCastMask = Layers.BEAM_COLOR1_MASK;
				break;
				case BeamColor.COLOR2:
					_rayCastMask = Layers.BEAM_COLOR2_MASK;
				break;
			}
		}
		else
			_rayCastMask = Layers.BEAM_ACTIVE_MASK;
	}

	public static BeamObject CreateBeam(BeamIntensity rayIntensity, BeamColor rayColor, IControlable source)
	{
		return CreateNewBeam(BeamType.NORMAL, rayIntensity, rayColor, source);
	}

	public static BeamObject CreateBeam(BeamType type, IControlable source)
	{
		return CreateNewBeam(type, BeamIntensity.NORMAL, BeamColor.NORMAL, source);
	}

	/// <summary>
	/// Copies type, intensity and colour but takes a new source; ReceivingBeam uses it to make
	/// reflections.
	/// </summary>
	public BeamObject CreateCopy(IControlable source)
	{ 
		return CreateNewBeam(RayType, Intensity, Colour, source);
	}

	public void DestroySelf()
	{
		// The holder is cleared before OnLostBeam runs, so targetObject already returns null
		// inside that callback.
		if (_currentRecieverHolder != null)
		{
			_hasTargetChanged = true;
			BeamRecieverHolder target = _currentRecieverHolder;
			_currentRecieverHolder = null;
			target.reciever.OnLostBeam(this);
		}

		_endHalo.CleanUp();
		_beamRenderNode.CleanUp();
		_haloRenderNode.CleanUp();
		
		Destroy(gameObject);
	}

	public void DestroyReflection()
	{	
		if (_reflection != null)
		{
			_reflection.DestroySelf();
			_reflection = null;
		}
	}

	static BeamObject CreateNewBeam(BeamType type, BeamIntensity rayIntensity, BeamColor rayColor, IControlable source)
	{
		// The clone is made at the world origin; its Awake has built the render nodes by the time
		// Setup runs.
		BeamObject clone = Instantiate(Player.instance.pureBeam, Vector3.zero, Quaternion.identity) as BeamObject;
		clone.Setup(type, rayIntensity, rayColor, source);
		
		if (!_beams) _beams = (new GameObject("Beams")).transform;
		clone.transform.parent = _beams;

		// Only dark and ice beams announce themselves to the level holder.
		if (type != BeamType.NORMAL)
			LevelDummyHolder.instance.GenerateNewBeamEvent();

		return clone;
	}

	private void Setup(BeamType type, BeamIntensity rayIntensity, BeamColor rayColor, IControlable source)
	{
		_sourceObject = source;

		Colour = rayColor;
		Intensity = rayIntensity;
		RayType = type;

		// Caches the child transforms that UpdateGraphics moves after each cast.
		_beamColliderTransform = beamCollider.transform;
		_haloParticlesTransform = haloPartilcles.transform;

		_beamRenderNode.SetBeam(type , rayColor, rayIntensity);

		if (type == BeamType.NORMAL)
		{
			_haloRenderNode.SetColor(rayColor);
			_endHalo.SetColor(rayColor);

			BeamCounter.instance.Increase(this);
		}
		else
		{
			if (type == BeamType.DARK)
			{
				_haloRenderNode.SetDarkColor();
				_endHalo.SetDarkColor();

				// Particle prefabs are skipped on low-level hardware.
				if ((Platform.hardwareLevel != HardwareLevel.LOW))
				{
					(Instantiate(Resources.Load("Prefabs/PartsDark"), transform.position, transform.rotation) as GameObject).transform.parent = _beamColliderTransform;
				}
			}
			else if (type == BeamType.ICE)
			{
				_haloRenderNode.SetDefaultColor();
				_endHalo.SetDefaultColor();

				if ((Platform.hardwareLevel != HardwareLevel.LOW))
				{
					(Instantiate(Resources.Load("Prefabs/PartsIce"), transform.position, transform.rotation) as GameObject).transform.parent = _beamColliderTransform;
				}
			}

			// Dark and ice beams get an extra collider that carries a ReceivingBeam, so other
			// beams that hit this beam get a reflection beam.
			GameObject colliderObject = (Instantiate(Resources.Load("Prefabs/BeamCollider"), transform.position, transform.rotation) as GameObject);
			colliderObject.GetComponent<ReceivingBeam>().SetUp(type, this);
			_additionalBeamColliderTransform = colliderObject.transform;
			_additionalBeamColliderTransform.parent = _beamColliderTransform;
		}

		// The mask is picked last because it depends on RayType and Colour, which are set above.
		SwitchMaskToOrdinary();
	}

	/*****Updating functions********/
	void RaycastProccess()
	{
		// The ray runs with no length limit against the current mask.
		_startPoint = transform.TransformPoint(_origin);
		Vector3 directionGlobal = transform.TransformDirection(_direction);

		RaycastHit hit;
		if (Physics.Raycast(_startPoint, directionGlobal, out hit, float.PositiveInfinity, _rayCastMask))
		{
			_currentHitInfo = hit;

			// The holder is null when the hit object has none; if a holder was hit before, this
			// still counts as a target change.
			BeamRecieverHolder hitHolder = hit.collider.gameObject.GetComponent<BeamRecieverHolder>();
			_endPoint = hit.point;

			// Moving from holder A to holder B calls A's OnLostBeam and then B's OnRecieveBeam;
			// staying on A calls A's OnMoveBeam on every cast.
			_hasTargetChanged = hitHolder != _currentRecieverHolder;

			if (_hasTargetChanged)
			{
				BeamRecieverHolder target = _currentRecieverHolder;
				_currentRecieverHolder = hitHolder;

				if (target)
					target.reciever.OnLostBeam(this);
				
				if (_currentRecieverHolder)
					_currentRecieverHolder.reciever.OnRecieveBeam(this);
			}
			else if (_currentRecieverHolder)
				_currentRecieverHolder.reciever.OnMoveBeam(this);

			CheckTag();
		}
		else
		{
			// On a miss, the end halo is hidden and the previous receiver is released.
			_needBeamEnd = false;
			_endHalo.SetSize(0);
			
			BeamRecieverHolder target = _currentRecieverHolder;
			_currentRecieverHolder = null;

			if (target)
				target.reciever.OnLostBeam(this);
		
			// With origin (0,0,0) and direction (1,0,0), the local end is (750,0,0) before
			// TransformPoint.
			_endPoint = _origin + _direction * MAX_BEAM_LENGTH;
			_endPoint = transform.TransformPoint(_endPoint);
		}

		_length = (_startPoint - _endPoint).magnitude;
	}

	void CheckTag()
	{
		// End effects show when no holder is hit, or when the holder's tag differs from
		// NON_PART_TAG.
		_needBeamEnd = _currentRecieverHolder ? _currentRecieverHolder.tag != NON_PART_TAG : true;
	}	

	void UpdateGraphics()
	{
		// The collider's x scale becomes half the length, it is aimed from start to end and
		// rotated, then shifted along its local x axis; a 100-unit beam gets scale 50 and a shift
		// of -50.
		Vector3 scale = _beamColliderTransform.localScale;
		_beamColliderTransform.localScale = new Vector3(_length * 0.5f , scale.y, scale.z);
		_beamColliderTransform.position = _startPoint;
		_beamColliderTransform.LookAt(_endPoint);
		_beamColliderTransform.Rotate(90f, 90f, 0f);
		_beamColliderTransform.Translate(-_length * 0.5f, 0f, 0f);

		// Halo particles sit 10 units above the end point and face the start point.
		_haloParticlesTransform.position = new Vector3(_endPoint.x, _endPoint.y + 10, _endPoint.z);
		_haloParticlesTransform.LookAt(_startPoint);

		// Beams whose source is a black hole take their texture start offset from the black hole's
		// entry for the source beam.
		if (_sourceObject is BlackHoleObject)
			_beamRenderNode.SetUVStart((_sourceObject as BlackHoleObject)[_sourceBeam].uvCurrentStart);

		_beamRenderNode.SetShape(new Vector3[] { _startPoint, _endPoint });
		_haloRenderNode.SetShape(new Vector3[] { _startPoint, _endPoint });

		_endHalo.SetPosition(_endPoint);

		haloPartilcles.SetActive(_needBeamEnd);
		_endHalo.SetSize(_needBeamEnd ? BEAM_END_HALO_SIZE : 0);

		if (UpdateGraphics_Event != null)
			UpdateGraphics_Event(this);
	}
}
