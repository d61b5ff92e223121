/// <summary>
/// Two beam intensity levels: NORMAL, which is the zero default, and FAT.
/// </summary>
public enum BeamIntensity
{
	NORMAL,
	FAT
}
