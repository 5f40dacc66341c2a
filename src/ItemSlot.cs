// Where an item is equipped.
public enum ItemSlot
{
	Weapon
}
