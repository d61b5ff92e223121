/*
 * Base component for interactive level objects. Awake builds the optional halo, shield and render
 * proxies, wires control-proxy events by control capability and subscribes to level completion,
 * calling PreConstructObject before and PostConstructObject after. Start then calls
 * LateConstructObject. Activation has two phases: StartActivation glows the halo, and
 * ActivateHandler moves the state from DEFAULT or DISCOVERED to ACTIVATED and raises
 * ActivationCompleteEvent. BreakActivation undoes the start unless a forced activation was
 * requested. While the object animates, teleports or is under control it is taken out of the
 * batcher, and it is pushed back afterwards.
 */
using UnityEngine;
using System;

public abstract class LevelObject: CustomBehaviour, IControlable
{
    public string GUID;
    /// <summary>
    /// Only ANIMATION_PROXY makes SubscribeToHaloEvents route the halo's Activate/Deactivate events
    /// into ActivateHandler and DeactivateHandler.
    /// </summary>
    public ActivationType activationType = ActivationType.ANIMATION_PROXY;
    /// <summary>
    /// When false, _haloProxy stays null, so every halo call in this class is guarded by this flag.
    /// </summary>
    public bool useHalo = true;
    public HaloProxyParams haloProxyParams;
    protected HaloProxy _haloProxy;
    /// <summary>
    /// A shield is built or set up in Awake only when both this and isColorDependent are true.
    /// </summary>
    public bool needShield = true;
    public bool isColorDependent;
    public BeamColor dependColor;
    /// <summary>
    /// If assigned in the scene, Awake only resizes and recolours it; otherwise CreateShield
    /// instantiates a new one.
    /// </summary>
    public BeamShield colorShield;
    protected ControlProxy _controlProxy;
    /// <summary>
    /// Roots are spawned at first activation, and only for objects whose control capability is
    /// STATIC; rootPlaces must then be non-null.
    /// </summary>
    public bool needRoots = true;
    public Transform[] rootPlaces;
    protected RenderProxy _renderProxy;
    /// <summary>
    /// When true, a RenderProxy is added in Awake and every batcher call is guarded by this flag.
    /// </summary>
    public bool useBatching = true;
    /// <summary>
    /// When true, BreakActivation demotes an ACTIVATED object to DISCOVERED.
    /// </summary>
    public bool discoveredStateNeeded = true;
    protected LevelObjectState _objectState;
    

    /// <summary>
    /// Events
    /// </summary>
    public event Action ActivationStartEvent;
    public event Action ActivationCompleteEvent;
    public event Action DeactivationStartEvent;
    public event Action DeactivationCompleteEvent;

    /// <summary>
    /// Built-ins
    /// </summary>
    public abstract LevelObjectTypes objectType { get; }

    public HaloProxy haloProxy
    { get { return _haloProxy; } }

    /// <summary>
    /// Radius passed to the colour shield; subclasses override it to change the shield size.
    /// </summary>
    public virtual float shieldSize
    { get { return 100.0f; } }

    public ControlProxy controlProxy
    { get { return _controlProxy; } }

    public LevelObjectState objectState
	{ get { return _objectState; } }
						   
    /// <summary>
    /// Projects the world position onto the XZ plane, so world z becomes y: a position of (3, 5, 7)
    /// gives (3, 7).
    /// </summary>
    public Vector2 position2D
    { get { return new Vector2(transform.position.x, transform.position.z); } }

	/// <summary>
	/// LIFECYCLE
	/// </summary>   
    void Awake()
    {
        // Runs before any proxy is created, so overrides see null _haloProxy, _controlProxy and
        // _renderProxy.
        PreConstructObject();
        if (useHalo)
        {
            _haloProxy = gameObject.AddComponent<HaloProxy>();
            _haloProxy.Setup(haloProxyParams);
        }

        // The control proxy is optional; without it no control handlers are wired and the batching
        // checks treat the object as not under control.
        _controlProxy = gameObject.GetComponent<ControlProxy>();
        if (_controlProxy)
        {
            // Capabilities are compared for equality, so only the handler set that matches the
            // single controlCaps value is wired.
            if (_controlProxy.controlCaps == ControlType.TELEPORTATION)
            {
                _controlProxy.TeleportationBegan_Event += CommonTeleportBeganHandler;
                _controlProxy.TeleportationHappened_Event += CommonTeleportHappenedHandler;
                _controlProxy.TeleportationEnded_Event += CommonTeleportEndedHandler;
            }

            if (_controlProxy.controlCaps == ControlType.MOVING)
                _controlProxy.TouchMoved_Event += CommonMovedHandler;

            if (_controlProxy.controlCaps == ControlType.MOVING || _controlProxy.controlCaps == ControlType.ROTATION)
            {
                _controlProxy.ActivateControl_Event += ActivateControlHandler;
                _controlProxy.DeactivateControl_Event += DeactivateControlHandler;
            }
        }

        // GameManager.instance must already exist when this Awake runs.
        GameManager.instance.LevelComplete_Event += OnLevelCompleteCallback;


        if (isColorDependent && needShield)
        {
            if (colorShield == null) colorShield = CreateShield(dependColor, transform.position, shieldSize);
            else colorShield.SetShield(shieldSize, dependColor);
        }
        
        if (useBatching)
            _renderProxy = gameObject.AddComponent<RenderProxy>();            
        
        // Runs after all proxies exist; subclasses such as HoarderObject use _controlProxy here
        // without a null check.
        PostConstructObject();
    }


    void Start()
    {
        // Start runs after every object's Awake, so this hook can rely on other level objects
        // having finished constructing.
        LateConstructObject();
    }
    

    void OnDestroy() 
    {  
        ClearOnDestroy(); 
    }
            	

    //
    //  INITIALIZATORS
    //

    protected BeamShield CreateShield(BeamColor colour, Vector3 position, float size)
    {
        // The prefab is loaded from Resources on each call, and the instance is parented to this
        // object so that it moves with it.
        GameObject obj = Instantiate(Resources.Load("Prefabs/BeamShield"), position, Quaternion.identity) as GameObject;
        BeamShield shield = obj.GetComponent<BeamShield>();
        shield.SetShield(size, colour);
        shield.transform.parent = transform;
        // COLOR1 and COLOR2 each get their own collision layer; every other colour shares
        // BeamColliderN.
        switch (colour)
        {
            case BeamColor.COLOR1: 
                obj.layer = LayerMask.NameToLayer("BeamCollider1"); 
                break;
            case BeamColor.COLOR2: 
                obj.layer = LayerMask.NameToLayer("BeamCollider2"); 
                break;
            default: 
                obj.layer = LayerMask.NameToLayer("BeamColliderN");        
                break;
        }
        return shield;
    }

    private void CreateRoots()
    {
        // Runs once, from the DEFAULT branch of ActivateHandler, and only for objects with a
        // STATIC control proxy and needRoots set.
        if (_controlProxy && _controlProxy.controlCaps == ControlType.STATIC && needRoots)
        {
            for (int i = 0; i < rootPlaces.Length; i++)
            {
                // Each root is placed at its marker's position and faces along the marker's
                // forward axis.
                GameObject root = Instantiate(Resources.Load("Prefabs/Root"), rootPlaces[i].position, Quaternion.LookRotation(rootPlaces[i].forward)) as GameObject;
                root.GetComponent<RootController>().SetUp(useBatching);
                root.transform.parent = transform;
            }
        }
    }
    
    //
    //  HANDLERS
    //  
    protected void ActivationStartEventWrapper()
    {
        // The event is null when there are no subscribers, so each wrapper checks before invoking.
        if (ActivationStartEvent != null)
            ActivationStartEvent();
    }
    
    protected void ActivationCompleteEventWrapper()
    {
        if (ActivationCompleteEvent != null)
            ActivationCompleteEvent();
    }
    
    protected void DeactivationStartEventWrapper()
    {
        if (DeactivationStartEvent != null)
            DeactivationStartEvent();
    }

    protected void DeactivationCompleteEventWrapper()
    {
        if (DeactivationCompleteEvent != null)
            DeactivationCompleteEvent();
    }

    //
    // TEMPLATE METHODS
    //
    protected virtual void PreConstructObject()
    { }

    protected virtual void PostConstructObject()
    { }
    
    protected virtual void LateConstructObject()
    { } 	

    protected virtual void ClearOnDestroy()
    { }

    public virtual void OnActivate()
    { }

    public virtual void OnActivateFirst()
    { }

    public virtual void OnDeactivate()
    { }
 	
	/// <summary>
	/// A state equal to the current one is ignored; otherwise the handler runs first, so while it
	/// runs _objectState still holds the old state.
	/// </summary>
	protected void SetState(LevelObjectState state_)
    {
        if (state_ != _objectState)
        {
            StateChangeHandler(state_);

            _objectState = state_;
        }
    }

    protected virtual void StateChangeHandler(LevelObjectState state_)
    { }

	/// <summary>
	/// Sticky flag: once a forced StartActivation sets it, this class never clears it, so every
	/// later BreakActivation returns at once.
	/// </summary>
	private bool _forcedActivation;

    public void StartActivation(bool forced = false)
    {
        // A forced call followed by an unforced one keeps the flag true, because the value is only
        // written while it is false.
        if (!_forcedActivation) 
        {	
        	_forcedActivation = forced;
        }

        if (useHalo) _haloProxy.GlowUp();
        // The batcher is left only while the object is still DEFAULT, which is when the subclass
        // activation animation plays.
        if (useBatching && _objectState == LevelObjectState.DEFAULT) _renderProxy.RemoveFromBatcher();
        
        OnStartActivation();
    }

    public void BreakActivation()
    {
        if (_forcedActivation) return;
        if (useHalo) _haloProxy.GlowDown();
        if (useBatching && _objectState == LevelObjectState.DEFAULT) _renderProxy.RemoveFromBatcher();
        
        OnBreakActivation();
        // This writes _objectState directly instead of using SetState, so StateChangeHandler is
        // not called for the demotion.
        if (_objectState == LevelObjectState.ACTIVATED && discoveredStateNeeded) 
            _objectState = LevelObjectState.DISCOVERED;
    }

    protected virtual void OnStartActivation()
	{ }
    protected virtual void OnBreakActivation()
	{ }
 
    public void ActivateHandler()
    {
        // The completion event fires before the state changes, so listeners still see DEFAULT or
        // DISCOVERED.
        ActivationCompleteEventWrapper();

        switch (_objectState)
        {
            // One-time setup happens on first activation. An object already ACTIVATED falls
            // through the switch, but the steps after it still run.
            case LevelObjectState.DEFAULT:
                if (useHalo) _haloProxy.isActivated = true;

                SetState(LevelObjectState.ACTIVATED);	
                OnActivateFirst();
                SubscribeToHaloEvents();
                HighlightTeleports();
                CreateRoots();
                break;
            case LevelObjectState.DISCOVERED:
                SetState(LevelObjectState.ACTIVATED);
                break;
        }

        // This runs on every activation; HoarderObject subscribes Recast to the resulting event to
        // recast its output beam.
        LevelDummyHolder.instance.GenerateNewBeamEvent();

        OnActivate();
        // The object returns to the batcher only when no control is active, because
        // ActivateControlHandler keeps it out while it is being controlled.
        if (useBatching && ( _controlProxy == null || !_controlProxy.isControlActive))
            _renderProxy.PushToBatcher();
    }

    public void DeactivateHandler()
    {
        DeactivationCompleteEventWrapper();
        OnDeactivate();
        if (useBatching && (_controlProxy == null || (_controlProxy != null && !_controlProxy.isControlActive)))
            _renderProxy.PushToBatcher();
    }
    
    /// <summary>
    /// Subscribed on first activation and again after each teleport; unsubscribed when a teleport
    /// begins, so halo events cannot fire while the object is in transit.
    /// </summary>
    private void SubscribeToHaloEvents()
    {
        if (useHalo && activationType == ActivationType.ANIMATION_PROXY)
        {
            _haloProxy.Activate_Event += ActivateHandler;
            _haloProxy.Deactivate_Event += DeactivateHandler;
        }
    }
    
    private void UnSubscribeToHaloEvents()
    {
        if (useHalo && activationType == ActivationType.ANIMATION_PROXY)
        {
            _haloProxy.Activate_Event -= ActivateHandler;
            _haloProxy.Deactivate_Event -= DeactivateHandler;
        }
    }

    private void HighlightTeleports()
    {
        if (_controlProxy && (_controlProxy.controlCaps == ControlType.TELEPORTATION))
        {
            // Every teleport model's halo glows once the object is first activated.
            for (int i = 0; i < _controlProxy.telepotrModels.Length; i++)
            {
                _controlProxy.telepotrModels[i].halo.GlowUp();
            }
        }
    }
	
	public virtual void OnLevelCompleteCallback()
    {  }


    //
    // COMMON HANDLERS
    //
    public void CommonTeleportBeganHandler(int point)
    {
        // The object and all teleport models leave the batcher for the duration of the teleport;
        // CommonTeleportEndedHandler pushes them back.
        if (useBatching) _renderProxy.RemoveFromBatcher();

        UnSubscribeToHaloEvents();

        foreach (ControlProxy.TeleportContainer model in _controlProxy.telepotrModels)
            model.rend.RemoveFromBatcher();

        // point indexes telepotrModels and must be within its bounds; the "open" clip plays
        // forward at speed 1.3.
        _controlProxy.telepotrModels[point].anim.playClip("open", 1.3f, AnimPlayMode.FORWARD);
    }

    public void CommonTeleportHappenedHandler(int point)
    {
        // The halo is moved to the object's new position before its events are re-subscribed.
        if (useHalo) _haloProxy.UpdatePosition(this.transform.position);
        // This subscribes whenever useHalo and ANIMATION_PROXY hold, whether or not the object had
        // been subscribed before the teleport.
        SubscribeToHaloEvents();
        _controlProxy.telepotrModels[point].anim.playClip("open", 1.3f, AnimPlayMode.FORWARD);
    }

    public void CommonTeleportEndedHandler(int point)
    {
        if (useBatching) _renderProxy.PushToBatcher();
        foreach (ControlProxy.TeleportContainer model in _controlProxy.telepotrModels)
            model.rend.PushToBatcher();
    }

    public void CommonMovedHandler(iPhoneTouch t)
    {
        // While the object is being dragged, the halo follows its position and facing each touch
        // move.
        UpdateHalo();
    }

    private void UpdateHalo()
    {
        if (useHalo)
        {
            _haloProxy.UpdatePosition(this.transform.position);
            _haloProxy.UpdateDirection(transform.forward);
        }
    }

    //
    // Control Handlers
    //
    public void ActivateControlHandler(ControlType t)
    {
        // Being controlled keeps the object out of the batcher until control is deactivated.
        if (useBatching) _renderProxy.RemoveFromBatcher();
    }

    public void DeactivateControlHandler(ControlType t)
    {
        if (useBatching) _renderProxy.PushToBatcher();
    }
}
