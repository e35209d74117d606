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

    //lets the tiles of the board's xSize columns (ySize rows) fall, then fills the empty cells left at the top of each column
    //with new tiles drawn by the level's spawn probabilities; the new tiles fall in from above the board within speed seconds
    public IEnumerator Fill(int xSize, int ySize, float speed)
    {
        yield return StartCoroutine(ApplyGravity.instance.Gravity(xSize, ySize, speed));

        GameObject[,] tiles = BoardManager.instance.tiles;
        List<Transform> falling = new List<Transform>();
        List<float> fallSpeeds = new List<float>();

        for (int x = 0; x < xSize; x++)
        {
            int empty = 0;

            while (empty < ySize && !ApplyGravity.instance.IsFixed(tiles[x, ySize - 1 - empty]) &&
                tiles[x, ySize - 1 - empty].transform.Find("Element").GetComponent<SpriteRenderer>().sprite == null)
            {
                empty++;
            }

            for (int y = ySize - empty; y < ySize; y++)
            {
                Transform element = tiles[x, y].transform.Find("Element");

                element.GetComponent<SpriteRenderer>().sprite = BoardManager.instance.GetNewSprite();
                BoardManager.instance.SetTileData(tiles[x, y]);

                element.position = BoardManager.instance.CoordToPosition(x, y + empty);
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
