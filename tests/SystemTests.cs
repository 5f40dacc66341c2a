using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SystemTests : EngineTest
{
	/// <summary>
	/// Finds the scene's Door entity again on each call; the event tests pass it as owner, so
	/// variables they set appear in its stats.
	/// </summary>
	static Entity Door() { return GameObject.Find("Door").GetComponent<Entity>(); }

	static Quest Q(string name, string items)
	{
		var q = ScriptableObject.CreateInstance<Quest>();
		q.name = name;
		// Semicolons become newlines because ParseVariableList reads one pair per line, and each
		// value must be an integer or int.Parse throws; "Coin=1;Gem=1" yields items Coin 1 and Gem
		// 1.
		q.items = StringTools.ParseVariableList(items.Replace(';', '\n')).Select(p => new NumberStringPair { name = p.Key, number = int.Parse(p.Value) }).ToArray();
		return q;
	}

	static Instruction I<T>(string args, Instruction[] sub = null, Instruction[] linked = null, string text = null) where T : Instruction
	{
		var i = ScriptableObject.CreateInstance<T>();
		i.name = typeof(T).Name;
		// Create receives the parsed pairs and the optional text; sub holds the steps run when a
		// condition holds and linked those run when it fails, which Cond and the failure test
		// depend on.
		i.Create(StringTools.ParseVariableList(args.Replace(';', '\n')), text);
		i.subInstructions = sub;
		i.linkedInstructions = linked;
		return i;
	}

	static Instruction Set(string variable, string value) { return I<SetVariable>("variable=" + variable + ";value=" + value); }
	/// <summary>
	/// Records the outcome in the owner's variable v: "yes" through the sub-instruction when the
	/// condition holds, "no" through the linked one when it fails.
	/// </summary>
	static Instruction Cond<T>(string args, string v) where T : Condition { return I<T>(args, new[] { Set(v, "yes") }, new[] { Set(v, "no") }); }

	static void Run(GameCharacter actor, Entity owner, params Instruction[] steps)
	{
		var e = ScriptableObject.CreateInstance<GameEvent>();
		e.instructions = steps;
		e.Run(actor, owner);
		// Thirty frames pass after starting the event, so assertions see the state left by steps
		// that take more than one frame.
		Frames(30);
	}

	[Fact]
	public void PickingUpTheCoinCompletesTheShippedQuest()
	{
		var p = StartGame();
		var quests = p.GetComponent<Quests>();
		Quest quest = Quest.Load("FindTheCoin");
		quests.AddQuest(quest);
		Assert.True(quests.HasQuest("FindTheCoin"));
		Assert.Same(quest, quests["FindTheCoin"]);
		Assert.False(quests.HasQuest("Other"));
		// Moving the player to z = 3 puts it on the level's coin; two frames later the quest
		// counts one coin and is complete.
		p.transform.position = new Vector3(0, 0, 3);
		Frames(2);
		// collected holds one count per entry of items, in the same order.
		Assert.Equal(new[] { 1 }, quest.collected);
		Assert.True(quest.completed);
	}

	[Fact]
	public void ItemsCountOnlyTowardOpenQuestsThatAskForThem()
	{
		var quests = StartGame().GetComponent<Quests>();
		Quest two = Q("Two", "Coin=2"), pair = Q("Pair", "Coin=1;Gem=1"), done = Q("Done", "Coin=1");
		// done is already complete and the bare quest has no items, so neither may take a count.
		done.completed = true;
		foreach (var q in new[] { two, pair, done, ScriptableObject.CreateInstance<Quest>() }) quests.AddQuest(q);
		// Gem is not in Two, so Two's count stays 0; the first Coin finishes Pair (Coin 1, Gem 1)
		// but leaves Two at 1 of 2, and the second finishes it.
		quests.ItemCollected("Gem");
		Assert.Equal(new[] { 0 }, two.collected);
		quests.ItemCollected("Coin");
		Assert.False(two.completed);
		Assert.True(pair.completed);
		quests.ItemCollected("Coin");
		Assert.True(two.completed);
		// A quest added already completed never gets a collected array.
		Assert.Null(done.collected);
	}

	[Fact]
	public void EventGivesAnItemAndItsChecksRunInOrder()
	{
		var p = StartGame();
		var door = Door();
		var quests = p.GetComponent<Quests>();
		quests.AddQuest(Q("Rescue", "Coin=3"));
		// Steps run in list order: the coin is given first so HasItem passes and sets State,
		// IsVariable then sees Open and completes Rescue although none of its three coins were
		// collected, and QuestCompleted sees that and writes Reward.
		Run(p, door,
			I<GiveItem>("item=Coin"),
			I<HasItem>("item=Coin", new[] { Set("State", "Open") }),
			I<IsVariable>("variable=State;value=Open", new[] { I<CompleteQuest>("quest=Rescue") }),
			I<QuestCompleted>("quest=Rescue", new[] { Set("Reward", "Given") }));
		Assert.True(p.GetComponent<Inventory>().HasItem("Coin"));
		Assert.Equal("Open", door.GetStat("State"));
		Assert.True(quests["Rescue"].completed);
		Assert.Equal("Given", door.GetStat("Reward"));
	}

	[Fact]
	public void FailedConditionsRunTheirLinkedInstructions()
	{
		StartGame();
		var door = Door();
		// The Skeleton acts, so it holds no coin; FindTheCoin was never given, Missing is unset,
		// State is not "closed" and an unset variable does not match an empty value, so only the
		// last check, that State exists, passes.
		Run(GameObject.Find("Skeleton").GetComponent<GameCharacter>(), door,
			Cond<HasItem>("item=Coin", "A"), Cond<QuestCompleted>("quest=FindTheCoin", "B"), Cond<HasVariable>("variable=Missing", "C"),
			Cond<IsVariable>("variable=State;value=closed", "D"), Cond<IsVariable>("variable=Missing;value=", "E"), Cond<HasVariable>("variable=State", "F"));
		Assert.Equal("no no no no no yes", string.Join(" ", "ABCDEF".Select(c => door.GetStat(c.ToString()))));
	}

	[Fact]
	public void QuestCompletedWithGiveQuestAddsAnOpenQuest()
	{
		var p = StartGame();
		var quests = p.GetComponent<Quests>();
		// givequest=True adds Hunt as an open quest while the check itself still fails; completing
		// a quest the player lacks must not throw, and the later plain check also fails since Hunt
		// stays open.
		Run(p, Door(), Cond<QuestCompleted>("quest=Hunt;givequest=True", "A"), I<CompleteQuest>("quest=Missing"), Cond<QuestCompleted>("quest=Hunt", "B"));
		Assert.Equal("no", Door().GetStat("B"));
		Assert.False(quests["Hunt"].completed);
		quests.ItemCollected("Coin");
		// givequest is read as a boolean, so "yes" fails with FormatException when the instruction
		// is created.
		Assert.Throws<FormatException>(() => I<QuestCompleted>("quest=Hunt;givequest=yes"));
	}

	[Fact]
	public void GiveQuestAddsACopyFoundByTheQuestName()
	{
		var p = StartGame();
		var quests = p.GetComponent<Quests>();
		// GiveQuest stores a copy of the loaded quest, so completing the held one leaves a freshly
		// loaded FindTheCoin uncompleted.
		Run(p, Door(), I<GiveQuest>("quest=FindTheCoin"), I<CompleteQuest>("quest=FindTheCoin"));
		Assert.True(quests.HasQuest("FindTheCoin"));
		Assert.True(quests["FindTheCoin"].completed);
		Assert.False(Quest.Load("FindTheCoin").completed);
	}

	[Fact]
	public void ShippedIntroGivesTheQuestAndWaitsForAKeyOnItsMessage()
	{
		var p = StartGame();
		var e = (GameEvent)Resources.Load("Events/Intro");
		// A trailing SetVariable shows when the event resumes: Read must be absent while the
		// message shows and appear only after Space dismisses it.
		e.instructions = e.instructions.Append(Set("Read", "yes")).ToArray();
		e.Run(p, Door());
		Frames(5);
		Assert.True(p.GetComponent<Quests>().HasQuest("FindTheCoin"));
		Assert.True(UIBase.instance.IsMessageShowing());
		Assert.Equal("Find the coin!", UIBase.instance.GetComponent<UIParser>().GetElement<UITextInstance>("messageText").text);
		Assert.False(Door().HasStat("Read"));
		Host.SetKey(KeyCode.Space, true);
		Frames(2);
		Assert.False(UIBase.instance.IsMessageShowing());
		Assert.Equal("yes", Door().GetStat("Read"));
	}

	[Fact]
	public void AchievementCountsRecordsAndLookups()
	{
		// An unknown platform id gives null, and GetAchievementIDs lists firstBlood before
		// collector.
		Assert.Equal("Collector", Achievements.GetName("collector"));
		Assert.Equal("20", Achievements.GetPoints("collector"));
		Assert.Equal(5, Achievements.GetTarget("collector"));
		Assert.Equal("collector", Achievements.GetAchievementByAndroidId("CgkIcollector"));
		Assert.Null(Achievements.GetAchievementByAndroidId("nope"));
		Assert.Equal(new[] { "firstBlood", "collector" }, Achievements.GetAchievementIDs());
		Assert.Equal(0, Achievements.GetProgress("collector"));
		// The return value is progress as a fraction of the target: 2 of 5 is 0.4; after 4 more
		// the stored count is 6 while the fraction stops at 1.
		Assert.Equal(0.4, Achievements.IncreaseAchievementCount("collector", 2), 6);
		Assert.Equal(1, Achievements.IncreaseAchievementCount("collector", 4));
		Assert.Equal(6, Achievements.GetProgress("collector"));
		// Returns true only for a value already recorded under that achievement: "a" and "b" are
		// new, the second "a" repeats.
		Assert.False(Achievements.RecordAchievementProgress("collector", "a"));
		Assert.False(Achievements.RecordAchievementProgress("collector", "b"));
		Assert.True(Achievements.RecordAchievementProgress("collector", "a"));
	}

	[Fact]
	public void AchievementsSavedComeBackAndUnsavedProgressIsDropped()
	{
		// Only what existed at Save survives Preload: the count of 1 and the Skeleton record
		// return, while the later increment and the Bat record are dropped.
		Achievements.IncreaseAchievementCount("firstBlood", 1);
		Achievements.RecordAchievementProgress("firstBlood", "Skeleton");
		Achievements.Save();
		Achievements.IncreaseAchievementCount("firstBlood", 1);
		Achievements.RecordAchievementProgress("firstBlood", "Bat");
		Achievements.Preload();
		Assert.Equal(1, Achievements.GetProgress("firstBlood"));
		Assert.True(Achievements.RecordAchievementProgress("firstBlood", "Skeleton"));
		Assert.False(Achievements.RecordAchievementProgress("firstBlood", "Bat"));
	}

	[Fact]
	public void StringsAndParsing()
	{
		Assert.Equal("Find the coin!", Strings.Get("intro"));
		// An unknown id yields a placeholder string and counts one error on the host.
		Assert.Equal("DERP DERP DERP", Strings.Get("no such id"));
		Assert.Equal(1, Host.errors);
		Assert.Equal(new Vector3(1, 2.5f, -3), StringTools.ParseVector3("1,2.5,-3"));
		// Fewer than three comma-separated parts fail with IndexOutOfRangeException instead of
		// defaulting.
		Assert.Throws<IndexOutOfRangeException>(() => StringTools.ParseVector3("1,2"));
		Assert.Equal(new[] { 1f, 2f }, StringTools.ParseFloatList("1;2", ";"));
		// Items are trimmed, and a trailing comma leaves an empty last item.
		Assert.Equal(new[] { "a", "b c", "" }, StringTools.ParseCommaSeparatedList(" a,b c , "));
		Assert.Equal("A, B", StringTools.ListToString(new List<GameObject> { new GameObject("A"), new GameObject("B") }));
		// Pairs split on the first '=' with both sides trimmed; lines without '=' or starting with
		// the given prefix are skipped, and "/n" in a value becomes a newline.
		var vars = StringTools.ParseVariableList("a = b=c\nno pair\n#x = y\nline = one/ntwo", "#");
		Assert.Equal(new[] { "a:b=c", "line:one\ntwo" }, vars.Select(p => p.Key + ":" + p.Value));
		// Repeated keys are rejected with ArgumentException rather than overwritten.
		Assert.Throws<ArgumentException>(() => StringTools.ParseVariableList("a=1\na=2"));
		// The midpoint fits quadratic easing, 2 + (10 - 2) * 0.5² = 4, and t of 0 and 1 give the
		// endpoints.
		Assert.Equal(4, Interpolation.EaseIn(2, 10, 0.5f));
		Assert.Equal(10, Interpolation.EaseIn(2, 10, 1));
		Assert.Equal(2, Interpolation.EaseIn(2, 10, 0));
	}

	[Theory]
	[InlineData("RGBA(1, 0.5, 0, 1)", 1, 0.5f)]
	[InlineData("255 102 0 0.5", 1, 0.4f)]
	public void ParseColorTakesValuesAboveOneAsBytes(string text, float r, float g)
	{
		// Either Color's own text form or space-separated numbers parse; components above 1 are
		// read as 0-255 bytes, so 255 becomes 1 and 102 / 255 = 0.4.
		Color c = StringTools.ParseColor(text);
		Assert.Equal(r, c.r, 3);
		Assert.Equal(g, c.g, 3);
	}

	[Fact]
	public void AnimationLayersSetOnTheCharacter()
	{
		var a = StartGame().animation;
		// idle and run stay on layer 0 while attack and both hit variants go to layer 1.
		Assert.Equal(new[] { 0, 0, 1, 1, 1 }, new[] { "idle", "run", "attack", "hit1", "hit2" }.Select(n => a[n].layer));
		Assert.Equal("attack", AnimationLayers.GetName("attack"));
		Assert.Equal("idle", AnimationLayers.GetName("idle"));
		// "hit" resolves to a randomly chosen numbered variant; twenty draws must reach both hit1
		// and hit2, while attack and idle come back unchanged.
		Assert.Equal(new[] { "hit1", "hit2" }, Enumerable.Range(0, 20).Select(i => AnimationLayers.GetName("hit")).Distinct().OrderBy(n => n));
		var bare = new GameObject("Bare").AddComponent<Animation>();
		bare.AddClip("hit", 1);
		// A clip named just "hit" keeps layer 0 on an Animation that has no numbered variants.
		AnimationLayers.SetLayers(bare);
		Assert.Equal(0, bare["hit"].layer);
	}

	[Fact]
	public void DebugViewShowsItsDataAndHides()
	{
		StartGame();
		DebugView.Set("Level", "1");
		// Set replaces a value while Add accumulates, so Kills shows 2 + 3 = 5.
		DebugView.Add("Kills", 2);
		DebugView.Add("Kills", 3);
		Frames(61);
		Assert.Equal(new[] { "Box (814, 10, 200, 92) ", "Label (817, 13, 100, 20) FPS: 60.00", "Button (986, 13, 25, 20) X",
			"Label (817, 30, 200, 20) Enemies: 1", "Label (817, 53, 200, 20) Level: 1", "Label (817, 76, 200, 20) Kills: 5" }, Host.gui);
		// Clicking the X collapses the panel to a lone O button; clicking that restores all six
		// entries.
		Host.click = new Vector2(990, 20);
		Frames(2);
		Assert.Equal(new[] { "Button (814, 10, 20, 20) O" }, Host.gui);
		Host.click = new Vector2(820, 20);
		Frames(2);
		Assert.Equal(6, Host.gui.Count);
	}

	[Fact]
	public void FPSDisplayShowsTheMeanRateEachInterval()
	{
		new GameObject("FPS").AddComponent<FPSDisplay>();
		// At 1/30 s per frame the label is blank for fourteen frames; two frames later an interval
		// has closed and it shows the mean rate, 30.00.
		Frames(14, 1 / 30f);
		Assert.Equal(new[] { "Label (10, 10, 200, 30) " }, Host.gui);
		Frames(2, 1 / 30f);
		Assert.Equal(new[] { "Label (10, 10, 200, 30) 30.00 FPS" }, Host.gui);
	}

	[Fact]
	public void SyncedNumberReadsBackInEachForm()
	{
		// IsSet is false until the first Set; afterwards the same value reads back as int, long,
		// double and string, and the metadata passed with the second Set leaves the value itself
		// unchanged.
		var n = new AGSSyncableNumber(new AndroidJavaObject("com.amazon.sync.SyncableNumber"));
		Assert.False(n.IsSet());
		n.Set(5);
		Assert.True(n.IsSet());
		Assert.Equal(5, n.AsInt());
		Assert.Equal(5L, n.AsLong());
		Assert.Equal(5.0, n.AsDouble());
		Assert.Equal("5", n.AsString());
		n.Set(2.5, new Dictionary<string, string> { { "k", "v" } });
		Assert.Equal(2.5, n.AsDouble());
		var s = new AGSSyncableString(new AndroidJavaObject("com.amazon.sync.SyncableString"));
		s.Set("hi");
		Assert.Equal("hi", s.GetValue());
	}

	[Fact]
	public void SyncedListsKeepTheLatestValuesInOrder()
	{
		var n = new AGSSyncableNumberList(new AndroidJavaObject("com.amazon.sync.SyncableNumberList"));
		// A list that has never been added to reports null values.
		Assert.Null(n.GetValues());
		n.SetMaxSize(2);
		n.Add(1);
		n.Add(2L);
		// Int, long and double overloads all append; with a maximum of 2 only the latest two
		// survive, oldest first.
		n.Add(3.5);
		Assert.Equal(2, n.GetMaxSize());
		Assert.Equal(new[] { 2, 3.5 }, n.GetValues().Select(v => v.AsDouble()));
		var s = new AGSSyncableStringList(new AndroidJavaObject("com.amazon.sync.SyncableStringList"));
		s.Add("a");
		s.Add("b", new Dictionary<string, string>());
		Assert.True(s.IsSet());
		Assert.Equal(new[] { "a", "b" }, s.GetValues().Select(v => v.GetValue()));
	}

	[Fact]
	public void SyncedStringSetHoldsEachValueOnce()
	{
		var set = new AGSSyncableStringSet(new AndroidJavaObject("com.amazon.sync.SyncableStringSet"));
		// Unlike the lists, an empty set gives an empty collection rather than null.
		Assert.Empty(set.GetValues());
		set.Add("x");
		set.Add("y", new Dictionary<string, string> { { "k", "v" } });
		set.Add("x");
		Assert.True(set.Contains("x"));
		Assert.False(set.Contains("z"));
		Assert.Equal("y", set.Get("y").GetValue());
		// The values are sorted before comparing because the set's order is not relied on.
		Assert.Equal(new[] { "x", "y" }, set.GetValues().Select(v => v.GetValue()).OrderBy(v => v));
	}

	[Fact]
	public void EmptySyncedListReleasesItsJavaFrame()
	{
		// The frame count must match after reading each empty collection, so every frame pushed
		// while reading is popped on the empty path as well.
		int frames = AndroidJNI.frames;
		Assert.Null(new AGSSyncableStringList(new AndroidJavaObject("com.amazon.sync.SyncableStringList")).GetValues());
		Assert.Null(new AGSSyncableNumberList(new AndroidJavaObject("com.amazon.sync.SyncableNumberList")).GetValues());
		Assert.Empty(new AGSSyncableStringSet(new AndroidJavaObject("com.amazon.sync.SyncableStringSet")).GetValues());
		Assert.Equal(frames, AndroidJNI.frames);
	}
}
