using UnityEngine;

/// <summary>
/// Adds nothing beyond Entity; the empty Start and Update still register as Unity messages.
/// </summary>
public class Treasure : Entity {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
