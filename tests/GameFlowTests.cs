/*
 * Tests the game's flow in a fresh engine. It covers boot and preloading, saving on pause and
 * quit, memory warnings, and restoring a saved slot. It also covers level changes that carry the
 * player and keep per-level state, session values, enemy counting and range queries. Whether a
 * save happened is told by the slot.save file in the persistent data path. The Enemy and Plain
 * helpers build skeletons and bare entities at points on x, and Near compares positions to within
 * 0.001.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class GameFlowTests : EngineTest
{
    static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual); }
    static bool SlotSaved() { return File.Exists(Path.Combine(Application.persistentDataPath, "slot.save")); }
    static Entity Find(string name) { return GameObject.Find(name).GetComponent<Entity>(); }

    static GameCharacter Enemy(float x)
    {
        return ((GameObject)Object.Instantiate(Resources.Load("Prefabs/Characters/Skeleton"), new Vector3(x, 0, 0), Quaternion.identity)).GetComponent<GameCharacter>();
    }

    static Entity Plain(string name, float x, string stats)
    {
        var e = new GameObject(name).AddComponent<Entity>();
        e.stats = StringTools.ParseVariableList(stats);
        e.transform.position = new Vector3(x, 0, 0);
        return e;
    }

    [Fact]
    public void StartBootsTheGame()
    {
        // Three collector counts are added before boot and never saved.
        Achievements.IncreaseAchievementCount("collector", 3);
        StartGame();
        Assert.Equal(60, Application.targetFrameRate);
        Assert.NotNull(GameObject.Find("Debug").GetComponent<DebugView>());
        Assert.True(GameData.instance.gameRunning);
        Assert.Equal("1", GameData.instance.Get("Current Level"));
        Assert.True(Social.localUser.authenticated);
        // Preload read the progress from disk again, so the unsaved count is gone.
        Assert.Equal(0, Achievements.GetProgress("collector"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ListedAssetsArePreloadedWhenTheGameLoads(bool dontLoadGame)
    {
        var g = new GameObject("Bootstrapper");
        // The object stays inactive while the Bootstrapper is configured, so its Awake runs only
        // on SetActive(true), after the asset list and dontLoadGame are in place.
        g.SetActive(false);
        var boot = g.AddComponent<Bootstrapper>();
        boot.scriptableObjects = new[] { "Events/Intro" };
        boot.dontLoadGame = dontLoadGame;
        g.SetActive(true);
        // With the data files out of reach, only an asset loaded before is found.
        string resources = Host.resourcesPath;
        // Pointing resourcesPath at the persistent data path hides the data files; the finally
        // restores it so later loads still work.
        Host.resourcesPath = Application.persistentDataPath;
        try { Assert.Equal(dontLoadGame, Resources.Load("Events/Intro") == null); }
        finally { Host.resourcesPath = resources; }
        // dontLoadGame also leaves the game not running.
        Assert.Equal(!dontLoadGame, GameData.instance.gameRunning);
    }

    [Fact]
    public void SecondBootstrapperDestroysItselfAndChangesNothing()
    {
        StartGame();
        GameData.instance.Set("Current Level", "2");
        var g = new GameObject("Bootstrapper");
        g.SetActive(false);
        var second = g.AddComponent<Bootstrapper>();
        second.fpsCap = 30;
        second.viewDebugInformation = true;
        g.SetActive(true);
        // The step lets the second Bootstrapper's destruction complete, and Unity's overloaded ==
        // then reports the destroyed component as null.
        Host.Step();
        Assert.True(second == null);
        // Its fpsCap of 30 and debug view were never applied, and the Current Level set earlier
        // stays 2.
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Single(Object.FindObjectsOfType(typeof(DebugView)));
        Assert.Equal("2", GameData.instance.Get("Current Level"));
    }

    [Fact]
    public void RefusedSignInLeavesTheUserSignedOut()
    {
        Host.signIn = false;
        StartGame();
        Assert.False(Social.localUser.authenticated);
    }

    [Fact]
    public void PauseSavesTheSlotAndResumeDoesNot()
    {
        StartGame();
        // Pause(false) is a resume and writes no slot; Pause(true) writes it.
        Host.Pause(false);
        Assert.False(SlotSaved());
        Host.Pause(true);
        Assert.True(SlotSaved());
    }

    [Fact]
    public void QuitSavesTheSlotAndRestoresTimeScale()
    {
        StartGame();
        Time.timeScale = 0.5f;
        // Quitting writes the slot and puts the time scale set to 0.5 back to 1.
        Host.Quit();
        Assert.True(SlotSaved());
        Assert.Equal(1f, Time.timeScale);
    }

    [Theory]
    [InlineData("Memory", false)]
    [InlineData("Low", true)]
    public void OnlyAMemoryWarningUnloadsAssets(string warning, bool kept)
    {
        StartGame();
        Object globals = Resources.Load("Globals");
        Host.SendMessage("Bootstrapper", "ReceivedWarning", warning);
        // ReferenceEquals against a fresh load shows whether the same Globals object survived: a
        // Memory warning yields a new instance and a Low warning the same one.
        Assert.Equal(kept, ReferenceEquals(globals, Resources.Load("Globals")));
    }

    [Fact]
    public void SavedSlotIsRestored()
    {
        GameCharacter player = StartGame();
        // The player is moved and the skeleton's hitpoints set to 3, so a restore can be told
        // apart from a fresh spawn.
        player.transform.position = new Vector3(2, 0, 1);
        var skeleton = (GameCharacter)Find("Skeleton");
        skeleton.hitpoints = 3;
        Vector3 at = skeleton.transform.position;
        GameData.instance.Save();
        // Setting loadGame before reloading Start makes the level come from the slot.
        GameData.loadGame = true;
        Host.LoadLevel("Start");
        GameCharacter restored = GameData.instance.GetPlayer();
        Assert.NotSame(player, restored);
        Assert.True(restored.isPlayerCharacter);
        Assert.Equal("Player", restored.name);
        Near(new Vector3(2, 0, 1), restored.transform.position);
        // Only one PlayerCharacter exists, so the restored player is not joined by a second,
        // spawned one.
        Assert.Single(Object.FindObjectsOfType(typeof(PlayerCharacter)));
        skeleton = (GameCharacter)Find("Skeleton");
        Near(at, skeleton.transform.position);
        Assert.Equal(3, skeleton.hitpoints);
        Host.Step();
        // An item restored lying in the world can be picked up again.
        Assert.NotNull(GameObject.Find("Coin").GetComponent<EntityTrigger>());
    }

    [Fact]
    public void ContinuingWithoutASavedSlotStillStartsTheGame()
    {
        GameData.loadGame = true;
        StartGame();
        Assert.True(GameData.instance.gameRunning);
    }

    [Fact]
    public void LevelChangeCarriesThePlayerAndTheLevelState()
    {
        GameCharacter player = StartGame();
        player.SetStat("Gold", "5");
        Find("Door").SetStat("State", "Open");
        GameData.instance.LoadLevel("Level2");
        // IsPreviousLevel is already true before any frame runs, while the scene switch itself
        // takes frames.
        Assert.True(GameData.IsPreviousLevel());
        Frames(3);
        Assert.Equal("Level2", Application.loadedLevelName);
        GameCharacter carried = GameData.instance.GetPlayer();
        Assert.NotSame(player, carried);
        Assert.Equal("5", carried.GetStat("Gold"));
        // Level2 keeps its own Door state, Closed; going back to Start brings back the Open set
        // there.
        Assert.Equal("Closed", Find("Door").GetStat("State"));
        GameData.instance.LoadLevel("Start");
        Frames(3);
        Assert.Equal("Open", Find("Door").GetStat("State"));
    }

    [Fact]
    public void ATreasureIsRegisteredSoItsLevelStateIsKept()
    {
        StartGame();
        var chest = new GameObject("Chest").AddComponent<Treasure>();
        chest.stats = StringTools.ParseVariableList("State=Closed");
        // Persistent is told to save State and Key, and the step that follows registers the chest.
        chest.gameObject.AddComponent<Persistent>().savedVariables = new[] { "State", "Key" };
        Host.Step();
        chest.SetStat("State", "Collected");
        // LevelEnded stores the chest's State under its name, Chest.
        GameData.instance.LevelEnded();
        Assert.Equal("Collected", GameData.instance.GetLevelDataFor("Chest")["State"]);
        // On a revisit the saved state comes back, and the Key it never had is left out.
        chest.SetStat("State", "Closed");
        chest.GetComponent<Persistent>().Load(GameData.instance.GetLevelDataFor("Chest"));
        Assert.Equal("Collected", chest.GetStat("State"));
    }

    [Fact]
    public void LevelChangeWithoutSavingSpawnsAFreshPlayer()
    {
        StartGame().SetStat("Gold", "5");
        // Passing false drops the carried stats, so the new player has no Gold.
        GameData.instance.LoadLevel("Level2", false);
        Frames(3);
        Assert.False(GameData.instance.GetPlayer().HasStat("Gold"));
    }

    [Fact]
    public void LoadSavedLevelRestoresTheSlotInTheLevelChosenLast()
    {
        StartGame();
        Find("Door").SetStat("State", "Open");
        // Reloading Start records the Open door in the level state before the slot is saved.
        GameData.instance.LoadLevel("Start");
        Frames(2);
        GameData.instance.GetPlayer().transform.position = new Vector3(3, 0, 2);
        GameData.instance.Save();
        // LoadSavedLevel returns to the level loaded last, Start, and sets loadGame.
        GameData.instance.LoadSavedLevel();
        Frames(2);
        Assert.Equal("Start", Application.loadedLevelName);
        Assert.True(GameData.loadGame);
        Near(new Vector3(3, 0, 2), GameData.instance.GetPlayer().transform.position);
        // A slot load does not apply the level state.
        Assert.Equal("Closed", Find("Door").GetStat("State"));
    }

    [Fact]
    public void SteppingOnTheExitTileTakesThePlayerToItsLevel()
    {
        StartGame();
        GameData.instance.LoadLevel("Level2");
        Frames(2);
        // From Level2, 20 frames of left input do not yet reach the exit; 20 more take the player
        // to Start.
        Host.SetAxis("Horizontal", -1);
        Frames(20);
        Assert.Equal("Level2", Application.loadedLevelName);
        Frames(20);
        Assert.Equal("Start", Application.loadedLevelName);
    }

    [Fact]
    public void SaveGameReadsBackWhatItWroteAndNullForMissingOrBrokenFiles()
    {
        var door = new SerializableDictionary<string, SerializableDictionary<string, string>> { { "Door", new SerializableDictionary<string, string> { { "State", "Open" } } } };
        // A nested dictionary, from level to object name to variable, round-trips through
        // levels.save.
        SaveGame.SaveToFile(new SerializableDictionary<string, LevelData> { { "Start", new LevelData { data = door } } }, "levels.save");
        Assert.Equal("Open", ((SerializableDictionary<string, LevelData>)SaveGame.LoadFromFile("levels.save"))["Start"].data["Door"]["State"]);
        // A missing file and a file holding only x both load as null instead of throwing.
        Assert.Null(SaveGame.LoadFromFile("none.save"));
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "bad.save"), "x");
        Assert.Null(SaveGame.LoadFromFile("bad.save"));
    }

    [Fact]
    public void SessionValuesAreKeptByKey()
    {
        GameData.instance.Set("Gold", "1");
        // A second Set on the same key replaces the value.
        GameData.instance.Set("Gold", "2");
        Assert.Equal("2", GameData.instance.Get("Gold"));
    }

    [Fact]
    public void MissingSessionValueThrows()
    {
        // Get on a key that was never set throws instead of returning null.
        Assert.Throws<KeyNotFoundException>(() => GameData.instance.Get("Silver"));
    }

    [Fact]
    public void EnemiesAreCountedAndFound()
    {
        // The DebugView draws the enemy count into Host.gui.
        new GameObject("Debug").AddComponent<DebugView>();
        Entity target = Plain("Target", 0, "Size=0");
        // The near enemy is at -2 and the far one at 3, relative to a Size 0 target at the origin.
        GameCharacter near = Enemy(-2), far = Enemy(3);
        GameData data = GameData.instance;
        Assert.Equal(2, data.monsters);
        Assert.Same(near, data.FindNearestEnemyTo(target));
        // GetRandomEnemy excludes the enemy passed in, so with two enemies it returns the other
        // one.
        Assert.Same(far, data.GetRandomEnemy(near));
        // Enemies are listed in creation order.
        Assert.Equal(new[] { near.gameObject, far.gameObject }, data.GetEnemiesAsGameObjects());
        near.Die(true);
        // The step after the death lets the count fall to 1 and the GUI line update.
        Host.Step();
        Assert.Equal(1, data.monsters);
        Assert.Contains(Host.gui, l => l.EndsWith("Enemies: 1"));
        // With only far left, excluding it leaves nothing, so the result is null.
        Assert.Null(data.GetRandomEnemy(far));
        Assert.Same(far, data.FindNearestEnemyTo(target));
    }

    class Watched : GameData
    {
        /// <summary>
        /// -1 marks that OnAllEnemiesKilled has not run; the override records the monster count at
        /// the moment it does.
        /// </summary>
        public int countAtAllKilled = -1;
        protected override void OnAllEnemiesKilled() { countAtAllKilled = monsters; }
    }

    [Fact]
    public void AllKilledHookRunsBeforeTheLastEnemyIsUncounted()
    {
        var data = ScriptableObject.CreateInstance<Watched>();
        // Setting the private static _instance makes GameData.instance return the Watched object,
        // so its hook sees the deaths.
        typeof(GameData).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, data);
        GameCharacter a = Enemy(1), b = Enemy(2);
        a.Die(true);
        Assert.Equal(-1, data.countAtAllKilled);
        b.Die(true);
        // The hook ran with a count of 1 and the count is 0 afterwards, so it fires before the
        // last enemy is removed.
        Assert.Equal(1, data.countAtAllKilled);
        Assert.Equal(0, data.monsters);
    }

    [Fact]
    public void RangeQueriesTreatSizesTargetAndUntargetablesApart()
    {
        Entity target = Plain("Target", 0, "Size=0.5");
        Entity wide = Plain("Wide", 2.9f, "Size=0.5");
        Entity thin = Plain("Thin", 2.6f, "Size=0");
        Entity ghost = Plain("Ghost", 1, "Size=0");
        // Ghost is made unhittable, and the coin at 0.5 sits inside the target; neither appears in
        // the edge-to-edge query.
        ghost.SetHittable(false);
        var coin = ((GameObject)Object.Instantiate(Resources.Load("Prefabs/Gear/Coin"), new Vector3(0.5f, 0, 0), Quaternion.identity)).GetComponent<Entity>();
        Host.Step();
        // Edge to edge: 2 + 0.5 + 0.5 reaches Wide at 2.9, while 2 + 0 + 0.5 misses Thin at 2.6.
        Assert.Equal(new[] { wide }, GameData.instance.FindEntitiesWithinOf(target, 2));
        // The squared query adds no sizes and keeps Target itself and the untargetables. Squared
        // distances are 0 for Target, 6.76 for Thin, 1 for Ghost and 0.25 for Coin, all under 8,
        // while Wide at 8.41 is left out.
        Assert.Equal(new[] { target, thin, ghost, coin }, GameData.instance.FindEntitiesWithinOfSqr(target, 8));
    }
}
