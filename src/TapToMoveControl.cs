/*
 * Click-to-move control. Releasing the mouse over a collider named "Plane" sets a move target, and
 * a second such tap within 0.5 s starts a charge. A charge triples the speed multiplier and
 * reports an attack. Arriving within 1 unit ends the move; ending a charge imposes a 2 s rest
 * during which taps are ignored and the renderer is tinted gray.
 */
using UnityEngine;

public class TapToMoveControl : BaseControls
{
    private Vector3 target;
    private bool hasTarget;
    private bool charge;

    float lastTapTime;
    float restTime;

    public override float speedMultiplier
    {
        get
        {
            return charge ? 3.0f : 1.0f;
        }
    }

    public override Vector2 GetMovementVector()
    {
        if(hasTarget)
        {
            Vector3 delta = target - gameCharacter.cachedPosition;
            // Within 1 unit, the arrival call returns the short raw delta rather than zero, and
            // later calls return zero.
            if(delta.sqrMagnitude < 1.0f)
            {
                if(charge)
                {
                    restTime = 2.0f;
                }
                charge = false;
                hasTarget = false;
            }
            else
            {
                delta.Normalize();
            }
            return new Vector2(delta.x, delta.z);
        }
        return Vector2.zero;
    }

    void Update()
    {
        Color color = Color.green;
        if(restTime > 0.0f)
        {
            restTime -= Time.deltaTime;
            color = Color.gray;
        }
        renderer.material.color = color;
        // Taps are ignored while charging or resting, so a charge cannot be retargeted mid-run.
        if(Input.GetMouseButtonUp(0) && !charge && restTime <= 0.0f)
        {
            Ray touchRay = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if(Physics.Raycast(touchRay, out hit, 100.0f) && hit.collider.name == "Plane")
            {
                target = hit.point;
                hasTarget = true;
                if(Time.time - lastTapTime < 0.5f)
                {
                    charge = true;
                }
                // Updated only on valid Plane hits, so a double tap needs two hits within 0.5 s.
                // Example: hits at 3.0 s and 3.4 s start a charge.
                lastTapTime = Time.time;

            }
        }
    }

    public override bool GetAttack()
    {
        return charge;
    }

    public override void SetState(string state)
    {
        base.SetState(state);
    }

    protected override void OnAwake()
    {
        base.OnAwake();
    }
}
