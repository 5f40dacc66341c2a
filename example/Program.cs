// The start: the host runs the game on the engine stand-in, one line of standard input a step, and prints what a player sees.
// A line is "left|right|up|down|fire|wait [frames]", "key <KeyCode> [frames]", "level <name>" or "warning <text>".
// "--continue" restores the saved game, as the game's menu would, and starts a new one where none is saved; the end of input quits, which saves.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Host.Reset();
		Host.SetSaveFolder(Path.Combine(AppContext.BaseDirectory, "save"));
		Game.Register();
		// "--continue" asks to restore the save; without a saved slot it falls back to a new game.
		GameData.loadGame = Array.IndexOf(args, "--continue") >= 0;
		if (GameData.loadGame && !SaveGame.Exists("slot.save"))
		{
			Console.WriteLine("no saved game: a new game starts");
			GameData.loadGame = false;
		}
		// "--log" turns on the host's echo for the rest of the run.
		Host.echo = Array.IndexOf(args, "--log") >= 0;
		// The player is fetched only after one step has run on the "Start" scene, as the tests do
		// too.
		Host.LoadLevel("Start");
		Host.Step();
		GameCharacter player = GameData.instance.GetPlayer();
		// The intro event runs only for a new game, with the player as both arguments.
		if (!GameData.loadGame)
			((GameEvent)Resources.Load("Events/Intro")).Run(player, player);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// Blank lines and lines starting with "#" are skipped, so they print nothing.
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
				continue;
			Run(words);
			Console.WriteLine(line.Trim() + " -> " + Screen());
		}
		Host.Quit();
		Console.WriteLine("quit, game saved");
	}

	static void Run(string[] words)
	{
		// A trailing word that starts with a digit is the frame count; for example, "left 10"
		// gives 10 and "wait" gives 1.
		int frames = words.Length > 1 && char.IsDigit(words[words.Length - 1][0]) ? int.Parse(words[words.Length - 1]) : 1;
		switch (words[0])
		{
			case "level":
				GameData.instance.LoadLevel(words[1]);
				Hold(null, 0, 3);
				break;
			case "warning":
				// Only the first word after "warning" is passed on.
				Host.SendMessage("Bootstrapper", "ReceivedWarning", words[1]);
				break;
			case "key":
				// The key name is parsed ignoring case, so "key space" and "key Space" both work.
				var key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
				Host.SetKey(key, true);
				Hold(null, 0, frames);
				// After the held frames the key is released, and one more frame runs with it up.
				Host.SetKey(key, false);
				Host.Step();
				break;
			case "fire":
				Host.SetButton("Fire1", true);
				Hold(null, 0, frames);
				Host.SetButton("Fire1", false);
				Host.Step();
				break;
			case "left": Hold("Horizontal", -1, frames); break;
			case "right": Hold("Horizontal", 1, frames); break;
			case "down": Hold("Vertical", -1, frames); break;
			case "up": Hold("Vertical", 1, frames); break;
			default: Hold(null, 0, frames); break;
		}
	}

	/// <summary>
	/// With a null axis this only steps frames; the axis is reset to 0 afterwards so the next
	/// command starts with no input.
	/// </summary>
	static void Hold(string axis, float value, int frames)
	{
		if (axis != null) Host.SetAxis(axis, value);
		for (int i = 0; i < frames; i++) Host.Step();
		if (axis != null) Host.SetAxis(axis, 0);
	}

	static string Screen()
	{
		GameCharacter player = GameData.instance.GetPlayer();
		string seen = Application.loadedLevelName + ": ";
		seen += player == null ? "no player" : "player at " + player.transform.position + " hp " + player.hitpoints + "/" + player.maxHitpoints;
		// The nearest enemy is looked up only when there is a player, so the distance below can
		// use the player.
		GameCharacter enemy = player == null ? null : GameData.instance.FindNearestEnemyTo(player);
		seen += ", enemies " + GameData.instance.GetEnemiesAsGameObjects().Length;
		if (enemy != null)
			seen += " (nearest " + Vector3.Distance(enemy.cachedPosition, player.cachedPosition).ToString("F1") + " away)";
		if (player != null && player.GetComponent<Inventory>().Count > 0)
			seen += ", carrying " + player.GetComponent<Inventory>()[0].name;
		if (player != null && player.quests.HasQuest("FindTheCoin"))
			seen += player.quests["FindTheCoin"].completed ? ", quest done" : ", quest open";
		if (UIBase.instance != null && UIBase.instance.IsMessageShowing())
			seen += ", message showing";
		return seen;
	}
}
