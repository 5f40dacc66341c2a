/*
 * Abstract targeting component: subclasses supply a single target through GetTarget and may widen
 * GetTargets, while the generic overloads filter those results by type. Awake caches the
 * GameCharacter before it calls OnAwake, and Update forwards to OnUpdate.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseTargeting : MonoBehaviour
{
    protected Entity currentTarget;
    protected GameCharacter gameCharacter;
    public abstract Entity GetTarget();

    public T GetTarget<T>() where T : Entity
    {
        var target = GetTarget();
        // IsAssignableFrom accepts T and any subclass of T; any other type, or a null target,
        // gives null.
        if (target != null && typeof(T).IsAssignableFrom(target.GetType()))
        {
            return (T)target; 
        }

        return null;
    }

    public T[] GetTargets<T>() where T : Entity
    {
        var list = new List<T>(); 
        foreach (var entity in GetTargets())
        {
            if (entity != null && typeof(T).IsAssignableFrom(entity.GetType()))
            {
                list.Add((T)entity);
            }
        }

        return list.ToArray(); 
    }

    public virtual Entity[] GetTargets()
    {
        // By default this wraps the single target, so the array can hold one null entry; the
        // generic overload skips nulls.
        return new Entity[] { GetTarget() };
    }
	
	private void Awake()
	{
        gameCharacter = GetComponent<GameCharacter>();
        OnAwake(); 
	}

    protected virtual void OnAwake()
    {

    }

    private void Update()
    {
        OnUpdate();
    }

    protected virtual void OnUpdate()
    {
    }
}
