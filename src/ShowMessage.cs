/*
 * Event action that shows a message through UIBase, either the string looked up from the "id"
 * parameter or the tag's contents, and can name a speaker. It then waits frame by frame until the
 * UI reports the message closed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShowMessage : EventAction
{
	public string message;
	public string id;
	public bool useID;
	public string actor;
	
	public override void Create (Dictionary<string, string> parameters, string content)
	{
		if(parameters.ContainsKey ("id"))
		{
			id = parameters["id"];
			useID = true;
		}
		else
		{
			message = content;
		}
		if(parameters.ContainsKey("actor"))
		{
			this.actor = parameters["actor"];
		}
	}
	
	public override IEnumerator Run (GameCharacter actor, Entity owner)
	{
		Debug.Log (message);
		if(actor != null)
		{
			// The speaker comes from the "actor" parameter and may be null. It is set whenever the
			// acting character is present.
			UIBase.instance.SetActor (this.actor);
		}
		if(useID)
		{
			UIBase.instance.ShowMessage (Strings.Get (id));
		}
		else 
		{
			UIBase.instance.ShowMessage (message);
		}
		// The do-while yields at least once before the first check.
		do
		{
			yield return null;
		}
		while(UIBase.instance.IsMessageShowing());
	}
}
