// Stand-in for Unity's Material (UnityEngine): named colour, float, texture and texture offset properties as data.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Colours, floats, textures and offsets are only stored under their property names so they can
	/// be copied or read back; nothing here passes them to a shader or draws with them.
	/// </summary>
	public class Material : Object
	{
		private Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		private Dictionary<string, float> _floats = new Dictionary<string, float>();
		private Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		private Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();

		public Material(Shader shader)
		{
			name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			name = source.name;
			_colors = new Dictionary<string, Color>(source._colors);
			_floats = new Dictionary<string, float>(source._floats);
			_textures = new Dictionary<string, Texture>(source._textures);
			_offsets = new Dictionary<string, Vector2>(source._offsets);
		}

		public void SetColor(string propertyName, Color color) { _colors[propertyName] = color; }
		public void SetFloat(string propertyName, float value) { _floats[propertyName] = value; }
		public void SetTexture(string propertyName, Texture texture) { _textures[propertyName] = texture; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { _offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 o; _offsets.TryGetValue(propertyName, out o); return o; }
	}
}
