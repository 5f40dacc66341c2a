/*
 * Abstract base for the control schemes in this document. OnAwake caches the sibling
 * GameCharacter, targeting and attack components. Subclasses override the movement, attack,
 * look-direction and hit hooks. The defaults mean no attack, no alternative look direction and a
 * speed multiplier of 1.
 */
using UnityEngine;

public abstract class BaseControls : ExtensibleBehaviour
{
    protected BaseTargeting targeting;
    protected BaseAttack attacking;
    private GameCharacter _target;
    private GameCharacter _myCharacter;
    protected GameCharacter gameCharacter
    {
        get
        {
            return _myCharacter;
        }
    }


    public virtual float speedMultiplier
    {
        get
        {
            return 1.0f;
        }
    }

    protected GameCharacter GetTarget()
    {
		// The first non-null target is cached and never refreshed, so later target changes in the
		// targeting component are not seen here.
		if(_target == null)
		{
            _target = targeting.GetTarget<GameCharacter>();
        }
		return _target;
	}

    public abstract Vector2 GetMovementVector();

    public virtual bool GetAttack()
    {
        return false;
    }
    public virtual void SetState(string state)
    {
    }

    /// <summary>
    /// A subclass that overrides OnAwake without calling base leaves gameCharacter, targeting and
    /// attacking null.
    /// </summary>
    protected override void OnAwake()
    {
        base.OnAwake();
        _myCharacter = GetComponent<GameCharacter>();
        targeting = GetComponent<BaseTargeting>();
        attacking = GetComponent<BaseAttack>();
    }

    public virtual bool HasAlternativeLookDirection()
    {
        return false;
    }
    public virtual Vector3 GetAlternativeLookDirection()
    {
        return Vector3.zero;
    }

    public virtual void InactiveUpdate()
    {

    }

    public virtual void WasHit(GameCharacter attacker)
    {
    }
}
