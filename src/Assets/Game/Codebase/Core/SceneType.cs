/// <summary>
/// Scene kinds with explicit values zero to three; NONE is zero.
/// </summary>
public enum SceneType 
{
	NONE = 0,
	OPENING = 1,
	MENU = 2,
	LEVEL = 3
}
