/*
 * Loads the UI scene on a chosen platform and checks the parsed layout: positions, groups,
 * platform-specific blocks, stat bindings and coordinate arithmetic. Further tests drive the
 * running game's UI: touch controls, messages, damage floaters, the HP bar, fades and achievement
 * panels. The helpers look up the parser on the "UI" object on each call, so they read whatever
 * the latest load or refresh built. Layout positions measure y negatively downward from the
 * top-left, while screen input and WorldToScreenPoint measure y upward from the bottom.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>UIToolkitParser on the shipped layout, and UIManager, the game's UIBase.</summary>
public class UITests : EngineTest
{
	static UIToolkitParser Parser { get { return GameObject.Find("UI").GetComponent<UIToolkitParser>(); } }

	static UIToolkitParser ParseLayout(RuntimePlatform platform)
	{
		// The platform is set before loading so the parse already sees it; one Step completes the
		// scene's start-up.
		Host.SetPlatform(platform);
		Host.RegisterScene("UI", GameUI.Build);
		Host.LoadLevel("UI");
		Host.Step();
		return Parser;
	}

	static T Get<T>(string name) { return Parser.GetElement<T>(name); }

	static Vector2 At(string name) { return Get<UIObject>(name).position; }

	static List<UITextInstance> Texts()
	{
		return Parser.GetUIText().textInstances;
	}

	/// <summary>A press on screen at the layout's top-left point p.</summary>
	static void Touch(Vector2 p, bool down)
	{
		// Screen y runs upward, so a point p.y down from the layout's top becomes Screen.height -
		// p.y.
		Host.SetMouse(new Vector3(p.x, Screen.height - p.y, 0), down);
	}

	[Fact]
	public void ParsesTheShippedLayout()
	{
		ParseLayout(RuntimePlatform.LinuxPlayer);
		Assert.Equal(new Vector2(20, -20), At("hpBar"));
		Assert.Equal(new Vector2(120, -60), At("targetMaxHp"));
		Assert.Equal(new Vector2(112, -598), At("messageBox"));
		Assert.Equal(new Vector2(152, -638), At("messageText"));
		Assert.Equal(new Rect(0, 0, 2048, 2048), Get<UISprite>("fade").frame);
		// Group members come back in the order the layout declares them.
		Assert.Equal(new[] { "messageBox", "speaker", "messageText" }, System.Array.ConvertAll(Parser.GetGroup<UIObject>("message"), o => o.name));
		Assert.Equal(Strings.Get("keysHint"), Get<UITextInstance>("hint").text);
		Assert.True(Get<UITextInstance>("speaker").hidden);

		var e = new GameObject("E");
		e.AddComponent<EntityData>().stats = StringTools.ParseVariableList("Hitpoints=7");
		// Bindings read the target entity's stats: Hitpoints=7 fills targetMaxHp, while targetHp
		// stays empty for an entity that has only that stat.
		Parser.UpdateBindings(e.AddComponent<Entity>());
		Assert.Equal("7", Get<UITextInstance>("targetMaxHp").text);
		Assert.Equal("", Get<UITextInstance>("targetHp").text);
	}

	[Fact]
	public void RefreshPlacesElementsForANewScreen()
	{
		ParseLayout(RuntimePlatform.LinuxPlayer);
		var box = Get<UIObject>("messageBox");
		Host.SetScreen(800, 600);
		// Refresh reuses the existing element objects and recomputes their positions for the
		// 800x600 screen, moving the message box from y -598 to -430.
		Parser.RefreshUI();
		Assert.Same(box, Get<UIObject>("messageBox"));
		Assert.Equal(new Vector2(0, -430), At("messageBox"));
		Assert.Equal(new Vector2(100, -100), At("achievementsBox"));
	}

	[Fact]
	public void AStickAndAScaleOutsideAGroupSurviveARefresh()
	{
		Host.RegisterScene("UI", GameUI.Build);
		Host.LoadLevel("UI");
		// A layout of its own, without groups, so no '#endgroup' clears the scale between the passes.
		typeof(TextAsset).GetProperty("text").SetValue(Parser.UILayout, "#atlas: hud\n#scale: pad, 2\njoystick: pad, 20, 20, stickBase, stick");
		// No parsed callback runs for this private layout.
		Parser.SetParsedDelegate(null);
		Host.Step();
		Parser.RefreshUI();
		// The joystick declared after "#scale: pad, 2" must still be scaled by 2 once RefreshUI
		// parses again, with no errors logged.
		Assert.Equal(Vector3.one * 2, Get<UIJoystick>("pad").scale);
		Assert.Equal(0, Host.errors);
	}

	[Theory]
	[InlineData(RuntimePlatform.Android, true)]
	[InlineData(RuntimePlatform.IPhonePlayer, true)]
	[InlineData(RuntimePlatform.WP8Player, true)]
	[InlineData(RuntimePlatform.MetroPlayerX64, true)]
	[InlineData(RuntimePlatform.WindowsPlayer, false)]
	public void PlatformBlocksAndHooks(RuntimePlatform platform, bool mobile)
	{
		ParseLayout(platform);
		// Mobile platforms get the joystick and action button, desktop gets the keys hint instead,
		// and the achievement popup sits in the same place on both.
		Assert.Equal(mobile, Get<UIJoystick>("stick") != null);
		Assert.Equal(!mobile, Get<UITextInstance>("hint") != null);
		if (mobile)
		{
			Assert.Equal(new Rect(20, 620, 128, 128), Get<UIJoystick>("stick").frame);
			Assert.Equal(new Vector2(908, -652), At("action"));
		}
		else
			Assert.Equal(new Vector2(20, -718), At("hint"));
		Assert.Equal(new Vector2(312, -20), At("achievementBox"));
		Assert.Equal(new Vector2(320, -28), At("achievementIcon"));
	}

	[Fact]
	public void CoordinateRules()
	{
		var p = ParseLayout(RuntimePlatform.LinuxPlayer);
		// Multiplication and division bind tighter: 10 - 2*3 = 4 and 2 + 3*4 = 14; equal operators
		// run left to right, 1 - 2 + 3 = 2, and a minus at the start or after an operator is a
		// sign.
		Assert.Equal(4, p.StringToCoordinate("10-2*3"));
		Assert.Equal(14, p.StringToCoordinate("2+3*4"));
		Assert.Equal(3.5f, p.StringToCoordinate("7/2"));
		Assert.Equal(-5, p.StringToCoordinate(" -5 "));
		Assert.Equal(-6, p.StringToCoordinate("-2*3"));
		Assert.Equal(-12, p.StringToCoordinate("6*-2"));
		Assert.Equal(-4, p.StringToCoordinate("8/-2"));
		Assert.Equal(-2, p.StringToCoordinate("1+-3"));
		Assert.Equal(2, p.StringToCoordinate("1-2+3"));
		// Unparseable text yields 0 and logs one error.
		Assert.Equal(0, p.StringToCoordinate("nothing"));
		Assert.Equal(1, Host.errors);
		// The flag picks the axis the percentage is taken from: 50% is 512 with true and 384 with
		// false, so "50%-10" gives 502 and 374 and "10+50%" gives 522.
		Assert.Equal(502, p.ParseCoordinate("50%-10", true));
		Assert.Equal(374, p.ParseCoordinate("50%-10", false));
		Assert.Equal(522, p.ParseCoordinate("10+50%", true));

		string command;
		string[] args;
		// Command and arguments are lowercased, the command ends at the first colon, and arguments
		// split on commas and are trimmed, so "b:C" stays one argument with its colon.
		UIParser.ParseCommand("Text: A, b:C ,d", out command, out args, true);
		Assert.Equal("text", command);
		Assert.Equal(new[] { "a", "b:c", "d" }, args);
		// A line with no colon is all command and gives null args.
		UIParser.ParseCommand("#endgroup", out command, out args, false);
		Assert.Equal("#endgroup", command);
		Assert.Null(args);
	}

	[Fact]
	public void StickAndActionButtonDriveThePlayer()
	{
		Host.SetPlatform(RuntimePlatform.Android);
		GameCharacter player = StartGame();
		float x = player.transform.position.x;
		Rect stick = Get<UIJoystick>("stick").frame;
		// A touch at 90% of the stick's width and half its height pushes right; after thirty
		// frames the player must have moved more than half a unit in x.
		Touch(new Vector2(stick.x + stick.width * 0.9f, stick.y + stick.height / 2), true);
		Frames(30);
		Assert.True(player.transform.position.x > x + 0.5f);
		// Releasing and stepping clears the stick before the action button, whose layout position
		// is (908, -652), is pressed at (950, 700).
		Touch(Vector2.zero, false);
		Host.Step();
		Touch(new Vector2(950, 700), true);
		Host.Step();
		Assert.True(Get<UIButton>("action").highlighted);
		Assert.True(Controller.player.GetAnyButtonDown());
	}

	[Fact]
	public void MessageShowsUntilAPress()
	{
		StartGame();
		UIBase ui = UIBase.instance;
		ui.ShowMessage(Strings.Get("intro"));
		Host.Step();
		Assert.True(ui.IsMessageShowing());
		Assert.False(Get<UIObject>("messageBox").hidden);
		Assert.Equal("Find the coin!", Get<UITextInstance>("messageText").text);
		Assert.True(Get<UITextInstance>("speaker").hidden);
		// Space dismisses the message and hides its text.
		Host.SetKey(KeyCode.Space, true);
		Host.Step();
		Assert.False(ui.IsMessageShowing());
		Assert.True(Get<UIObject>("messageText").hidden);

		ui.SetActor("Guard");
		ui.ShowMessage("Halt");
		Frames(2);
		Assert.True(ui.IsMessageShowing());
		Assert.Equal("Guard", Get<UITextInstance>("speaker").text);
		Assert.False(Get<UIObject>("speaker").hidden);
		// Space is still held from the first message and the new message stayed up for two frames,
		// so it is released and pressed again; only a fresh press dismisses.
		Host.SetKey(KeyCode.Space, false);
		Host.Step();
		Host.SetKey(KeyCode.Space, true);
		Host.Step();
		Assert.False(ui.IsMessageShowing());
	}

	[Fact]
	public void HitShowsAFloaterThatRisesFadesAndGoes()
	{
		StartGame();
		var skeleton = GameObject.Find("Skeleton").GetComponent<GameCharacter>();
		UIBase.instance.SetTarget(skeleton);
		Assert.Equal("5", Get<UITextInstance>("targetHp").text);
		// ReduceHP spawns a floater showing the damage, placed at the screen point half a unit
		// above the skeleton with y moved into layout space.
		skeleton.ReduceHP(1);
		UITextInstance floater = Texts().Find(t => t.text == "1");
		Vector3 start = floater.position, screen = Camera.main.WorldToScreenPoint(skeleton.transform.position + Vector3.up * 0.5f);
		Assert.Equal(new Vector2(screen.x, screen.y - Screen.height), (Vector2)start);
		// After thirty frames the floater has risen and faded below 0.6 alpha with red at 1; after
		// 31 more it is removed from the text list.
		Frames(30);
		Assert.True(floater.position.y > start.y);
		Assert.True(floater.color.a < 0.6f && floater.color.r == 1);
		Frames(31);
		Assert.DoesNotContain(floater, Texts());

		// Setting the target again refreshes targetHp to 5 - 1 = 4.
		UIBase.instance.SetTarget(skeleton);
		Assert.Equal("4", Get<UITextInstance>("targetHp").text);
	}

	[Fact]
	public void HpBarFollowsThePlayer()
	{
		GameCharacter player = StartGame();
		player.ReduceHP(3);
		// The bar holds the HP fraction: 0.7 after 3 damage matches a maximum of 10, and
		// recovering 1 gives 0.8.
		Assert.Equal(0.7f, Get<UIProgressBar>("hpBar").value, 3);
		player.RecoverHP(1);
		Assert.Equal(0.8f, Get<UIProgressBar>("hpBar").value, 3);
	}

	[Fact]
	public void HpBarShowsTheCarriedHpInTheNextLevel()
	{
		StartGame().ReduceHP(4);
		GameData.instance.LoadLevel("Level2");
		Frames(3);
		// HP carries into Level2, so 4 damage still shows 0.6, and the level change leaves no "4"
		// floater behind.
		Assert.Equal(0.6f, Get<UIProgressBar>("hpBar").value, 3);
		Assert.DoesNotContain(Texts(), t => t.text == "4");
	}

	[Fact]
	public void FadesReachTheirTarget()
	{
		StartGame();
		var ui = UIBase.instance;
		var fade = Get<UISprite>("fade");
		Assert.Equal(Color.clear, fade.color);
		ui.StartCoroutine(UIBase.instance.Fade(Color.black, 0.5f));
		Frames(15);
		// Fifteen frames are half the way to black, so alpha is near 0.5; twenty more reach black
		// exactly.
		Assert.Equal(0.5f, fade.color.a, 1);
		Frames(20);
		Assert.Equal(Color.black, fade.color);
		// The two-colour form runs from white to clear and ends exactly on clear.
		ui.StartCoroutine(UIBase.instance.Fade(Color.white, Color.clear, 0.5f));
		Frames(35);
		Assert.Equal(Color.clear, fade.color);
	}

	[Fact]
	public void AchievementPopupAndList()
	{
		StartGame();
		UIBase.instance.ShowAchievement("First Blood", "icon_coin", "10");
		Host.Step();
		Assert.False(Get<UIObject>("achievementBox").hidden);
		Assert.Equal("10", Get<UITextInstance>("achievementPoints").text);
		// After 200 frames the popup's text has been hidden again.
		Frames(200);
		Assert.True(Get<UIObject>("achievementText").hidden);

		Achievements.IncreaseAchievementCount("collector", 2);
		UIBase.instance.ShowAchievementsUI();
		// Each achievement gets one line of name and count over target, with collector at 2/5
		// after the increase.
		Assert.Equal("First Blood 0/1\nCollector 2/5\n", Get<UITextInstance>("achievementsList").text);
		Assert.False(Get<UIObject>("achievementsBox").hidden);
	}
}
