using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ApplyGravity : MonoBehaviour
{
    public static ApplyGravity instance;

    private void Awake()
    {
        instance = this;
    }

    //drops the tiles of the board's xSize columns (ySize rows) into the empty cells below them; a blocker, a stone, the rabbit,
    //its carrot and an empty (no play) cell keep their place and hold up the tiles above them; the tiles fall within speed seconds
    public IEnumerator Gravity(int xSize, int ySize, float speed)
    {
        GameObject[,] tiles = BoardManager.instance.tiles;
        List<Transform> falling = new List<Transform>();
        List<float> fallSpeeds = new List<float>();

        for (int x = 0; x < xSize; x++)
        {
            for (int y = 0; y < ySize; y++)
            {
                if (IsFixed(tiles[x, y]) || tiles[x, y].transform.Find("Element").GetComponent<SpriteRenderer>().sprite != null)
                {
                    continue;
                }

                for (int y2 = y + 1; y2 < ySize && !IsFixed(tiles[x, y2]); y2++)
                {
                    if (tiles[x, y2].transform.Find("Element").GetComponent<SpriteRenderer>().sprite != null)
                    {
                        Tile from = tiles[x, y2].GetComponent<Tile>();
                        Tile to = tiles[x, y].GetComponent<Tile>();
                        SpriteRenderer fromElement = tiles[x, y2].transform.Find("Element").GetComponent<SpriteRenderer>();
                        SpriteRenderer toElement = tiles[x, y].transform.Find("Element").GetComponent<SpriteRenderer>();

                        toElement.sprite = fromElement.sprite;
                        to.type = from.type;
                        to.color = from.color;

                        //the emptied cell waits for a tile, as the board marks it
                        fromElement.sprite = null;
                        from.type = TileType.EMPTY_BLOCKER;
                        from.color = TileColor.NIL;

                        //a counter goes with its tile
                        if (from.GetAvuCounter() > 0)
                        {
                            to.SetAvuCounter(from.GetAvuCounter());
                            from.SetAvuCounter(0);
                        }

                        AnimationHandler.instance.SetTileAnimation(tiles[x, y2], true);
                        AnimationHandler.instance.SetTileAnimation(tiles[x, y], true);

                        toElement.transform.position = tiles[x, y2].transform.position;
                        falling.Add(toElement.transform);
                        fallSpeeds.Add(Vector3.Distance(tiles[x, y2].transform.position, tiles[x, y].transform.position) / speed);
                        break;
                    }
                }
            }
        }

        while (falling.Exists(e => e.position != e.parent.position))
        {
            for (int i = 0; i < falling.Count; i++)
            {
                falling[i].position = Vector3.MoveTowards(falling[i].position, falling[i].parent.position, fallSpeeds[i] * Time.deltaTime);
            }

            yield return new WaitForEndOfFrame();
        }
    }

    //a cell whose tile keeps its place: tiles neither fall into it nor out of it
    public bool IsFixed(GameObject tile)
    {
        TileType type = tile.GetComponent<Tile>().type;
        return tile.GetComponent<Tile>().isBlocker || type == TileType.EMPTY || type == TileType.STONE || type == TileType.RABBIT || type == TileType.CARROT;
    }
}
