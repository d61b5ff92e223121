/// <summary>
/// Contract for objects that expose a ControlProxy and their LevelObjectTypes kind.
/// </summary>
public interface IControlable
{
	ControlProxy controlProxy { get; }
	
	LevelObjectTypes objectType { get; }
}
