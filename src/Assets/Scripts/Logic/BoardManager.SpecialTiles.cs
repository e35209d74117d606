/*
 * Resolves the board's special tiles: row and column line removers, butterflies, and a
 * sticky-honeypot check. SpecialTiles reads the swapped tile's type and the clicked tile's type,
 * then starts one or two coroutines. When two of the same kind meet, the coroutine starts from a
 * random cell. Each coroutine raises coroutineCounter on entry and lowers it on exit. It sets the
 * shared comboScore, noOfMatches and noOfElementsRemoved fields, adds ScoreCalculator's result to
 * the GUIManager score and resets those fields. It then clears the collected tiles through
 * CheckMatchedTiles while AnimationHandler plays the effects.
 */
using Pathfinding.Serialization.JsonFx;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public partial class BoardManager : MonoBehaviour
{
    // Set once a butterfly swap has started.
    private bool bubbleButterflyStarted;
    // Set once a line remover has been fired.
    private bool lineRemoverActivated;
    
    /// <summary>
    /// Returns true only when the cell is a sticky honeypot and a honeypot tile is among its
    /// neighbours; any other cell type returns false without looking at neighbours.
    /// </summary>
    private bool StickyCell(GameObject clickedCell)
    {
        Cell clicked = clickedCell.GetComponent<Cell>();

        if (clicked.bubbleTeaType == CellType.STICKY_HONEYPOT)
        {
            if (CheckIfAdjacentHoneyPot(clicked) == true)
            {
                return true;
            }
        }

        return false;
    }

    // True when a honeypot tile is next to the cell.
    private bool CheckIfAdjacentHoneyPot(Cell cell)
    {
        Tile tile = cell.GetComponent<Tile>();
        foreach (GameObject neighbor in GetNeighbouringTiles(tile.coordX, tile.coordY))
        {
            // Null entries from GetNeighbouringTiles are skipped before GetComponent is called on
            // them.
            if (neighbor != null && neighbor.GetComponent<Tile>().type == TileType.HONEYPOT)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Clears column x through the origin (x, y) one tile at a time; tiles of type BUBBLE_BOMB_II,
    /// WOOD, FLOWER, HONEYPOT, RABBIT or CARROT are neither collected nor scored.
    /// </summary>
    private IEnumerator LineRemoverCol(int x, int y)
    {
        coroutineCounter++;
        List<GameObject> affectedObjects = new List<GameObject>();
        TileColor clickedColor = tiles[x, y].GetComponent<Tile>().color;

        comboScore = 2;

        // One index walks outward in both directions: for ySize 9 and y 3, the downward branch
        // covers rows 3, 2, 1, 0 and the upward branch rows 4 to 8, so each cell of the column is
        // checked once.
        for (int i = 0; i < ySize; i++)
        {
            if (y - i >= 0)
            {
                if (tiles[x, y - i].GetComponent<Tile>().type != TileType.BUBBLE_BOMB_II &&
                    tiles[x, y - i].GetComponent<Tile>().type != TileType.WOOD &&
                    tiles[x, y - i].GetComponent<Tile>().type != TileType.FLOWER &&
                    tiles[x, y - i].GetComponent<Tile>().type != TileType.HONEYPOT &&
                    tiles[x, y - i].GetComponent<Tile>().type != TileType.RABBIT &&
                    tiles[x, y - i].GetComponent<Tile>().type != TileType.CARROT)
                {
                    affectedObjects.Add(tiles[x, y - i]);
                    noOfMatches += 1;
                    noOfElementsRemoved += 1;
                }


            }
            // The y + i != y test drops i = 0, because the downward branch already took the
            // origin; without it the origin would be collected and counted twice.
            if (y + i < ySize && y + i != y)
            {
                if (tiles[x, y + i].GetComponent<Tile>().type != TileType.BUBBLE_BOMB_II &&
                    tiles[x, y + i].GetComponent<Tile>().type != TileType.WOOD &&
                    tiles[x, y + i].GetComponent<Tile>().type != TileType.FLOWER &&
                    tiles[x, y + i].GetComponent<Tile>().type != TileType.HONEYPOT &&
                    tiles[x, y + i].GetComponent<Tile>().type != TileType.RABBIT &&
                    tiles[x, y + i].GetComponent<Tile>().type != TileType.CARROT)
                {
                    affectedObjects.Add(tiles[x, y + i]);
                    noOfMatches += 1;
                    noOfElementsRemoved += 1;

                }


            }

        }


        // The origin becomes a basic element only after the scan, so the scan still saw its
        // original type.
        tiles[x, y].GetComponent<Tile>().type = TileType.BASIC_ELEMENT;


        if (tiles[x, y].transform.Find("LIGHTNING_STAR(Clone)") != null)
        {
            Destroy(tiles[x, y].transform.Find("LIGHTNING_STAR(Clone)").gameObject);

        }
        CreateAnimEffect("LIGHTNING_CREATION1_", tiles[x, y]);
        CreateAnimEffect("LIGHTNING_CREATION2_", tiles[x, y]);

        // Scoring happens once for the whole line before any tile is cleared, using comboScore 2
        // and the count collected; the shared fields are then reset so the next scorer starts from
        // zero.
        GUIManager.instance.Score += ScoreCalculator();
        noOfMatches = 0;
        comboScore = 0;
        specialSprite = null;
        // The animation is started but not awaited, so it plays while the loop below clears tiles.
        StartCoroutine(AnimationHandler.instance.LineRemoverAnimation(tiles[x, y], true, clickedColor));


        // List order is origin, y-1, y+1, y-2, y+2 and so on, so clears spread outward from the
        // origin with lineRemoverElementClearDelay between each.
        for (int i = 0; i < affectedObjects.Count; i++)
        {
            CheckMatchedTiles(affectedObjects[i], AnimationMatchType.MATCH_THREE_CLEAR);

            yield return new WaitForSeconds(AnimationHandler.instance.lineRemoverElementClearDelay);

        }
        // Lowered only after the last clear is issued, so the counter stays raised through the
        // whole staggered sequence.
        coroutineCounter--;

    }

    /// <summary>
    /// Row counterpart of LineRemoverCol: the same exclusions, scoring and staggered clears,
    /// walking x outward along row y and passing false instead of true to LineRemoverAnimation.
    /// </summary>
    private IEnumerator LineRemoverRow(int x, int y)
    {
        coroutineCounter++;
        comboScore = 2;
        TileColor clickedColor = tiles[x, y].GetComponent<Tile>().color;

        List<GameObject> affectedObjects = new List<GameObject>();

        for (int i = 0; i < xSize; i++)
        {
            if (x - i >= 0)
            {
                if (tiles[x - i, y].GetComponent<Tile>().type != TileType.BUBBLE_BOMB_II &&
                    tiles[x - i, y].GetComponent<Tile>().type != TileType.WOOD &&
                    tiles[x - i, y].GetComponent<Tile>().type != TileType.FLOWER &&
                    tiles[x - i, y].GetComponent<Tile>().type != TileType.HONEYPOT &&
                    tiles[x - i, y].GetComponent<Tile>().type != TileType.RABBIT &&
                    tiles[x - i, y].GetComponent<Tile>().type != TileType.CARROT)
                {
                    affectedObjects.Add(tiles[x - i, y]);
                    noOfMatches += 1;
                    noOfElementsRemoved += 1;
                }


            }
            // The same i = 0 exclusion as in the column pass, so the origin is collected once.
            if (x + i < xSize && x + i != x)
            {
                if (tiles[x + i, y].GetComponent<Tile>().type != TileType.BUBBLE_BOMB_II &&
                    tiles[x + i, y].GetComponent<Tile>().type != TileType.WOOD &&
                    tiles[x + i, y].GetComponent<Tile>().type != TileType.FLOWER &&
                    tiles[x + i, y].GetComponent<Tile>().type != TileType.HONEYPOT &&
                    tiles[x + i, y].GetComponent<Tile>().type != TileType.RABBIT &&
                    tiles[x + i, y].GetComponent<Tile>().type != TileType.CARROT)
                {
                    affectedObjects.Add(tiles[x + i, y]);
                    noOfMatches += 1;
                    noOfElementsRemoved += 1;
                }


            }

        }

        tiles[x, y].GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        if (tiles[x, y].transform.Find("LIGHTNING_STAR(Clone)") != null)
        {
            Destroy(tiles[x, y].transform.Find("LIGHTNING_STAR(Clone)").gameObject);

        }
        CreateAnimEffect("LIGHTNING_CREATION1_", tiles[x, y]);
        CreateAnimEffect("LIGHTNING_CREATION2_", tiles[x, y]);
        GUIManager.instance.Score += ScoreCalculator();
        noOfMatches = 0;
        comboScore = 0;
        specialSprite = null;

        StartCoroutine(AnimationHandler.instance.LineRemoverAnimation(tiles[x, y], false, clickedColor));


        for (int i = 0; i < affectedObjects.Count; i++)
        {
            CheckMatchedTiles(affectedObjects[i], AnimationMatchType.MATCH_THREE_CLEAR);

            yield return new WaitForSeconds(AnimationHandler.instance.lineRemoverElementClearDelay);
        }
        coroutineCounter--;

    }


    /// <summary>
    /// Clears the origin at (x, y) at once, flies a sprite copy to the tile chosen by
    /// ButterflyTarget, and clears that target after the flight.
    /// </summary>
    private IEnumerator ButterflySwap(int x, int y)
    {
        coroutineCounter++;
        // The flyer is a separate object drawn at sorting order 10 with the origin's Element
        // sprite, so it shows above the board while the origin is cleared.
        GameObject flyingButterfly = Instantiate(dummyTile, tiles[x, y].transform.position, Quaternion.identity);
        flyingButterfly.GetComponent<SpriteRenderer>().sortingOrder = 10;
        flyingButterfly.GetComponent<SpriteRenderer>().sprite = tiles[x, y].transform.Find("Element").GetComponent<SpriteRenderer>().sprite;

        List<GameObject> explodingTiles = new List<GameObject>();
        List<GameObject> bubbleTeaMatch = new List<GameObject>();

        comboScore = 2;
        tiles[x, y].GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        bubbleTeaMatch.Add(tiles[x, y]);
        noOfMatches++;
        noOfElementsRemoved++;

        GameObject chosenOne = ButterflyTarget();

        // Random.Range with int arguments excludes the maximum, so n is 1, 2 or 3. A pick is kept
        // only if both its column and its row differ from the target's, so fewer than n may be
        // added and a tile may appear twice.
        for (int i = 0, n = UnityEngine.Random.Range(1, 4); i < n; i++)
        {
            int randomXCoord = UnityEngine.Random.Range(0, xSize);
            int randomYCoord = UnityEngine.Random.Range(0, ySize);
            if (randomXCoord != chosenOne.GetComponent<Tile>().coordX && randomYCoord != chosenOne.GetComponent<Tile>().coordY)
            {
                explodingTiles.Add(tiles[randomXCoord, randomYCoord]);
            }
        }
        // The target goes last in the list handed to FlyButterfly, after any random picks.
        explodingTiles.Add(chosenOne);

        // Only the origin and the target are counted; the random picks add nothing to noOfMatches
        // or noOfElementsRemoved.
        noOfMatches++;
        noOfElementsRemoved++;


        GUIManager.instance.Score += ScoreCalculator();
        noOfMatches = 0;
        comboScore = 0;
        specialSprite = null;
        for (int i = 0; i < bubbleTeaMatch.Count; i++)
        {
            CheckMatchedTiles(bubbleTeaMatch[i], AnimationMatchType.MATCH_THREE_CLEAR);
        }
        // Waiting on FlyButterfly holds back the target's clear until the flight coroutine ends;
        // the origin was already cleared above.
        yield return StartCoroutine(AnimationHandler.instance.FlyButterfly(flyingButterfly, explodingTiles));
        CheckMatchedTiles(chosenOne, AnimationMatchType.MATCH_THREE_CLEAR);

        // The 0.4 second pause keeps the flyer on screen after the target clears; only then is it
        // destroyed and the counter lowered.
        yield return new WaitForSeconds(0.4f);
        Destroy(flyingButterfly);
        coroutineCounter--;

    }



    //HANDLES SPECIAL POWERUPS TYPES(LINE REMOVER ROW/COL AND BUTTERFLY) ON TILES ANIMATION EFFECTS IS HANDLED BY ANIMATION HANDLER
    public void SpecialTiles(GameObject clickedTile, GameObject swappedTile)
    {


        // The swapped tile's type picks the power, and the clicked tile's type and coordinates
        // pick the variant and origin. The three checks are separate ifs, but a tile has one type,
        // so at most one branch runs.
        Tile current = swappedTile.GetComponent<Tile>();
        Tile clicked = clickedTile.GetComponent<Tile>();


        //BUTTERFLY SWAP
        if (current.type == TileType.BUTTERFLY)
        {

            bubbleButterflyStarted = true;

            if (clicked.type == TileType.BUTTERFLY)
            {
                // Two butterflies fire from a random cell; Random.Range(0, xSize) yields 0 to
                // xSize - 1, so the cell is always on the board.
                int randomXCoord = UnityEngine.Random.Range(0, xSize);
                int randomYCoord = UnityEngine.Random.Range(0, ySize);
                StartCoroutine(ButterflySwap(randomXCoord, randomYCoord));

            }
            else
            {
                StartCoroutine(ButterflySwap(clicked.coordX, clicked.coordY));
            }



        }

        //LINE REMOVER ROWS
        if (current.type == TileType.LINE_REMOVER_ROW)
        {


            if (clicked.type == TileType.LINE_REMOVER_ROW)
            {
                lineRemoverActivated = true;

                int randomXCoord = UnityEngine.Random.Range(0, xSize);
                int randomYCoord = UnityEngine.Random.Range(0, ySize);
                StartCoroutine(LineRemoverRow(randomXCoord, randomYCoord));

            }
            else if (clicked.type == TileType.LINE_REMOVER_COL)
            {
                lineRemoverActivated = true;

                // Row and column through the clicked cell run together. StartCoroutine runs
                // LineRemoverRow up to its first wait before returning, so its scoring and field
                // resets finish before LineRemoverCol starts. By then the row pass has set the
                // crossing cell to BASIC_ELEMENT, so the column pass collects it too.
                StartCoroutine(LineRemoverRow(clicked.coordX, clicked.coordY));
                StartCoroutine(LineRemoverCol(clicked.coordX, clicked.coordY));
            }
            else
            {
                lineRemoverActivated = true;

                StartCoroutine(LineRemoverRow(clicked.coordX, clicked.coordY));
            }
        }


        //LINE REMOVER COLS
        if (current.type == TileType.LINE_REMOVER_COL)
        {

            if (clicked.type == TileType.LINE_REMOVER_COL)
            {
                lineRemoverActivated = true;

                // Two column removers fire along the column of a random cell, with the same
                // on-board range as the row case.
                int randomXCoord = UnityEngine.Random.Range(0, xSize);
                int randomYCoord = UnityEngine.Random.Range(0, ySize);
                StartCoroutine(LineRemoverCol(randomXCoord, randomYCoord));
            }
            else if (clicked.type == TileType.LINE_REMOVER_ROW)
            {
                lineRemoverActivated = true;

                // The same row-plus-column pair as above, in the same order, so the row pass
                // scores first.
                StartCoroutine(LineRemoverRow(clicked.coordX, clicked.coordY));
                StartCoroutine(LineRemoverCol(clicked.coordX, clicked.coordY));
            }
            else
            {
                lineRemoverActivated = true;

                StartCoroutine(LineRemoverCol(clicked.coordX, clicked.coordY));
            }
        }


    }
}
