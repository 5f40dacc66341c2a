/*
 * Event action that writes the "value" parameter into the owner's stat named by "variable", adding
 * it or overwriting it. Nothing is stored if the owner has no stats.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class SetVariable : EventAction
{
	public string variable;
	public string value;
	
	public override void Create (Dictionary<string, string> parameters, string contents)
	{
		variable = parameters["variable"];
		value = parameters["value"];
	}
	
	public override IEnumerator Run (GameCharacter actor, Entity owner)
	{
		owner.SetStat (variable, value);
		yield return null;
	}
}
