using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FillNew : MonoBehaviour
{
    public static FillNew instance;

    private void Awake()
    {
        instance = this;
    }

    //lets the tiles of the board's xSize columns (ySize rows) fall, then fills the empty cells left in each column (under a fixed cell too)
    //with new tiles drawn by the level's spawn probabilities; the new tiles fall in from a board's height above within speed seconds
    public IEnumerator Fill(int xSize, int ySize, float speed)
    {
        yield return StartCoroutine(ApplyGravity.instance.Gravity(xSize, ySize, speed));

        GameObject[,] tiles = BoardManager.instance.tiles;
        List<Transform> falling = new List<Transform>();
        List<float> fallSpeeds = new List<float>();

        for (int x = 0; x < xSize; x++)
        {
            for (int y = 0; y < ySize; y++)
            {
                Transform element = tiles[x, y].transform.Find("Element");

                if (ApplyGravity.instance.IsFixed(tiles[x, y]) || element.GetComponent<SpriteRenderer>().sprite != null)
                {
                    continue;
                }

                element.GetComponent<SpriteRenderer>().sprite = BoardManager.instance.GetNewSprite();
                BoardManager.instance.SetTileData(tiles[x, y]);

                element.position = BoardManager.instance.CoordToPosition(x, y + ySize);
                falling.Add(element);
                fallSpeeds.Add(Vector3.Distance(element.position, tiles[x, y].transform.position) / speed);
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
}
