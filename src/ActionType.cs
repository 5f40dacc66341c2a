// What an entity is interacted with for.
public enum ActionType
{
	PickUp
}
