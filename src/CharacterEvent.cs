// Character events that start an effect sequence.
public enum CharacterEvent
{
	None, Awake
}
