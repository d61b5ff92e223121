// Stand-in for Unity's TextMesh (UnityEngine): text whose renderer's bounds grow with its lines and their length.
namespace UnityEngine
{
	public class TextMesh : Component
	{
		public string text { get; set; }

		// each character a unit square, placed from the upper left (Unity's default anchor) in local x and -y
		internal void LocalBox(out Vector3 min, out Vector3 max)
		{
			string[] lines = string.IsNullOrEmpty(text) ? new string[0] : text.Split('\n');
			int longest = 0;
			foreach (string line in lines)
				longest = Mathf.Max(longest, line.Length);
			min = new Vector3(0f, -lines.Length, 0f);
			max = new Vector3(longest, 0f, 0f);
		}
	}
}
