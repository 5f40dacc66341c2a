/*
 * Routes Unity's Awake and Start messages to overridable hooks and records when OnStart has
 * finished.
 */
using UnityEngine;

public abstract class ExtensibleBehaviour : MonoBehaviour
{
    private bool _started;

    protected ExtensibleBehaviour()
    {
    }

    public bool started
    {
        get { return _started; }
    }

    private void Start()
    {
        OnStart();
        // Set after OnStart returns, so started still reads false inside the hook.
        _started = true;
    }

    private void Awake()
    {
        OnAwake();
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnAwake()
    {
    }
}
