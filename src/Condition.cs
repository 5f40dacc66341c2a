/*
 * Base for event conditions. Run evaluates the subclass's Check, then runs either the
 * sub-instructions (on success) or the linked instructions (on failure) one after another as
 * coroutines on the actor.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public abstract class Condition : Instruction
{
	
	public override InstructionType type {
		get {
			return InstructionType.Condition;
		}
	}

	public override IEnumerator Run (GameCharacter actor, Entity owner)
	{
		if(Check (actor, owner))
		{
			Debug.Log (name + ": Check successful.");
			if(subInstructions != null && subInstructions.Length > 0)
			{
				foreach(Instruction i in subInstructions)
				{
					// Yielding on each started coroutine makes every instruction finish before the
					// next one begins.
					yield return actor.StartCoroutine (i.Run( actor, owner));
				}
			}
		}
		else
		{
			Debug.Log (name + ": Check failed.");
			if(linkedInstructions != null && linkedInstructions.Length > 0)
			{
				foreach(Instruction i in linkedInstructions)
				{
					yield return actor.StartCoroutine (i.Run( actor, owner));
				}
			}
		}
	}
	
	protected abstract bool Check(GameCharacter actor, Entity owner);
}
