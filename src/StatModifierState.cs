/*
 * A character state that holds a stat name and a modifier and reports STAT_MODIFIER as its type.
 */
using UnityEngine;

public class StatModifierState : CharacterState {
	
	public string stat;
	public float modifier;
	
	public override int type {
		get { return STAT_MODIFIER; }
	}
}
