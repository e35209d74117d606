using UnityEngine;

// Gives the level's hidden gems their tile type, so a match on them counts the gem.
public class Match3GemHandler : MonoBehaviour
{
    public static Match3GemHandler instance;

    private void Awake()
    {
        instance = this;
    }

    // an element over a small hidden gem becomes a crystal tile
    public void InsertGemWithType()
    {
        for (int x = 0; x < BoardManager.instance.xSize; x++)
        {
            for (int y = 0; y < BoardManager.instance.ySize; y++)
            {
                GameObject tile = BoardManager.instance.tiles[x, y];
                if (tile.GetComponent<Tile>().type == TileType.BASIC_ELEMENT && tile.transform.Find("HiddenGem").GetComponent<SpriteRenderer>().sprite == BoardManager.instance.smallGem)
                {
                    tile.GetComponent<Tile>().type = TileType.CRYSTAL;
                }
            }
        }
    }
}
