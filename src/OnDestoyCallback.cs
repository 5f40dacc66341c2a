/*
 * Calls a settable callback once with its GameObject when the component is disabled, which Unity
 * also does on destroy, then clears the callback.
 */
using UnityEngine;

public class OnDestoyCallback : MonoBehaviour
{
    public delegate void GameObjectDestroyed(GameObject target);

    private GameObjectDestroyed _callback;
    public GameObjectDestroyed callback {
        set {
            _callback = value;
        }
    }

    void OnDisable()
    {
        if (_callback != null)
        {
            _callback(gameObject);
            _callback = null;
        }
    }
}
