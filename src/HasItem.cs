/*
 * Condition that passes when the actor's Inventory holds the item named by the "item" parameter;
 * an actor without an Inventory fails.
 */
using UnityEngine;
using System.Collections.Generic;

public class HasItem : Condition
{
	public string itemName;
	
	public override void Create(Dictionary<string, string> parameters, string contents)
	{
		itemName = parameters["item"];
	}

	protected override bool Check (GameCharacter actor, Entity owner)
	{
		Inventory inventory = actor.GetComponent<Inventory>();
		if(inventory != null)
		{
			return inventory.HasItem (itemName);
		}
		return false;
	}
}
