using UnityEngine;

/// <summary>
/// A special tile that takes the player to another level when the player steps on it.
/// </summary>
public class LevelExit : SpecialTile
{
	public string level;

	public override void EntityEntered(Entity entity)
	{
		GameCharacter character = entity as GameCharacter;
		if (character != null && character.isPlayerCharacter)
		{
			GameData.instance.LoadLevel(level);
		}
	}

	public override void EntityExited(Entity entity, bool destroyed)
	{
	}
}
