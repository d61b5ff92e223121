// Stand-in for the Android Native plugin's Singleton<T>: one T on a GameObject of its own, kept across scenes, made on first use (again after it was destroyed).
using UnityEngine;

public abstract class Singleton<T> : EventDispatcher where T : MonoBehaviour
{
	private static T _instance;

	public static T instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<T>();
			}
			return _instance;
		}
	}
}
