/// <summary>
/// Kinds of clearing a goal can ask for; NIL is the default.
/// </summary>
public enum ClearType
{
	NIL, CRYSTAL
}
