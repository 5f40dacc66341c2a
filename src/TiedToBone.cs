/*
 * Attaches this object to a named bone of a character on equip, and reparents it to the character
 * and hides it on unequip.
 */
using UnityEngine;

public class TiedToBone : MonoBehaviour {
	
	public string myBone;
	public Vector3 offset;
	public Quaternion rotation;
	
	public void OnEquip(Transform character) {
		Transform bone = character.FindByName(myBone);
		transform.parent = bone;
		
		// These are set after parenting, so they are relative to the bone.
		transform.localRotation = rotation;
		transform.localPosition = offset;
		
		gameObject.SetActive(true);
	}
	
	public void OnUnequip(Transform character) {
		transform.parent = character;
		gameObject.SetActive(false);
	}
}
