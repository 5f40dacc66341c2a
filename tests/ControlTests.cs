/*
 * Exercises the character controls in a fresh engine: the skeleton's AI modes, keyboard and mobile
 * stick input, follower, tap-to-move and NPC controls, enemy targeting, and melee attacks and
 * range checks. Most tests load the start scene through StartGame, drive input through Host, and
 * advance time with Frames, where each frame is 1/60 s. Three helpers do the setup. Build makes a
 * bare character with a chosen control, Charging puts a skeleton in charge mode beside the stopped
 * player, and Tap presses and releases the mouse over a world point.
 */
using UnityEngine;
using Xunit;
using static CharacterTests;

public class ControlTests : EngineTest
{
    /// <summary>
    /// Creates a bare character at (x, 0, 0) with stats parsed from a newline-separated Name=Value
    /// list, and adds the control component T last, after position and stats are set.
    /// </summary>
    static GameCharacter Build<T>(string name, float x, string stats) where T : BaseControls
    {
        var c = new GameObject(name).AddComponent<GameCharacter>();
        c.transform.position = new Vector3(x, 0, 0);
        c.stats = StringTools.ParseVariableList(stats);
        c.gameObject.AddComponent<T>();
        return c;
    }

    /// <summary>
    /// Stops the player and sets it immune to push and stun before moving the skeleton to (x, y, 0)
    /// and switching its AI to charge; returns the skeleton.
    /// </summary>
    static GameCharacter Charging(GameCharacter p, float x, float y = 0)
    {
        p.Stop();
        p.pushAndStunImmune = true;
        var s = Skeleton;
        s.transform.position = new Vector3(x, y, 0);
        s.GetComponent<AIControl>().SetMode(AIMode.Charge);
        return s;
    }

    /// <summary>
    /// Holds the mouse down over the screen point of a world position for one frame and releases it
    /// the next, two 1/60 s steps in all.
    /// </summary>
    static void Tap(Vector3 at)
    {
        Host.SetMouse(Camera.main.WorldToScreenPoint(at), true);
        Frames(1);
        Host.SetMouse(Camera.main.WorldToScreenPoint(at), false);
        Frames(1);
    }

    [Fact]
    public void SkeletonFollowsThenStandsThenChargesThePlayer()
    {
        // The returned player is stopped before the skeleton's modes are timed; 30 frames are half
        // a second.
        StartGame().Stop();
        var s = Skeleton;
        Frames(30);
        Assert.Equal(-1.4f, V(s).x, 3);
        // After 125 more frames, about 2.08 s and 155 frames in all, the skeleton stands still.
        Frames(125);
        Assert.Equal(Vector3.zero, V(s));
        // At 280 frames in total it charges at -2 on x, faster than the -1.4 it followed at.
        Frames(125);
        // Charge's 1.5 vector is normalized by GameCharacter.HandleMovement, so it runs at full speed.
        Assert.Equal(-2f, V(s).x, 3);
    }

    [Fact]
    public void FollowIgnoresAPlayerTenUnitsAway()
    {
        StartGame().Stop();
        var s = Skeleton;
        // Moved out to x = 10.5, the skeleton does not move during half a second.
        s.transform.position = new Vector3(10.5f, 0, 0);
        Frames(30);
        Assert.Equal(Vector3.zero, V(s));
    }

    [Fact]
    public void ChargingSkeletonAttacksOncePerAttackSpeed()
    {
        var s = Charging(StartGame(), 0.3f);
        int attacks = 0;
        bool was = false;
        // 210 frames are 3.5 s; an attack is counted only on the frame its animation starts, when
        // now is true and was false, so a long clip counts once.
        for (int i = 0; i < 210; i++)
        {
            Frames(1);
            bool now = s.animation.IsPlaying("attack");
            if (now && !was) attacks++;
            was = now;
        }
        Assert.Equal(3, attacks);
    }

    [Fact]
    public void KeyboardMovesThePlayerRelativeToTheCameraAndAttacks()
    {
        var p = StartGame();
        var d = p.GetComponent<DirectionalPadControls>();
        // Euler(50, 90, 0) pitches the camera down 50 degrees and yaws it 90, so its forward on
        // the ground points along +x; up on the Vertical axis then moves the player along +x at 4
        // and not along z.
        Camera.main.transform.rotation = Quaternion.Euler(new Vector3(50, 90, 0));
        Host.SetAxis("Vertical", 1);
        Frames(3);
        Assert.Equal(4f, V(p).x, 3);
        Assert.Equal(0f, V(p).z, 3);
        // With Fire1 still held, GetAttack is true on the first frame and false on the next, so it
        // reports the press and not the held button.
        Host.SetButton("Fire1", true);
        Frames(1);
        Assert.True(d.GetAttack());
        Frames(1);
        Assert.False(d.GetAttack());
    }

    [Fact]
    public void DontMoveWhenAttackingHoldsThePlayerInTheFrameOfTheAttack()
    {
        var p = StartGame();
        // With dontMoveWhenAttacking set, the player moving right for three frames must come to a
        // stop once the attack registers.
        p.GetComponent<DirectionalPadControls>().dontMoveWhenAttacking = true;
        Host.SetAxis("Horizontal", 1);
        Frames(3);
        Host.SetButton("Fire1", true);
        // The controller takes the press in its Update after the player's, so the player moves on it a frame later.
        Frames(2);
        Assert.Equal(Vector3.zero, V(p));
    }

    [Fact]
    public void OnMobileAStickTapFiresOnceAndReArmsInTheDeadZone()
    {
        // Switching to Android before the game starts brings in the on-screen stick that
        // Controller.player reads.
        Host.SetPlatform(RuntimePlatform.Android);
        StartGame().Stop();
        var c = Controller.player;
        Rect r = Parser.GetElement<UIJoystick>("stick").frame;
        void Push(bool down)
        {
            // Presses at 90% of the stick's width and at its vertical middle; the rect's y counts
            // from the top while mouse y counts from the bottom, hence Screen.height - r.y -
            // r.height / 2. Each press or release lasts two frames.
            Host.SetMouse(new Vector3(r.x + r.width * 0.9f, Screen.height - r.y - r.height / 2, 0), down);
            Frames(2);
        }
        Push(true);
        // The first read returns the tap and consumes it, so a second read in the same frame is
        // false.
        Assert.True(c.GetTap(Controller.RIGHT));
        Assert.False(c.GetTap(Controller.RIGHT));
        // Keeping the stick pushed gives no new tap.
        Push(true);
        Assert.False(c.GetTap(Controller.RIGHT));
        // Letting go back into the dead zone re-arms the tap, so the next push fires RIGHT again
        // and not LEFT.
        Push(false);
        Push(true);
        Assert.True(c.GetTap(Controller.RIGHT));
        Assert.False(c.GetTap(Controller.LEFT));
    }

    [Fact]
    public void AVirtualControllerSwitchedToHardwareReadsEveryButton()
    {
        var c = Controller.Get(new GameObject("Controller"), true);
        // After switching to hardware, a Fire2 press is enough for GetAnyButtonDown.
        c.SetVirtualController(false);
        Host.SetButton("Fire2", true);
        Frames(1);
        Assert.True(c.GetAnyButtonDown());
    }

    [Fact]
    public void SmoothTurnsSwingTheHeadingAndStopWithTheStick()
    {
        var p = StartGame();
        var d = p.GetComponent<DirectionalPadControls>();
        // smoothTurns with turnSpeed 6 swings the heading over several frames, and
        // matchDirectionAndVelocityLength keeps the speed at its full length while it turns.
        d.smoothTurns = true; d.turnSpeed = 6; d.matchDirectionAndVelocityLength = true;
        Host.SetAxis("Horizontal", -1);
        // One second of left input settles the player at -4 on x.
        Frames(60);
        Assert.Equal(-4f, V(p).x, 2);
        Host.SetAxis("Horizontal", 0);
        Host.SetAxis("Vertical", 1);
        // Four frames into the turn toward up, the heading lies between left and up, with x still
        // below -1 and z above 1, while the length stays 4.
        Frames(4);
        Assert.True(V(p).x < -1 && V(p).z > 1);
        Assert.Equal(4f, V(p).magnitude, 3);
        // Releasing the stick stops the player within two frames rather than letting it finish the
        // turn.
        Host.SetAxis("Vertical", 0);
        Frames(2);
        Assert.Equal(Vector3.zero, V(p));
    }

    [Fact]
    public void UIRefusingInputStopsPlayerMovesAndAttacks()
    {
        var p = StartGame();
        // With the UI refusing input, three frames of right and Fire1 give neither movement nor an
        // attack.
        UIBase.instance.acceptInput = false;
        Host.SetAxis("Horizontal", 1);
        Host.SetButton("Fire1", true);
        Frames(3);
        Assert.Equal(Vector3.zero, V(p));
        Assert.False(p.GetComponent<DirectionalPadControls>().GetAttack());
    }

    [Fact]
    public void FollowerWalksToThePlayerAndStopsAtItsThreshold()
    {
        StartGame().Stop();
        // Starting at x = 4 with Movement Speed 2, half a second moves it to 3. The following 1.5
        // s is more than the one second it needs to reach the Threshold of 1, where it stops
        // between 0.95 and 1.
        var c = Build<FollowPlayerControls>("Companion", 4, "Movement Speed=2\nThreshold=1");
        Frames(30);
        Assert.Equal(-2f, V(c).x, 3);
        Frames(90);
        Assert.Equal(Vector3.zero, V(c));
        Assert.InRange(c.transform.position.x, 0.95f, 1f);
    }

    [Fact]
    public void FollowerAttacksThePlayerWithinItsAttackRange()
    {
        StartGame();
        var c = new GameObject("Companion").AddComponent<GameCharacter>();
        c.stats = StringTools.ParseVariableList("Attack Range=2");
        c.gameObject.AddComponent<MeleeAttack>();
        var f = c.gameObject.AddComponent<FollowPlayerControls>();
        // No frame runs here, so GetAttack is checked straight from the positions: 1.8 and 2.2 on
        // x lie either side of the Attack Range of 2.
        c.transform.position = new Vector3(1.8f, 0, 0);
        Assert.True(f.GetAttack());
        c.transform.position = new Vector3(2.2f, 0, 0);
        Assert.False(f.GetAttack());
    }

    [Fact]
    public void TapToMoveWalksToATappedPlaneAndADoubleTapCharges()
    {
        var cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        // The camera sits 10 units up and looks straight down, with a pitch of 90, onto the plane.
        cam.transform.position = new Vector3(0, 10, 0);
        cam.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));
        var plane = new GameObject("Plane").AddComponent<Collider>();
        // The box is 0.1 thick and centred at -0.05, so its top face lies at y = 0, the height of
        // every tapped point.
        plane.size = new Vector3(20, 0.1f, 20);
        plane.center = new Vector3(0, -0.05f, 0);
        var c = Build<TapToMoveControl>("Walker", 0, "Movement Speed=2");
        var t = c.GetComponent<TapToMoveControl>();
        // The Renderer gives the walker a material whose colour the test reads.
        c.gameObject.AddComponent<Renderer>();
        Frames(60);
        Tap(new Vector3(4, 0, 0));
        Frames(1);
        // The walk starts at the Movement Speed of 2.
        Assert.Equal(2f, V(c).x, 3);
        // 120 frames are 2 s, enough at 2 units/s to cover the 4 units, after which the walker
        // stands.
        Frames(120);
        Assert.Equal(Vector3.zero, V(c));
        // Two taps on the origin make a double tap. The walker, now at 4, charges toward it at -6,
        // three times its Movement Speed, and attacks.
        Tap(Vector3.zero);
        Tap(Vector3.zero);
        Frames(1);
        Assert.Equal(-6f, V(c).x, 3);
        Assert.True(t.GetAttack());
        Frames(30);
        // Half a second after the charge the material is gray, and a tap made then starts no walk.
        Assert.Equal(Color.gray, c.renderer.material.color);
        Tap(new Vector3(4, 0, 0));
        Assert.Equal(Vector3.zero, V(c));
        Frames(120);
        // Two seconds later the material is green.
        Assert.Equal(Color.green, c.renderer.material.color);
    }

    [Fact]
    public void NPCsNeverMoveOrAttack()
    {
        var c = Build<NPCControl>("Villager", 2, "Movement Speed=2");
        Frames(30);
        // Despite a Movement Speed of 2, the NPC stays at x = 2 through half a second.
        Assert.Equal(2f, c.transform.position.x);
        Assert.False(c.GetComponent<NPCControl>().GetAttack());
    }

    [Fact]
    public void EnemyTargetingPicksThePlayerAndFiltersByType()
    {
        var p = StartGame();
        var t = Skeleton.GetComponent<EnemyTargeting>();
        // The player counts as a GameCharacter and a PlayerCharacter but not as an Item, so the
        // Item queries give null and empty.
        Assert.Same(p, t.GetTarget<GameCharacter>());
        Assert.Null(t.GetTarget<Item>());
        Assert.Equal(new[] { p }, t.GetTargets<PlayerCharacter>());
        Assert.Empty(t.GetTargets<Item>());
        // Destroy takes effect at the end of the frame, so a frame runs before the lost player is
        // checked.
        Object.Destroy(p.gameObject);
        Frames(1);
        Assert.Null(t.GetTarget<GameCharacter>());
        Assert.Empty(t.GetTargets<GameCharacter>());
        var q = GameData.instance.CreatePlayer(new GameObject("Spawn2").transform);
        // A player created afterwards is returned by GetTarget without any frame in between.
        Assert.Same(q, t.GetTarget());
    }

    [Fact]
    public void NoTargetingSelectsNothing()
    {
        var t = new GameObject("Sign").AddComponent<NoTargeting>();
        Assert.Null(t.GetTarget<Entity>());
        // Unlike EnemyTargeting, which returns an empty list, NoTargeting returns null from
        // GetTargets.
        Assert.Null(t.GetTargets());
    }

    [Fact]
    public void MeleeAttackHitsTheTargetInRange()
    {
        var p = StartGame();
        var s = Charging(p, 0.4f);
        // Runs up to 90 frames (1.5 s) until the attack animation starts on the skeleton 0.4 from
        // the player.
        for (int i = 0; i < 90 && !s.animation.IsPlaying("attack"); i++)
            Frames(1);
        Assert.True(s.animation.IsPlaying("attack"));
        Assert.Equal("Attack", Sound(s));
        Assert.Equal("hit-barrel", Sound(p));
        Assert.True(Flinching(p));
    }

    [Theory]
    [InlineData("dead", false)]
    [InlineData("airborne", false)]
    [InlineData("air attacker", true)]
    [InlineData("interactable", false)]
    [InlineData("flinching", false)]
    public void MeleeAttackNeedsAGroundedFreeLivingAttacker(string gate, bool attacks)
    {
        var p = StartGame();
        // The air cases lift the skeleton 0.3 off the ground. Only the air attacker gets
        // canAttackInAir, so it is the one case that hits.
        var s = Charging(p, 0.3f, gate.StartsWith("air") ? 0.3f : 0);
        s.GetComponent<MeleeAttack>().canAttackInAir = attacks;
        if (gate == "dead") s.Die(true);
        if (gate == "interactable") s.SetInteractable(p, ActionType.PickUp);
        // A hit1 clip lengthened to 9 s keeps the skeleton flinching through all 90 frames.
        if (gate == "flinching") { s.animation["hit1"].length = 9; s.animation.Play("hit1"); }
        Frames(90);
        // A sound on the player marks a landed hit.
        Assert.Equal(attacks, Sound(p) != null);
    }

    [Fact]
    public void RangeAddsBothSizesWhileSqrRangeIsSquared()
    {
        var s = Spawn("Skeleton", 0);
        var t = Spawn("Skeleton", 1.4f);
        // Two skeletons stand 1.4 apart, each of Size 0.5.
        s.SetStat("Size", "0.5"); t.SetStat("Size", "0.5");
        var m = s.GetComponent<MeleeAttack>();
        Assert.True(m.IsWithinRange(t));
        // With a range of 0.3 the reach is 0.3 + 0.5 + 0.5 = 1.3, short of 1.4.
        Assert.False(m.IsWithinRange(t, 0.3f));
        Assert.False(m.IsWithinRange(null));
        // The squared distance is 1.4 × 1.4 = 1.96, under 2 but over 1.4, so the squared check
        // compares it with the given value and adds no sizes.
        Assert.True(m.IsWithinSqrRange(t, 2));
        Assert.False(m.IsWithinSqrRange(t, 1.4f));
    }
}
