/// <summary>
/// Path step directions, with NIL first as the default value.
/// </summary>
public enum PathDir
{
	NIL, LEFT, RIGHT, UP, DOWN
}
