/*
 * Turns touch and gamepad input on a level object into the control kind chosen by controlCaps:
 * sliding along a chain of waypoints, rotating about world Y, teleporting through a cycle of
 * points, or static selection. Init builds the selector, the touch collider and the state for that
 * kind. activateByParent must run before a touch can select anything, because it enables the touch
 * collider and sets the activation flag. A touch begin selects the object, touch moves drive
 * MoveObject or RotateObject, and a tap without movement fires TouchEndedOnActivated_Event or
 * starts teleporting. Teleporting chains three coroutines: spin and shrink, jump to the next
 * point, spin and grow, then wait for that point's animation.
 */
using UnityEngine;
using System.Collections.Generic;

public class ControlProxy : InputListener
{
	/// <summary>
	/// Stick turn rate in degrees per second at full deflection, used by GamepadToTouchControl.
	/// </summary>
	public static readonly float TURN_RATE_MAX = 260f;
	public static readonly float MOVING_SPEED = 300f;
	/// <summary>
	/// Size of the ring buffer of recent touch positions kept by GetBaseTouch.
	/// </summary>
	private const int CACHED_TICKS = 10;
	/// <summary>
	/// Minimum screen distance, in pixels, between a dragging touch and the object's screen
	/// position for drag rotation to apply; closer touches reset the touch history instead.
	/// </summary>
	private const float DISTANCE_ACCURACY = 30.0f;
	
	#region Interface
	public ControlType controlCaps;
	public TeleportContainer[] telepotrModels {private set; get;} 
	/// <summary>
	/// Poses visited in order when teleporting; after the last one the cycle wraps back to index 0.
	/// </summary>
	public TransformPair[] TelepotrPoint;
	
	/// <summary>
	/// Index into TelepotrPoint of the pose the object currently stands at.
	/// </summary>
	[HideInInspector] public int CurrentPoint = 0;
	private GameObject _touchCollider;
	
	public Transform rotateTarget; 
	
	/// <summary>
	/// When true, the object yaws by the angle between the old and the new segment each time it
	/// crosses a waypoint.
	/// </summary>
	public bool IsMoveRotation = false;
	/// <summary>
	/// Ordered rail points; the object always lies on the segment between waypoints[LeftWPIndex]
	/// and waypoints[RightWPIndex].
	/// </summary>
	public WaypointProxy[] waypoints;
	
	/// <summary>
	/// Both indices move together by one when a waypoint is passed, so they keep their difference
	/// from the inspector.
	/// </summary>
	public int RightWPIndex = 0;
	public int LeftWPIndex = 0;
	
	public bool needSelector = true;
	/// <summary>
	/// Rotation limits are in degrees, relative to the yaw recorded in Init, and are checked
	/// against the accumulated _currentRot.
	/// </summary>
	public bool LimitRotation = true;
	public float upLimits = 180;
	public float downLimits = -180;
	
	/// <summary>
	/// SmoothDamp velocity carried from one gamepad frame to the next.
	/// </summary>
	private Vector3 _rotationVelosity = Vector3.zero;
	
	/// <summary>
	/// Vector from the left to the right waypoint of the current segment; MoveObject projects drags
	/// onto it.
	/// </summary>
	public Vector3 axis
	{
		get 
		{
			return _axis;
		}
	}
	
	public bool isControlActive
	{
		get 
		{
			return _isSelected;
		}
	}
	
	public IControlable controlable
	{
		get 
		{
			return _controlable;
		}
	}
	#endregion
	
	#region Events
	public event System.Action<ControlType> ActivateControl_Event;
	public event System.Action<ControlType> DeactivateControl_Event;
	public event System.Action ControlAvalaible_Event;
	
	public event System.Action<int> TeleportationBegan_Event;
	public event System.Action<int> TeleportationHappened_Event;
	public event System.Action<int> TeleportationEnded_Event;
	public event System.Action Teleportation_Event;	
	
	public event System.Action TouchEndedOnActivated_Event;
	#endregion
	
	#region Constants
	/// <summary>
	/// Init divides this by Screen.height, so drag rotation sensitivity becomes relative to screen
	/// height.
	/// </summary>
	private float ROT_SENS_FACTOR = 0.05f;
	#endregion
	
	#region Cached Vars
	/// <summary>
	/// Multiplier on move deltas and drag rotation angles; SlowDown sets it and SpeedUp resets it
	/// to 1.
	/// </summary>
	private float _fuckingSensitivitySlowpoker = 1.0f;
	private bool _canMove = true;
	
	/// <summary>
	/// Teleport spin settings: start speed in degrees per second, acceleration in degrees per
	/// second squared, degrees spun in each half, and scale at the jump.
	/// </summary>
	private float _rSpeed = 300.0f;
	private float _rHaste = 800.0f;
	private float _fullRotation = 180.0f;
	private float _minScale = 0.37f;
	#endregion
	
	#region State Params
	private bool _isTouched;
	/// <summary>
	/// Signed yaw accumulated since Init, used only for the rotation limits.
	/// </summary>
	private float _currentRot = 0f;
	private Vector3 _initialRot;
	
	/// <summary>
	/// Screen-space depth of the object at touch start, so ScreenToWorldPoint maps touches onto the
	/// plane at the object's depth.
	/// </summary>
	private float _offsetFromCamera;
	
	/// <summary>
	/// Same left-to-right vector as _axis, set by CalculatePath and used to tell forward drags from
	/// backward ones.
	/// </summary>
	private Vector3 _currentPath;
	private Vector3 _axis;

	/// <summary>
	/// Axis-aligned X/Z bounding box of the current segment, refreshed by RecalculateLimits.
	/// </summary>
	private float _maxX;
	private float _maxZ;
	
	private float _minX;
	private float _minZ;

	private SelectionProxy _selectionIndicator;
	private bool _parentObjectActivated = false;
	
	protected bool _isSelected;
	protected int _tickCounter;
	/// <summary>
	/// Ring buffer of recent touch positions; _tickCounter is the next slot to write.
	/// </summary>
	protected Vector2[] _cachedTouches;
	/// <summary>
	/// True once the buffer has wrapped since the last reset.
	/// </summary>
	private bool _isFullCached;

	private WaypointProxy _rightWP;
	private WaypointProxy _leftWP;
	
	private IControlable _controlable;
	#endregion
	
	/// <summary>
	/// Spin speed reached at the end of TeleAnim, handed to AnimTele so the regrow starts at the
	/// same speed.
	/// </summary>
	private float _finalSpeed;
	
	#region Methods
	#region Init
	protected override void Init ()
	{	
		// Runs once per Init; for a 1000-pixel-high screen the factor becomes 0.00005.
		ROT_SENS_FACTOR /= Screen.height;
		_cachedTouches = new Vector2[CACHED_TICKS];
		
		if(rotateTarget == null)
		{
			rotateTarget = transform;
		}

		InputManager.instance.TouchEnded_Event += TouchEndedHandler;	
		
		// The controlled object is a BeamReciever component if there is one, else a Player
		// component.
		_controlable = GetComponent<BeamReciever>();
		
		if(_controlable == null)
		{
			_controlable = GetComponent<Player>();
		}
		
		// Instantiated from Player.instance's prefab and parented to this object, so it follows
		// the object.
		_selectionIndicator = Instantiate(Player.instance.selectorPrefab, transform.position, Quaternion.identity) as SelectionProxy;
		_selectionIndicator.transform.parent = transform;
		
		_selectionIndicator.SetUp(controlCaps, needSelector);

		// Needs a child named "TouchCollider"; it stays disabled until activateByParent, and
		// teleporting turns it off while the animation runs.
		_touchCollider = transform.Find("TouchCollider").gameObject;
		_touchCollider.SetActive(false);

		if(controlCaps == ControlType.ROTATION)
		{
			// Starting local euler angles; a clamped rotation is rebuilt from these plus
			// _currentRot.
			_initialRot = rotateTarget.localRotation.eulerAngles;
			_currentRot = 0f;
		}
		else if(controlCaps == ControlType.MOVING)
		{
			// CalculatePath fills the limits that the two clamps below depend on.
			_leftWP = waypoints[LeftWPIndex];
			_rightWP = waypoints[RightWPIndex];
			_currentPath = CalculatePath(LeftWPIndex, RightWPIndex);
			
			_axis = _rightWP.transform.position - _leftWP.transform.position;
			
			_selectionIndicator.SetRotationTo(_axis);
			// Snaps the start position onto the segment: first into its bounding box, then onto
			// the line through both waypoints.
			ClampPositionByWP(transform.position);
			ClampPositionByAxis();
		}
		else if(controlCaps == ControlType.TELEPORTATION)
		{
			// One TeleportPlace prefab per pose, each with a halo that grows to size 50 in 0.5 s.
			telepotrModels = new TeleportContainer[TelepotrPoint.Length];
			for(int i=0 ; i  < telepotrModels.Length; i++)
			{
				GameObject go = Instantiate(Resources.Load("Prefabs/TeleportPlace"), 
					TelepotrPoint[i].Point, Quaternion.identity) as GameObject;

				telepotrModels[i] = new TeleportContainer();
				telepotrModels[i].anim = go.GetComponentInChildren<AnimationProxy>();
				telepotrModels[i].rend = go.AddComponent<RenderProxy>();
				telepotrModels[i].halo = go.AddComponent<HaloProxy>();

				HaloProxyParams p = new HaloProxyParams();
				p.activationTime = 0.5f;
				p.fullSize = 50.0f;
				p.shouldSaveActive = true;
				
				telepotrModels[i].halo.Setup(p);
				telepotrModels[i].halo.UpdatePosition(TelepotrPoint[i].Point);
			}
		}
	}
	
	/// <summary>
	/// Enables touches on the object and fires ControlAvalaible_Event; until this runs,
	/// BeginControl selects nothing and TouchEndedHandler ignores taps.
	/// </summary>
	public void activateByParent()
	{
		_parentObjectActivated = true;
		_touchCollider.SetActive(true);

		if(ControlAvalaible_Event != null)
		{
			ControlAvalaible_Event();	
		}
	}
	
	/// <summary>
	/// Clears the selection that BeginControl set and fires DeactivateControl_Event with the
	/// control kind.
	/// </summary>
	public override void Deactivate()
	{
		_selectionIndicator.Deselect();
		
		if(DeactivateControl_Event != null)
		{
			DeactivateControl_Event(controlCaps);
		}
		
		_isSelected = false;
	}
	
	public void AllowMove(bool value)
	{
		_canMove = value;
	}
	
	public void SlowDown(float sensitivity)
	{
		_fuckingSensitivitySlowpoker = sensitivity;
	}
	
	public void SpeedUp()
	{
		_fuckingSensitivitySlowpoker = 1.0f;
	}
	#endregion
	
	#region TouchReaction
	
	protected override void onTouchBegan(iPhoneTouch t, RaycastHit hitInfo, bool isReallyTouched = true)
	{
		BeginControl(t.position, isReallyTouched);
	}
	
	/// <summary>
	/// Shared start of a touch: records depth and starts a new touch history, then selects the
	/// object once it has been activated by its parent.
	/// </summary>
	private void BeginControl(Vector2 firstTouchPos, bool isReallyTouched)
	{
		// False for synthetic touches, so TouchEndedHandler does not treat their end as a tap.
		_isTouched = isReallyTouched; 
		
		Vector3 v3Pos = Camera.main.WorldToScreenPoint(transform.position);
		_offsetFromCamera = v3Pos.z;
		
		_tickCounter = 0;
		_isFullCached = false;
		
		// The first touch becomes history slot 0, leaving _tickCounter at 1.
		_cachedTouches[_tickCounter ++] = firstTouchPos;
		
		if(_parentObjectActivated)
		{
			// Static objects do not stay selected: each touch begin only flashes the selector and
			// fires TouchEndedOnActivated_Event at once.
			if(controlCaps == ControlType.STATIC)
			{			
				_selectionIndicator.Select();	
	
				if(TouchEndedOnActivated_Event != null)
				{
					TouchEndedOnActivated_Event();
				}
			}
			else if(controlCaps != ControlType.TELEPORTATION && !_isSelected)
			{
				// Teleport objects are handled at touch end, and an object that is already
				// selected is not activated again.
				_isSelected = true;
				
				InputManager.instance.ActivateListener(this);
				_selectionIndicator.Select();		
				
				if(ActivateControl_Event != null)
				{
					ActivateControl_Event(controlCaps);
				}
			}
		}
	}

	protected override void onTouchMoved(iPhoneTouch tyc, bool isSameTouchAsSelection)
	{
		// AllowMove(false) freezes both moving and rotating while leaving selection intact.
		if(!_canMove)
		{
			return;
		}
		
		if(controlCaps == ControlType.MOVING)
		{
			MoveObject(tyc.position, tyc.prevPosition);
		}
		else if(controlCaps == ControlType.ROTATION)
		{
			RotateObject(tyc.position, tyc.prevPosition, isSameTouchAsSelection);
		}
	}
	
	/// <summary>
	/// Moves the object along its rail by the part of the finger's world-space drag that lies along
	/// the current segment, and steps to the next or previous segment when the drag passes a
	/// waypoint.
	/// </summary>
	private void MoveObject(Vector2 tycPos, Vector2 prevTycPos)
	{
		Vector3 v3Touch = Camera.main.ScreenToWorldPoint(new Vector3(tycPos.x, tycPos.y, _offsetFromCamera) );
		Vector3 v3PrevTouch = Camera.main.ScreenToWorldPoint(new Vector3(prevTycPos.x, prevTycPos.y, _offsetFromCamera) );
		
		// Only the component along the segment is kept: with _axis (10,0,0) and a world drag of
		// (3,0,4), delta is (3,0,0).
		Vector3 delta = Vector3.Project(v3Touch - v3PrevTouch, _axis) * _fuckingSensitivitySlowpoker;

		Vector3 currentPos = transform.position;
		
		// The object cannot leave the current segment's bounding box in one step; any overshoot
		// past a waypoint is dropped for this frame.
		ClampPositionByWP(currentPos + delta);
		
		// Forward means toward the right waypoint, within 90 degrees of the segment direction.
		bool isForwardMovement = isMovingForward(delta);
	
		if(delta != Vector3.zero)
		{
			if(isForwardMovement)
			{
				// The segment advances only when the step is longer than the distance from the
				// pre-move position to the right waypoint, that waypoint is not blocked, and a
				// waypoint exists beyond it.
				if((delta.magnitude > Vector3.Distance(currentPos, _rightWP.transform.position)) && !_rightWP.isBlocked && RightWPIndex < waypoints.Length - 1)
				{
					// Both indices are changed before CalculatePath, which reads them to refresh
					// the waypoints and limits.
					_currentPath = CalculatePath(++LeftWPIndex, ++RightWPIndex);
				
					Vector3 oldAxis = _axis;
					_axis = _rightWP.transform.position - _leftWP.transform.position;
				
					if(IsMoveRotation)
					{
						RotatePerMove(oldAxis, _axis);
					}
					
					_selectionIndicator.SetRotationTo(_axis);
				}
			}
			else
			{
				// Mirror of the forward case: the left waypoint must be passed and unblocked, and
				// LeftWPIndex must be above 0.
				if( (delta.magnitude > Vector3.Distance(_leftWP.transform.position, currentPos)) && !_leftWP.isBlocked && LeftWPIndex > 0)
				{
					_currentPath = CalculatePath(--LeftWPIndex, --RightWPIndex);
					
					Vector3 oldAxis = _axis;
					_axis = _rightWP.transform.position - _leftWP.transform.position;
					
					if(IsMoveRotation)
					{
						RotatePerMove(oldAxis, _axis);
					}

					_selectionIndicator.SetRotationTo(_axis);
				}
			}
		
			_selectionIndicator.UpdateHaloPosition();
		}
		
		// Runs on every move event; onTouchStationary and onTouchEnded stop the sound again.
		SoundManager.PlaySound(this, "Rails", true);
	}	
	
	/// <summary>
	/// Turns rotateTarget about world Y. A selecting touch aims the object straight at the finger;
	/// any other touch turns it by a scaled angle swept around the object.
	/// </summary>
	private void RotateObject(Vector2 tycPos, Vector2 prevTycPos, bool isSameTouchAsSelection)
	{
		// Only the screen x and y are kept.
		Vector2 selectionPos = Camera.main.WorldToScreenPoint(transform.position);
		
		float angle;
		bool isValidRotation;
		
		// Absolute aiming: the object is turned in one step so that its reference direction, in
		// world X/Z, matches the screen direction to the touch.
		if(isSameTouchAsSelection)
		{
			// A mirror that has a beam is aimed at the bisector of the reversed beam direction and
			// the direction to the touch, not at the touch itself.
			if(_controlable is MirrorObject && ((_controlable as MirrorObject).anyBeam != null))
			{
				//направление зеркала
				Vector3 vectorOfMirror = -rotateTarget.transform.forward;
				Vector2 from = new Vector2(vectorOfMirror.x, vectorOfMirror.z);	
				//отраженный луч				
				Vector3 vectorOfRay = -(_controlable as MirrorObject).anyBeam.direction;
				Vector2 by = new Vector2(vectorOfRay.x, vectorOfRay.z);	
				//направление к ладони
				Vector2 vectorToHand = (tycPos - selectionPos).normalized;
				
				// Summing two unit vectors gives their bisector; if they are opposite the sum is
				// zero.
				Vector2 resultVector = (by + vectorToHand).normalized;				
				
				angle = Vector2.Angle(from, resultVector);
				
				// Vector2.Angle has no sign; the z of the cross product supplies it. Example: from
				// (0,1) and by (1,0) give angle 90 and cross z = 1, so the object turns +90 and
				// its forward (0,0,1) becomes (1,0,0).
				if(Vector3.Cross(resultVector, from).z < 0)
				{
					angle *= -1;
				}
				
				rotateTarget.Rotate(new Vector3(0, angle, 0), Space.World);							
			}
			else
			{
			
				Vector3 vOfTarget;

				// The Player is aimed by its initial beam direction rather than its transform; the
				// four listed object kinds use forward; all others use backward.
				if(_controlable is Player)
				{
					// for player vector of target is inverse
					vOfTarget = Player.instance.initialBeam.direction;
				}
				else if(_controlable is PortalObject ||
				        _controlable is HoarderObject ||
				        _controlable is SpotlightObject ||
				        _controlable is ConstructionObject
				)
				{
				
					vOfTarget = rotateTarget.transform.forward;
				}
				else
				{
					vOfTarget = rotateTarget.transform.forward * (-1);
				}
				
				
				
				Vector2 from = new Vector2(vOfTarget.x, vOfTarget.z);	
				Vector2 by = (tycPos - selectionPos).normalized;
				
				angle = Vector2.Angle(from, by);
				
				if(Vector3.Cross(by, from).z < 0)
				{
					angle *= -1;
				}
				
				rotateTarget.Rotate(new Vector3(0, angle, 0), Space.World);	
				
			}
			
			isValidRotation = true;
		}
		else
		{		
			// The reference is an older touch from the history, so the angle measures the sweep
			// around the object over the last few events.
			Vector2 oldTouchVector = GetBaseTouch(tycPos) - (selectionPos);
			Vector2 currentTouchVector = (tycPos - selectionPos);
			
			// Touches within 30 pixels of the object clear the history instead of rotating, since
			// the angle around the centre is unstable there.
			if(currentTouchVector.magnitude >= DISTANCE_ACCURACY)
			{
				angle = Vector2.Angle(oldTouchVector, currentTouchVector);
			
				if(Vector3.Cross(currentTouchVector, oldTouchVector).z < 0)
				{
					angle *= -1;
				}
				
				// Scales by the square root of the step length, by distance from the object and by
				// the screen-relative factor. Example: on a 1000-pixel-high screen, a 16-pixel
				// step at 200 pixels gives 4 × 0.00005 × 200 = 0.04, so a raw 30 degrees becomes
				// 1.2.
				angle *= Mathf.Sqrt((tycPos - prevTycPos).magnitude) * ROT_SENS_FACTOR * (currentTouchVector.magnitude) * _fuckingSensitivitySlowpoker;
				
				rotateTarget.Rotate(new Vector3(0, angle, 0), Space.World);	
				
				isValidRotation = true;
			}
			else
			{
				angle = 0;
				
				_tickCounter = 0;
				_isFullCached = false;
				
				isValidRotation = false;
			}
			
		}

		
		// Only a rotation that actually happened counts toward the limits.
		if(isValidRotation && LimitRotation)
		{			
			bool doClamp = false;
			// A rotation inside the limits is left as applied; only an overshoot is corrected.
			// Example: with upLimits 90, 85 + 10 = 95 is clamped to 90.
			_currentRot += angle;
			if(_currentRot < 0 && _currentRot < downLimits)
			{
				_currentRot = downLimits;
				doClamp = true;
			}
			else if(_currentRot > 0 && _currentRot > upLimits)
			{
				_currentRot = upLimits;
				doClamp = true;
			}
			
			if(doClamp)
			{
				// The local rotation is rebuilt from the Init angles plus the clamped yaw, which
				// cancels the overshoot just applied.
				Vector3 v3Temp = _initialRot;
				v3Temp.y += _currentRot;
				rotateTarget.localRotation = Quaternion.Euler(v3Temp);			
			}
		}
	}
	
	/// <summary>
	/// A finger that stops on a rail object silences the rail sound until it moves again.
	/// </summary>
	protected override void onTouchStationary(iPhoneTouch t)
	{
		if(controlCaps == ControlType.MOVING)
		{
			SoundManager.StopSound(this, "Rails", true);
		}
	}
	
	protected override void onTouchEnded(iPhoneTouch t)
	{
		if(controlCaps == ControlType.MOVING)
		{
			SoundManager.StopSound(this, "Rails", true);
		}
	}

	/// <summary>
	/// Subscribed to InputManager's global touch-end event, so it runs for every touch end.
	/// _isTouched limits it to touches that began on this object, and hasMoved limits it to taps.
	/// </summary>
	private void TouchEndedHandler(iPhoneTouch t)
	{
		// Teleporting also fires TouchEndedOnActivated_Event, without needing a selection.
		if(_isTouched && !InputManager.instance.hasMoved && _parentObjectActivated)
		{
			if(controlCaps == ControlType.TELEPORTATION)
			{
				StartCoroutine(TeleAnim());
				if(TouchEndedOnActivated_Event != null)
				{
					TouchEndedOnActivated_Event();
				}
			}
			else if(_isSelected && TouchEndedOnActivated_Event != null)
			{
				TouchEndedOnActivated_Event();
			}
		}
		
		// Cleared on every touch end so a later touch elsewhere is not taken as a tap here.
		_isTouched = false;
	}
	#endregion
	
	#region Gamepad
	/// <summary>
	/// Turns a stick direction into a fake touch pair around the object and feeds it to the touch
	/// handlers.
	/// </summary>
	public void GamepadToTouchControl(Vector2 direction)
	{
		Vector2 selectionPos = Camera.main.WorldToScreenPoint(transform.position);
		Vector3 sourceVector;
		if (_controlable is Player) {
						// for player vector of target is inverse
						sourceVector = Player.instance.initialBeam.direction;
				} else if (_controlable is PortalObject ||
						_controlable is HoarderObject ||
						_controlable is SpotlightObject ||
						_controlable is ConstructionObject
				) {
						sourceVector = rotateTarget.transform.forward;
				} else {
						sourceVector = rotateTarget.transform.forward * (-1);
				}

		// Stick deflection is capped at 1 so the turn rate never exceeds TURN_RATE_MAX.
		float magnitude = direction.magnitude < 1? direction.magnitude : 1.0f;
		// The cubed deflection gives fine control near the centre: at 0.5 the turn step is 260 ×
		// 0.125 = 32.5 degrees per second.
		Vector3 rotated = Vector3.RotateTowards(sourceVector, new Vector3(direction.x, 0f, direction.y).normalized, Mathf.Deg2Rad * TURN_RATE_MAX * Mathf.Pow(magnitude,3) * Time.deltaTime, 1.0f);
		// Eases toward the turned vector over about 0.1 s.
		rotated = Vector3.SmoothDamp(sourceVector, rotated, ref _rotationVelosity, 0.1f);


		// Fake touches lie 50 and 10 pixels out along the turned direction, so a move sees a
		// 40-pixel drag that way.
		Vector2 fakeTouch = selectionPos + new Vector2(rotated.x, rotated.z) * 50;
		Vector2 fakePrevious = selectionPos + new Vector2(rotated.x, rotated.z) * 10; 

		if (controlCaps == ControlType.MOVING) {
			MoveObject(fakeTouch, fakePrevious);
		} else if (controlCaps == ControlType.ROTATION) {
			// Passes true, so the absolute-aim branch is used and fakePrevious is not read.
			RotateObject(fakeTouch, fakePrevious, true);
		} 
			Debug.Log("GamepadToTouchControl");
	}
	#endregion
	
	/// <summary>
	/// Stores touchPos in the ring buffer and returns an older touch to serve as the rotation
	/// reference.
	/// </summary>
	private Vector2 GetBaseTouch(Vector2 touchPos)
	{
		// A turn of more than 90 degrees between the last two steps restarts the history, so the
		// reference never lies behind a reversal.
		if(_tickCounter > 1)
		{
			Vector2 oldDeltaVector = _cachedTouches[_tickCounter - 1] - _cachedTouches[_tickCounter - 2];
			Vector2 newDeltaVector = touchPos - _cachedTouches[_tickCounter - 1];
			
			if(Vector2.Angle(oldDeltaVector, newDeltaVector) > 90)
			{
				_tickCounter = 0;
				_isFullCached = false;
			}
		}
		
		// After the reset, this touch goes into slot 0.
		_cachedTouches[_tickCounter ++] = touchPos;
				
		if(_tickCounter == CACHED_TICKS)
		{
			_isFullCached = true;
			_tickCounter = 0;
		}
		
		int index;
		
		if(_isFullCached)
		{
			// _tickCounter is the next slot to be overwritten, so this returns the second-oldest
			// entry. Right after the tenth write the counter is 0 and slot 1 is returned.
			index = (_tickCounter + 1 ==  CACHED_TICKS)? 0 : _tickCounter + 1;
			
			return _cachedTouches[index];
		}
		
		return _cachedTouches[0];
	}
	
	#region WaypointMovement
	
	/// <summary>
	/// Clamps X and Z into the current segment's bounding box and writes the result to
	/// transform.position; Y is kept as given.
	/// </summary>
	private void ClampPositionByWP(Vector3 v)
	{	
		v.x = v.x > _maxX? _maxX : v.x;
		v.x = v.x < _minX? _minX : v.x;
		
		v.z = v.z > _maxZ? _maxZ : v.z;
		v.z = v.z < _minZ? _minZ : v.z;
		
		transform.position = v;
	}
	
	/// <summary>
	/// Removes the part of the offset from the left waypoint that is perpendicular to the axis.
	/// Example: left at the origin, axis (10,0,0) and the object at (4,0,3) give unprojected
	/// (0,0,-3), which moves the object to (4,0,0).
	/// </summary>
	private void ClampPositionByAxis()
	{
		Vector3 v = transform.position - _leftWP.transform.position;
		Vector3 project = Vector3.Project(v, _axis);
		Vector3 unprojected = project - v;
		
		transform.position += unprojected;
	}
	
	/// <summary>
	/// Must run whenever _leftWP or _rightWP changes, or ClampPositionByWP would clamp to the old
	/// segment.
	/// </summary>
	private void RecalculateLimits()
	{
		_maxX = Mathf.Max(_leftWP.transform.position.x, _rightWP.transform.position.x);
		_minX = Mathf.Min(_leftWP.transform.position.x, _rightWP.transform.position.x);
		
		_maxZ = Mathf.Max(_leftWP.transform.position.z, _rightWP.transform.position.z);
		_minZ = Mathf.Min(_leftWP.transform.position.z, _rightWP.transform.position.z);
	}

	/// <summary>
	/// Returns true for a drag within 90 degrees of the left-to-right direction.
	/// </summary>
	private bool isMovingForward(Vector3 delta)
	{
		return Vector3.Angle(delta, _currentPath) < 90;
	}
	
	/// <summary>
	/// Besides returning the path, this also sets _leftWP, _rightWP and the limits for the given
	/// indices.
	/// </summary>
	private Vector3 CalculatePath(int leftWP, int rightWP)
	{
		_leftWP = waypoints[leftWP];
		_rightWP = waypoints[rightWP];
		
		RecalculateLimits();
		
		return _rightWP.transform.position - _leftWP.transform.position;
	}
	
	/// <summary>
	/// Yaws the object's own transform, about its local up, by the signed angle between two
	/// segments. Example: from (1,0,0) to (0,0,1), the cross product's y is -1, so the angle is
	/// -90, which turns (1,0,0) toward (0,0,1).
	/// </summary>
	private void RotatePerMove(Vector3 oldAxis, Vector3 newAxis)
	{			
		Vector3 cross = Vector3.Cross(oldAxis, newAxis);
			
		float ang = cross.y > 0? Vector3.Angle(oldAxis, newAxis) : -Vector3.Angle(oldAxis, newAxis);
				
		transform.Rotate(Vector3.up, ang);
			
	}
	#endregion
	
	#region TeleportationAnimation
		
	/// <summary>
	/// First half of a teleport: spins with rising speed while shrinking, then jumps to the next
	/// pose and starts AnimTele.
	/// </summary>
	private System.Collections.IEnumerator TeleAnim()
	{
		SoundManager.PlaySound(this, "TelIn", false);
		// Taps are blocked until DeferredEvent turns the collider back on.
		_touchCollider.SetActive(false);
		
		if(TeleportationBegan_Event != null)
		{
			TeleportationBegan_Event(CurrentPoint);
		}
		
		float curRotation = 0.0f;
		float curSpeed = _rSpeed;
		
		while(true)
		{
			// Speed is degrees per second and grows by _rHaste each second, so every frame spins
			// more than the one before.
			float delta = curSpeed * Time.deltaTime;
			curRotation += delta;
			
			if(curRotation < _fullRotation)
			{
				// Scale falls linearly with the angle spun: at 90 of 180 degrees it is 1 - 0.63 ×
				// 0.5 = 0.685.
				float factor = curRotation / _fullRotation;
				float newScale = 1.0f - (1.0f - _minScale) * factor;
				
				transform.localScale = new Vector3(newScale, newScale, newScale);
				transform.Rotate(Vector3.up, delta);

				curSpeed += _rHaste * Time.deltaTime;

				LevelDummyHolder.instance.GenerateNewBeamEvent();

				if(Teleportation_Event != null)
				{
					Teleportation_Event();
				}

				yield return null;
			}
			else
			{
				// Advances to the next pose, wrapping to 0 after the last.
				CurrentPoint = (CurrentPoint == TelepotrPoint.Length -1)? 0 : CurrentPoint + 1;
				
				transform.localScale = new Vector3(_minScale, _minScale, _minScale);
				transform.position = TelepotrPoint[CurrentPoint].Point;
				transform.rotation = TelepotrPoint[CurrentPoint].PointRotation;
				
				_selectionIndicator.UpdateHaloPosition();
				
				// Kept so AnimTele starts at the speed reached here.
				_finalSpeed = curSpeed;
				
				StartCoroutine(AnimTele());
				
				yield break;
			}
		}
	}

	/// <summary>
	/// Second half of a teleport: flips the object, spins it back down from the final speed while
	/// growing to full size, then starts DeferredEvent.
	/// </summary>
	private System.Collections.IEnumerator AnimTele()
	{
		SoundManager.PlaySound(this, "TelOut", false);
		
		if(TeleportationHappened_Event != null)
		{
			TeleportationHappened_Event(CurrentPoint);
		}
		
		// A half-turn added to the new pose's rotation before the spin.
		transform.Rotate(Vector3.up, 180.0f);
		
		float curRotation = 0.0f;
		// Speed falls by the same _rHaste, mirroring the acceleration in TeleAnim.
		float curSpeed = _finalSpeed;
		
		while(true)
		{
			float delta = curSpeed * Time.deltaTime;
			curRotation += delta;
			
			if(curRotation < _fullRotation)
			{
				float factor = curRotation / _fullRotation;
				
				float newScale = _minScale + factor * (1.0f - _minScale);
				
				transform.localScale = new Vector3(newScale, newScale, newScale);
				transform.Rotate(Vector3.up, delta);

				curSpeed -= _rHaste * Time.deltaTime;
		
				LevelDummyHolder.instance.GenerateNewBeamEvent();
				
				if(Teleportation_Event != null)
				{
					Teleportation_Event();
				}
				
				yield return null;
			}
			else
			{
				// Snaps to the exact pose and full scale, discarding the rotation left from the
				// spin.
				transform.localScale = new Vector3(1.0f ,1.0f, 1.0f);
				transform.position = TelepotrPoint[CurrentPoint].Point;
				transform.rotation = TelepotrPoint[CurrentPoint].PointRotation;

				StartCoroutine(DeferredEvent());

				yield break;
			}
		}
	}

	/// <summary>
	/// Keeps firing beam updates while the new point's AnimationProxy plays, then ends the teleport
	/// and re-enables taps.
	/// </summary>
	private System.Collections.IEnumerator DeferredEvent()
	{
		// Reads the model of the pose just reached, so telepotrModels must match TelepotrPoint by
		// index.
		while(telepotrModels[CurrentPoint].anim.isPlaying)
		{
			LevelDummyHolder.instance.GenerateNewBeamEvent();
		
			if(Teleportation_Event != null)
			{
				Teleportation_Event();
			}
			
			yield return null;
		}
		
		if(TeleportationEnded_Event != null)
		{
			TeleportationEnded_Event(CurrentPoint);
		}
		
		_touchCollider.SetActive(true);

		LevelDummyHolder.instance.GenerateNewBeamEvent();
		
		if(Teleportation_Event != null)
		{
			Teleportation_Event();
		}
	}
	#endregion
	#endregion
	
	#region InternalClasses
	/// <summary>
	/// Serializable so the poses can be edited in the inspector.
	/// </summary>
	[System.Serializable]
	public class TransformPair
	{
		public Vector3 Point = Vector3.zero;
		public Quaternion PointRotation = Quaternion.identity;
	}
	
	/// <summary>
	/// Per-pose visuals built in Init: the prefab's animation and added render and halo proxies.
	/// </summary>
	public class TeleportContainer
	{
		public AnimationProxy anim;
		public RenderProxy rend;
		public HaloProxy halo;
	}
	#endregion
}
