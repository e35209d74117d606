/// <summary>
/// An enum of cities whose only member is Jungle.
/// </summary>
public enum Cities
{
	Jungle
}
