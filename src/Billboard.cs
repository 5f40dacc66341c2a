/*
 * Rotates the object every frame so that it keeps the same orientation as the main camera.
 */
using UnityEngine;

public class Billboard : MonoBehaviour 
{
	private Transform mainCamera;
	private Transform myTransform;
	
	
	private void Awake()
	{
		mainCamera = Camera.main.transform;
		myTransform = transform;
	}
	
	
	// Update is called once per frame
	private void Update ()
	{
		// Forward becomes the camera's backward direction and up becomes the camera's up, so the
		// object faces the screen without rolling, instead of pointing at the camera's position.
		myTransform.LookAt(myTransform.position + mainCamera.rotation * Vector3.back,
	        mainCamera.rotation * Vector3.up);
	}
}
