/*
 * Drives a door whose dependent waypoints are blocked from construction onward, so a waypoint
 * mover treats them as stops and turns back. Activate plays the "open" clip forward or reversed
 * with a sound, then a coroutine raises a new beam event every frame while the clip plays and once
 * more after it, so beams are traced again around the moving door.
 */
using System.Collections;


public class DoorObject: ButtonTarget
{  
    public WaypointProxy[] dependWaypoints;
    public AnimationProxy animModel;

    public override LevelObjectTypes objectType
    {
        get { return LevelObjectTypes.DOOR; }
    }


    protected override void PostConstructObject()
    {
        _haloProxy.Activate_Event += ActivationCompleteEventWrapper;
        _haloProxy.Deactivate_Event += DeactivationCompleteEventWrapper;

        blockWaypoints();
    }


    #region Action

    public override void Activate(bool state)
    {
        // The renderer leaves the batcher before animating, since a batched mesh would not show
        // the moving door.
        if (useBatching)
        {
            _renderProxy.RemoveFromBatcher();
        }

        if (state)
        {
            animModel.playClip("open");
            SoundManager.PlaySound(this, "DoorOpen", false);
        }
        else
        {
            // Closing dims the halo first.
            _haloProxy.GlowDown();
            animModel.playClip("open", AnimPlayMode.REVERSE);
            SoundManager.PlaySound(this, "DoorClose", false);
        }

        StartCoroutine(WhileOpening());
    }


    public override void GlowUp()
    {
        _haloProxy.GlowUp();
    }


    public void AfterAnimation()
    {
        // The halo stays lit after the animation only for an unfixable door.
        if (_isUnfixable == false)
        {
            _haloProxy.GlowDown();
        }
    }

    private IEnumerator WhileOpening()      // wait for animation and then send event..
    {
        while (animModel.isPlaying == true)
        {
            LevelDummyHolder.instance.GenerateNewBeamEvent();
            yield return null;
        }

        // This extra event after the loop traces beams against the door's final pose.
        LevelDummyHolder.instance.GenerateNewBeamEvent();
    }
    

    public void blockWaypoints()
    {
        foreach (var wp in dependWaypoints)
        {
            wp.Block();
        }
    }
    public void unblockWaypoints()
    {
        foreach (var wp in dependWaypoints)
        {
            wp.Unblock();
        }
    }
    #endregion
}
