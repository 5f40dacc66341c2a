/*
 * A targeting strategy that never yields a target or a target list.
 */
using UnityEngine;

public class NoTargeting : BaseTargeting
{
    public override Entity GetTarget()
    {
        return null;
    }

    public override Entity[] GetTargets()
    {
        return null;
    }
}
