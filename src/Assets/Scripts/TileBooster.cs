/*
 * Upgrades one randomly chosen coloured basic element into a horizontal line bomb, vertical line
 * bomb or bubble bomb of the same colour. It redraws the element's sprite and then waits boostTime
 * seconds. Callers run it as a coroutine through the singleton set in Awake. If no cell holds a
 * coloured basic element, nothing changes and there is no wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Turns an element of the board into a special tile.
public class TileBooster : MonoBehaviour
{
    public static TileBooster instance;

    public float boostTime = 0.3f;

    private void Awake()
    {
        instance = this;
    }

    // a random element becomes a line or bubble bomb of its color
    public IEnumerator RandomTileUp()
    {
        List<GameObject> elements = new List<GameObject>();
        for (int x = 0; x < BoardManager.instance.xSize; x++)
        {
            for (int y = 0; y < BoardManager.instance.ySize; y++)
            {
                if (BoardManager.instance.tiles[x, y].GetComponent<Tile>().type == TileType.BASIC_ELEMENT && BoardManager.instance.tiles[x, y].GetComponent<Tile>().color != TileColor.NIL)
                {
                    elements.Add(BoardManager.instance.tiles[x, y]);
                }
            }
        }

        // With an empty list, Random.Range(0, 0) gives 0 and elements[0] would throw, so the
        // coroutine stops here instead.
        if (elements.Count == 0)
        {
            yield break;
        }

        TileType[] specials = { TileType.H_LINE_BOMB, TileType.V_LINE_BOMB, TileType.BUBBLE_BOMB_I };
        GameObject tile = elements[Random.Range(0, elements.Count)];
        tile.GetComponent<Tile>().type = specials[Random.Range(0, specials.Length)];
        tile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = BoardManager.instance.GetTileSprite(tile.GetComponent<Tile>().type, tile.GetComponent<Tile>().color);
        AnimationHandler.instance.SetTileAnimation(tile, false);

        yield return new WaitForSeconds(boostTime);
    }
}
