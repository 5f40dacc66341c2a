/*
 * Asset holding an ordered list of instructions. Run starts them on the actor as one coroutine,
 * and each finishes before the next begins.
 */
using UnityEngine;
using System.Collections;

public class GameEvent : ScriptableObject
{
	public Instruction[] instructions;
	
	public void Run(GameCharacter actor, Entity owner)
	{
		actor.StartCoroutine (RunActions(actor, owner));
	}
	
	IEnumerator RunActions(GameCharacter actor, Entity owner)
	{
		foreach(Instruction instruction in instructions)
		{
			yield return actor.StartCoroutine (instruction.Run (actor, owner));
		}
	}
}
