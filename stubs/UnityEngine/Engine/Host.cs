// Stand-in for the Unity player itself (UnityEngine): the host side that runs frames, scenes, resources, input and the lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public static readonly List<string> Errors = new List<string>();
		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool QuitRequested;
		public static NetworkReachability Reachability;
		public static string ResourcesFolder;
		/// <summary>
		/// Saved data goes under the system temp folder here, unlike Unity, whose
		/// persistentDataPath is a per-application folder chosen by the platform.
		/// </summary>
		public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");

		internal static event Action OnReset;
		internal static bool BuildingAssets;

		static readonly List<GameObject> _objects = new List<GameObject>();
		static readonly List<Component> _pendingAwake = new List<Component>();
		static readonly List<Object> _destroyQueue = new List<Object>();
		static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
		static readonly List<string> _sceneOrder = new List<string>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static readonly List<KeyValuePair<string, AsyncOperation>> _additiveLoads = new List<KeyValuePair<string, AsyncOperation>>();
		static readonly Dictionary<(Type, string), MethodInfo[]> _methods = new Dictionary<(Type, string), MethodInfo[]>();
		static Touch[] _nextTouches = new Touch[0];
		static readonly List<KeyCode> _nextKeys = new List<KeyCode>();
		static string _pendingLevel;
		static int _suspend;
		static bool _inFrame;
		static bool _loading;
		static float _fixedTime;

		static Host() { Defaults(); }

		static void Defaults()
		{
			// Reachability starts as NotReachable and changes only when set, unlike Unity, which
			// reports the device's actual network state.
			Reachability = NetworkReachability.NotReachable;
			ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
			// The screen stays a fixed 1280 by 720 until SetScreen is called, unlike Unity, which
			// reports the real window or display size.
			Screen.width = 1280;
			Screen.height = 720;
		}

		public static void RegisterScene(string name, Action build)
		{
			if (!_scenes.ContainsKey(name)) _sceneOrder.Add(name);
			_scenes[name] = build;
		}

		public static void RegisterResource(string path, Object asset)
		{
			if (asset is GameObject go) MarkAsset(go.transform);
			resources[path] = asset;
		}

		public static T Asset<T>(Func<T> build)
		{
			bool was = BuildingAssets;
			BuildingAssets = true;
			try { return build(); }
			finally { BuildingAssets = was; }
		}

		static void MarkAsset(Transform t)
		{
			t.gameObject.isAsset = true;
			Changed();
			foreach (Transform c in t.children) MarkAsset(c);
		}

		public static void SetTouches(params Touch[] touches) { _nextTouches = touches ?? new Touch[0]; }
		public static void PressKey(KeyCode key) { _nextKeys.Add(key); }
		public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }

		public static void Reset(bool clearSaves)
		{
			foreach (GameObject go in _objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
				{
					c.destroyed = true;
					if (c is MonoBehaviour m) { m.coroutines.Clear(); m.invokes.Clear(); }
				}
			}
			_objects.Clear();
			Changed();
			_pendingAwake.Clear();
			_destroyQueue.Clear();
			_scenes.Clear();
			_sceneOrder.Clear();
			resources.Clear();
			_additiveLoads.Clear();
			_nextTouches = new Touch[0];
			_nextKeys.Clear();
			_pendingLevel = null;
			_suspend = 0;
			_inFrame = false;
			_loading = false;
			_fixedTime = 0f;
			BuildingAssets = false;
			Errors.Clear();
			OpenedUrls.Clear();
			QuitRequested = false;
			Defaults();
			Time.Reset();
			Input.Set(new Touch[0], new List<KeyCode>());
			Application.loadedLevelName = "";
			Application.loadedLevel = 0;
			PlayerPrefs.Reset(clearSaves);
			OnReset?.Invoke();
		}

		public static void Step(float deltaTime)
		{
			_inFrame = true;
			Time.Advance(deltaTime);
			Input.Set(_nextTouches, _nextKeys);
			_nextTouches = new Touch[0];
			_nextKeys.Clear();

			foreach (KeyValuePair<string, AsyncOperation> load in _additiveLoads.ToArray())
			{
				_additiveLoads.Remove(load);
				Load(load.Key, true);
				load.Value.progress = 1f;
			}

			StartPass();
			// The catch-up cap is fixed at one third of a second here, where Unity reads it from
			// Time.maximumDeltaTime, which is one third by default.
			_fixedTime = Math.Min(_fixedTime + Time.deltaTime, 1f / 3f);
			float dt = Time.deltaTime;
			while (_fixedTime >= Time.fixedDeltaTime)
			{
				_fixedTime -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Broadcast(FixedUpdate);
				Physics.Simulate();
			}
			Time.deltaTime = dt;
			Broadcast(Update);
			RunInvokes();
			RunCoroutines(false);
			foreach (Component c in Live())
				if (Runs(c))
				{
					try { c.EngineTick(); }
					catch (Exception e) { Report(e); }
				}
			Broadcast(LateUpdate);
			RunCoroutines(true);
			RunDestroyQueue();
			// PlayerPrefs.Save is called at the end of every step here, unlike Unity, which saves
			// prefs on quit or when the game calls Save.
			PlayerPrefs.Save();
			_inFrame = false;
			RunPendingLoad();
		}

		public static void SendToAll(string message, object value = null)
		{
			foreach (Component c in Live())
				if (c is MonoBehaviour && c.gameObject.activeInHierarchy) Message(c, message, value, out _);
		}

		// ---- scenes

		internal static void RequestLoad(string name)
		{
			_pendingLevel = name;
			if (!_inFrame && !_loading) RunPendingLoad();
		}

		static void RunPendingLoad()
		{
			while (_pendingLevel != null)
			{
				string level = _pendingLevel;
				_pendingLevel = null;
				_loading = true;
				try { Load(level, false); }
				finally { _loading = false; }
			}
		}

		internal static AsyncOperation RequestLoadAdditive(string name)
		{
			AsyncOperation op = new AsyncOperation();
			_additiveLoads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
			return op;
		}

		static void Load(string name, bool additive)
		{
			Action build;
			if (!_scenes.TryGetValue(name, out build))
			{
				Debug.LogEngineError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			bool first = Application.loadedLevelName == "";
			if (!additive)
			{
				foreach (GameObject go in SceneObjects())
					if (ReferenceEquals(go.transform.parentInternal, null) && !go.keepOnLoad) DestroyNow(go);
				Application.loadedLevelName = name;
				Application.loadedLevel = _sceneOrder.IndexOf(name);
			}
			Suspend();
			try { build(); }
			catch (Exception e) { Report(e); }
			finally { Resume(); }
			// as in Unity, the scene the player starts with gets no OnLevelWasLoaded
			if (!additive && !first) SendToAll("OnLevelWasLoaded", Application.loadedLevel);
		}

		// ---- registry and lifecycle

		internal static void Register(GameObject go)
		{
			_objects.Add(go);
			Changed();
		}

		static int _version, _listedVersion = -1;
		static List<GameObject> _scene;
		static List<Component> _live;

		internal static void Changed() { _version++; }

		internal static List<GameObject> SceneObjects()
		{
			if (_listedVersion == _version) return _scene;
			_objects.RemoveAll(go => go.destroyed);
			_scene = _objects.FindAll(go => !go.isAsset);
			_live = new List<Component>();
			foreach (GameObject go in _scene)
				foreach (Component c in go.components)
					if (!c.destroyed) _live.Add(c);
			_listedVersion = _version;
			return _scene;
		}

		static List<Component> Live()
		{
			SceneObjects();
			return _live;
		}

		internal static void Suspend() { _suspend++; }
		internal static void Resume()
		{
			if (--_suspend > 0) return;
			Component[] pending = _pendingAwake.ToArray();
			_pendingAwake.Clear();
			foreach (Component c in pending) Wake(c);
		}

		internal static void ComponentAdded(Component c)
		{
			if (c.gameObject.isAsset) return;
			if (_suspend > 0) _pendingAwake.Add(c);
			else Wake(c);
		}

		static void Wake(Component c)
		{
			GameObject go = c.gameObject;
			if (c.destroyed || go.isAsset || !go.activeInHierarchy) return;
			if (!c.awoken)
			{
				c.awoken = true;
				Call(c, Awake);
			}
			if (c is Behaviour b && b.enabledField && !c.enabledCalled && !c.destroyed && go.activeInHierarchy)
			{
				c.enabledCalled = true;
				Call(c, OnEnable);
			}
		}

		static void Sleep(Component c, bool stopCoroutines)
		{
			if (c.enabledCalled)
			{
				c.enabledCalled = false;
				Call(c, OnDisable);
			}
			if (stopCoroutines && c is MonoBehaviour m) m.StopAllCoroutines();
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.destroyed || b.gameObject.isAsset || !b.awoken || !b.gameObject.activeInHierarchy) return;
			if (b.enabledField) Wake(b);
			else Sleep(b, false);
		}

		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			if (go.isAsset || go.activeInHierarchy == wasActive) return;
			if (_suspend > 0 && !wasActive) { Walk(go.transform, _pendingAwake.Add); return; }
			Walk(go.transform, wasActive ? (Action<Component>)(c => Sleep(c, true)) : Wake);
		}

		static void Walk(Transform t, Action<Component> action)
		{
			foreach (Component c in t.gameObject.components.ToArray()) action(c);
			foreach (Transform child in t.children.ToArray())
				if (child.gameObject.activeSelf) Walk(child, action);
		}

		internal static void ParentChanged(Transform t, bool wasActive)
		{
			Transform p = t.parentInternal;
			if (!ReferenceEquals(p, null) && p.gameObject.isAsset && !t.gameObject.isAsset) MarkAsset(t);
			ActiveChanged(t.gameObject, wasActive);
		}

		static bool Runs(Component c)
		{
			return !c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabledField);
		}

		static void StartPass()
		{
			foreach (Component c in Live())
			{
				if (c.started || !c.awoken || !Runs(c)) continue;
				c.started = true;
				if (Call(c, Start) is IEnumerator e && c is MonoBehaviour m) StartCoroutine(m, e, null);
			}
		}

		static void Broadcast(int message)
		{
			foreach (Component c in Live())
				if (c.started && Calls(c.GetType())[message] != null && Runs(c)) Call(c, message);
		}

		// ---- messages

		const int Awake = 0, OnEnable = 1, Start = 2, FixedUpdate = 3, Update = 4, LateUpdate = 5, OnDisable = 6, OnDestroy = 7;
		static readonly string[] _lifecycle = { "Awake", "OnEnable", "Start", "FixedUpdate", "Update", "LateUpdate", "OnDisable", "OnDestroy" };
		static readonly Dictionary<Type, Func<Component, object>[]> _calls = new Dictionary<Type, Func<Component, object>[]>();

		static Func<Component, object>[] Calls(Type type)
		{
			Func<Component, object>[] calls;
			if (_calls.TryGetValue(type, out calls)) return calls;
			calls = new Func<Component, object>[_lifecycle.Length];
			for (int i = 0; i < calls.Length; i++)
			{
				MethodInfo m = FindMethod(type, _lifecycle[i], false);
				if (m == null || m.GetParameters().Length > 0) continue;
				calls[i] = (Func<Component, object>)typeof(Host).GetMethod("Bind", BindingFlags.NonPublic | BindingFlags.Static)
					.MakeGenericMethod(m.DeclaringType).Invoke(null, new object[] { m });
			}
			_calls[type] = calls;
			return calls;
		}

		static Func<Component, object> Bind<T>(MethodInfo m) where T : Component
		{
			if (m.ReturnType == typeof(void))
			{
				Action<T> action = (Action<T>)m.CreateDelegate(typeof(Action<T>));
				return c => { action((T)c); return null; };
			}
			if (!m.ReturnType.IsValueType)
			{
				Func<T, object> func = (Func<T, object>)m.CreateDelegate(typeof(Func<T, object>));
				return c => func((T)c);
			}
			return c => m.Invoke(c, null);
		}

		static object Call(Component c, int message)
		{
			Func<Component, object> f = Calls(c.GetType())[message];
			if (f == null) return null;
			try { return f(c); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
			catch (Exception e) { Report(e); }
			return null;
		}

		internal static bool Message(Component c, string name, object arg, out object result)
		{
			result = null;
			MethodInfo m = FindMethod(c.GetType(), name, arg != null);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new object[] { arg ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue
				: ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try { result = m.Invoke(c, args); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
			catch (ArgumentException e) { Report(e); }
			return true;
		}

		static MethodInfo FindMethod(Type type, string name, bool preferArg)
		{
			var key = (type, name);
			MethodInfo[] found;
			if (!_methods.TryGetValue(key, out found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
							&& !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
							list.Add(m);
				found = list.ToArray();
				_methods[key] = found;
			}
			if (found.Length == 0) return null;
			foreach (MethodInfo m in found)
				if ((m.GetParameters().Length == 1) == preferArg) return m;
			return found[0];
		}

		internal static void Report(Exception e)
		{
			string text = e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace;
			Errors.Add(text);
			Console.Error.WriteLine(text);
		}

		// ---- Invoke

		internal sealed class Invocation
		{
			internal readonly string method;
			internal readonly float time;
			internal Invocation(string method, float time) { this.method = method; this.time = time; }
		}

		static void RunInvokes()
		{
			foreach (Component c in Live())
			{
				if (!(c is MonoBehaviour m) || m.invokes.Count == 0) continue;
				foreach (Invocation i in m.invokes.ToArray())
				{
					if (i.time > Time.time || m.destroyed || !m.invokes.Remove(i)) continue;
					if (!Message(m, i.method, null, out _))
						Debug.LogEngineError("Trying to Invoke method: " + m.GetType().Name + "." + i.method + " couldn't be called.");
				}
			}
		}

		// ---- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogEngineError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(owner, routine, methodName);
			owner.coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Report(e); co.Stop(); return; }
				if (co.done) return;
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count > 0) continue;
					co.Stop();
					if (co.waiter != null && !co.waiter.done) Advance(co.waiter);
					return;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				if (y is Coroutine child && !child.done) child.waiter = co;
				co.waitFor = y;
				co.yieldFrame = Time.frameCount;
				if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
				return;
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Component c in Live())
			{
				if (!(c is MonoBehaviour m) || m.coroutines.Count == 0 || !m.gameObject.activeInHierarchy) continue;
				foreach (Coroutine co in m.coroutines.ToArray())
					if (!co.done && Ready(co, endOfFrame)) Advance(co);
			}
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.waitFor;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is Coroutine other) return other.done;
			if (co.yieldFrame == Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.time >= co.resumeAt;
			return true;
		}

		// ---- destruction

		internal static void QueueDestroy(Object obj)
		{
			obj.destroyQueued = true;
			_destroyQueue.Add(obj);
		}

		static void RunDestroyQueue()
		{
			Object[] queue = _destroyQueue.ToArray();
			_destroyQueue.Clear();
			foreach (Object obj in queue)
				if (obj) DestroyNow(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				Component[] all = go.GetComponentsInChildren<Component>(true);
				foreach (Component c in all) Sleep(c, true);
				foreach (Component c in all) Finish(c);
				Transform p = go.transform.parentInternal;
				if (!ReferenceEquals(p, null)) p.children.Remove(go.transform);
				foreach (Component c in all) c.gameObject.destroyed = true;
				Changed();
			}
			else if (obj is Transform)
				Debug.LogEngineError("Destroying the transform component is not allowed.");
			else if (obj is Component comp)
			{
				Sleep(comp, true);
				Finish(comp);
				comp.gameObject.components.Remove(comp);
				Changed();
			}
			else obj.destroyed = true;
		}

		static void Finish(Component c)
		{
			if (c.destroyed) return;
			if (c.awoken) Call(c, OnDestroy);
			c.destroyed = true;
			if (c is MonoBehaviour m) m.invokes.Clear();
		}
	}
}
