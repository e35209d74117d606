/// <summary>
/// Two level kinds, ONE and TWO; ONE is the default value.
/// </summary>
public enum LevelType
{
	ONE, TWO
}
