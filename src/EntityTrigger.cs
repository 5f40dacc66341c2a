/*
 * When a GameCharacter enters this trigger, passes it and actionType to this object's
 * Entity.Interact. With destroyAfterInteraction set, it first removes its collider, any
 * AutomateObjectHeight and itself, so the interaction fires once.
 */
using UnityEngine;

public class EntityTrigger : MonoBehaviour
{
	public ActionType actionType;
	public bool destroyAfterInteraction;
	private Entity myEntity;

	private void Awake()
	{
		myEntity = GetComponent<Entity>();
	}

	public void OnTriggerEnter(Collider other)
	{
		GameCharacter collidingCharacter = other.GetComponent<GameCharacter>();
		if(collidingCharacter)
		{
			if(destroyAfterInteraction)
			{
				if(collider)
				{
					Destroy (collider);
				}
				if(GetComponent(typeof(AutomateObjectHeight)))
				{
					Destroy (GetComponent(typeof(AutomateObjectHeight)));
				}
				// Destroy takes effect later in the frame, so Interact below still runs.
				Destroy (this);
			}
			myEntity.Interact (collidingCharacter, actionType);
		}
	}
}
