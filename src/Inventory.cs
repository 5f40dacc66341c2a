/*
 * Per-character inventory component. It holds instantiated item copies as children of the
 * character, tracks one equipped item per slot, and keeps a list of stolen items that can be
 * reclaimed. Awake sets up the collections; Start adds starting gear via Init and then announces
 * "InventoryLoaded" to the object's other components. SaveData and LoadData round-trip the
 * contents through the character's "inventory" and "equipped" stats as comma-separated item names,
 * reloading each item from its prefab by name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Stores instantiated Items that the characters has collected.
/// </summary>
public class Inventory : MonoBehaviour
{
    public Item[] prefabItems;
    public bool autoEquipPrefabItems;

    private List<Item> items;
    private GameCharacter myCharacter;
    private Dictionary<ItemSlot, Item> equipped;
    private List<Item> stolenItems;
    /// <summary>
    /// Set only while ReclaimStolenItems runs.
    /// </summary>
    private bool reclaimMode = false;

    public Item this[int index]
    {
        get { return items[index]; }
    }

    public int Count
    {
        get { return items.Count; }
    }

    public void SaveData()
    {
        // save the stats
        string stats = StringTools.ListToString(items);
        // The list is stored as text that LoadData parses back as comma-separated names, so only
        // names persist, not per-item state.
        myCharacter.SetStat("inventory", stats);

        string equippedItems = string.Empty;
        List<string> names = new List<string>();
        foreach (Item item in equipped.Values)
        {
            if (item != null)
            {
                names.Add(item.name);
            }
        }
        equippedItems = string.Join(", ", names.ToArray());
        myCharacter.SetStat("equipped", equippedItems);
    }

    private void Clear()
    {
        foreach (Item item in items)
        {
            // Compared by name rather than by reference, so a slot holding any item with this name
            // gets unequipped.
            if (equipped.ContainsKey(item.slot) && equipped[item.slot] != null && equipped[item.slot].name == item.name)
            {
                Unequip(item);
            }
            Destroy(item.gameObject);
        }
        equipped.Clear();
        items.Clear();
    }

    public void LoadData()
    {
        if (!myCharacter.HasStat("inventory"))
        {
            return;
        }
        // Existing items are destroyed first, so a load replaces the inventory instead of adding
        // to it.
        Clear();
        string stats = myCharacter.GetStat("inventory");
        if (!string.IsNullOrEmpty(stats))
        {
            
            string[] itemNames = StringTools.ParseCommaSeparatedList(stats);
            foreach (string name in itemNames)
            {
                AddPrefab(Item.Load(name.Trim()));
            }
        }
        string equippedItems = myCharacter.GetStat("equipped");
        if (!string.IsNullOrEmpty(equippedItems))
        {
            string[] itemNames = StringTools.ParseCommaSeparatedList(equippedItems);
            foreach (string name in itemNames)
            {
                // Passing startup as true forwards it to Item.OnEquip for re-equips made during a
                // load.
                Equip(name, true);
            }
        }

        Init();
    }

    void Awake()
    {
        // Created here so other components can use the inventory before Start runs.
        items = new List<Item>();
        equipped = new Dictionary<ItemSlot, Item>();
        myCharacter = GetComponent<GameCharacter>();
    }

    public Item AddPrefab(Item prefabItem)
    {
        Item i = (Item)Instantiate(prefabItem);
        i.transform.parent = transform;
        i.gameObject.SetActive(false);
        // Keeps the prefab name, since Instantiate appends "(Clone)" and items are matched by
        // name.
        i.name = prefabItem.name;
        items.Add(i);
        // Items added to a hidden character stay hidden.
        if (!myCharacter.visible)
        {
            foreach (Renderer r in i.transform.FindComponents<Renderer>())
            {
                r.enabled = false;
            }
        }
        return i;
    }

    public void Equip(string itemName, bool startup = false)
    {
        foreach (Item item in items)
        {
            if (item.name == itemName)
            {
                Equip(item, startup);
                break;
            }
        }
    }

    public Item[] GetAllEquippedItems()
    {
        return new List<Item>(equipped.Values).ToArray();
    }

    public void Equip(Item item, bool startup = false)
    {
        if (equipped.ContainsKey(item.slot) && equipped[item.slot] != null)
        {
            // Re-equipping the current item does nothing. Otherwise the previous item gets its
            // unequip callbacks before it is replaced.
            if (equipped[item.slot] == item)
            {
                return;
            }
            equipped[item.slot].OnUnequip(myCharacter);
            myCharacter.ItemUnequipped(equipped[item.slot]);
        }
        equipped[item.slot] = item;
        myCharacter.ItemEquipped(item);
        item.OnEquip(myCharacter, startup);
        item.transform.localScale = Vector3.one;
    }

    public void Unequip(Item item)
    {
        // Leaves the slot key mapped to null, so GetAllEquippedItems and GetItemList(true) can
        // contain nulls.
        equipped[item.slot] = null;
        myCharacter.ItemUnequipped(item);
        item.OnUnequip(myCharacter);
    }

    public void Steal(Item item)
    {
        if (stolenItems == null)
        {
            stolenItems = new List<Item>();
        }
        stolenItems.Add(item);
        Remove(item);
    }

    public void ReclaimStolenItems(Item particularItem = null)
    {
        if (stolenItems != null)
        {
            // While this is set, Add leaves stolenItems alone, because the list is being
            // enumerated here and changing it would make the foreach throw.
            reclaimMode = true;
            foreach (Item item in stolenItems)
            {
                if (particularItem == null || particularItem == item)
                {
                    myCharacter.Reclaim(item);
                }
            }
            if (particularItem == null)
            {
                stolenItems.Clear();
            } 
            else
            {
                stolenItems.Remove(particularItem);
            }
            reclaimMode = false;
        }

    }

    public void Remove(Item item)
    {
        if (equipped.ContainsKey(item.slot) && equipped[item.slot] == item)
        {
            Unequip(item);
        }
        items.Remove(item);
    }

    public List<Item> GetItemList(bool equipped)
    {
        // The unequipped case returns the live list, so changes made by the caller alter the
        // inventory itself.
        return equipped ? new List<Item>(this.equipped.Values) : items;
    }

    public Item GetRandomItem(bool equippedItem)
    {
        List<Item> desired = GetItemList(equippedItem);
        // Random.Range with ints excludes the upper bound. An empty list makes the indexer throw.
        return desired[UnityEngine.Random.Range(0, desired.Count)];
    }

    public void Add(Item item, bool autoEquip = false)
    {
        items.Add(item);
        
        // see if a quest cares about this
        if (GetComponent<Quests>() != null)
        {
            GetComponent<Quests>().ItemCollected(item.name);
        }

        // && binds tighter than ||, so this equips when the player character's slot is empty, or
        // whenever autoEquip is set.
        if ( myCharacter.isPlayerCharacter && GetEquipped(item.slot) == null || autoEquip)
        {
            Equip(item);
        }

        // Picking a stolen item back up outside a reclaim removes it from the stolen list.
        if (!reclaimMode && stolenItems != null && stolenItems.Contains(item))
        {
            stolenItems.Remove(item);
        }

        if (!myCharacter.visible)
        {
            foreach (Renderer r in item.transform.FindComponents<Renderer>())
            {
                r.enabled = false;
            }
        }
    }

    public delegate void InventoryLoaded();

    public Item GetEquippedWeapon()
    {
        if (equipped.ContainsKey(ItemSlot.Weapon))
        {
            return equipped[ItemSlot.Weapon];
        }
        return null;
    }

    public Item GetEquipped(ItemSlot slot)
    {
        if (!equipped.ContainsKey(slot))
        {
            return null;
        }
        return equipped[slot];
    }

    public bool HasItem(string itemName)
    {
        foreach (Item item in items)
        {
            if (item.name == itemName)
            {
                return true;
            }
        }
        return false;
    }

    private void Init()
    {
        // autoequip
        if (!GameData.loadGame && !myCharacter.wasLoaded)
        {
            foreach (Item item in prefabItems)
            {
                Item i = AddPrefab(item);
                if (autoEquipPrefabItems)
                {
                    Equip(i, true);
                }
            }
        }
    }

    void Start()
    {
        Init();
        // DontRequireReceiver means no error is raised when no component handles the message.
        SendMessage("InventoryLoaded", SendMessageOptions.DontRequireReceiver);
    }
}
