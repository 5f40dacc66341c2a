/*
 * Event action that loads the item named by the "item" parameter and adds it to the actor's
 * Inventory.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GiveItem : EventAction
{
	public string itemName;

	public override void Create (Dictionary<string,string> parameters, string contents)
	{
		itemName = parameters["item"];
	}
	
	public override IEnumerator Run (GameCharacter actor, Entity owner)
	{
		Inventory inventory = actor.GetComponent<Inventory>();
		// The name is resolved at run time, not in Create.
		Item prefab = Item.Load (itemName);
		inventory.AddPrefab (prefab);
		yield return null;
	}
}
