using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Moving clocks fall into the empty cells below them before the board cascades.
public class MovingClockHandler : MonoBehaviour
{
    public static MovingClockHandler instance;

    public float clockFallTime = 0.05f;

    private void Awake()
    {
        instance = this;
    }

    // each clock is given as (ySize + 1) * x - y, sorted; the lowest clock of a column falls first
    public IEnumerator PreProcessBoardCascade(List<int> clocks)
    {
        int ySize = BoardManager.instance.ySize;

        for (int i = clocks.Count - 1; i >= 0; i--)
        {
            int x = (clocks[i] + ySize) / (ySize + 1);
            int y = (ySize + 1) * x - clocks[i];

            while (y - 1 >= 0 && BoardManager.instance.tiles[x, y - 1].GetComponent<Tile>().type == TileType.EMPTY_BLOCKER)
            {
                Utilty.Swap(BoardManager.instance.tiles[x, y], BoardManager.instance.tiles[x, y - 1]);
                y--;
                yield return new WaitForSeconds(clockFallTime);
            }
        }
    }
}
