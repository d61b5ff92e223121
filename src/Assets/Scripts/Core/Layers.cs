using UnityEngine;

public static class Layers {
    public static int GUI_MASK { get { return Mask("GUI"); } }
    public static int TOUCH_COLLIDER_MASK { get { return Mask("TouchCollider"); } }

    // a beam is stopped by level objects, the ice and dark beams and the shields of other colours
    public static int BEAM_NORMAL_MASK { get { return Mask("Default", "ActiveBeam", "BeamCollider1", "BeamCollider2"); } }
    public static int BEAM_COLOR1_MASK { get { return Mask("Default", "ActiveBeam", "BeamCollider2", "BeamColliderN"); } }
    public static int BEAM_COLOR2_MASK { get { return Mask("Default", "ActiveBeam", "BeamCollider1", "BeamColliderN"); } }
    // ice and dark beams go through each other
    public static int BEAM_ACTIVE_MASK { get { return Mask("Default", "BeamCollider1", "BeamCollider2"); } }

    public static int GetFuckingPrismMask(int mask) {
        return mask | Mask("FuckingPrismCollider");
    }

    private static int Mask(params string[] layerNames) {
        int mask = 0;
        foreach (string name in layerNames)
            mask |= 1 << LayerMask.NameToLayer(name);
        return mask;
    }
}
