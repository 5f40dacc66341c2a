using UnityEngine;

/// <summary>
/// A collectible item that the character can acquire and equip.  When equipped, an item can modify a character's stats
/// based on the key-values contained within.  The equip and unequip behaviors follow a list of string commands that are
/// found with the correct key.  Item stats can be multiplied by character level when upgraded.
/// </summary>
public class Item : Entity
{
    private Treasure myTreasure;
    
    public string iconName;
    public ItemSlot slot;
    public float minimumColliderSize = 0f;
    public Material alternativeCharacterMaterial;
    protected GameCharacter equippingCharacter;    

    /// <summary>
    /// Returns the prefab, not an instance; the caller must instantiate it.
    /// </summary>
    public static Item Load(string name)
    {
        Item prefabItem = ((GameObject)Resources.Load(GameData.instance.itemsFolder + name)).GetComponent<Item>();
        return prefabItem;
    }

    public override string ResourceFolder
    {
        get { return "Items/"; }
    }

    public void MakeCollectible(Treasure treasure)
    {
        SphereCollider sc = gameObject.AddComponent<SphereCollider>();
        sc.isTrigger = true;
        EntityTrigger et = gameObject.AddComponent<EntityTrigger>();
        et.actionType = ActionType.PickUp;
        et.destroyAfterInteraction = true;
        myTreasure = treasure;
    }

    public void SetTreasure(Treasure treasure)
    {
        myTreasure = treasure;
    }

    /// <summary>
    /// The item is hidden and carried under the actor, and the trigger destroys its pickup parts.
    /// </summary>
    public override void Interact(Entity actor, ActionType type)
    {
        Inventory inv = actor.GetComponent<Inventory>();
        if (type == ActionType.PickUp && inv != null)
        {
            renderer.enabled = false;
            transform.parent = actor.transform;
            RemoveStat("position");
            if (myTreasure != null)
            {
                myTreasure.SetStat("State", "Collected");
            }
            inv.Add(this);
        }
    }

    /// <summary>
    /// Position is saved only while the item lies in the world; carried items are restored through
    /// the inventory.
    /// </summary>
    protected override void SaveStats()
    {
        if (transform.parent == null)
        {
            SetStat("position", transform.position.x + ", " + transform.position.y + ", " + transform.position.z);
        }
    }

    protected override bool canBeAttacked
    {
        get { return false; }
    }

    protected override void OnStart()
    {
        base.OnStart();
        // if the item should have a collider added
        if (GameData.loadGame && transform.parent == null)
        {
            MakeCollectible(null);
        }
    }

    public virtual void OnEquip(GameCharacter character, bool startup = false)
    {
        TiedToBone tb = GetComponent<TiedToBone>();
        if (tb != null)
        {
            tb.OnEquip(character.transform);
        }

        equippingCharacter = character;
        if (alternativeCharacterMaterial != null)
        {
            equippingCharacter.SetMaterial(alternativeCharacterMaterial);
        }
        
        if (HasStat("Hitpoints"))
        {
            character.UpdateMaxHitpoints();
        }
    }

    /// <summary>
    /// Tells a living wearer when an equipped item is destroyed, so its stats are not left applied.
    /// </summary>
    void OnDestroy()
    {
        if (equippingCharacter != null && !equippingCharacter.isDead)
        {
            equippingCharacter.ItemUnequipped(this);
        }
    }

    public virtual void OnUnequip(GameCharacter character)
    {
        TiedToBone tb = GetComponent<TiedToBone>();
        if (tb != null)
        {
            tb.OnUnequip(character.transform);
        }
        equippingCharacter = null;
    }
}
