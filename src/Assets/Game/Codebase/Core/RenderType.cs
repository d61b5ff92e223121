/// <summary>
/// Kinds of render node; the beam node passes BEAM to its base, and the halo nodes pass HALO.
/// </summary>
public enum RenderType
{
	BEAM,
	HALO,
	OTHER
}
