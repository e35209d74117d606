/// <summary>
/// Four directions plus NIL, which as value 0 is the default.
/// </summary>
public enum Direction
{
	NIL, LEFT, RIGHT, UP, DOWN
}
