using UnityEngine;

public class FreezeRotation : MonoBehaviour {

	private Quaternion rotation;
	private Transform _transform;
	
	// Use this for initialization
	void Start () {
		_transform = transform;
		rotation = _transform.rotation;
	}
	
	// Update is called once per frame
	void LateUpdate() {
		// LateUpdate runs after Update and animation, so the start rotation wins each frame.
		_transform.rotation = rotation;
	}
}
