/*
 * Uses the object's capsule collider as a beam shield: SetShield sizes it and, when given a
 * colour, moves the object onto that colour's beam-collider layer; ActivateShield turns the
 * collider on or off.
 */
using UnityEngine;

public class BeamShield : CustomBehaviour
{
    private const float SHIELD_HEIGHT = 200.0f;

    private CapsuleCollider _collider;

    private CapsuleCollider shieldCollider
    {
        get
        {
            // Looked up once, or added if the object has none, so every method works on the same
            // capsule.
            if (_collider == null)
            {
                _collider = GetComponent<CapsuleCollider>();
                if (_collider == null) _collider = gameObject.AddComponent<CapsuleCollider>();
            }
            return _collider;
        }
    }

    // size is the shield's diameter around the object
    public void SetShield(float size)
    {
        // Size 300 gives radius 150 and height 300; size 50 gives radius 25 and the 200 minimum
        // height.
        shieldCollider.radius = size * 0.5f;
        shieldCollider.height = Mathf.Max(SHIELD_HEIGHT, size);
    }

    public void SetShield(float size, BeamColor colour)
    {
        SetShield(size);
        switch (colour)
        {
            case BeamColor.COLOR1:
                gameObject.layer = LayerMask.NameToLayer("BeamCollider1");
                break;
            case BeamColor.COLOR2:
                gameObject.layer = LayerMask.NameToLayer("BeamCollider2");
                break;
            default:
                gameObject.layer = LayerMask.NameToLayer("BeamColliderN");
                break;
        }
    }

    public void ActivateShield(bool on)
    {
        shieldCollider.enabled = on;
    }
}
