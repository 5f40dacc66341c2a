// The host's part: the prefabs and scenes that the engine's editor would hold, registered with the engine stand-in.
using System.Linq;
using UnityEngine;

public static class Game
{
	/// <summary>Registers the prefabs and the scenes "Start", "Loader" and "Level2".</summary>
	public static void Register()
	{
		// Each factory is handed to Host.RegisterPrefab under its resource path; Character appends
		// three resist stats, so the Player ends up with five stats and the Skeleton with ten.
		Host.RegisterPrefab("Prefabs/Characters/Player", () => Character("Player", true, "Hitpoints=10", "Movement Speed=4"));
		Host.RegisterPrefab("Prefabs/Characters/Skeleton", () => Character("Skeleton", false, "Hitpoints=5", "Movement Speed=2",
			"Attack Speed=1", "Attack Range=0.5", "Push Speed=3", "Push Time=0.5", "Stun Time=0.5"));
		// The value RegisterPrefab returns is kept so that the second path, Prefabs/Items/Coin,
		// hands back that very object instead of building another coin.
		GameObject coin = Host.RegisterPrefab("Prefabs/Gear/Coin", () =>
		{
			GameObject g = Entity<Item>("Coin", "Value=1");
			g.AddComponent<Renderer>();
			return g;
		});
		Host.RegisterPrefab("Prefabs/Items/Coin", () => coin);
		Host.RegisterScene("Start", () => Level(true));
		Host.RegisterScene("Loader", () => new GameObject("Loader").AddComponent<Loader>());
		Host.RegisterScene("Level2", () => Level(false));
	}

	/// <summary>
	/// The stats are joined with newlines into one list for StringTools.ParseVariableList, e.g.
	/// "Hitpoints=10" and "Movement Speed=4" become "Hitpoints=10\nMovement Speed=4"; EntityData is
	/// filled before T is added, so T joins an object whose stats are already set.
	/// </summary>
	static GameObject Entity<T>(string name, params string[] stats) where T : Entity
	{
		var g = new GameObject(name);
		g.AddComponent<EntityData>().stats = StringTools.ParseVariableList(string.Join("\n", stats));
		g.AddComponent<T>();
		return g;
	}

	static GameObject Character(string name, bool player, params string[] stats)
	{
		stats = stats.Concat(new[] { "Push Speed Resist=1", "Push Time Resist=1", "Stun Time Resist=1" }).ToArray();
		GameObject g = player ? Entity<PlayerCharacter>(name, stats) : Entity<GameCharacter>(name, stats);
		var c = g.GetComponent<GameCharacter>();
		c.isPlayerCharacter = player;
		c.enemy = !player;
		c.disableMovementDuringTheseAnimations = new[] { "hit1", "hit2" };
		c.SetLevels(new[] { 0, 0, 100, 250, 500 });
		var collider = g.AddComponent<Collider>();
		// With centre y 0.5 and height 1 the box runs from the character's feet at y 0 up to y 1,
		// and it is 0.6 wide on x and z.
		collider.center = new Vector3(0, 0.5f, 0);
		collider.size = new Vector3(0.6f, 1, 0.6f);
		g.AddComponent<RigidbodyController>();
		Animation animation = g.AddComponent<Animation>();
		animation.AddClip("idle", 1);
		animation.AddClip("run", 0.8f);
		animation.AddClip("attack", 0.5f);
		animation.AddClip("hit1", 0.3f);
		animation.AddClip("hit2", 0.3f);
		var body = new GameObject("Body");
		body.transform.parent = g.transform;
		body.AddComponent<SkinnedMeshRenderer>().sharedMesh = new Mesh();
		var hand = new GameObject("Hand");
		hand.transform.parent = g.transform;
		// Only the player gets input, inventory, quests and FollowMe; an enemy instead gets AI
		// with attack range 3, targeting and a melee attack.
		if (player)
		{
			g.AddComponent<DirectionalPadControls>();
			g.AddComponent<Inventory>();
			g.AddComponent<Quests>();
			g.AddComponent<FollowMe>();
		}
		else
		{
			g.AddComponent<AIControl>().attackRange = 3;
			g.AddComponent<EnemyTargeting>();
			g.AddComponent<MeleeAttack>();
		}
		return g;
	}

	/// <summary>
	/// Builds one level scene, with true for Start and false for Level2. Camera, UI, tiles and door
	/// come first, and the Bootstrapper is made only in Start; the saved-game check then decides
	/// whether a spawn point, and in Start the skeleton and coin, are made.
	/// </summary>
	static void Level(bool first)
	{
		var camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		GameUI.Build();
		if (first)
		{
			var boot = new GameObject("Bootstrapper").AddComponent<Bootstrapper>();
			boot.scriptableObjects = new[] { "Globals", "AnimationLayers" };
			boot.useSocialPlatform = true;
			boot.viewDebugInformation = true;
			boot.fpsCap = 60;
		}
		var map = new GameObject("Tilemap").AddComponent<Tilemap>();
		// x and z each run from -2 to 7, which gives a 10 by 10 grid of 100 walkable tiles, each
		// at its integer position under the Tilemap.
		for (int x = -2; x < 8; x++)
			for (int z = -2; z < 8; z++)
			{
				var tile = new GameObject("Tile " + x + " " + z);
				tile.transform.position = new Vector3(x, 0, z);
				tile.transform.parent = map.transform;
				tile.AddComponent<Tile>().walkable = true;
				var box = tile.AddComponent<Collider>();
				// The collider sits half a unit below the tile's position, under the y 0 plane
				// that the characters' boxes start from.
				box.center = new Vector3(0, -0.5f, 0);
				// Only Level2 gets an exit, on tile (-2, 0); a player character stepping on it
				// makes LevelExit load Start.
				if (!first && x == -2 && z == 0)
					tile.AddComponent<LevelExit>().level = "Start";
			}
		// Persistent lists the door's State for saving; the door stands at (6, 0, 6) in Start and
		// at (0, 0, 6) in Level2.
		var door = Entity<Entity>("Door", "State=Closed");
		door.AddComponent<Persistent>().savedVariables = new[] { "State" };
		door.transform.position = new Vector3(first ? 6 : 0, 0, 6);
		// A continued game gets its player, enemy and item back from the save.
		if (GameData.loadGame)
			return;
		// Both levels of a new game get a spawn point, whose Awake creates the player; the return
		// below then leaves Level2 without the skeleton and the coin.
		new GameObject("Spawn").AddComponent<SpawnPoint>();
		if (!first)
			return;
		// Unity gives an instantiated copy a (Clone) suffix, so the names are set back to the
		// plain prefab names.
		var skeleton = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Characters/Skeleton"), new Vector3(5, 0, 0), Quaternion.identity);
		skeleton.name = "Skeleton";
		var coin = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Gear/Coin"), new Vector3(0, 0, 3), Quaternion.identity);
		coin.name = "Coin";
		coin.GetComponent<Item>().MakeCollectible(null);
	}
}
