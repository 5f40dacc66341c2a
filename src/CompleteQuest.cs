/*
 * Event action that marks the named quest as completed on the actor's Quests component. It does
 * nothing if the actor has no Quests or does not hold that quest.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CompleteQuest : EventAction
{
	public string questName;
	
	public override void Create (Dictionary<string, string> parameters, string contents)
	{
		// Throws if the parameters have no "quest" key.
		questName = parameters["quest"];
	}
	
	public override IEnumerator Run (GameCharacter actor, Entity owner)
	{
		Quests quests = actor.GetComponent<Quests>();
		if(quests != null && quests.HasQuest (questName))
		{
			quests[questName].completed = true;
		}
		yield return null;
	}
}
