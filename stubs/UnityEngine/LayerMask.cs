// Stand-in for Unity's LayerMask (UnityEngine): layer names to indices; unknown names get the next free user layer.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class LayerMask
	{
		static readonly string[] _builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water" };
		static readonly List<string> _user = new List<string>();

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			int i = System.Array.IndexOf(_builtIn, layerName);
			if (i >= 0) return i;
			i = _user.IndexOf(layerName);
			if (i < 0)
			{
				if (_user.Count == 24) return -1;
				_user.Add(layerName);
				i = _user.Count - 1;
			}
			return 8 + i;
		}
	}
}
