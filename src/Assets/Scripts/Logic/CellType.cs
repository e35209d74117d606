/// <summary>
/// Kinds a Cell can be: NORMAL, the default, or STICKY_HONEYPOT.
/// </summary>
public enum CellType
{
	NORMAL, STICKY_HONEYPOT
}
