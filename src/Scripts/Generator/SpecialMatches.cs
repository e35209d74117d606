using System.Collections;
using UnityEngine;

//what two special tiles swapped together clear; each clears its cells through BoardManager.CheckMatchedTiles at once,
//so the gravity that follows finds the cells empty
public static class SpecialMatches
{
    //two bubble bombs: the 5x5 square around the first
    public static IEnumerator BubbleBubble(int xSize, int ySize, GameObject[,] tiles, GameObject clickedTile, GameObject swappedTile)
    {
        int centreX = clickedTile.GetComponent<Tile>().coordX;
        int centreY = clickedTile.GetComponent<Tile>().coordY;

        clickedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        swappedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;

        for (int x = 0; x < xSize; x++)
        {
            for (int y = 0; y < ySize; y++)
            {
                if (Mathf.Abs(x - centreX) <= 2 && Mathf.Abs(y - centreY) <= 2)
                {
                    Clear(tiles[x, y]);
                }
            }
        }

        yield return null;
    }

    //a line bomb with a bubble bomb: the 3 rows and 3 columns through the bubble bomb;
    //two line bombs of one direction: the row of each horizontal one, the column of each vertical one
    public static IEnumerator LineBubble(int xSize, int ySize, GameObject[,] tiles, GameObject clickedTile, GameObject swappedTile)
    {
        Tile first = clickedTile.GetComponent<Tile>();
        Tile second = swappedTile.GetComponent<Tile>();
        Tile bubble = first.type == TileType.BUBBLE_BOMB_I ? first : second.type == TileType.BUBBLE_BOMB_I ? second : null;

        for (int x = 0; x < xSize; x++)
        {
            for (int y = 0; y < ySize; y++)
            {
                bool hit = bubble != null ?
                    Mathf.Abs(x - bubble.coordX) <= 1 || Mathf.Abs(y - bubble.coordY) <= 1 :
                    (first.type == TileType.H_LINE_BOMB && y == first.coordY) || (first.type == TileType.V_LINE_BOMB && x == first.coordX) ||
                    (second.type == TileType.H_LINE_BOMB && y == second.coordY) || (second.type == TileType.V_LINE_BOMB && x == second.coordX);

                if (hit && tiles[x, y] != clickedTile && tiles[x, y] != swappedTile)
                {
                    Clear(tiles[x, y]);
                }
            }
        }

        first.type = TileType.BASIC_ELEMENT;
        second.type = TileType.BASIC_ELEMENT;
        Clear(clickedTile);
        Clear(swappedTile);

        yield return null;
    }

    //a vertical line bomb with a horizontal one: the column of the vertical one and the row of the horizontal one
    public static IEnumerator LineLineCross(int xSize, int ySize, GameObject[,] tiles, GameObject clickedTile, GameObject swappedTile)
    {
        int column = clickedTile.GetComponent<Tile>().coordX;
        int row = swappedTile.GetComponent<Tile>().coordY;

        clickedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        swappedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;

        for (int x = 0; x < xSize; x++)
        {
            for (int y = 0; y < ySize; y++)
            {
                if (x == column || y == row)
                {
                    Clear(tiles[x, y]);
                }
            }
        }

        yield return null;
    }

    //a tile with an element clears, unless it is an ingredient, the rabbit, its carrot or a bubble bomb about to burst
    private static void Clear(GameObject tile)
    {
        TileType type = tile.GetComponent<Tile>().type;

        if (tile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite != null && type != TileType.BUBBLE_BOMB_II &&
            type != TileType.WOOD && type != TileType.FLOWER && type != TileType.HONEYPOT && type != TileType.RABBIT && type != TileType.CARROT)
        {
            BoardManager.instance.CheckMatchedTiles(tile, AnimationMatchType.MATCH_THREE_CLEAR);
        }
    }
}
