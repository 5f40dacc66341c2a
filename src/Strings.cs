/*
 * Provides localized text looked up by id. A ScriptableObject named "strings-enUS" is loaded from
 * Resources on first use. When enabled, it parses its text asset into a dictionary through
 * StringTools.ParseVariableList.
 */
using UnityEngine;

public class Strings : ScriptableObject {

	public TextAsset stringsAsset;

	// Private
	
	private SerializableDictionary<string, string> strings;
	private static Strings _instance;
	
	/// <summary>
	/// Loads the resource once and returns the cached copy afterwards.
	/// </summary>
	private static Strings instance {
		get {
			if (_instance == null) {
				_instance = (Strings)Resources.Load("strings-enUS");
			}
			return _instance;
		}
	}
	
	// Private
	
	void OnEnable() {
		strings = StringTools.ParseVariableList(stringsAsset.text);
	}
	
	// Public

	public static string Get(string id) {
		// An unknown id logs an error and returns a placeholder instead of throwing.
		if (!instance.strings.ContainsKey(id)) {
			Debug.LogError("String not found: " + id);
			return "DERP DERP DERP";
		}
		
		return instance.strings[id];
	}
}
