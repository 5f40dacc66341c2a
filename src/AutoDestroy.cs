/*
 * Destroys the GameObject it is attached to, delay seconds after its Start runs.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour {
    public float delay;

    private void Start() {
        Destroy(gameObject, delay);
    }
}
