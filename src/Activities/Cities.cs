public enum Cities
{
	Jungle
}
