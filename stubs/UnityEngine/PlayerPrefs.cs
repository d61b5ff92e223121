// Stand-in for Unity's PlayerPrefs (UnityEngine): key/value preferences kept in a file under the host's persistent data path.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Values are held in a tab-separated UTF-8 text file with one typed line per key, read whole
	/// on first use and rewritten whole by Save; Unity keeps them in a platform store such as the
	/// registry or a plist.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> _values;
		static bool _dirty;

		static string FilePath
		{
			get
			{
				Directory.CreateDirectory(Host.PersistentDataPath);
				return Path.Combine(Host.PersistentDataPath, "PlayerPrefs.txt");
			}
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (_values != null) return _values;
				_values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
					{
						string[] parts = line.Split('\t');
						if (parts.Length != 3) continue;
						string key = Unescape(parts[1]), value = Unescape(parts[2]);
						if (parts[0] == "i") _values[key] = int.Parse(value, CultureInfo.InvariantCulture);
						else if (parts[0] == "f") _values[key] = float.Parse(value, CultureInfo.InvariantCulture);
						else _values[key] = value;
					}
				return _values;
			}
		}

		/// <summary>
		/// Callers must pass the default here; Unity's GetInt and GetFloat also have overloads that
		/// fall back to zero.
		/// </summary>
		public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { object v; return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static void DeleteKey(string key) { _dirty |= Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); _dirty = true; }

		static void Set(string key, object value)
		{
			Values[key] = value;
			_dirty = true;
		}

		public static void Save()
		{
			if (!_dirty || _values == null) return;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in _values)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string value = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
			_dirty = false;
		}

		internal static void Reset(bool clearSaves)
		{
			if (clearSaves) { if (File.Exists(FilePath)) File.Delete(FilePath); }
			else Save();
			_values = null;
			_dirty = false;
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
