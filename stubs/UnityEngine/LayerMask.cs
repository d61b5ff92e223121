// Stand-in for Unity's LayerMask (UnityEngine): layer names to indices; unknown names get the next free user layer.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] _builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water" };
		static readonly List<string> _user = new List<string>();

		int _mask;

		public int value { get { return _mask; } set { _mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask._mask; }
		public static implicit operator LayerMask(int mask) { return new LayerMask { _mask = mask }; }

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

		public static string LayerToName(int layer)
		{
			if (layer >= 0 && layer < _builtIn.Length) return _builtIn[layer] ?? "";
			return layer >= 8 && layer - 8 < _user.Count ? _user[layer - 8] : "";
		}
	}
}
