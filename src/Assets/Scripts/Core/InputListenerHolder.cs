using UnityEngine;

public class InputListenerHolder : MonoBehaviour {
    public InputListener listener;
    /// <summary>
    /// Listener must be set via the inspector.
    /// Must be independent from the Awake order.
    /// </summary>
    void Awake() {
        // Only logs; InputManager still dereferences a null listener when this collider is
        // touched.
        if(listener == null) {
            Debug.LogError("Invalid input listener");
        }
    }
}
