// What an AI character does about the player.
public enum AIMode
{
	Follow, Stand, Charge
}
