// State codes that CharacterStateManager.Has checks, equal to the CharacterState flags.
public static class BaseState
{
	public static class StateType
	{
		public const int Stunned = CharacterState.STUNNED;
		public const int StatModifier = CharacterState.STAT_MODIFIER;
	}
}
