using UnityEngine;

/// <summary>
/// Base for a level's own tiles that react when an entity steps on or leaves them.
/// </summary>
public abstract class SpecialTile : MonoBehaviour
{
	public abstract void EntityEntered(Entity entity);
	public abstract void EntityExited(Entity entity, bool destroyed);
}
