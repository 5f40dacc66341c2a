// A character's quests, found by name; collected items count toward the open ones.
using UnityEngine;
using System.Collections.Generic;

public class Quests : MonoBehaviour
{
	List<Quest> quests = new List<Quest>();
	
	/// <summary>
	/// A quest given as an instantiated copy keeps its asset's name without "(Clone)".
	/// </summary>
	public Quest this[string name]
	{
		get { return quests.Find(q => q.name.Replace("(Clone)", "") == name); }
	}
	
	public void AddQuest(Quest quest)
	{
		quests.Add(quest);
	}
	
	public bool HasQuest(string name)
	{
		return this[name] != null;
	}
	
	public void ItemCollected(string itemName)
	{
		foreach (Quest quest in quests)
		{
			if (quest.completed)
			{
				continue;
			}
			if (quest.collected == null)
			{
				quest.collected = new int[quest.items.Length];
			}
			bool asked = false;
			int met = 0;
			for (int i = 0; i < quest.items.Length; i++)
			{
				if (quest.items[i].name == itemName)
				{
					quest.collected[i]++;
					asked = true;
				}
				if (quest.collected[i] >= quest.items[i].number)
				{
					met++;
				}
			}
			if (asked && met == quest.items.Length)
			{
				quest.completed = true;
			}
		}
	}
}
