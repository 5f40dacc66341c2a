/*
 * Checks entities and game characters inside the engine harness that the EngineTest base provides,
 * mostly by stepping frames and then reading velocity, animations, sounds, stats and UI text. Bare
 * entities are made on new objects from newline-separated name=value text, while characters come
 * from prefab clones or from the Skeleton placed by StartGame. Several tests rely on Host.errors
 * to show that a call logged no error. Some tests also read the floater texts and the hpBar
 * through the object named UI. The CharacterStateManager test drives Update by hand after each
 * frame, so that test fixes when a state starts counting and when it is pruned.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CharacterTests : EngineTest
{
    /// <summary>
    /// Loads the named character prefab, clones it at (x, 0, 0) with no rotation and returns the
    /// GameCharacter on the clone.
    /// </summary>
    internal static GameCharacter Spawn(string prefab, float x) =>
        ((GameObject)Object.Instantiate(Resources.Load("Prefabs/Characters/" + prefab), new Vector3(x, 0, 0), Quaternion.identity)).GetComponent<GameCharacter>();
    /// <summary>
    /// Throws when no active object is named Skeleton, since Find then gives null and GetComponent
    /// is called on it.
    /// </summary>
    internal static GameCharacter Skeleton => GameObject.Find("Skeleton").GetComponent<GameCharacter>();
    internal static Vector3 V(Component c) => c.GetComponent<Rigidbody>().velocity;
    /// <summary>
    /// Gives null when the object has no AudioSource; otherwise it gives the name of the clip
    /// currently set on that source.
    /// </summary>
    internal static string Sound(Component c) => c.GetComponent<AudioSource>()?.clip.name;
    /// <summary>
    /// A flinch counts as either of the two hit animations playing.
    /// </summary>
    internal static bool Flinching(GameCharacter c) => c.animation.IsPlaying("hit1") || c.animation.IsPlaying("hit2");
    internal static UIToolkitParser Parser => GameObject.Find("UI").GetComponent<UIToolkitParser>();
    /// <summary>
    /// The texts of all floaters that the UI holds at this moment.
    /// </summary>
    static List<string> Floaters() => Parser.GetUIText().textInstances.ConvertAll(t => t.text);
    /// <summary>
    /// An entity on a plain new object, with no prefab, whose stats are parsed from
    /// newline-separated name=value lines.
    /// </summary>
    static Entity Barrel(string stats)
    {
        var e = new GameObject("Barrel").AddComponent<Entity>();
        e.stats = StringTools.ParseVariableList(stats);
        return e;
    }

    [Fact]
    public void StatsAreSetReadTypedAndRemoved()
    {
        var e = Barrel("Hitpoints=3\nSpeed=1.5");
        e.SetStat("Gold", "4");
        Assert.Equal("4", e.GetStat("Gold"));
        // Hitpoints is 3, so its squared integer is 9.
        Assert.Equal(9, e.GetStatAsSqrInt("Hitpoints"));
        Assert.Equal(1.5f, e.GetStatAsFloat("Speed"));
        // Gold was set to 4, so adding 5 returns 9; Keys is absent, starts from 0 and comes back
        // as 5.
        Assert.Equal(9, e.AddIntStat("Gold", 5));
        Assert.Equal(5, e.AddIntStat("Keys", 5));
        e.RemoveStat("Gold");
        Assert.False(e.HasStat("Gold"));
        // Once Gold is removed, the default 7 is returned and no error is counted, while GetStat
        // on the missing stat counts exactly one error.
        Assert.Equal(7, e.GetStatAsInt("Gold", 7));
        Assert.Equal(0, Host.errors);
        Assert.Null(e.GetStat("Gold"));
        Assert.Equal(1, Host.errors);
    }

    [Fact]
    public void SubEntityStatsAddToTheOwnerAndItsGroups()
    {
        var e = Barrel("Armor=3");
        var a = Barrel("Armor=2\nArmor-head=1");
        var b = Barrel("Armor=1\nLuck=2");
        // b is added twice but counted once: own 3 plus a's 2 plus b's 1 gives 6.
        e.AddSubEntity(a); e.AddSubEntity(b); e.AddSubEntity(b);
        Assert.Equal(6, e.GetStatAsInt("Armor"));
        Assert.True(e.HasStatGroup("Armor"));
        // AddIntStat changes only the entity's own value, 3 + 1 = 4, while GetStatAsInt still adds
        // the sub-entities: 4 + 2 + 1 = 7.
        Assert.Equal(4, e.AddIntStat("Armor", 1));
        Assert.Equal("4", e.GetStat("Armor"));
        Assert.Equal(7, e.GetStatAsInt("Armor"));
        // Without a, Armor is 4 + 1 = 5, and the Armor group no longer shows, since a carried
        // Armor-head.
        e.RemoveSubEntity(a);
        Assert.Equal(5f, e.GetStatAsFloat("Armor"));
        Assert.False(e.HasStatGroup("Armor"));
        // Luck is only on the sub-entity: counted, while GetStat_Safe reads the own dictionary alone.
        Assert.Equal(2, e.GetStatAsInt("Luck"));
        Assert.Null(e.GetStat_Safe("Luck"));
        Assert.Equal(0, Host.errors);
    }

    [Fact]
    public void EntityDataKeepsStatsAsAKeyValueList()
    {
        // The spaces around "Door = open " are dropped, and only the first '=' splits a line, so
        // Code reads as a=b.
        var e = Barrel("Door = open \nCode=a=b");
        e.SetStat("Gold", "2");
        Entity Copy() => ((GameObject)Object.Instantiate(e.gameObject)).GetComponent<Entity>();
        // A stat that is set at run time does not survive Instantiate until Serialize has run, so
        // the copy made after Serialize is the one that carries Gold.
        Assert.False(Copy().HasStat("Gold"));
        e.Serialize();
        var c = Copy();
        Assert.Equal("2", c.GetStat("Gold"));
        Assert.Equal("open", c.GetStat("Door"));
        Assert.Equal("a=b", c.GetStat("Code"));
    }

    [Fact]
    public void StatsSetAfterAwakeAreLoadedIntoTheCharacter()
    {
        var s = Spawn("Skeleton", 0);
        // Stats assigned after the spawn still reach maxHitpoints, hitpoints and speed, through
        // the keys Hitpoints, Current Hitpoints and Movement Speed.
        s.stats = StringTools.ParseVariableList("Hitpoints=7\nCurrent Hitpoints=4\nMovement Speed=3");
        Assert.Equal(7, s.maxHitpoints);
        Assert.Equal(4, s.hitpoints);
        Assert.Equal(3f, s.speed);
    }

    [Fact]
    public void CharacterMovesWhereItsControlsPointAtItsSpeed()
    {
        StartGame();
        var s = Skeleton;
        Frames(10);
        // After ten frames the Skeleton runs toward negative x at speed 1.4 and faces that way.
        Assert.Equal(-1.4f, V(s).x, 3);
        Assert.True(s.transform.forward.x < -0.99f);
        Assert.True(s.animation.IsPlaying("run"));
        Assert.True(s.transform.position.x < 4.85f);
    }

    [Fact]
    public void ACharacterStandsInTheFramesItIsNotMoved()
    {
        StartGame();
        var s = Skeleton;
        Frames(10);
        // One frame after Die, the position is read, and it must not change over the next ten
        // frames.
        s.Die();
        Frames(1);
        Vector3 at = s.transform.position;
        Frames(10);
        Assert.Equal(at, s.transform.position);
    }

    [Fact]
    public void SpeedModifiersAddAndAMultiplierReplacesTheSumBeforeIt()
    {
        StartGame();
        var s = Skeleton;
        // A state added here counts only from the next update, as the state manager test shows, so
        // each change gets two frames before it is read.
        var add = s.characterStates.Add<StatModifierState>(10);
        add.stat = "Movement Speed"; add.modifier = 1;
        Frames(2);
        // With +1 on Movement Speed, the speed of the velocity goes from 1.4 to 2.1.
        Assert.Equal(-2.1f, V(s).x, 3);
        var mul = s.characterStates.Add<StatModifierState>(10);
        mul.stat = "Movement Speed Multiplier"; mul.modifier = 0.25f;
        Frames(2);
        // After the Movement Speed Multiplier state of 0.25 is added, the speed field reads 1.5.
        Assert.Equal(1.5f, s.speed);
    }

    [Fact]
    public void StoppedAndInactiveCharactersStayUntilActivated()
    {
        StartGame();
        var s = Skeleton;
        // Stop zeroes the velocity and switches to the idle animation.
        s.Stop();
        Frames(2);
        Assert.Equal(Vector3.zero, V(s));
        Assert.True(s.animation.IsPlaying("idle"));
        float x = s.transform.position.x;
        // Stop(false) lifts the stop, but while isActive is false the character stays hidden and
        // keeps its x.
        s.Stop(false);
        s.isActive = false;
        Frames(5);
        Assert.False(s.visible);
        Assert.Equal(x, s.transform.position.x);
        // Activate(0.5, true, false) has not made the character active after 25 frames, but it has
        // after 35, and then the walk resumes at 1.4.
        s.Activate(0.5f, true, false);
        Frames(25);
        Assert.False(s.isActive);
        Frames(10);
        Assert.True(s.isActive && s.visible);
        Assert.Equal(-1.4f, V(s).x, 3);
    }

    [Fact]
    public void ACharacterWithoutSkinnedMeshOrControlsHidesAndUpdates()
    {
        // This character has only a Renderer, with no skinned mesh and no controls; it starts
        // hidden when startAsActive is false, shows once isActive is set, and none of these calls
        // may log an error.
        var c = new GameObject("Statue").AddComponent<GameCharacter>();
        c.gameObject.AddComponent<Renderer>();
        c.startAsActive = false;
        Frames(1);
        Assert.False(c.visible);
        c.isActive = true;
        c.SetInteractable(c, ActionType.PickUp);
        Frames(2);
        Assert.True(c.visible);
        c.SetMaterial(new Material("Gold"));
        Assert.Equal(0, Host.errors);
    }

    [Fact]
    public void AnIdleVariationWithoutAClipIsNotPlayed()
    {
        StartGame().Stop();
        var s = Skeleton;
        // The Angry variation has no clip, and asking for it must not log an error.
        s.transform.position = new Vector3(10.5f, 0, 0);
        s.SetIdleAnimationVariation("Angry");
        Frames(2);
        Assert.Equal(0, Host.errors);
    }

    [Fact]
    public void SetAutoVelocityPushesAsGivenUnlessImmobile()
    {
        StartGame();
        var s = Skeleton;
        s.pushAndStunImmune = true;
        // A velocity of 2 along z, scaled by 1.5, gives (0, 0, 3), and pushAndStunImmune does not
        // block it; 33 frames later the walk is back at 1.4, and once the Skeleton is immobile the
        // same call leaves the walk as it is.
        s.SetAutoVelocity(new Vector3(0, 0, 2), 1.5f, 0.5f);
        Frames(2);
        Assert.Equal(new Vector3(0, 0, 3), V(s));
        Frames(33);
        Assert.Equal(1.4f, V(s).magnitude, 3);
        s.immobile = true;
        s.SetAutoVelocity(new Vector3(0, 0, 2), 1.5f, 0.5f);
        Frames(2);
        Assert.Equal(1.4f, V(s).magnitude, 3);
    }

    [Fact]
    public void DamageAndHealingChangeHitpointsAndDeathRemovesTheEnemy()
    {
        StartGame();
        var s = Skeleton;
        int enemies = GameData.instance.monsters;
        // The Skeleton starts with 5 hitpoints, so 3 damage leaves "2" and shows a floater reading
        // 3.
        s.ReduceHP(3);
        Assert.Equal("2", s.GetStat("Current Hitpoints"));
        Assert.Contains("3", Floaters());
        // Healing stops at the maximum of 5, yet the floater shows the full +10; healing at full
        // hitpoints adds no floater at all.
        s.RecoverHP(10);
        Assert.Equal(5, s.hitpoints);
        Assert.Contains("+10", Floaters());
        int n = Floaters().Count;
        s.RecoverHP(1);
        Assert.Equal(n, Floaters().Count);
        // Six damage kills: hitpoints stop at 0, the monster count drops by one and the Death clip
        // is set; more damage on the dead Skeleton does not count the death again.
        s.ReduceHP(6);
        Assert.True(s.isDead);
        Assert.Equal(0, s.hitpoints);
        Assert.Equal(enemies - 1, GameData.instance.monsters);
        Assert.Equal("Death", Sound(s));
        s.ReduceHP(1);
        Assert.Equal(enemies - 1, GameData.instance.monsters);
        // The dead object still exists after 110 frames and is gone 15 frames later.
        Frames(110);
        Assert.True(s);
        Frames(15);
        Assert.False(s);
    }

    [Fact]
    public void ThePlayersDamageShowsOnTheBarAndAsAFloater()
    {
        var p = StartGame();
        p.ReduceHP(4);
        Assert.Contains("4", Floaters());
        Assert.Equal(0.6f, Parser.GetElement<UIProgressBar>("hpBar").value, 3);
    }

    [Fact]
    public void QuickDeathOnlyDeregistersTheEnemy()
    {
        StartGame();
        var s = Skeleton;
        int enemies = GameData.instance.monsters;
        // A quick death only lowers the monster count: hitpoints stay at 5, the object is still
        // there after 200 frames and no sound is set.
        s.Die(true);
        Assert.Equal(enemies - 1, GameData.instance.monsters);
        Assert.Equal(5, s.hitpoints);
        Frames(200);
        Assert.True(s);
        Assert.Null(Sound(s));
    }

    [Fact]
    public void CharactersWithoutHitpointsKeepThemAndLive()
    {
        StartGame();
        var s = Skeleton;
        // With hasHitpoints false, damage leaves hitpoints untouched and the Skeleton alive.
        s.hasHitpoints = false;
        s.ReduceHP(9);
        Assert.Equal(5, s.hitpoints);
        Assert.False(s.isDead);
    }

    [Fact]
    public void AHitPushesStunsAndFlinches()
    {
        var p = StartGame();
        var s = Skeleton;
        // The Skeleton is stopped first, so the x velocity of 3 after two frames is the push
        // alone; once the stun ends, the walk at -1.4 is back even though Stop was called before
        // the hit.
        s.Stop();
        s.Hit(p);
        Assert.Equal("hit-barrel", Sound(s));
        Assert.True(Flinching(s));
        Frames(2);
        Assert.Equal(3f, V(s).x, 3);
        Assert.True(s.characterStates.Has(BaseState.StateType.Stunned));
        Frames(35);
        Assert.False(s.characterStates.Has(BaseState.StateType.Stunned));
        Assert.Equal(-1.4f, V(s).x, 3);
    }

    [Fact]
    public void ResistsDividePushAndStunAndIgnoreResistSparesOnlyThePush()
    {
        var p = StartGame();
        var s = Skeleton;
        // With each resist at 2, the push speed of 3 is halved to 1.5, and the walk comes back
        // within 20 frames.
        s.SetStat("Push Speed Resist", "2"); s.SetStat("Push Time Resist", "2"); s.SetStat("Stun Time Resist", "2");
        s.Hit(p);
        Frames(1);
        Assert.Equal(1.5f, V(s).x, 3);
        Frames(19);
        Assert.Equal(-1.4f, V(s).x, 3);
        // With the last argument true, the push keeps its full 3 despite the resist, and no stun
        // is in place 20 frames later.
        s.HitTaken(Vector3.right, 3, 0.5f, 0.5f, true);
        Frames(20);
        Assert.Equal(3f, V(s).x, 3);
        Assert.False(s.characterStates.Has(BaseState.StateType.Stunned));
    }

    [Fact]
    public void ImmuneCharactersAreNeitherPushedNorStunnedButFlinch()
    {
        var p = StartGame();
        var s = Skeleton;
        // An immune Skeleton still flinches, but it gets no velocity and no stun.
        s.pushAndStunImmune = true;
        s.Hit(p);
        Frames(1);
        Assert.True(Flinching(s));
        Assert.Equal(Vector3.zero, V(s));
        Assert.False(s.characterStates.Has(BaseState.StateType.Stunned));
    }

    [Fact]
    public void HitsFromItselfOrOnUnhittableOrDeadCharactersDoNothing()
    {
        var p = StartGame();
        var s = Skeleton;
        // Three hits do nothing here: one from the Skeleton itself, one while SetHittable(false)
        // holds, which also clears targetable, and one after a quick death.
        s.Hit(s);
        s.SetHittable(false);
        s.Hit(p);
        Assert.False(s.targetable);
        Assert.Null(Sound(s));
        s.SetHittable(true);
        s.Die(true);
        s.Hit(p);
        Assert.False(Flinching(s));
    }

    [Fact]
    public void StatesCountFromTheNextUpdateAndArePrunedAfterExpiring()
    {
        var m = new CharacterStateManager();
        // Before any Add, GetStates gives null; after the first Add, a type with no states gives
        // an empty result instead.
        Assert.Null(m.GetStates<StunnedState>());
        var stun = m.Add<StunnedState>(0.04f);
        Assert.Empty(m.GetStates<StatModifierState>());
        // A state added now does not count until Update runs after a frame.
        Assert.False(m.Has(BaseState.StateType.Stunned));
        Frames(1); m.Update();
        Assert.True(m.Has(BaseState.StateType.Stunned));
        // Is on the stun alone is false for the combined mask, so Is needs every flag given.
        Assert.False(stun.Is(CharacterState.STUNNED | CharacterState.STAT_MODIFIER));
        m.Add<StatModifierState>(1);
        Frames(1); m.Update();
        Assert.True(m.Has(CharacterState.STUNNED | CharacterState.STAT_MODIFIER));
        Frames(1); m.Update();
        // The 0.04 stun counts for two updates but not for the third, and it stays listed until
        // one more Update prunes it.
        Assert.False(m.Has(BaseState.StateType.Stunned));
        Assert.Single(m.GetStates<StunnedState>());
        m.Update();
        Assert.Empty(m.GetStates<StunnedState>());
    }

    [Fact]
    public void ExperienceRaisesTheLevelOneStepPerAward()
    {
        var s = Spawn("Skeleton", 0);
        Assert.Equal(1, s.GetLevel());
        Assert.Equal(100, s.GetNextLevelExperience());
        // 160 XP lifts the level by one only, from 1 to 2, with 250 as the next threshold; 0.4
        // matches (160 - 100) / (250 - 100).
        s.AwardXP(160);
        Assert.Equal(2, s.GetLevel());
        Assert.Equal(250, s.GetNextLevelExperience());
        Assert.Equal(0.4f, s.GetRelativeExperienceNeededForNextLevel(), 4);
        // Another 400 makes 560 in total, and again the level rises by one step only.
        s.AwardXP(400);
        Assert.Equal(3, s.GetLevel());
        Assert.Equal(560, s.GetCurrentExperience());
        // Setting a new level table moves the next threshold to 500.
        s.SetLevels(new[] { 0, 0, 10, 20, 30, 40 });
        Assert.Equal(500, s.GetNextLevelExperience());
    }
}
