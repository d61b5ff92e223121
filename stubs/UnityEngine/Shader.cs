// Stand-in for Unity's Shader (UnityEngine): a named shader; every name is found.
namespace UnityEngine
{
	public sealed class Shader : Object
	{
		public static Shader Find(string name)
		{
			return new Shader { name = name };
		}
	}
}
