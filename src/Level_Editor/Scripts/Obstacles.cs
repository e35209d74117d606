/// <summary>
/// Stone is 7, so Crystal, Ice and Blocker are 8, 9 and 10.
/// </summary>
public enum Obstacles
{
	Stone = 7, Crystal, Ice, Blocker
}
