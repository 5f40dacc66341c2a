/*
 * Base for timed status effects. Create binds the owning manager and a duration in seconds. Update
 * counts down once per call and asks the manager to remove the state once the duration drops below
 * zero. The type property is a bit mask that Is tests against.
 */
using UnityEngine;

public abstract class CharacterState
{
    /// <summary>
    /// Powers of two, so several flags can be combined into one mask.
    /// </summary>
    public const int STUNNED = 0x1;
    public const int BLEEDING = 0x2;
    public const int STAT_MODIFIER = 0x4;

    private float duration;
    private CharacterStateManager myManager;

    public void Create(CharacterStateManager manager, float duration)
    {
        this.duration = duration;
        this.myManager = manager;
    }

    public virtual bool Update()
    {
        duration -= Time.deltaTime;
        if(duration < 0.0f)
        {
            myManager.RemoveState(this);
            return false;
        }
        return true;
    }

    public abstract int type
    {
        get;
    }

    public bool Is(int type)
    {
        // True only when every requested bit is set; Is(0) is always true.
        return (this.type & type) == type;
    }
}
