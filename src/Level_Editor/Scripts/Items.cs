// The level editor's basic elements; LevelEditor.fnEnumValForColors gives each one's TileColor.
public enum Items
{
	Pineapple, Mango, StrawBerry, BlueBerry, BeetRoot, Orange, Water
}
