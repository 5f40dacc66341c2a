// A quest asset: the items it asks for, and in a given copy how many of each were collected.
using UnityEngine;

public class Quest : ScriptableObject
{
	public bool completed;
	public NumberStringPair[] items;
	[System.NonSerialized]
	public int[] collected;
	
	public static Quest Load(string name)
	{
		return (Quest)Resources.Load("Quests/" + name, typeof(Quest));
	}
}
