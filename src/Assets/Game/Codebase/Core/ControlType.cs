/// <summary>
/// Control modes an object can have; ROTATION is the zero default.
/// </summary>
public enum ControlType
{
	ROTATION,
	MOVING,
	TELEPORTATION,
	STATIC
}
