/*
 * Makes a beam-receiving construction that, once activated, passes activation down to the level
 * objects under its control proxy's rotate target and keeps a rectangular halo node following each
 * tagged child. PostConstructObject wires the halo and control proxy events and the global
 * touch-moved event. LateConstructObject then gathers children, renders, halo proxies and nested
 * level objects, and builds one halo node per tagged child at MIN_HALO_SIZE, which has no
 * initializer and so stays at zero. Selection enlarges the halos and takes renders out of the
 * batcher, and deselection reverses this.
 */
using System.Linq;

public class ConstructionObject: BeamReciever, IGestalt
{
    private readonly float MIN_HALO_SIZE;
    private readonly float MAX_HALO_SIZE = 200f;

    public AnimationProxy anim;
    public UnityEngine.GameObject[] models;

    private UnityEngine.Transform[] _children;      
    private RenderProxy[] _renders;
    private HaloProxy[] _haloProxies;
    private LevelObject[] _levelObjects;

    private RectangularRenderNode[] _artifHalos;



    public override LevelObjectTypes objectType
    {
        get { return LevelObjectTypes.CONSTRUCTION; }
    }



    protected override void PostConstructObject()
    {
        _haloProxy.Activate_Event += ActivateHandler;
        _haloProxy.Deactivate_Event += DeactivateHandler;
        _controlProxy.ActivateControl_Event += SelectHandler;
        _controlProxy.DeactivateControl_Event += DeselectHandler;

        InputManager.instance.TouchMoved_Event += HalosUpdate;
    }


    protected override void LateConstructObject()
    {
        // Only top-level children tagged "LevelObject" are kept, and _artifHalos[i] always tracks
        // _children[i], so both arrays must stay the same length and order.
        _children = transform.GetTopChildren().Where(obj => obj.tag == "LevelObject").ToArray();
        _renders = _controlProxy.rotateTarget.GetComponentsInChildren<RenderProxy>();
        _haloProxies = _controlProxy.rotateTarget.GetComponentsInChildren<HaloProxy>();
        _levelObjects = _controlProxy.rotateTarget.GetComponentsInChildren<LevelObject>();

        _artifHalos = new RectangularRenderNode[_children.Length];

        for (int i = 0; i < _artifHalos.Length; i++)
        {
            _artifHalos[i] = new RectangularRenderNode(_children[i].position);
            _artifHalos[i].SetSize(MIN_HALO_SIZE);
            _artifHalos[i].SetDirection(_children[i].forward);
        }
    }




    #region Action

    public override void OnActivateFirst()
    {
        // Starts the rotate target's control before the nested objects are activated.
        _controlProxy.activateByParent();       // starting rotation


        for (int i = 0; i < _levelObjects.Length; i++)
        {
            // Every BeamRecieverHolder under a nested object is pointed at that object; the `as`
            // cast gives null when the object is not a BeamReciever.
            var recievers = _levelObjects[i].GetComponentsInChildren<BeamRecieverHolder>();

            foreach (var holder in recievers)
            {
                holder.reciever = _levelObjects[i] as BeamReciever;
            }

            _levelObjects[i].StartActivation(true);
        }


        // The key is "Ach" plus the enum name, e.g. "AchCONSTRUCTION".
        AchManager.instance.UpdateAchievement("Ach" + this.objectType);
    }

    protected override void OnStartActivation()
    {
        AnimPlay();
        PlaySound();
    }


    protected override void OnBreakActivation()
    {
        AnimReversePlay();
        StopSound();
    }

    private void HalosUpdate(iPhoneTouch touch)
    {
        // Runs on every touch move, but halos move only while this construction's control is
        // active, i.e. while it is being turned.
        if (_controlProxy.isControlActive)
        {
            for (int i = 0; i < _artifHalos.Length; i++)
            {
                _artifHalos[i].SetPosition(_children[i].position);
            }

            for (int i = 0; i < _haloProxies.Length; i++)
            {
                _haloProxies[i].UpdatePosition();
            }
        }
    }
    


    /// <summary>
    /// The control type argument is ignored; only selection itself matters.
    /// </summary>
    private void SelectHandler(ControlType pohuy)       //scale up halos
    {
        for (int i = 0; i < _renders.Length; i++)
        {
            _renders[i].RemoveFromBatcher();
        }

        for (int i = 0; i < _artifHalos.Length; i++)
        {
            _artifHalos[i].SetSize(MAX_HALO_SIZE);
        }
    }
    
    private void DeselectHandler(ControlType pohuy)       //scale down halos
    {
        for (int i = 0; i < _renders.Length; i++)
        {
            _renders[i].PushToBatcher();
        }

        for (int i = 0; i < _artifHalos.Length; i++)
        {
            _artifHalos[i].SetSize(MIN_HALO_SIZE);
        }
    }



    void AnimPlay()
    {
        // The animation and the sounds below are both gated on the ACTIVATED state, so an inactive
        // construction stays silent and still.
        if (_objectState == LevelObjectState.ACTIVATED)
        {
            anim.playClip("activation");
        }
    }

    void AnimReversePlay()
    {
        if (_objectState == LevelObjectState.ACTIVATED)
        {
            anim.playClip("activation", AnimPlayMode.REVERSE);
        }
    }



    private void PlaySound()
    {
        if (_objectState == LevelObjectState.ACTIVATED)
        {
            SoundManager.PlaySound(this, "ObjLightUp", false);
            SoundManager.PlaySound(this, "ConstrOpen", false);
        }
    }


    private void StopSound()
    {
        if (_objectState == LevelObjectState.ACTIVATED)
        {
            SoundManager.StopSound(this, "ObjLightUp");
            SoundManager.StopSound(this, "ConstrOpen");
        }

    }
    #endregion
}
