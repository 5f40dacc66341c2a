/*
 * Event action that loads a quest asset at creation. When run, it gives the actor a copy unless
 * the actor already holds a quest of that name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GiveQuest : EventAction
{
	public Quest quest;
	
	public override void Create (Dictionary<string, string> parameters, string contents)
	{
		quest = Quest.Load (parameters["quest"]);
	}
	
	public override IEnumerator Run (GameCharacter actor, Entity owner)
	{
		Quests quests = actor.GetComponent<Quests>();
		if(quests != null && !quests.HasQuest (quest.name))
		{
			// Instantiate gives the actor a separate copy, so changes to it leave the loaded asset
			// untouched.
			quests.AddQuest ((Quest)Instantiate (quest));
		}
		yield return null;
	}
}
