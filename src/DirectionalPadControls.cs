/*
 * Player control that maps the Controller stick to movement on the ground plane relative to the
 * main camera. It can smooth direction changes by slerping a stored velocity toward the stick. Any
 * button press from the Controller counts as an attack, but only while UIBase accepts input.
 * OnAwake does not call the base, so the inherited gameCharacter, targeting and attacking
 * references are not set by it.
 */
using UnityEngine;
using System;

public class DirectionalPadControls : BaseControls
{
    private Camera myCamera;

    private GameCharacter currentTarget;

    public float turnSpeed = 1.0f;
    public bool smoothTurns;
    public bool matchDirectionAndVelocityLength;
    Vector2 velocity;
    public bool dontMoveWhenAttacking;

    Controller controller;

    protected override void OnAwake()
    {
        myCamera = GameObject.FindWithTag("MainCamera").camera;
        controller = Controller.Get(new GameObject("Controller"));
    }
    
    public override Vector2 GetMovementVector()
    {
        Vector2 movement;
        // With dontMoveWhenAttacking on, any frame with a button down yields no movement.
        if(dontMoveWhenAttacking && GetAttack())
        {
            return Vector2.zero;
        }
        Vector2 joystick = controller.GetJoystick();

        if(!smoothTurns)
        {
            movement = GetCameraRelative(joystick);
        }
        else
        {
            Vector2 target = joystick;
            // The factor is Time.deltaTime * turnSpeed: at 60 fps with turnSpeed 1, velocity moves
            // about 1.7% of the way toward the stick each call. Slerp also blends length, so
            // matchDirectionAndVelocityLength replaces the length with the stick's own.
            velocity = Vector3.Slerp(velocity, target, Time.deltaTime * turnSpeed);
            if(matchDirectionAndVelocityLength)
            {
                velocity = velocity.normalized * target.magnitude;
            }
            movement = GetCameraRelative(velocity);
        }
        return movement;
    }


    public override bool HasAlternativeLookDirection()
    {
        return dontMoveWhenAttacking;
    }

    public override Vector3 GetAlternativeLookDirection()
    {
        // This reuses GetMovementVector, so calling both in one frame advances the smoothed
        // velocity twice.
        Vector2 look = GetMovementVector();
        return new Vector3(look.x, 0.0f, look.y);
    }


    private Vector2 GetCameraRelative(Vector2 direction)
    {
        if(!UIBase.instance.acceptInput)
        {
            return Vector2.zero;
        }
        // Flattening and renormalizing keeps a tilted camera from shrinking forward movement. A
        // camera forward of (0, -0.707, 0.707) becomes (0, 0, 1).
        Vector3 forward = myCamera.transform.forward;
        forward.y = 0.0f;
        forward.Normalize();
        Vector3 right = myCamera.transform.right;
        right.y = 0.0f;
        right.Normalize();

        Vector3 adjusted = (direction.x * right) + (direction.y * forward);


        return new Vector2(adjusted.x, adjusted.z);
    }
    public override void InactiveUpdate()
    {
        base.InactiveUpdate();
        
    }

    public override bool GetAttack()
    {
        if(UIBase.instance.acceptInput && controller.GetAnyButtonDown())
        {
            return true;
        }

        return false;
    }

}
