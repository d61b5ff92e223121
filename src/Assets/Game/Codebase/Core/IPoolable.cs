/// <summary>
/// Contract requiring a ResetForPool method that takes no arguments and returns nothing.
/// </summary>
public interface IPoolable
{
	void ResetForPool();
}
