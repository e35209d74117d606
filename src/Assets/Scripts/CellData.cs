/// <summary>
/// One board cell's saved contents: tile type and colour, layer counts and cell flags.
/// </summary>
[System.Serializable]
public class CellData {
	public TileType tileType;
	public TileColor tileColor;
	public int crystalLayer;
	public int stoneLayer;
	public bool hasIce;
	public bool isBlocker;
	public bool isRabbitPath;
	public bool isRabbitPathStart;
	public bool isRabbitPathEnd;
	public bool isCollector;
}
