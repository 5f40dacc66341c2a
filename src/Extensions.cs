// Extension methods on Transform and List used across the scripts.
using UnityEngine;
using System.Collections.Generic;

public static class Extensions
{
	/// <summary>
	/// Walks depth first and includes the transform itself, taking at most one T per object through
	/// GetComponent; gives an empty array when nothing matches.
	/// </summary>
	public static T[] FindComponents<T>(this Transform transform) where T : Component
	{
		List<T> found = new List<T>();
		AddComponents(transform, found);
		return found.ToArray();
	}
	
	static void AddComponents<T>(Transform transform, List<T> found) where T : Component
	{
		T component = transform.GetComponent<T>();
		if (component != null)
		{
			found.Add(component);
		}
		foreach (Transform child in transform)
		{
			AddComponents(child, found);
		}
	}
	
	/// <summary>
	/// Searches only below the transform, never the transform itself, and goes through each child's
	/// whole subtree before its next sibling; gives the first match, or null.
	/// </summary>
	public static Transform FindByName(this Transform transform, string name)
	{
		foreach (Transform child in transform)
		{
			if (child.name == name)
			{
				return child;
			}
			Transform found = child.FindByName(name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}
	
	/// <summary>
	/// The integer Random.Range excludes its upper bound, so the index runs from 0 to Count - 1; an
	/// empty list makes the indexer throw.
	/// </summary>
	public static T GetRandomElement<T>(this List<T> list)
	{
		return list[Random.Range(0, list.Count)];
	}
}
