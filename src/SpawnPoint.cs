using UnityEngine;

/// <summary>
/// Places the player here when the level starts, with the data carried over from the last level.
/// </summary>
public class SpawnPoint : MonoBehaviour
{
	void Awake()
	{
		GameCharacter player = GameData.instance.CreatePlayer(transform);
		if (GameData.LoadCharacterData())
		{
			player.Load(GameData.instance.GetPlayerData());
		}
	}
}
