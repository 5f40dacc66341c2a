/*
 * Serializable pairing of a character event with the effect sequence that EffectSequencer starts
 * for it.
 */
using UnityEngine;

[System.Serializable]
public class EventSequencePair
{
	public CharacterEvent characterEvent;
	public EffectSequence sequence;
}
