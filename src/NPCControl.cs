/*
 * Stationary control: movement is always zero, through an implicit Vector3-to-Vector2 conversion.
 * OnAwake skips the base, so the inherited references stay unset.
 */
using UnityEngine;
using System.Runtime.CompilerServices;


public class NPCControl : BaseControls
{
    protected override void OnAwake()
    {
    }

    public override Vector2 GetMovementVector()
    {
        return Vector3.zero;
    }
}
