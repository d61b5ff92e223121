/// <summary>
/// Hardware tiers with explicit ascending values, so LOW &lt; MIDDLE &lt; HIGH compares
/// numerically.
/// </summary>
public enum HardwareLevel
{
	LOW = 0,
	MIDDLE = 1,
	HIGH = 2
}
