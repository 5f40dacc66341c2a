using System.Collections;
using UnityEngine;

/// <summary>
/// Execute yields an IEnumerator, so it can run as a coroutine across frames.
/// </summary>
public abstract class BaseAction : MonoBehaviour
{
    /// <summary>
    /// Executes the action
    /// </summary>
    public abstract IEnumerator Execute();

    /// <summary>
    /// Returns the action to its initial state
    /// </summary>
    public abstract void ResetAction();
}
