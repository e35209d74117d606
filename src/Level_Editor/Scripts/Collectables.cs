/// <summary>
/// Honeypot is 11, so Wood, Flower and Rabbit are 12, 13 and 14.
/// </summary>
public enum Collectables
{
	Honeypot = 11, Wood, Flower, Rabbit
}
