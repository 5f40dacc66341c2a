/*
 * Holds an entity's stats both as a dictionary for code and as a serialized list of "key=value"
 * strings that Unity saves. The dictionary is built lazily from the list. Assigning a dictionary
 * rewrites the list and, once awake in play mode, sends LoadStats to the GameObject. Serialize and
 * Refresh copy in each direction on demand.
 */
using UnityEngine;
using System.Collections.Generic;

public class EntityData : MonoBehaviour
{
	[SerializeField, HideInInspector]
	List<string> statsAsList;
    
	SerializableDictionary<string,string> _stats;
		
	public SerializableDictionary<string,string> stats
	{
		get {
			// Stays null while the list is null, so each access tries again.
			if(_stats == null)
			{
				_stats = StatsToDictionary ();
			}
			return _stats;
		}
		set {
			_stats = value;
			if(value != null)
			{
				statsAsList = DictionaryToStats (value);
			}
			// hasAwaken stops assignments made before Awake, or outside play mode, from sending
			// LoadStats.
			if(Application.isPlaying && hasAwaken)
			{
				SendMessage ("LoadStats");
			}
		}
	}
	
	public void Create()
	{
		statsAsList = new List<string>();
		_stats = new SerializableDictionary<string, string>(); 
	}
	
	/// <summary>
	/// Needed after changing the dictionary in place, because only assignment through the setter
	/// rewrites the list.
	/// </summary>
	public void Serialize()
	{
		statsAsList = DictionaryToStats(stats);
	}
	
	private bool hasAwaken;
	private void Awake()
	{
		hasAwaken = true;
	}

	/// <summary>
	/// Discards in-memory changes that Serialize has not yet written back.
	/// </summary>
	public void Refresh()
	{
		_stats = StatsToDictionary ();
	}

	private List<string> DictionaryToStats(SerializableDictionary<string,string> dictionary)
	{
		List<string> stats = new List<string>();
		
		// Entries follow dictionary enumeration order, so a round trip may reorder them.
		foreach(string key in dictionary.Keys)
		{
			stats.Add (key + "=" + dictionary[key]);
		}
		return stats;
	}
	
	private SerializableDictionary<string,string> StatsToDictionary()
	{
		if(statsAsList == null)
		{
			return null;
		}
		
		SerializableDictionary<string,string> dictionary = new SerializableDictionary<string, string>();
		foreach(string stat in statsAsList)
		{
			// A value may contain "=", as only the first one splits. An entry with no "=" throws, and
			// duplicate keys throw.
			string[] parts = stat.Split (new char[] { '=' }, 2);
			string key = parts[0].Trim ();
			string value = parts[1].Trim ();
			dictionary.Add (key, value);
		}
		return dictionary;
	}
}
