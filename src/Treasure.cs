using UnityEngine;

/// <summary>
/// Adds nothing beyond Entity; it declares no Start or Update of its own, so Entity's start registers it.
/// </summary>
public class Treasure : Entity {
}
