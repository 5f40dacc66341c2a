using UnityEngine;

/// <summary>
/// The "Loader" scene's script: starts loading the level that GameData.LoadLevel chose.
/// </summary>
public class Loader : MonoBehaviour
{
	void Start()
	{
		GameData.LoadNextLevel();
	}
}
