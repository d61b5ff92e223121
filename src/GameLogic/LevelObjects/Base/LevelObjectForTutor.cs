/*
 * Object that echoes the activation phases of its targets. PostConstructObject subscribes to each
 * target's four events and forwards them to this object's own StartActivation (unforced),
 * ActivateHandler, BreakActivation and DeactivateHandler.
 */
using UnityEngine;

public class LevelObjectForTutor : LevelObject 
{
    public LevelObject [] targets;

    //
    // LIFECYCLE
    //
    protected override void PostConstructObject()
    {
        // targets must be assigned in the scene; each element's events are hooked during Awake.
        foreach (LevelObject targ in targets)
        {
            targ.ActivationStartEvent += ActStart;
            targ.ActivationCompleteEvent += ActCompl;
            targ.DeactivationStartEvent += DeactStart;
            targ.DeactivationCompleteEvent += DeactCompl;
        }
    }

    public override LevelObjectTypes objectType
    { get { return LevelObjectTypes.UNKNOWN; } }

    //
    // HANDLERS
    //
    private void ActStart()
    {
        StartActivation(false);
    }

    private void ActCompl()
    {
        ActivateHandler();
    }

    private void DeactStart()
    {
        BreakActivation();
    }

    private void DeactCompl()
    {
        DeactivateHandler();
    }
}
