using UnityEngine;

/// <summary>
/// This is a place to put global game logic that needs to be shared across character instances.
/// </summary>
public class GameMechanics : ScriptableObject
{
    private static GameMechanics _instance;
    /// <summary>
    /// Builds a plain instance on first use, so OnHandleCombat does nothing unless a subclass
    /// instance is assigned.
    /// </summary>
    private static GameMechanics instance
    {
        get
        {
            if (_instance == null)
                _instance = ScriptableObject.CreateInstance<GameMechanics>();
            return _instance;
        }
    }

    /// <summary>
    /// Sends combat resolution to one shared object, so the rule can be swapped by subclassing.
    /// </summary>
    public static void HandleCombat(GameCharacter attacker, GameCharacter defender)
    {
        instance.OnHandleCombat(attacker, defender);
    }

    protected virtual void OnHandleCombat(GameCharacter attacker, GameCharacter defender)
    {
    }
}
