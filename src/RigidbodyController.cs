using UnityEngine;

/// <summary>
/// Moves a character through its Rigidbody: SimpleMove sets the horizontal velocity for its frame and
/// keeps the vertical part; in a frame without SimpleMove the character stands.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class RigidbodyController : MonoBehaviour
{
	public bool rotationFromMove = false;
	public float groundDistance = 0.2f;

	private Rigidbody body;
	private bool moved;

	void Awake()
	{
		body = GetComponent<Rigidbody>();
	}

	public Vector3 velocity
	{
		get { return body.velocity; }
	}

	/// <summary>
	/// Grounded while a collider lies within groundDistance below the character's feet.
	/// </summary>
	public bool isGrounded
	{
		get
		{
			RaycastHit hit;
			return Physics.Raycast(new Ray(transform.position + Vector3.up * 0.1f, Vector3.down), out hit, groundDistance);
		}
	}

	public void SimpleMove(Vector3 speed)
	{
		body.velocity = new Vector3(speed.x, body.velocity.y, speed.z);
		moved = true;
	}

	void FixedUpdate()
	{
		if (!moved)
		{
			SimpleMove(Vector3.zero);
		}
		moved = false;
	}

	public void SetLookRotation(Quaternion rotation)
	{
		transform.rotation = rotation;
	}
}
