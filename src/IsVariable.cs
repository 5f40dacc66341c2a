/*
 * Condition that passes when the owner's stat named by "variable" equals the "value" text exactly,
 * so "5" and "5.0" differ.
 */
using UnityEngine;
using System.Collections.Generic;

public class IsVariable : Condition
{
	public string variable;
	public string value;
	
	public override void Create(Dictionary<string, string> parameters, string contents)
	{
		variable = parameters["variable"];
		value = parameters["value"];
	}
	
	protected override bool Check (GameCharacter actor, Entity owner)
	{
		// Checking first avoids GetStat's missing-stat error log.
		if(!owner.HasStat (variable))
		{
			return false;
		}
		return owner.GetStat (variable) == value;
	}
}
