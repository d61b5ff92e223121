// Stand-in for Unity's Application and AsyncOperation (UnityEngine): levels, reachability, URLs and paths, answered by the host.
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; }
		public static NetworkReachability internetReachability { get { return Host.Reachability; } }
		public static string dataPath { get { return Path.GetDirectoryName(Path.GetFullPath(Host.ResourcesFolder).TrimEnd('/', '\\')); } }
		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(Host.PersistentDataPath);
				return Host.PersistentDataPath;
			}
		}

		public static void LoadLevel(string name) { Host.RequestLoad(name); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Host.RequestLoadAdditive(name); }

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
		public bool isDone { get; private set; }
		public float progress { get; private set; }

		internal void Finish()
		{
			isDone = true;
			progress = 1f;
		}
	}
}
