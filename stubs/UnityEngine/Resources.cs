// Stand-in for Unity's Resources and TextAsset (UnityEngine): assets registered by the host, text files under its resources folder.
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path)
		{
			Object asset;
			if (Host.resources.TryGetValue(path, out asset)) return asset;
			string dir = Path.GetDirectoryName(Path.Combine(Host.ResourcesFolder, path));
			if (!Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
			{
				if (Path.GetFileNameWithoutExtension(file) != Path.GetFileName(path)) continue;
				// Any file with this name loads as a TextAsset whatever its extension; Unity loads
				// each asset as its imported type.
				asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
				Host.resources[path] = asset;
				return asset;
			}
			return null;
		}

		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
	}

	public class TextAsset : Object
	{
		readonly byte[] _bytes;

		internal TextAsset(byte[] bytes) { _bytes = bytes; }

		public byte[] bytes { get { return (byte[])_bytes.Clone(); } }
	}
}
