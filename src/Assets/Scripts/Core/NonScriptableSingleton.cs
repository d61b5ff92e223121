/*
 * A lazy singleton: the first read of instance builds T with new(), and later reads return that
 * object; ReferenceEquals bypasses the == that UnityEngine.Object overloads.
 */
using UnityEngine;

public class NonScriptableSingleton<T> : Object where T : NonScriptableSingleton<T>, new() {
    private static T _instance;

    public static T instance {
        get {
            if (ReferenceEquals(_instance, null))
                _instance = new T();
            return _instance;
        }
    }
}
