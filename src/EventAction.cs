/*
 * Base for event instructions that perform an action, typing them as InstructionType.Action.
 */
using UnityEngine;

public abstract class EventAction : Instruction
{
	public override InstructionType type {
		get {
			return InstructionType.Action;
		}
	}
}
