// Stand-in for Unity's Component and Behaviour (UnityEngine): parts attached to a GameObject, with the Unity 4 shortcuts.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObjectInternal;
		internal bool awoken;
		internal bool started;
		internal bool enabledCalled;

		public GameObject gameObject { get { return gameObjectInternal; } }
		public Transform transform { get { return gameObjectInternal?.transform; } }
		public string tag { get { return gameObjectInternal.tag; } set { gameObjectInternal.tag = value; } }

		public Component GetComponent(Type type) { return gameObjectInternal.GetComponent(type); }
		public T GetComponent<T>() { return gameObjectInternal.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObjectInternal.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObjectInternal.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { gameObjectInternal.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObjectInternal.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { gameObjectInternal.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObjectInternal.SendMessage(methodName, value, options); }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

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
