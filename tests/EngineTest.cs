using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts a fresh engine with the example's prefabs and scenes registered.</summary>
public abstract class EngineTest
{
	protected EngineTest()
	{
		Host.Reset();
		Host.echo = false;
		GameData.loadGame = false;
		foreach (string field in new[] { "levelDatas", "nextLevel", "loadCharacter" })
			typeof(GameData).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Game.Register();
	}

	protected static void Frames(int count, float deltaTime = 1 / 60f)
	{
		for (int i = 0; i < count; i++)
			Host.Step(deltaTime);
	}

	/// <summary>Loads the first scene as the start does and returns the spawned player.</summary>
	protected static GameCharacter StartGame()
	{
		Host.LoadLevel("Start");
		Host.Step();
		return GameData.instance.GetPlayer();
	}
}
