// Kinds of event instruction.
public enum InstructionType
{
	Condition, Action
}
