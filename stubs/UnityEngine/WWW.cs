// Stand-in for Unity's WWW (UnityEngine): only URL escaping; there is no network here.
namespace UnityEngine
{
	public sealed class WWW
	{
		public static string EscapeURL(string s) { return System.Uri.EscapeDataString(s).Replace("%20", "+"); }
	}
}
