/*
 * Abstract base for instruction assets that subclasses build from a parameter map and text
 * contents, then run as a Unity coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class Instruction : ScriptableObject
{
	public Instruction[] subInstructions;
	public Instruction[] linkedInstructions;
	
	public abstract InstructionType type { get; }
	public abstract void Create(Dictionary<string, string> parameters, string contents);
    public abstract IEnumerator Run(GameCharacter actor, Entity owner);
}
