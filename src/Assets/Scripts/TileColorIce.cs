using System.Collections.Generic;
using UnityEngine;

// The ice generator of a level: once all the ice on the board is cleared, new ice is put on an element.
public class TileColorIce
{
    public static TileColorIce Instance = new TileColorIce();

    public bool iceGeneratorActive = false;
    public bool IceTileInsertReady = false;

    // puts ice on a random element that has none
    public void InsertIce()
    {
        List<GameObject> freeTiles = new List<GameObject>();
        for (int x = 0; x < BoardManager.instance.xSize; x++)
        {
            for (int y = 0; y < BoardManager.instance.ySize; y++)
            {
                Tile tile = BoardManager.instance.tiles[x, y].GetComponent<Tile>();
                if (tile.type == TileType.BASIC_ELEMENT && !tile.hasIce && !tile.isBlocker)
                {
                    freeTiles.Add(tile.gameObject);
                }
            }
        }

        if (freeTiles.Count > 0)
        {
            Tile iceTile = freeTiles[Random.Range(0, freeTiles.Count)].GetComponent<Tile>();
            iceTile.hasIce = true;
            iceTile.transform.Find("Ice").GetComponent<SpriteRenderer>().sprite = iceTile.ice;
        }

        IceTileInsertReady = false;
    }

    // new ice is due when no tile of the board has ice left
    public void CheckNeedOfIceTileUpdate()
    {
        bool iceLeft = false;
        for (int x = 0; x < BoardManager.instance.xSize; x++)
        {
            for (int y = 0; y < BoardManager.instance.ySize; y++)
            {
                if (BoardManager.instance.tiles[x, y].GetComponent<Tile>().hasIce)
                {
                    iceLeft = true;
                }
            }
        }

        IceTileInsertReady = !iceLeft;
    }
}
