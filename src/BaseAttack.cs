/*
 * Base class for attack components. OnAwake caches sibling components. Each frame, Update calls
 * the subclass's HandleAttack only while the character is alive, on the ground or allowed to
 * attack in the air, free of interactables and knockback, and able to move in its current
 * animation; otherwise it clears the attacking flag. OnUpdate then runs on every frame the
 * character is alive. StartAttack rewinds and plays the attack animation, notifies the character
 * with attackIndex, and starts the delayed attack sound.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public abstract class BaseAttack : ExtensibleBehaviour
{

    public float attackSoundDelay;
    public string attackAnimationName = "attack";
	public string attackSoundName = "Attack";
	public float attackCrossFadeLength;
    public float startAttackRange = -1;

    protected GameCharacter character;
    protected BaseControls controls;
    protected bool _isAttacking;
    protected Transform myTransform;
    protected Inventory inventory;
    protected BaseTargeting targeting;
    public bool canAttackInAir;

    protected virtual string actualAttackAnimation
    {
        get
        {
            return attackAnimationName;
        }
    }

    protected virtual bool hasAttackAnimation
    {
        get
        {
            return !string.IsNullOrEmpty(actualAttackAnimation);
        }
    }

    public virtual bool isAttacking {
        get {
            return _isAttacking;
        }
    }

    /// <summary>
    /// Of these references, only controls can be read again later, through RefreshControls; the
    /// others stay as found here.
    /// </summary>
    protected override void OnAwake()
    {
        character = GetComponent<GameCharacter>();
        controls = GetComponent<BaseControls>();
        inventory = GetComponent<Inventory>();
        targeting = GetComponent<BaseTargeting>();
		myTransform = transform;
    }

    public void RefreshControls()
    {
        controls = GetComponent<BaseControls>();
    }
	
	private void Update()
	{
        // The early return for a dead character also skips OnUpdate.
        if (character.isDead)
        {
            return;
        }
		
        if ((character.isGrounded || canAttackInAir) && !character.isDead && !character.HasInteractable() && !character.characterStates.Has(GameCharacter.State.Knockback) && character.CanMoveWithCurrentAnimations()) {
            HandleAttack();
		} else {
            _isAttacking = false;
        }
        OnUpdate();
    }

    protected abstract void HandleAttack();

    /// <summary>
    /// A negative range, including the default -1, is replaced by GetAttackRange before the check.
    /// </summary>
    public bool IsWithinRange(GameCharacter target, float range = -1)
    {
        if (target == null)
        {
            return false;
        }
        return character.IsWithinRange(target, range < 0 ? GetAttackRange() : range);
    }

    public float GetAttackRange()
    {
        return character.GetStatAsFloat("Attack Range", 1);
    }

    /// <summary>
    /// Compares a squared distance, so range must already be squared: pass 9 for a reach of 3
    /// units. The test is strict, so a target exactly at range counts as outside.
    /// </summary>
    public bool IsWithinSqrRange(GameCharacter target, float range)
    {
        if (target != null && target.GetSqrDistanceTo(character.cachedPosition) < range)
        {
            return true;
        }
        return false;
    }

    protected virtual void OnUpdate()
    {
    }

    protected virtual int attackIndex
    {
        get
        {
            return 0;
        }
    }

    /// <summary>
    /// Waits only when the delay is positive, so a zero delay plays the sound in the frame the
    /// coroutine starts.
    /// </summary>
    IEnumerator PlayAttackSound()
	{
        if (attackSoundDelay > 0)
        {
		    yield return new WaitForSeconds(attackSoundDelay);
        }
		SoundManager.PlaySound(gameObject, attackSoundName, false, 0);
	}

    /// <summary>
    /// Rewinding first makes a repeated attack restart its clip from the beginning.
    /// </summary>
    protected virtual void StartAttack()
    {
        animation.Rewind(actualAttackAnimation);
        PlayAttackAnimation();

        character.OnAttack(attackIndex);
		StartCoroutine(PlayAttackSound());
    }

    /// <summary>
    /// A crossfade length of zero or less plays the clip at once. An empty animation name plays
    /// nothing.
    /// </summary>
    public virtual void PlayAttackAnimation()
    {
        if (hasAttackAnimation)
        {
            if (attackCrossFadeLength > 0) {
                animation.CrossFade(actualAttackAnimation, attackCrossFadeLength);
            } else {
                animation.Play(actualAttackAnimation);
            }
        }
    }
}
