// Stand-in for Unity's Input, Touch, TouchPhase and KeyCode (UnityEngine): input of the current frame, fed by the host.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended }

	public enum KeyCode { Escape }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public TouchPhase phase;
		public int tapCount;
	}

	public static class Input
	{
		static Touch[] _touches = new Touch[0];
		static readonly List<KeyCode> _keysDown = new List<KeyCode>();

		/// <summary>
		/// Setting this has no effect here: touches and touchCount always report every touch the
		/// host sets, while Unity reports only one touch when it is false.
		/// </summary>
		public static bool multiTouchEnabled { get; set; } = true;
		public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
		public static int touchCount { get { return _touches.Length; } }
		public static bool GetKeyDown(KeyCode key) { return _keysDown.Contains(key); }

		internal static void Set(Touch[] touches, List<KeyCode> keys)
		{
			_touches = touches;
			_keysDown.Clear();
			_keysDown.AddRange(keys);
		}
	}
}
