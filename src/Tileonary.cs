/*
 * Keeps a Unity component's tile GameObjects and finds one by name; the other methods are empty.
 */
using UnityEngine;
using System.Collections;

public class Tileonary : MonoBehaviour {
	
	public GameObject[] tiles;
	public string	background;
	public string[] paths;
	public string	sourceDirectory;
	
	private void Start () {
	}
	
	public void Create(Hashtable hash) {
	}
	
	/// <summary>
	/// Returns the first entry whose name matches exactly, or null when none does.
	/// </summary>
	public GameObject GetTile(string name) {
		foreach (GameObject go in tiles) {
			if (go.name == name) return go;
		}
		return null;
	}
	
	void Update () {
	
	}
}
