/*
 * Lays rail segments along a path of waypoints on both sides of a movable object, and moves them
 * between two stacks as the object slides. MovingRailStack turns the waypoints into evenly spaced
 * slots in SetWayPoints and holds the spawned segment transforms as a stack; an index offset
 * matches the top of the stack to a slot. MovingRailsProxy builds one stack per side in Awake.
 * When its ControlProxy signals that control is available, it spawns segments slot by slot and
 * animates each one outward, while a halo stretches between the newest left and right pieces.
 * Movement stays locked until both sides finish. After that, each touch move pops segments whose
 * forward axis points toward the object off one stack and aligns them into the next free slot of
 * the other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;


/// <summary>
/// Pairs a list of precomputed slots, in path order, with a stack of live segment transforms. The
/// slot for a newly pushed transform is the list count after the push plus _charge.
/// </summary>
public class MovingRailStack
{
    /// <summary>
    /// Plain position, rotation and scale record for one slot; the two shorter constructors use
    /// unit scale.
    /// </summary>
    public class SimpleTransform
    {
        public Vector3 pos;
        public Quaternion rot;
        public Vector3 scale;

        /// <summary>
        /// Set when both waypoints bounding the slot's segment were blocked at the time of
        /// SetWayPoints; UnblockAll clears it.
        /// </summary>
        public bool blocked;

        public SimpleTransform(Vector3 p, Quaternion r, Vector3 s)
        {
            pos = p;
            rot = r;
            scale = s;
            blocked = false;
        }

        public SimpleTransform(Vector3 p, Quaternion r, bool b)
        {
            pos = p;
            rot = r;
            scale = Vector3.one;
            blocked = b;
        }

        public SimpleTransform(Vector3 p, Quaternion r)
        {
            pos = p;
            rot = r;
            scale = Vector3.one;
            blocked = false;
        }
    }

    /// <summary>
    /// Distance between consecutive slots along a segment; a segment no longer than this gets no
    /// slots.
    /// </summary>
    private const float SEG_OBJECT_LENGHT = 38.0f;

    #region FIELDS AND PROPS
    /// <summary>
    /// Live segment transforms; the last element is the stack top used by Push, Pop and Peek.
    /// </summary>
    private List<Transform> _internalList = new List<Transform>();
    private List<SimpleTransform> _simpleTransforms = new List<SimpleTransform>();

    /// <summary>
    /// Slot index from which ExpandRail starts spawning back toward slot 0.
    /// </summary>
    private int _startIndex;
    /// <summary>
    /// Offset between the list count and the slot index. It starts at _startIndex and drops by one
    /// per InsertToStart, so it is -1 once ExpandRail has inserted slots _startIndex down to 0.
    /// Example: with _startIndex 3, four inserts leave _charge -1 and Count 4, and the next
    /// PushAndAlign gives index 5 - 1 = 4.
    /// </summary>
    private int _charge;

    /// <summary>
    /// Returns the slot, not a live transform; index must be below length.
    /// </summary>
    public SimpleTransform this[int index]
    {
        get
        {
            return _simpleTransforms[index];
        }
    }

    /// <summary>
    /// Number of live segment transforms, as opposed to length, the number of slots.
    /// </summary>
    public int count
    {
        get
        {
            return _internalList.Count;
        }
    }

    public int length
    {
        get
        {
            return _simpleTransforms.Count;
        }
    }

    public int startIndex
    {
        get
        {
            return _startIndex;
        }

        set
        {
            _startIndex = value;
        }
    }
    #endregion

    /// <summary>
    /// Pushes t and snaps it onto its slot. When the slot index falls past the last slot, t keeps
    /// its position and is turned 180 degrees about the vertical instead.
    /// </summary>
    public void PushAndAlign(Transform t)
    {
        _internalList.Add(t);
        int index = _internalList.Count + _charge;
        if (index < _simpleTransforms.Count)
        {
            t.position = _simpleTransforms[index].pos;
            t.rotation = _simpleTransforms[index].rot;
            return;
        }

        t.Rotate(Vector3.up, 180.0f);
    }
    /// <summary>
    /// Pushes without touching the transform or _charge.
    /// </summary>
    public void Push(Transform t)
    {
        _internalList.Add(t);
    }
    /// <summary>
    /// Inserting at the bottom shifts earlier entries up one place; lowering _charge keeps count +
    /// _charge pointing at the same slot for later pushes.
    /// </summary>
    public void InsertToStart(Transform t)
    {
        _internalList.Insert(0, t);
        _charge--;
    }
    /// <summary>
    /// Removes and returns the top, or null when empty; _charge is left unchanged.
    /// </summary>
    public Transform Pop()
    {
        if (_internalList.Count > 0)
        {
            Transform t = _internalList[_internalList.Count - 1];
            _internalList.RemoveAt(_internalList.Count - 1);
            return t;
        }
        return null;
    }
    public Transform Peek()
    {
        if (_internalList.Count > 0)
        {
            return _internalList[_internalList.Count - 1];
        }

        return null;
    }

    /// <summary>
    /// Rebuilds the slots from consecutive waypoint pairs and sets _startIndex and _charge from the
    /// catch segment, whose starting waypoint index is catchIndex. Transforms already on the stack
    /// are left as they are.
    /// </summary>
    public void SetWayPoints(WaypointProxy[] wPts, Vector3 origin, int catchIndex)
    {
        _simpleTransforms.Clear();

        bool blocked;
        bool propellersIsSetUp = false;
        int startupIndex = 0;
        for (int i = 0; i < wPts.Length - 1; i++)
        {
            float segLength = Mathf.Abs((wPts[i].transform.position - wPts[i + 1].transform.position).magnitude);
            Vector3 segmentDirection = (wPts[i + 1].transform.position - wPts[i].transform.position).normalized;
            blocked = wPts[i].isBlocked && wPts[i + 1].isBlocked;
            if (segLength > SEG_OBJECT_LENGHT)
            {
                // Slots start at the segment's first waypoint and step 38 units while the step's
                // midpoint stays inside the segment. For example, a 100-unit segment gives slots
                // at 0, 38 and 76; the next step, 114, stops because 114 + 19 is not below 100.
                for (float curLength = 0f; curLength + SEG_OBJECT_LENGHT * 0.5f < segLength; curLength += SEG_OBJECT_LENGHT)
                {
                    Vector3 position = wPts[i].transform.position + segmentDirection * curLength;
                    // Each slot faces back toward wPts[i], against the order of the waypoints.
                    Quaternion rotation = Quaternion.LookRotation(-segmentDirection, Vector3.up);

                    _simpleTransforms.Add(new SimpleTransform(position, rotation, blocked));
                    //condition passed for catcher in _startIndex
                    if (i == catchIndex && !propellersIsSetUp)
                    {
                        // On the catch segment, the first slot that lies ahead of origin along the
                        // segment, or else the segment's last slot, fixes _startIndex at the slot
                        // just before it. startupIndex equals that slot's index here, so the
                        // result is -1 when it is the very first slot.
                        Vector3 dir = (position - origin).normalized;
                        float dot = Vector3.Dot(segmentDirection, dir);
                        if (dot > 0f || curLength + SEG_OBJECT_LENGHT > segLength)
                        {
                            _startIndex = startupIndex - 1;
                            _charge = _startIndex;
                            propellersIsSetUp = true;
                        }
                    }
                    startupIndex++;
                }
                // Fallback when no slot of the catch segment passed the test above, as with a
                // 76-unit segment, where 38 + 38 is not greater than 76; the segment's last slot
                // is then used. A catch segment of 38 units or less gets no slots, and _startIndex
                // keeps its earlier value.
                if (i == catchIndex && !propellersIsSetUp)
                {
                    _startIndex = startupIndex - 1;
                    _charge = _startIndex;
                    propellersIsSetUp = true;
                }

                continue;
            }
        }

        // A lone slot gets a second one at the last waypoint, facing the first, so ExpandRail,
        // which reads the slot before the last one, has a neighbour.
        if (_simpleTransforms.Count == 1)
        {
            Vector3 segmentDirection = (wPts[wPts.Length - 1].transform.position - wPts[0].transform.position).normalized;
            Vector3 position = wPts[wPts.Length - 1].transform.position;
            Quaternion rotation = Quaternion.LookRotation(-segmentDirection, Vector3.up);

            _simpleTransforms.Add(new SimpleTransform(position, rotation));
        }
    }

    /// <summary>
    /// Clears blocked on every slot; the waypoints themselves are untouched.
    /// </summary>
    public void UnblockAll()
    {
        for (int i = 0; i < _simpleTransforms.Count; i++)
        {
            _simpleTransforms[i].blocked = false;
        }
    }
}

/// <summary>
/// Needs a ControlProxy on the same GameObject, since Awake reads it unconditionally.
/// </summary>
public class MovingRailsProxy : CustomBehaviour
{
    /// <summary>
    /// Units per second at which a spawned segment slides from its neighbour slot into its own
    /// slot.
    /// </summary>
    private const float GROWING_SPEED = 400.0f;
    /// <summary>
    /// Shared parent for spawned segments across every instance; Unity's bool test on a destroyed
    /// object is false, so it is recreated when missing.
    /// </summary>
    private static Transform _rail;    

    #region FIELS AND PROPS
    private MovingRailStack _leftRail = new MovingRailStack();
    private MovingRailStack _rightRail = new MovingRailStack();

    private WaypointProxy[] _wayPointsProxies;
    private enum StackChoice
    {
        LEFT, RIGHT
    }

    public Transform _pathSegmentGO;
    public Transform _baseModel;

    /// <summary>
    /// One in-progress flag per StackChoice, indexed by the enum's integer value; isInMotion is
    /// true while either side is still expanding.
    /// </summary>
    private bool[] _isInMoition = new bool[Enum.GetValues(typeof(StackChoice)).Length];
    public bool isInMotion
    {
        get
        {
            return _isInMoition[0] || _isInMoition[1];
        }
    }

    private BeamHaloRenderNode _haloRenderNode;

    private Stack<Transform> _objPool;
    private ControlProxy _control; 

    #endregion

    #region EVENT HANDLERS
    private void Awake()
    {    
        // The halo starts as a zero-length shape at this object's position and is stretched by
        // ExpandRailHalo.
        _haloRenderNode = new BeamHaloRenderNode(new Vector3[2]{ transform.position, transform.position}, 80.0f);

        _control = GetComponent<ControlProxy>();
        // Handlers and rails are only set up for MOVING controls; other control types leave this
        // component idle.
        if (_control.controlCaps == ControlType.MOVING)
        {
            _control.ControlAvalaible_Event += ControlAvalaibleHandler;
            _control.TouchMoved_Event += TouchMovedHandler;

            SetUpRailsWithTwoWP();
            CreateFurrow();
        }
    }

    /// <summary>
    /// Builds the rails from every waypoint: the left rail follows them in order and the right rail
    /// in reverse, so the right catch index is mirrored as (count - 1) - RightWPIndex. With 5
    /// waypoints and RightWPIndex 3, the right rail catches at 1.
    /// </summary>
    private void SetUpRails()
    {
        _wayPointsProxies = _control.waypoints;

        int waypointCount = _wayPointsProxies.Length;
        WaypointProxy[] arrL = new WaypointProxy[waypointCount];
        for (int i = 0; i < waypointCount; i++)
        {
            arrL[i] = _wayPointsProxies[i];
        }
        WaypointProxy[] arrR = new WaypointProxy[waypointCount];
        for (int i = 0; i < waypointCount; i++)
        {
            arrR[i] = _wayPointsProxies[waypointCount - 1 - i];
        }

        // origin comes from MathExt.ProjectPointToLine with the two catch waypoints and this
        // object's position, and it decides which slot each rail starts from.
        Vector3 origin = MathExt.ProjectPointToLine(arrL[_control.LeftWPIndex].transform.position, arrL[_control.RightWPIndex].transform.position, transform.position);
        _leftRail.SetWayPoints(arrL, origin, _control.LeftWPIndex);
        _rightRail.SetWayPoints(arrR, origin, (waypointCount - 1) - _control.RightWPIndex);

        if (_baseModel != null)
        {
            Vector3 originDirection = (_wayPointsProxies[_control.LeftWPIndex].transform.position - _wayPointsProxies[_control.RightWPIndex].transform.position).normalized;
            _baseModel.rotation = Quaternion.LookRotation(originDirection, Vector3.up);
        }
    }
    /// <summary>
    /// Uses only the first and last waypoints, so each rail is a single segment with catch index 0,
    /// the left one running first to last and the right one last to first.
    /// </summary>
    private void SetUpRailsWithTwoWP()
    {       
        _wayPointsProxies = _control.waypoints;

        WaypointProxy[] arrL = new WaypointProxy[] { _wayPointsProxies[0], _wayPointsProxies[_wayPointsProxies.Length - 1] };
        WaypointProxy[] arrR = new WaypointProxy[] { _wayPointsProxies[_wayPointsProxies.Length - 1], _wayPointsProxies[0] };

        Vector3 origin = MathExt.ProjectPointToLine(arrL[0].transform.position, arrR[0].transform.position, transform.position);
        _leftRail.SetWayPoints(arrL, origin, 0);
        _rightRail.SetWayPoints(arrR, origin, 0);

        if (_baseModel != null)
        {
            Vector3 originDirection = (_wayPointsProxies[0].transform.position - _wayPointsProxies[_wayPointsProxies.Length - 1].transform.position).normalized;
            _baseModel.rotation = Quaternion.LookRotation(originDirection, Vector3.up);
        }
    }

    private void UpdateOriginPosition()
    {
        if (!isInMotion)
        {
            // Moves segments from the left top to the right until the top no longer qualifies,
            // then does the same in the other direction; PushAndAlign snaps each moved segment
            // into place.
            while (AbsorbSegment(_leftRail, _rightRail))
            {
            }
            while (AbsorbSegment(_rightRail, _leftRail))
            {
            }

            if (_baseModel != null)
            {
                // After the transfer, the base model is turned using the control's current
                // LeftWPIndex and RightWPIndex.
                Vector3 originDirection = (_wayPointsProxies[_control.LeftWPIndex].transform.position - _wayPointsProxies[_control.RightWPIndex].transform.position).normalized;
                _baseModel.rotation = Quaternion.LookRotation(originDirection, Vector3.up);
            }
        }
    }

    /// <summary>
    /// A top segment whose forward axis has a positive dot product with the direction from it to
    /// this object is popped and pushed onto railForFill. Returns whether one moved, and false for
    /// an empty stack.
    /// </summary>
    private bool AbsorbSegment(MovingRailStack railForDel, MovingRailStack railForFill)
    {
        bool absorded = false;
        if (railForDel.count != 0)
        {
            Transform segment = railForDel.Peek();
            Vector3 centerDirection = (transform.position - segment.position).normalized;
            float dot = Vector3.Dot(centerDirection, segment.forward);
            if (dot > 0f)
            {
                Transform popSegment = railForDel.Pop();
                railForFill.PushAndAlign(popSegment);
                absorded = true;
            }
        }
        return absorded;
    }

    /// <summary>
    /// Locks movement before starting both expansions and the halo; ExpandRail unlocks it when the
    /// second side finishes.
    /// </summary>
    private void ControlAvalaibleHandler()
    {
        _control.AllowMove(false);

        StartCoroutine(ExpandRail(StackChoice.LEFT));
        StartCoroutine(ExpandRail(StackChoice.RIGHT));
        StartCoroutine(ExpandRailHalo());
    }

    /// <summary>
    /// Spawns segments for slots startIndex down to 0, one per loop pass, and spawns nothing when
    /// startIndex is negative or not below the slot count. Each spawn is inserted at the bottom, so
    /// the finished stack holds slot 0 at the bottom and slot startIndex on top.
    /// </summary>
    private IEnumerator ExpandRail(StackChoice stackChoice)
    {
        _isInMoition[(int)stackChoice] = true;

        MovingRailStack stack;
        if (stackChoice == StackChoice.LEFT)
        {
            stack = _leftRail;
        }
        else
        {
            stack = _rightRail;
        }

        int startIndex = stack.startIndex;
        int expandedCount = 0;

        while (expandedCount <= startIndex && startIndex < stack.length)
        {
            int curIndex = startIndex - expandedCount;
            // The last slot has no next slot to grow from, so its segment appears in place at
            // once, facing the previous slot.
            if (curIndex == stack.length - 1)
            {
                Vector3 pos = stack[curIndex].pos;
                Vector3 direct = stack[curIndex - 1].pos - stack[curIndex].pos;
                Transform t = Instantiate(_pathSegmentGO, pos, Quaternion.LookRotation(direct, Vector3.up)) as Transform;
                t.name = "RailSegment_" + stackChoice.ToString().ToLower() + expandedCount + "_non-moving";

                if (!_rail) _rail = new GameObject("RailSeg").transform;
                t.transform.parent = _rail;

                expandedCount++;
                if (stackChoice == StackChoice.LEFT)
                {
                    _leftSideSeg = t;
                }
                else
                {
                    _rightSideSeg = t;
                }

                stack.InsertToStart(t);
                continue;
            }

            // Other segments start on the next slot outward and slide toward their own.
            Vector3 initPos = stack[curIndex + 1].pos;
            Vector3 dir = stack[curIndex].pos - initPos;

            float pathLength = dir.magnitude;
            dir = dir.normalized;

            Transform newSegObj = Instantiate(_pathSegmentGO, initPos, Quaternion.identity) as Transform;
            newSegObj.name = "RailSegment_" + stackChoice.ToString().ToLower() + "_" + expandedCount;

            if (!_rail) _rail = new GameObject("RailSeg").transform;
            newSegObj.transform.parent = _rail;

            expandedCount++;
            if (stackChoice == StackChoice.LEFT)
            {
                _leftSideSeg = newSegObj;
            }
            else
            {
                _rightSideSeg = newSegObj;
            }

            stack.InsertToStart(newSegObj);
            newSegObj.rotation = Quaternion.LookRotation(dir, Vector3.up);

            // Moves GROWING_SPEED * deltaTime per frame and snaps once the next step would reach
            // pathLength. For example, a 38-unit gap at 60 frames per second moves about 6.67
            // units a frame, so the sixth step snaps.
            while (true)
            {
                Vector3 newPos = newSegObj.position + dir * (GROWING_SPEED * Time.deltaTime);
                if ((newPos - initPos).magnitude < pathLength)
                {
                    newSegObj.position = newPos;
                }
                else
                {
                    newSegObj.position = stack[curIndex].pos;
                    break;
                }
                yield return null;
            }

            // Reapplies the stored pose so the segment matches its slot exactly.
            newSegObj.position = stack[curIndex].pos;
            newSegObj.rotation = stack[curIndex].rot;

            yield return null;
        }

        // Only the side that finishes last re-enables movement.
        _isInMoition[(int)stackChoice] = false;
        if (!isInMotion) _control.AllowMove(true);
    }

    /// <summary>
    /// The touch itself is ignored; each move event reruns the segment transfer.
    /// </summary>
    private void TouchMovedHandler(iPhoneTouch t)
    {
        UpdateOriginPosition();
    }
    #endregion

    #region RAIL VISUALS
    private void SwitchRailHalo(bool on)
    {
        _haloRenderNode.SetVisible(on);
    }

    /// <summary>
    /// Draws a spline through every waypoint position using the RailFurrow material from Resources;
    /// the created node is not stored here.
    /// </summary>
    private void CreateFurrow()
    {
        Vector3[] arr = new Vector3[_wayPointsProxies.Length];
        for (int i = 0; i < arr.Length; i++)
        {
            arr[i] = _wayPointsProxies[i].transform.position;
        }

        new SplineRenderNode(arr,
            (Resources.Load("Materials/RailFurrow") as Material),
            60.0f, 0f, -1f);
    }

    private Transform _leftSideSeg;
    private Transform _rightSideSeg;

    /// <summary>
    /// Each frame while either side expands, stretches the halo between the newest right and left
    /// segments. A side that has spawned nothing yet stays at this object's position, and the last
    /// shape set remains after the loop ends.
    /// </summary>
    private IEnumerator ExpandRailHalo()
    {
        Vector3 rightPos = transform.position;
        Vector3 leftPos = transform.position;

        while (isInMotion)
        {
            if (_leftSideSeg != null)
            {
                leftPos = _leftSideSeg.position;
            }

            if (_rightSideSeg != null)
            {
                rightPos = _rightSideSeg.position;
            }

            _haloRenderNode.SetShape(new Vector3[] { rightPos, leftPos });
            yield return null;
        }


    }
    #endregion    
}
