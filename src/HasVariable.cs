/*
 * Condition that passes when the owner or any of its sub-entities has the stat named by
 * "variable", whatever its value.
 */
using UnityEngine;
using System.Collections.Generic;

public class HasVariable : Condition
{
	public string variable;

	public override void Create(Dictionary<string, string> parameters, string contents)
	{
		variable = parameters["variable"];
	}

	protected override bool Check (GameCharacter actor, Entity owner)
	{
		return owner.HasStat (variable);
	}
}
