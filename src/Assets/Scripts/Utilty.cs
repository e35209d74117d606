/*
 * Board helpers: Swap exchanges what two tile objects show and are, and ShuffleList reorders a
 * list at random in place.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Utilty
{
    // swaps the two tiles' elements in place: sprite, type and color
    public static void Swap(GameObject tile1, GameObject tile2)
    {
        // Only the "Element" sprite and the Tile's type and colour change hands; nothing else on
        // either Tile is exchanged.
        SpriteRenderer render1 = tile1.transform.Find("Element").GetComponent<SpriteRenderer>();
        SpriteRenderer render2 = tile2.transform.Find("Element").GetComponent<SpriteRenderer>();
        Sprite tmpSprite = render1.sprite;
        render1.sprite = render2.sprite;
        render2.sprite = tmpSprite;

        TileType tmpType = tile1.GetComponent<Tile>().type;
        tile1.GetComponent<Tile>().type = tile2.GetComponent<Tile>().type;
        tile2.GetComponent<Tile>().type = tmpType;

        TileColor tmpColor = tile1.GetComponent<Tile>().color;
        tile1.GetComponent<Tile>().color = tile2.GetComponent<Tile>().color;
        tile2.GetComponent<Tile>().color = tmpColor;
    }

    // shuffles the list in place, passing over it the given number of times
    public static void ShuffleList<T>(List<T> list, int passes)
    {
        for (int p = 0; p < passes; p++)
        {
            // Fisher–Yates pass: for each i from the end down to 1, list[i] is swapped with a
            // random j in 0..i, since the int Random.Range excludes its maximum. For 3 items, i=2
            // draws j from 0–2, then i=1 draws from 0–1. Zero passes, or a list of 0 or 1 items,
            // leaves the list unchanged.
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                T tmp = list[i];
                list[i] = list[j];
                list[j] = tmp;
            }
        }
    }
}
