using System;
using UnityEngine;

public class ComplexTargetObject: ButtonTarget, IGestalt
{
    public enum MovingType
    {
        ROTATE,
        MOVE,
    }

    private enum MovingState
    {
        IDLE,
        MOVE,
        FLANK
    };

    private readonly float MIN_HALO_SIZE;        // minimal size of halo
    private readonly float FREEZE_TIME = 1f;        // time of waiting on waypoint
    private readonly float MAX_HALO_SIZE = 200f;    // maximum size of halo

    public MovingType movingType;       // rotating or moving
    private MovingState _movingSate;    // current state
    private Transform[] _children;      // render nodes
    private RenderProxy[] _renders;
    private HaloProxy[] _haloProxies;
    private RectangularRenderNode[] _artifHalos;
    private float _curTime;

    public WaypointProxy[] waypoints;   // possible waypoints

    public int RightWPIndex;       // current right waypoint
    public int LeftWPIndex;        // current left waypoint

    private WaypointProxy _rightWP;
    private WaypointProxy _leftWP;


    private Vector3 _axis;      // movement axis between waypoints

    private float _maxX;        // movement box borders
    private float _maxZ;
    private float _minX;
    private float _minZ;

    private bool _isMovingForward;    // period # between waypoint 


    public override LevelObjectTypes objectType
    {
        get { return LevelObjectTypes.COMPLEX_TARGET; }
    }


    protected override void PreConstructObject()
    {
        this.renderer.enabled = false;
    }


    protected override void LateConstructObject()
    {
        // getting render node
        _children = transform.GetTopChildren();
        _renders = GetComponentsInChildren<RenderProxy>();
        _haloProxies = GetComponentsInChildren<HaloProxy>();
        _artifHalos = new RectangularRenderNode[_children.Length];

        for (int i = 0; i < _artifHalos.Length; i++)
        {
            _artifHalos[i] = new RectangularRenderNode(_children[i].position);
            _artifHalos[i].SetSize(MIN_HALO_SIZE);
            _artifHalos[i].SetDirection(_children[i].forward);
        }

        // initial constructions
        if (movingType == MovingType.MOVE)
        {
            _leftWP = waypoints[LeftWPIndex];
            _rightWP = waypoints[RightWPIndex];
            
            CalculatePath(LeftWPIndex, RightWPIndex);

            _axis = _rightWP.transform.position - _leftWP.transform.position;
            
            ClampPositionByWP(transform.position);
            ClampPositionByAxis();
        }
    }


    #region Action
    
    public override void Activate(bool state)
    {
        if (state)
        {
            _movingSate = MovingState.MOVE;

            for (int i = 0; i < _renders.Length; i++)
            {
                _renders[i].RemoveFromBatcher();
            }

            for (int i = 0; i < _artifHalos.Length; i++)
            {
                _artifHalos[i].SetSize(MAX_HALO_SIZE);
            }
        }
        else
        {
            _movingSate = MovingState.IDLE;
        
            for (int i = 0; i < _renders.Length; i++)
            {
                _renders[i].PushToBatcher();
            }
            
            for (int i = 0; i < _artifHalos.Length; i++)
            {
                _artifHalos[i].SetSize(MIN_HALO_SIZE);
            }
        }
    }


    private void Update()
    {
        switch (_movingSate)
        {
            case MovingState.MOVE:
                Move();
                break;

            case MovingState.FLANK:
                Freeze();
                break;
        }
    }

    private void Freeze()       // on waypoint time
    {
        if (_curTime >= FREEZE_TIME)
        {
            _movingSate = MovingState.MOVE;

            _curTime = 0;
        }
        else
        {
            _curTime += Time.deltaTime;
        }
    }
    


    private void Move()     // movement algorithm
    {
        if (movingType == MovingType.ROTATE)        //rotation
        {
            transform.Rotate(Vector3.up, speed*Time.deltaTime);
        }
        else        // we are moving over axis from waypoints
        {
            int axisMultiplyer = _isMovingForward ? 1 : -1;

            Vector3 prev = transform.position;
            Vector3 move = (_rightWP.transform.position - _leftWP.transform.position).normalized*speed*axisMultiplyer*
                           Time.deltaTime;  //our move
            ClampPositionByWP(prev + move);     //clamping position

            if (_isMovingForward)       //if we are in phase of moving forward..
            {
                if (move.magnitude > Vector3.Distance(prev, _rightWP.transform.position))   //..and if we have move too far
                {
                    if (!_rightWP.isBlocked && RightWPIndex < (waypoints.Length - 1))
                    {
                        CalculatePath(++LeftWPIndex, ++RightWPIndex);   //next period
                        _axis = (_rightWP.transform.position - _leftWP.transform.position);      //next axis
                    }
                    else    //if wp is blocked or array is out of bounds
                    {
                        _isMovingForward = !_isMovingForward;   //change moving direction
                       _movingSate = MovingState.FLANK;        //waiting
                    }
                }
            }
            else    //moving back
            {
                if (move.magnitude > Vector3.Distance(_leftWP.transform.position, prev))   //..and if we have move too far
                {
                    if (!_leftWP.isBlocked && LeftWPIndex > 0)
                    {
                        CalculatePath(--LeftWPIndex, --RightWPIndex);   //next period
                        _axis = (_rightWP.transform.position - _leftWP.transform.position);      //next axis
                    }
                    else    //if wp is blocked or array is out of bounds
                    {
                        _isMovingForward = !_isMovingForward;   //change moving direction
                        _movingSate = MovingState.FLANK;        //waiting
                    }
                }
            }
        }

        for (int i = 0; i < _artifHalos.Length; i++)
        {
            _artifHalos[i].SetPosition(_children[i].position);
        }

        for (int i = 0; i < _haloProxies.Length; i++)
        {
            _haloProxies[i].UpdatePosition();
        }

        LevelDummyHolder.instance.GenerateNewBeamEvent();
    }


    private void ClampPositionByWP(Vector3 v)    //clamps position by waypoints
    {
        v.x = (v.x) > _maxX ? _maxX : v.x;
        v.x = (v.x) < _minX ? _minX : v.x;

        v.z = (v.z) > _maxZ ? _maxZ : v.z;
        v.z = (v.z) < _minZ ? _minZ : v.z;

        transform.position = v;
    }

    private void ClampPositionByAxis()    //clamps position by axis. our point is always on axis..
    {
        Vector3 v = transform.position - _leftWP.transform.position;

        Vector3 projOntoAxis = Vector3.Project(v, _axis );

        Vector3 corr = projOntoAxis - v;

        transform.position += corr;
    }


    private void CalculatePath(int leftWP, int rightWP)     // after each waypoint..
    {
        // setting up new corners of box
        this._leftWP = waypoints[leftWP];
        this._rightWP = waypoints[rightWP];

        _maxX = Mathf.Max(_leftWP.transform.position.x, _rightWP.transform.position.x);
        _minX = Mathf.Min(_leftWP.transform.position.x, _rightWP.transform.position.x);

        _maxZ = Mathf.Max(_leftWP.transform.position.z, _rightWP.transform.position.z);
        _minZ = Mathf.Min(_leftWP.transform.position.z, _rightWP.transform.position.z);
    }


    #endregion
}
