using UnityEngine;

/// <summary>
/// Hits every target in range when the controls ask for an attack; attacking lasts while the
/// attack animation plays.
/// </summary>
public class MeleeAttack : BaseAttack
{
	public override bool isAttacking
	{
		get { return animation != null && animation.IsPlaying(actualAttackAnimation); }
	}

	protected override void HandleAttack()
	{
		if (!isAttacking && controls.GetAttack())
		{
			StartAttack();
			foreach (GameCharacter target in targeting.GetTargets<GameCharacter>())
			{
				if (IsWithinRange(target))
				{
					GameMechanics.HandleCombat(character, target);
					target.Hit(character);
				}
			}
		}
	}
}
