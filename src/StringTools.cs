/*
 * Static helpers that parse text into vectors, colours, float arrays, string lists and key/value
 * dictionaries, and that join object names into one string. Numbers go through float.Parse, so
 * malformed tokens throw and decimal separators follow the current culture.
 */
using UnityEngine;
using System.Collections.Generic;

public class StringTools {
	/// <summary>
	/// Joins the `name` of each item with ", ".
	/// </summary>
	public static string ListToString<T>(List<T> list) where T : Object {
		string[] a = new string[list.Count];
		for (int i = 0; i < a.Length; i++) {
			a[i] = list[i].name;
		}
		
		return ArrayToString(a);
	}
	
	public static string ArrayToString(string[] array) {
		return string.Join(", ", array);
	}

	/// <summary>
	/// Needs at least three comma-separated numbers. Extra tokens are ignored, and fewer cause an
	/// index exception.
	/// </summary>
	public static Vector3 ParseVector3(string vector) {
		var tokens = vector.Split(',');
		return new Vector3(float.Parse(tokens[0]), float.Parse(tokens[1]), float.Parse(tokens[2]));
	}
	
	public static Color ParseColor(string value) {
		// Accepts text like "RGBA(1, 0.5, 0, 1)" or "1 0.5 0 1".
		value = value.Replace("RGBA(", string.Empty).Replace(")", string.Empty).Replace(",", string.Empty);
		
		// Commas have been removed at this point, so values must be separated by single spaces. A
		// double space yields an empty token that fails to parse.
		var floatValues = ParseFloatList(value, " ");
		// Any component above 1 is read as 0–255: 128 becomes 128 / 255 ≈ 0.502. An exact 1 stays
		// 1. Four values are required.
		for (int i = 0; i < floatValues.Length; i++) {
			if (floatValues[i] > 1) {
				floatValues[i] /= 255f;
			}
		}
		
		return new Color(floatValues[0], floatValues[1], floatValues[2], floatValues[3]);
	}

	/// <summary>
	/// Splits on each character of the delimiter.
	/// </summary>
	public static float[] ParseFloatList(string value, string delimiter = ",") {
		var tokens = value.Split(delimiter.ToCharArray());
		var values = new float[tokens.Length];
		for (int j = 0; j < tokens.Length; j++) {
			values[j] = float.Parse(tokens[j]);
		}
		return values;
	}
	
	/// <summary>
	/// Each line containing "=" is split at its first "=", and the key and value are trimmed. Lines
	/// without "=" are skipped. Example: "title = Hi/nthere" gives key "title" and value "Hi",
	/// newline, "there".
	/// </summary>
	public static SerializableDictionary<string, string> ParseVariableList(string list, string ignoreLinesStartingWith = null) {
		var dict = new SerializableDictionary<string, string>();

		var tokens = list.Split('\n');
		foreach (var token in tokens) {

			// When parsing inline dialog, make sure we skip the prompt.
			if (ignoreLinesStartingWith != null && token.Trim().StartsWith(ignoreLinesStartingWith)) {
				continue;
			}
			
			if (token.IndexOf("=") != -1) {
				var key = token.Substring(0, token.IndexOf("=")).Trim();
				var value = token.Substring(token.IndexOf("=") + 1).Trim();
				
				// Insert line breaks.
				value = value.Replace("/n", "\n");
				
				dict.Add(key, value);
			}
		}
		
		return dict;
	}
	
	/// <summary>
	/// Empty input yields an array holding one empty string.
	/// </summary>
	public static string[] ParseCommaSeparatedList(string list) {
		var tokens = list.Split(',');
		for (int i = 0; i < tokens.Length; i++) {
			tokens[i] = tokens[i].Trim();
		}
		return tokens;
	}
}
