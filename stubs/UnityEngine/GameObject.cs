// Stand-in for Unity's GameObject (UnityEngine): active state, tag, layer, components, messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// The constructor registers with Host and then attaches the Transform through Attach, which
	/// calls only Host.Changed, while AddComponent also calls Host.ComponentAdded. Lookups skip
	/// destroyed components. Searches in children go depth first and stop at inactive objects
	/// unless includeInactive is set. SendMessage reaches MonoBehaviours only while the object is
	/// active in the hierarchy.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset;
		internal bool keepOnLoad;
		internal bool activeSelfField = true;
		Transform _transform;

		public string tag = "Untagged";
		public int layer;

		public GameObject(string name)
		{
			base.name = name;
			isAsset = Host.BuildingAssets;
			Host.Register(this);
			_transform = (Transform)Attach(typeof(Transform));
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfField; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = _transform; !ReferenceEquals(t, null); t = t.parentInternal)
					if (!t.gameObject.activeSelfField) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfField == value) return;
			bool was = activeInHierarchy;
			activeSelfField = value;
			Host.ActiveChanged(this, was);
		}

		public Component AddComponent(Type type)
		{
			Component c = Attach(type);
			Host.ComponentAdded(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal Component Attach(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObjectInternal = this;
			components.Add(c);
			Host.Changed();
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (!c.destroyed && c is T t) return t;
			return default(T);
		}

		public T GetComponentInChildren<T>()
		{
			List<Component> all = Collect(typeof(T), false);
			return all.Count > 0 ? (T)(object)all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Collect(typeof(T), includeInactive).ConvertAll(c => (T)(object)c).ToArray(); }

		List<Component> Collect(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			if (includeInactive || activeInHierarchy) CollectDeep(_transform, type, includeInactive, found);
			return found;
		}
		static void CollectDeep(Transform t, Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !t.gameObject.activeSelfField) return;
			foreach (Component c in t.gameObject.components)
				if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
			foreach (Transform child in t.children.ToArray()) CollectDeep(child, type, includeInactive, found);
		}

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (Component c in components.ToArray())
					if (!c.destroyed && c is MonoBehaviour) received |= Host.Message(c, methodName, value, out _);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogEngineError("SendMessage " + methodName + " has no receiver!");
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
	}
}
