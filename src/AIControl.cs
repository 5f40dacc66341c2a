/*
 * Enemy-style control that moves between Follow, Stand and Charge modes on timers and distances,
 * and supplies the movement vector and attack flag that BaseControls exposes. GetMovementVector
 * advances both timers on each call and runs the mode transitions, so GetAttack's cooldown only
 * progresses while movement is being polled. SetMode resets the mode timer and, when entering
 * Follow, refreshes the cached target from the targeting component.
 */
using UnityEngine;

public class AIControl : BaseControls
{
    public AIMode defaultMode = AIMode.Follow;
    private AIMode currentMode;
    private GameCharacter target;
    private float elapsedTime;
    private float elapsedSinceLastAttack;

    public float attackRange;

    BaseAttack myAttack;

    protected override void OnAwake()
    {
        base.OnAwake();
        myAttack = GetComponent<BaseAttack>();
    }

    float attackSpeed;


    void Start()
    {
        SetMode(defaultMode);
        // Read after SetMode has run; GetAttack compares it with elapsedSinceLastAttack, so it
        // acts as the minimum number of seconds between attacks.
        attackSpeed = gameCharacter.GetStatAsFloat("Attack Speed", 2.0f);
    }

    public void SetMode(AIMode mode)
    {
        currentMode = mode;
        elapsedTime = 0.0f;
        switch (currentMode)
        {
            case AIMode.Follow:
                target = targeting.GetTarget<GameCharacter>();
                break;
        }
    }

    public override bool GetAttack()
    {
        // An attack needs all three: Charge mode, an expired cooldown, and a target in range.
        // Resetting the counter starts the next cooldown. Charge has no timed exit in
        // GetMovementVector, so it lasts until SetMode is called again.
        if (elapsedSinceLastAttack > attackSpeed && currentMode == AIMode.Charge && myAttack.IsWithinRange(target, -1.0f))
        {
            elapsedSinceLastAttack = 0.0f;
            return true;
        }
        return false;
    }
    

    public override Vector2 GetMovementVector()
    {
        Vector2 move = Vector2.zero;
        elapsedTime += Time.deltaTime;
        Vector3 delta = targeting.GetTarget().transform.position - transform.position;
        Vector2 direction = new Vector2(delta.x, delta.z);

        elapsedSinceLastAttack += Time.deltaTime;
        switch (currentMode)
        {
            case AIMode.Follow:
                // Follow only steps toward the target, at 0.7 speed, while it is within 10 units.
                // If the range check switches to Charge, SetMode sets elapsedTime to 0, so the 2.5
                // s check below cannot fire in the same call.
                if (Vector3.Distance(gameCharacter.cachedPosition, target.cachedPosition) < 10.0f)
                {
                    move = direction.normalized * 0.7f;
                }
                if (myAttack.IsWithinRange(targeting.GetTarget<GameCharacter>(), -1.0f))
                {
                    SetMode(AIMode.Charge);
                }
                if (elapsedTime > 2.5f)
                {
                    SetMode(AIMode.Stand);
                }
                break;

            case AIMode.Stand:
                // Comparing squared lengths avoids a square root. Stand returns zero movement.
                // After 2 s it charges if the target is within attackRange; otherwise it goes back
                // to Follow after 2.5 s.
                if (delta.sqrMagnitude < attackRange * attackRange && elapsedTime > 2.0f)
                {
                    SetMode(AIMode.Charge);
                }
                if (elapsedTime > 2.5f)
                {
                    SetMode(AIMode.Follow);
                }
                break;

            case AIMode.Charge:
                move = direction.normalized;
                move *= 1.5f;
                break;
        }


        return move;
    }
    
}
