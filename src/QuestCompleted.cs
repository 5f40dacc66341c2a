/*
 * Condition that passes when the actor's named quest is marked completed. With "givequest" true, a
 * missing quest is added as a new, uncompleted quest, and the check still fails on that call.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestCompleted : Condition
{
	public string questName;
	public bool giveQuest;
	
	public override void Create (Dictionary<string,string> parameters, string contents)
	{
		questName = parameters["quest"];
		if(parameters.ContainsKey("givequest"))
		{
			// bool.Parse accepts "true" or "false" in any letter case and throws on other text.
			giveQuest = bool.Parse (parameters["givequest"]);
		}
	}
	
	protected override bool Check (GameCharacter actor, Entity owner)
	{
		Quests quests = actor.GetComponent<Quests>();
		if(quests != null)
		{
			if(!quests.HasQuest (questName))
			{
				if(giveQuest)
				{
					Quest quest = ScriptableObject.CreateInstance<Quest>();
					quest.name = questName;
					quests.AddQuest (quest);
				}
				return false;	
			}
			return quests[questName].completed == true;
		}
		return false;
	}
}
