// Stand-in for Unity's Application and AsyncOperation (UnityEngine): levels, reachability, URLs and paths, answered by the host.
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		internal static int loadedLevel;
		public static NetworkReachability internetReachability { get { return Host.Reachability; } }
		public static string dataPath { get { return Path.GetDirectoryName(Path.GetFullPath(Host.ResourcesFolder).TrimEnd('/', '\\')); } }

		public static void LoadLevel(string name) { Host.RequestLoad(name); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Host.RequestLoadAdditive(name); }

		/// <summary>
		/// Records and logs the URL without opening anything, unlike Unity, which hands it to the
		/// system.
		/// </summary>
		public static void OpenURL(string url)
		{
			Host.OpenedUrls.Add(url);
			Debug.Log("OpenURL: " + url);
		}

		public static void Quit()
		{
			Host.QuitRequested = true;
			PlayerPrefs.Save();
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		public float progress { get; internal set; }
	}
}
