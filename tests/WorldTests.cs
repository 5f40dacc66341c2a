/*
 * Builds tile maps from character grids and checks Tilemap queries, tile occupancy with
 * special-tile callbacks, and path finding. It also checks the minimap and per-object behaviours:
 * camera follow, billboards, shadows, scrolling UVs, auto-destroy, object height, particle bursts
 * and timed effect sequences. Tiles places one Tile per non-space character at (x0 + column, 0, z0
 * + row), so row index maps to z and the array is indexed [x, y]. Map parents those tiles under a
 * new object and then adds the Tilemap built from them. Fx replaces the scene's Skeleton with a
 * Player-based character whose EffectSequencer holds the given sequences for the Awake event.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static EntityEffectType;
using Object = UnityEngine.Object;

public class WorldTests : EngineTest
{
	static void Near(Vector3 a, Vector3 b) { Assert.True((a - b).magnitude < 1e-3f, a + " vs " + b); }

	// '.' walkable, 'o' not walkable, 'g' stops shots, '#' stops sight, ' ' no tile; rows run along z.
	static Tile[,] Tiles(int x0, int z0, Transform parent, params string[] rows)
	{
		// Width is taken from the first row, so every row must be at most that long.
		var t = new Tile[rows[0].Length, rows.Length];
		for (int y = 0; y < rows.Length; y++)
			for (int x = 0; x < rows[y].Length; x++)
			{
				char c = rows[y][x];
				// A space leaves the array slot null, meaning no tile exists there.
				if (c == ' ') continue;
				var g = new GameObject("Tile");
				g.transform.position = new Vector3(x0 + x, 0, z0 + y);
				g.transform.parent = parent;
				t[x, y] = g.AddComponent<Tile>();
				t[x, y].walkable = c == '.';
				t[x, y].seeThrough = c != '#';
				t[x, y].shootThrough = c != 'g';
			}
		return t;
	}

	static Tilemap Map(int x0, int z0, params string[] rows)
	{
		var m = new GameObject("Map");
		Tiles(x0, z0, m.transform, rows);
		return m.AddComponent<Tilemap>();
	}

	static Vector2 V(float x, float y) { return new Vector2(x, y); }

	[Fact]
	public void TilemapBuiltFromChildTilesAnswersQueries()
	{
		// Tiles start at world (-2, -1), so map coordinates are world minus that origin: world
		// (1.4, 2.4) rounds to map (3, 3) and map (1, 1) is world (-1, 0, 0).
		var m = Map(-2, -1, "....", ".#.o", "..g.", " ...");
		Assert.Equal(new[] { 4, 4 }, new[] { m.Width, m.Height });
		Assert.Same(m, Tilemap.instance);
		Assert.Equal(V(3, 3), m.GetWorldToMapPosition(new Vector3(1.4f, 0, 2.4f)));
		Assert.Equal(V(0, 0), m.GetTileAt(V(0, 0)).position);
		Assert.Equal(new Vector3(-1, 0, 0), m.GetWorldPosition(V(1, 1)));
		Assert.Equal(new Vector3(-2, 0, 2), m.GetWorldPosition(V(0, 3)));
		// (3, 1) is an 'o', (0, 3) is the space opening the last row and (9, 9) is off the map, so
		// only (0, 0) is walkable.
		Assert.Equal(new[] { true, false, false, false }, new[] { V(0, 0), V(3, 1), V(0, 3), V(9, 9) }.Select(m.IsWalkable));
		Assert.Equal(new[] { false, true, true }, new[] { V(3, 3), V(3, 1), V(0, 3) }.Select(m.IsBlocked));
		// A 'g' stops shots, while a '#' and even a missing tile do not.
		Assert.Equal(new[] { false, true, true }, new[] { V(2, 2), V(1, 1), V(0, 3) }.Select(m.IsShootThrough));
		// Row 1's '#' blocks sight, while row 2's 'g' does not.
		Assert.True(m.IsLOS(V(0, 0), V(3, 0)));
		Assert.False(m.IsLOS(V(0, 1), V(3, 1)));
		Assert.True(m.IsLOS(V(0, 2), V(3, 2)));
		// -1 marks a blocked line: with true a 'g' blocks and a '#' does not, with false the
		// reverse, otherwise the distance is 3.
		Assert.Equal(3, m.DistanceBetween(V(1, 0), V(1, 3), true));
		Assert.Equal(-1, m.DistanceBetween(V(1, 0), V(1, 3), false));
		Assert.Equal(-1, m.DistanceBetween(V(0, 2), V(3, 2), true));
		Assert.Equal(3, m.DistanceBetween(V(0, 2), V(3, 2), false));
		Vector2 near;
		// Finds the walkable neighbour of (3, 1) toward (3, 3), here (3, 2); a point off the map
		// fails.
		Assert.True(m.FindAdjacentPosition(V(3, 1), V(3, 3), out near));
		Assert.Equal(V(3, 2), near);
		Assert.False(m.FindAdjacentPosition(V(9, 9), V(0, 0), out near));
		Tile kept = m.GetTileAt(V(1, 1));
		// Resize keeps tiles that still fit; x = 3 is past the new width of 2 and the added row 4
		// starts empty.
		m.Resize(2, 5);
		Assert.Same(kept, m.GetTileAt(V(1, 1)));
		Assert.Null(m.GetTileAt(V(3, 0)));
		Assert.Null(m.GetTileAt(V(0, 4)));
	}

	[Fact]
	public void MapAwayFromTheOriginStillSpansIt()
	{
		// Tiles starting at (2, 1) still make the map span from the origin, so it is 4 by 2 and
		// (0, 0) has no tile.
		var m = Map(2, 1, "..");
		Assert.Equal(new[] { 4, 2 }, new[] { m.Width, m.Height });
		Assert.False(m.IsWalkable(V(0, 0)));
		Assert.True(m.IsWalkable(V(3, 1)));
	}

	class Recorder : SpecialTile
	{
		/// <summary>
		/// Logs enter and exit calls so the test can check their order and the destroyed flag.
		/// </summary>
		public List<string> log = new List<string>();
		public override void EntityEntered(Entity e) { log.Add("in " + e.name); }
		public override void EntityExited(Entity e, bool destroyed) { log.Add("out " + e.name + " " + destroyed); }
	}

	[Fact]
	public void TilesTrackTheEntityOnThemAndTellTheirSpecialTile()
	{
		Host.LoadLevel("Start");
		var special = GameObject.Find("Tile 1 0").AddComponent<Recorder>();
		Frames(2);
		var p = GameData.instance.GetPlayer();
		Tile home = Tilemap.instance.GetTileAt(V(2, 2)), next = special.GetComponent<Tile>();
		Assert.Same(p, home.entityOnTile);
		// At x = 0.5 the player still occupies its home tile and the special tile has heard
		// nothing; reaching x = 1 moves occupancy and reports the entry.
		p.transform.position = new Vector3(0.5f, 0, 0);
		Frames(2);
		Assert.Same(p, home.entityOnTile);
		Assert.Empty(special.log);
		p.transform.position = new Vector3(1, 0, 0);
		Frames(2);
		Assert.Null(home.entityOnTile);
		Assert.Same(p, next.entityOnTile);
		// Destroying the player sends the exit with destroyed set to true.
		Object.Destroy(p.gameObject);
		Frames(1);
		Assert.Equal(new[] { "in Player", "out Player True" }, special.log);
	}

	static string Path(int sx, int sy, int ex, int ey, bool diagonal, params string[] rows)
	{
		// Tiles built without a parent feed PathFinder directly; the path is printed as x,y points
		// including start and end, or "none" when null comes back.
		Point[] path = new PathFinder(Tiles(0, 0, null, rows)).FindPath(new Point(sx, sy), new Point(ex, ey), diagonal);
		return path == null ? "none" : string.Join(" ", path.Select(p => p.x + "," + p.y));
	}

	[Fact]
	public void PathGoesAroundWallsStraightOrDiagonally()
	{
		// Without diagonals the route goes round the wall through row 2; with diagonals the
		// straight diagonal is taken.
		Assert.Equal("0,1 0,2 1,2 2,2 3,2 3,1", Path(0, 1, 3, 1, false, "....", ".##.", "...."));
		Assert.Equal("0,0 1,1 2,2", Path(0, 0, 2, 2, true, "...", "...", "..."));
	}

	[Fact]
	public void PathEndsOnABlockedTargetButNotPastWallsOrGaps()
	{
		// An unwalkable target is still reached as the last step, but an 'o' column or missing
		// tiles in between leave no path, diagonals included.
		Assert.Equal("0,0 1,0 2,0", Path(0, 0, 2, 0, false, "..o"));
		Assert.Equal("none", Path(0, 0, 2, 0, true, ".o.", ".o."));
		Assert.Equal("none", Path(0, 0, 2, 0, true, ". .", ". ."));
		Assert.Null(new PathFinder(Tiles(0, 0, null, "..")).FindPath(null, new Point(1, 0)));
	}

	[Fact]
	public void MinimapDiscoversAroundTheCharacterAndDrawsIt()
	{
		// Discovered cells are drawn as 4-pixel blocks after the 128-pixel map texture; the
		// character's cell is drawn again in green, so moving 2 units shifts the green block 8
		// pixels right and discovers more cells, raising the grey count from 8 to 14.
		var p = StartGame();
		p.SetStat("sight", "2");
		Tilemap.instance.GetTileAt(V(3, 2)).walkable = false;
		p.gameObject.AddComponent<Minimap>();
		Frames(1);
		const string gray = " RGBA(0.500, 0.500, 0.500, 1.000)", white = " RGBA(1.000, 1.000, 1.000, 1.000)";
		Assert.Equal(101, Host.gui.Count(l => l.StartsWith("Block")));
		Assert.Equal(8, Host.gui.Count(l => l.EndsWith(gray)));
		Assert.Contains("Block (8, 28, 4, 4)" + gray, Host.gui);
		Assert.Contains("Block (12, 28, 4, 4)" + white, Host.gui);
		Assert.Contains("Block (8, 28, 4, 4) RGBA(0.000, 1.000, 0.000, 1.000)", Host.gui);
		Assert.Contains("Texture (0, 0, 128, 128) ", Host.gui);
		// The blocks are the map texture's content, so they come with it.
		Assert.Equal(Host.gui.IndexOf("Texture (0, 0, 128, 128) ") + 1, Host.gui.FindIndex(l => l.StartsWith("Block")));
		p.transform.position = new Vector3(2, 0, 0);
		Frames(1);
		Assert.Equal(14, Host.gui.Count(l => l.EndsWith(gray)));
		Assert.Equal("Block (16, 28, 4, 4) RGBA(0.000, 1.000, 0.000, 1.000)", Host.gui.Last(l => l.StartsWith("Block")));
	}

	[Fact]
	public void CameraFollowsThePlayerWithDamping()
	{
		var p = StartGame();
		var f = p.GetComponent<FollowMe>();
		Transform cam = Camera.main.transform;
		// The default view looks 50 degrees down from 8 above and 6 behind the player.
		Near(Quaternion.Euler(new Vector3(50, 0, 0)) * Vector3.forward, cam.forward);
		f.UpdateInstantly();
		Near(p.transform.position + new Vector3(0, 8, -6), cam.position);
		p.transform.position += new Vector3(3, 0, 0);
		Frames(1);
		// After the player jumps 3 units, the camera closes 2/60 of that gap in one frame rather
		// than snapping.
		Assert.Equal(3 * 2 / 60f, cam.position.x, 4);
		f.SetInsideCamera(true);
		f.UpdateInstantly();
		// Inside mode uses 5 above, 3 behind and a 60-degree pitch.
		Near(p.transform.position + new Vector3(0, 5, -3), cam.position);
		Near(Quaternion.Euler(new Vector3(60, 0, 0)) * Vector3.forward, cam.forward);
	}

	[Fact]
	public void BillboardFacesTheCameraAndFrozenRotationStays()
	{
		StartGame();
		Transform cam = Camera.main.transform, b = new GameObject("Label").AddComponent<Billboard>().transform, f = new GameObject("Flag").AddComponent<FreezeRotation>().transform;
		// FreezeRotation keeps the rotation seen on its first frame, so resetting it to identity
		// afterwards is undone.
		f.rotation = Quaternion.Euler(new Vector3(0, 30, 0));
		Frames(1);
		f.rotation = Quaternion.identity;
		Frames(1);
		// The billboard's forward points back at the camera and shares the camera's up.
		Near(-cam.forward, b.forward);
		Near(cam.rotation * Vector3.up, b.rotation * Vector3.up);
		Near(Quaternion.Euler(new Vector3(0, 30, 0)) * Vector3.forward, f.forward);
	}

	[Fact]
	public void ShadowStaysOnTheGroundShrinksAndFadesInWithHeight()
	{
		StartGame();
		var shared = new Material("Shadow");
		// The registered prefab uses one shared material, so the test can check that fading
		// changes only the shadow's own copy.
		shared.SetColor("_TintColor", new Color(0, 0, 0, 0.5f));
		Host.RegisterPrefab("Prefabs/Objects/Effect_shadowplane", () =>
		{
			var g = new GameObject("Shadow");
			g.AddComponent<Renderer>().sharedMaterial = shared;
			g.AddComponent<ShadowPlane>();
			return g;
		});
		var bird = new GameObject("Bird");
		bird.transform.position = new Vector3(1, 2.83f, 1);
		Transform s = ShadowPlane.AddTo(bird.transform);
		Frames(1);
		// At height 2.83 the shadow sits at y 0.33 and scales to 0.75.
		Near(new Vector3(1, 0.33f, 1), s.position);
		Assert.Equal(0.75f, s.localScale.x, 3);
		// Alpha fades in by 1/60 per frame until it reaches the material's 0.5.
		Assert.Equal(1 / 60f, s.renderer.material.GetColor("_TintColor").a, 3);
		Frames(60);
		Assert.Equal(0.5f, s.renderer.material.GetColor("_TintColor").a, 3);
		bird.transform.position = new Vector3(1, -0.67f, 1);
		Frames(1);
		// Moving the bird to -0.67 lowers alpha to 0.3, while the shared material stays at 0.5.
		Assert.Equal(0.3f, s.renderer.material.GetColor("_TintColor").a, 3);
		Assert.Equal(0.5f, shared.GetColor("_TintColor").a);
	}

	[Theory]
	[InlineData(true, 0.25f)]
	[InlineData(false, 1f)]
	public void UVsScrollAndLoopOrStopAtTheEnd(bool loop, float end)
	{
		var g = new GameObject("Water");
		var r = g.AddComponent<Renderer>();
		var a = g.AddComponent<AnimateUVs>();
		a.scrollSpeed = V(0.5f, 0);
		a.loop = loop;
		// 150 frames at 0.5 per second scroll by 1.25 at 1/60 s frames: looping wraps that to
		// 0.25, non-looping stops at 1.
		Frames(150);
		Assert.Equal(end, r.material.mainTextureOffset.x, 3);
	}

	[Fact]
	public void AutoDestroyEndsTheObjectAndCallbacksFireOnce()
	{
		var seen = new List<string>();
		var g = new GameObject("Puff");
		g.AddComponent<AutoDestroy>().delay = 0.5f;
		g.AddComponent<OnDestoyCallback>().callback = o => seen.Add(o.name);
		var h = new GameObject("Flash");
		h.AddComponent<OnDestoyCallback>().callback = o => seen.Add(o.name);
		// Flash is disabled twice yet must fire its callback only once.
		h.SetActive(false);
		h.SetActive(true);
		h.SetActive(false);
		Frames(30);
		// The 0.5 s delay runs out between frames 30 and 32, and Flash's callback comes before
		// Puff's.
		Assert.True(g);
		Frames(2);
		Assert.False(g);
		Assert.Equal(new[] { "Flash", "Puff" }, seen);
	}

	[Fact]
	public void ObjectHeightComesFromTheTileBelow()
	{
		Host.LoadLevel("Start");
		var a = new GameObject("Torch").AddComponent<AutomateObjectHeight>();
		a.transform.position = new Vector3(1, 5, 1);
		a.FindHeight();
		// Over the map the object drops to the tile's height, 0; at (50, 50) no tile is found and
		// y stays 5.
		Assert.Equal(0, a.transform.position.y, 3);
		a.transform.position = new Vector3(50, 5, 50);
		a.FindHeight();
		Assert.Equal(5, a.transform.position.y);
	}

	[Theory]
	[InlineData(false, 1)]
	[InlineData(true, 0)]
	public void EmitterBurstsThenRepeatsAfterTheDelay(bool delay, int first)
	{
		var g = new GameObject("Sparks");
		var e = g.AddComponent<ParticleEmitter>();
		var s = g.AddComponent<EmitOneShot>();
		s.minimumTime = s.maximumTime = 0.5f;
		s.delayBeforeFirstEmit = delay;
		Frames(1);
		// Without the initial delay one particle appears on the first frame; with it nothing
		// appears until the 0.5 s wait ends, and either way one more burst follows 31 frames
		// later.
		Assert.Equal(first, e.particleCount);
		Frames(31);
		Assert.Equal(first + 1, e.particleCount);
	}

	static EffectSequence Seq(bool disposable, params TimedCharacterEffect[] effects)
	{
		var s = ScriptableObject.CreateInstance<EffectSequence>();
		s.effects = effects.ToList();
		s.disposable = disposable;
		return s;
	}

	// A player-built character whose EffectSequencer plays the sequences on Awake.
	static GameCharacter Fx(params EffectSequence[] sequences)
	{
		Object.Destroy(GameObject.Find("Skeleton"));
		var prefab = Host.RegisterPrefab("Prefabs/Characters/Fx", () =>
		{
			// Copies the Player prefab and adds a Flame particle child for the SetEmit effect to
			// find.
			var g = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Characters/Player"));
			new GameObject("Flame").AddComponent<ParticleSystem>().transform.parent = g.transform;
			g.AddComponent<EffectSequencer>().sequences = sequences.Select(s => new EventSequencePair { characterEvent = CharacterEvent.Awake, sequence = s }).ToList();
			return g;
		});
		return ((GameObject)Object.Instantiate(prefab, new Vector3(3, 0, 3), Quaternion.identity)).GetComponent<GameCharacter>();
	}

	/// <summary>
	/// Counts only direct children with that name.
	/// </summary>
	static int Count(GameCharacter c, string name) { return c.transform.Cast<Transform>().Count(t => t.name == name); }

	[Fact]
	public void EffectSequenceRunsEveryEffectInTimeOrder()
	{
		StartGame();
		var spark = Host.RegisterPrefab("Prefabs/Effects/Spark", () => new GameObject("Spark"));
		// Effects run by their time, not their list order.
		var c = Fx(Seq(false,
			new TimedCharacterEffect { type = SetActive, time = 0.45f },
			new TimedCharacterEffect { type = RemoveGameObject, stringParam = "Spark", time = 0.3f },
			new TimedCharacterEffect { type = SetVisible, time = 0.3f },
			new TimedCharacterEffect { type = SpawnGameObject, instantiatedObject = spark },
			new TimedCharacterEffect { type = SetEmit, stringParam = "Flame", time = 0.2f },
			new TimedCharacterEffect { type = PlaySound, stringParam = "Death", time = 0.1f },
			new TimedCharacterEffect { type = PlayAnimation, stringParam = "hit1", floatParam = -1, time = 0.1f },
			new TimedCharacterEffect { type = CallMethod, component = "Entity", method = "RemoveStat", parameter = "Push Time Resist", time = 0.1f }));
		// The zero-time spawn appears on frame 1 at the character's position, before any sound.
		Frames(1);
		Near(c.transform.position, c.transform.FindByName("Spark").position);
		Assert.False(c.GetComponent<AudioSource>());
		// Frames 7, 13, 19 and 28 fall just after 0.1, 0.2, 0.3 and 0.45 s, so each check sees one
		// more time step's effects.
		Frames(6);
		Assert.Equal("Death", c.GetComponent<AudioSource>().clip.name);
		Assert.True(c.animation.IsPlaying("hit1"));
		Assert.True(c.animation["hit1"].normalizedTime > 0.9f);
		Assert.False(c.HasStat("Push Time Resist"));
		Assert.True(c.GetComponentInChildren<ParticleSystem>().enableEmission);
		Frames(6);
		Assert.False(c.GetComponentInChildren<ParticleSystem>().enableEmission);
		Assert.True(c.visible);
		Frames(6);
		Assert.Equal(0, Count(c, "Spark"));
		Assert.False(c.visible);
		Assert.True(c.isActive);
		Frames(9);
		Assert.False(c.isActive);
	}

	[Fact]
	public void SequencerRestartsOnlyOnceTheSequenceCompletes()
	{
		StartGame();
		var spark = Host.RegisterPrefab("Prefabs/Effects/Spark", () => new GameObject("Spark"));
		var ember = Host.RegisterPrefab("Prefabs/Effects/Ember", () => new GameObject("Ember"));
		var c = Fx(Seq(false, new TimedCharacterEffect { type = SpawnGameObject, instantiatedObject = spark },
			new TimedCharacterEffect { type = SpawnGameObject, instantiatedObject = spark, time = 0.1f }),
			Seq(true, new TimedCharacterEffect { type = SpawnGameObject, instantiatedObject = ember }));
		var sequencer = c.GetComponent<EffectSequencer>();
		Frames(2);
		// The first run is still waiting on its 0.1 s spark, so this call does not restart it.
		sequencer.SetCurrentPhase(CharacterEvent.Awake);
		Frames(2);
		Assert.Equal(1, Count(c, "Spark"));
		Frames(4);
		Assert.Equal(2, Count(c, "Spark"));
		Frames(2);
		// The run has completed, so this call restarts it and adds a third spark, while the
		// disposable Ember sequence does not play again.
		sequencer.SetCurrentPhase(CharacterEvent.Awake);
		Frames(1);
		Assert.Equal(3, Count(c, "Spark"));
		Assert.Equal(1, Count(c, "Ember"));
		// EndSequence drops the unfinished run, whose second spark never comes, so the restart
		// adds exactly two for a total of 5.
		sequencer.EndSequence();
		Frames(1);
		sequencer.SetCurrentPhase(CharacterEvent.Awake);
		Frames(8);
		Assert.Equal(5, Count(c, "Spark"));
	}

	[Fact]
	public void EffectsOnMissingPartsAreLogged()
	{
		var p = StartGame();
		// A missing animation or child name is logged as an error naming it, and the run goes on
		// without throwing.
		new TimedCharacterEffect { type = PlayAnimation, stringParam = "nope" }.Run(p);
		new TimedCharacterEffect { type = SetEmit, stringParam = "Nope" }.Run(p);
				Assert.Contains("Error: Player missing animation nope", Host.log);
		Assert.Contains("Error: Transform Nope not found.", Host.log);
	}
}
