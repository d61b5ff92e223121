/// <summary>
/// A beam receiver that reports its level object type as PORTAL.
/// </summary>
public class PortalObject : BeamReciever {
    public override LevelObjectTypes objectType {
        get {
            return LevelObjectTypes.PORTAL;
        }
    }
}
