/*
 * Holds one instance per derived type T. It stays null until an object calls InitialiseInstance,
 * and a later call replaces it.
 */
using UnityEngine;

public class SingleScript<T> : CustomBehaviour where T : CustomBehaviour {
    private static T _instance;

    public static T instance {
        get { return _instance; }
    }

    public static bool isNull {
        get { return _instance == null; }
    }

    protected void InitialiseInstance() {
        _instance = this as T;
    }
}
