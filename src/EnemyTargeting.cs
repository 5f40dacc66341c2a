/*
 * Targets the player, asking GameData for it only while no target is held.
 */
using UnityEngine;

public class EnemyTargeting : BaseTargeting
{
	public override Entity GetTarget ()
	{
		if(currentTarget == null)
		{
			currentTarget = GameData.instance.GetPlayer();
		}
		return currentTarget;
	}
}
