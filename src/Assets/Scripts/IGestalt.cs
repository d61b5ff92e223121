/// <summary>
/// Marker interface with no members.
/// </summary>
public interface IGestalt
{
}
