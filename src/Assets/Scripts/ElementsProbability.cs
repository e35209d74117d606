/// <summary>
/// One entry of a level's element frequency list: type, colour, probability.
/// </summary>
[System.Serializable]
public class ElementsProbability {
	public TileType collectionType;
	public TileColor collectionColor;
	public int probability;
}
