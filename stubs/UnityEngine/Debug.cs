// Stand-in for Unity's Debug (UnityEngine): log messages to the console.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		// errors the engine itself detects are also recorded for the host
		internal static void LogEngineError(object message) { Host.Errors.Add(message.ToString()); LogError(message); }
	}
}
