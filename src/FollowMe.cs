/*
 * Makes the main camera trail this object at an offset from Globals, easing toward it each frame
 * by a damping factor times frame time. SetInsideCamera swaps offset and camera rotation between
 * two presets, and UpdateInstantly snaps with no easing. Start caches the transforms, so it must
 * run before either call.
 */
using UnityEngine;

public class FollowMe : MonoBehaviour 
{
	private Transform myCameraTransform;
	private Transform myTransform;
	private Vector3 distance;
	private float damping;
	public static GameObject dummy;
	
	private void Start()
	{
		myCameraTransform = Camera.main.transform;
		myTransform = transform;
		distance = Globals.GetCameraDistance(false);
		damping = Globals.GetCameraDamping();
		myCameraTransform.rotation = Quaternion.Euler(Globals.GetCameraRotation(false));
	}

	public void SetInsideCamera(bool isInside)
	{
		distance = Globals.GetCameraDistance(isInside);
		myCameraTransform.rotation = Quaternion.Euler(Globals.GetCameraRotation(isInside));
	}

	public void UpdateInstantly()
	{
		myCameraTransform.position = myTransform.position + distance;
	}

	private void Update()
	{
		if(dummy != null)
		{
			dummy.transform.position = myCameraTransform.position + myCameraTransform.forward*10.0f;
		}

		if(myCameraTransform.position != myTransform.position + distance)
		{
			// Vector3.Lerp clamps its fraction, so damping 5 at 0.02 s closes 10% of the gap per
			// frame, while a fraction at or above 1 snaps straight to the target.
			myCameraTransform.position = Vector3.Lerp(myCameraTransform.position, myTransform.position + distance, damping*Time.deltaTime);
		}
	}
}
