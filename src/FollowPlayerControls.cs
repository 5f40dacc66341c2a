/*
 * Moves straight toward the player at unit speed on the XZ plane until within the "Threshold" stat
 * distance. It attacks whenever the player is inside the attack component's range, independent of
 * that threshold. The player is fetched from GameData on first use and cached.
 */
using UnityEngine;

public class FollowPlayerControls : BaseControls
{
    float sqrThreshold;

    private GameCharacter _player;
	private GameCharacter player {
		get {
            if (_player == null)
            {
                _player = GameData.instance.GetPlayer();
            }
            return _player;
		}
	}

    public override Vector2 GetMovementVector()
    {
        Vector3 delta = player.cachedPosition - gameCharacter.cachedPosition;
        if(delta.sqrMagnitude < sqrThreshold)
        {
            return Vector2.zero;
        }
        return new Vector2(delta.x, delta.z).normalized;
	}
    
    public override bool GetAttack()
	{
		float range = attacking.GetAttackRange();
		if((player.cachedPosition - gameCharacter.cachedPosition).sqrMagnitude < range * range)
		{
			return true;
		}

        return false;
	}

    protected override void OnAwake()
    {
        base.OnAwake();
        float t = gameCharacter.GetStatAsFloat("Threshold", 0.0f);
        // Squared once so the per-frame checks avoid square roots; a threshold of 3 gives 9. A
        // threshold of 0 never stops movement, since sqrMagnitude cannot be below 0.
        sqrThreshold = t * t;
    }

}
