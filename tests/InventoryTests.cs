/*
 * Tests the Inventory of characters built from the Player prefab. Equipping gear changes the
 * wearer's max hitpoints, material and bone parenting, while destroyed or stolen items stop
 * counting. The tests also check that contents save and load with the character, that prefab items
 * are added at start, and that walking into the scene's coin picks it up. Player steps once after
 * instantiating so the character's start-up has run. Gear builds an Item on a new object tied to
 * the Hand bone, with stats parsed from a Name=Value list.
 */
using System;
using UnityEngine;
using Xunit;

public class InventoryTests : EngineTest
{
    static GameCharacter Player()
    {
        var p = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Characters/Player"), Vector3.zero, Quaternion.identity)).GetComponent<GameCharacter>();
        Host.Step();
        return p;
    }

    // Gear the example lacks, held to the "Hand" bone as a scene's weapon would be.
    static Item Gear(string name, string stats, Material material = null)
    {
        var g = new GameObject(name);
        var bone = g.AddComponent<TiedToBone>();
        // The item is tied to the Hand bone with no extra rotation.
        bone.myBone = "Hand";
        bone.rotation = Quaternion.identity;
        var item = g.AddComponent<Item>();
        item.stats = StringTools.ParseVariableList(stats);
        item.alternativeCharacterMaterial = material;
        return item;
    }

    [Fact]
    public void EquippedItemsCountOnTheWearer()
    {
        // The Player prefab has 10 max hitpoints here: 15 with the sword's +5, 12 with the axe's
        // +2, and 10 again once the axe is removed.
        GameCharacter player = Player();
        var inventory = player.GetComponent<Inventory>();
        var gold = new Material("Gold");
        Item sword = Gear("Sword", "Hitpoints=5", gold), axe = Gear("Axe", "Hitpoints=2");
        inventory.Add(sword);
        Assert.Equal(15, player.maxHitpoints);
        Assert.Equal("Hand", sword.transform.parent.name);
        // The sword's alternative material replaces the material of the wearer's skinned mesh.
        Assert.Same(gold, player.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial);
        // Adding a second weapon does not displace the equipped sword.
        inventory.Add(axe);
        Assert.Same(sword, inventory.GetEquipped(ItemSlot.Weapon));
        // Equipping the axe puts the sword back under the player's root, inactive.
        inventory.Equip(axe);
        Assert.Equal(12, player.maxHitpoints);
        Assert.Same(player.transform, sword.transform.parent);
        Assert.False(sword.gameObject.activeSelf);
        inventory.Remove(axe);
        Assert.Equal(10, player.maxHitpoints);
        // Removing the axe leaves the sword in the inventory but unequipped.
        Assert.Equal(1, inventory.Count);
        Assert.Null(inventory.GetEquipped(ItemSlot.Weapon));
    }

    [Fact]
    public void DestroyedEquippedItemNoLongerCounts()
    {
        GameCharacter player = Player();
        Item sword = Gear("Sword", "Hitpoints=5");
        player.GetComponent<Inventory>().Add(sword);
        // Destroy takes effect at the end of the frame, so the step is needed before the hitpoints
        // fall back to 10.
        UnityEngine.Object.Destroy(sword.gameObject);
        Host.Step();
        Assert.Equal(10, player.maxHitpoints);
    }

    [Fact]
    public void StolenItemLeavesTheInventoryAndTheWearer()
    {
        GameCharacter player = Player();
        var inventory = player.GetComponent<Inventory>();
        Item sword = Gear("Sword", "Hitpoints=5");
        inventory.Add(sword);
        inventory.Steal(sword);
        Assert.False(inventory.HasItem("Sword"));
        Assert.Equal(10, player.maxHitpoints);
        // The emptied slot stays in the equipped list; the empty item list throws.
        Assert.Null(inventory.GetRandomItem(true));
        Assert.Throws<ArgumentOutOfRangeException>(() => inventory.GetRandomItem(false));
    }

    [Fact]
    public void InventoryIsSavedAndLoadedWithTheStats()
    {
        GameCharacter player = Player();
        var inventory = player.GetComponent<Inventory>();
        inventory.AddPrefab(Item.Load("Coin"));
        inventory.AddPrefab(Item.Load("Coin"));
        inventory.Equip("Coin");
        var data = player.GetSaveData();
        // The save data lists the items separated by commas and names the equipped item.
        Assert.Equal("Coin, Coin", data["inventory"]);
        Assert.Equal("Coin", data["equipped"]);
        GameCharacter other = Player();
        other.Load(data);
        var loaded = other.GetComponent<Inventory>();
        Assert.Equal(2, loaded.Count);
        Assert.Same(loaded[0], loaded.GetEquipped(ItemSlot.Weapon));
        // The loaded character has the first coin equipped, and that coin adds 1 Value to the
        // wearer.
        Assert.Equal(1, other.GetStatAsInt("Value"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void PrefabItemsAreAddedAtStart(bool autoEquip)
    {
        var player = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Characters/Player"), Vector3.zero, Quaternion.identity)).GetComponent<GameCharacter>();
        var inventory = player.GetComponent<Inventory>();
        // The prefab items are set before the first step, when the inventory adds them; a copy is
        // added, not the loaded asset itself.
        inventory.prefabItems = new[] { Item.Load("Coin") };
        inventory.autoEquipPrefabItems = autoEquip;
        Host.Step();
        Assert.Equal(1, inventory.Count);
        Assert.NotSame(Item.Load("Coin"), inventory[0]);
        Assert.Equal(autoEquip ? 1 : 0, player.GetStatAsInt("Value"));
    }

    [Fact]
    public void PlayerWalkingIntoTheCoinPicksItUp()
    {
        GameCharacter player = StartGame();
        player.quests.AddQuest(Quest.Load("FindTheCoin"));
        var coin = GameObject.Find("Coin");
        // One second of up input walks the player into the coin in the start scene.
        Host.SetAxis("Vertical", 1);
        Frames(60);
        Assert.True(player.GetComponent<Inventory>().HasItem("Coin"));
        // The picked-up coin is hidden and loses its trigger and collider, and the quest for it
        // completes.
        Assert.False(coin.GetComponent<Renderer>().enabled);
        Assert.Null(coin.GetComponent<EntityTrigger>());
        Assert.Null(coin.GetComponent<SphereCollider>());
        Assert.True(player.quests["FindTheCoin"].completed);
    }

    [Fact]
    public void APickedUpItemIsSavedOnlyInItsCarriersInventory()
    {
        StartGame();
        Host.SetAxis("Vertical", 1);
        Frames(60);
        GameData.instance.Save();
        GameData.loadGame = true;
        Host.LoadLevel("Start");
        Host.Step();
        // After saving and reloading with loadGame, the scene holds a single Item, parented to the
        // player and not also lying in the world.
        var coin = (Item)Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(Item)));
        Assert.Same(GameData.instance.GetPlayer().transform, coin.transform.parent);
    }

    [Fact]
    public void OnlyACharacterSetsOffThePickup()
    {
        StartGame();
        var coin = GameObject.Find("Coin");
        var box = new GameObject("Box");
        box.AddComponent<Collider>();
        box.AddComponent<Rigidbody>();
        // A box with a Collider and Rigidbody placed on the coin for a step leaves the coin
        // untouched.
        box.transform.position = coin.transform.position;
        Host.Step();
        Assert.NotNull(coin.GetComponent<EntityTrigger>());
        Assert.True(coin.GetComponent<Renderer>().enabled);
    }
}
