/*
 * A character state with no data that reports STUNNED as its type.
 */
using UnityEngine;

public class StunnedState : CharacterState {
	public override int type {
		get { return STUNNED; }
	}
}
