// Stand-in for Unity's Component and Behaviour (UnityEngine): parts attached to a GameObject, with the Unity 4 shortcuts.
namespace UnityEngine
{
	/// <summary>
	/// Component reaches its GameObject through gameObjectInternal, which is set when it is
	/// attached, and forwards lookups to it; Behaviour tells Host only about real changes of
	/// enabled.
	/// </summary>
	public class Component : Object
	{
		internal GameObject gameObjectInternal;
		internal bool awoken;
		internal bool started;
		internal bool enabledCalled;

		public GameObject gameObject { get { return gameObjectInternal; } }
		public Transform transform { get { return gameObjectInternal?.transform; } }
		public string tag { get { return gameObjectInternal.tag; } set { gameObjectInternal.tag = value; } }

		public T GetComponent<T>() { return gameObjectInternal.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObjectInternal.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObjectInternal.GetComponentsInChildren<T>(includeInactive); }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		internal virtual void EngineTick() { }
	}

	public class Behaviour : Component
	{
		internal bool enabledField = true;

		public bool enabled
		{
			get { return enabledField; }
			set
			{
				if (enabledField == value) return;
				enabledField = value;
				Host.EnabledChanged(this);
			}
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
