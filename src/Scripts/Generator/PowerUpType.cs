/// <summary>
/// NIL, the default value 0, means no power-up is selected.
/// </summary>
public enum PowerUpType
{
	NIL, SHOVEL, MAGIC_SWITCH, COCONUT
}
