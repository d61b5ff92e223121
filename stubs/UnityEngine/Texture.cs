// Stand-in for Unity's Texture (UnityEngine): an image asset known by name; no pixels.
namespace UnityEngine
{
	public class Texture : Object
	{
	}
}
