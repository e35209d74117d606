/*
 * Holds one level editor cell's settings as public fields: grid coordinates, tile type and colour,
 * stone and crystal layers, and ice, blocker and rabbit path flags.
 */
using UnityEngine;

public class LevelEditorTile : MonoBehaviour {
	public int coordX;
	public int coordY;

	public TileType type = TileType.BASIC_ELEMENT;
	public TileColor color = TileColor.NIL;

	public int stoneLayer = 5;

	public bool hasIce;

	public bool isRabbitPath;
	public bool isRabbitPathStart;
	public bool isRabbitPathEnd;

	public int crystalLayer;

	public bool isBlocker;


	// Use this for initialization
	void Start () {
	}
	
	static Color selectedColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);
}
