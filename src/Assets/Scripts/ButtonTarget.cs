using UnityEngine;


public abstract class ButtonTarget: LevelObject
{
    public Transform lineEndPoint;      // where the button's line ends for unfixable targets
    public float speed = 50f;           // moving or rotating speed

    protected bool _isUnfixable;        // follows the button instead of staying activated


    public void SetType(ActionType type)
    {
        _isUnfixable = type == ActionType.UNFIXABLE;
    }

    public abstract void Activate(bool state);

    public virtual void GlowUp()
    {
        if (useHalo) _haloProxy.GlowUp();
    }
}
