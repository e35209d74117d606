/*
 * Turns the moves left at the end of a level into bonus tiles and score, and also holds a small
 * counter class. WinBonus waits for the board to stop shifting. It then picks one distinct random
 * tile per remaining move, capped at 20, and starts one coroutine per tile: bubbles for four or
 * fewer moves, butterflies otherwise. It waits until coroutineCounter is back to zero; the shown
 * per-tile coroutines raise that counter on start and lower it on finish. It then clears special
 * tiles, refills the board and runs the counter bonus before setting winBonusClear. CounterHelper
 * only holds drop and bounce counts that callers raise and lower themselves.
 */
#define DEBUG
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Pathfinding.Serialization.JsonFx;
using UnityEngine.Networking;

/// <summary>
/// Counter helper is to synchronize all actions that are dependent on drop of tiles.
/// It counts the number of tiles that are inactive which is == 0 when that action is to be executed.
/// This helps to fix all those bugs related to clearing of tiles when they are about to drop.
/// </summary>
public class CounterHelper
{
    /// <summary>
    /// Raised and lowered only through the methods below, with no lower bound, so a decrement
    /// without a matching increment makes it negative.
    /// </summary>
    int dropCounter = 0;
    int localBounceCounter = 0;
    public CounterHelper()
    {

    }
    public void IncrementBounceCounter()
    {
        localBounceCounter++;
    }
    public void DecrementBounceCounter()
    {
        localBounceCounter--;
    }
    public void IncrementDropCounter()
    {
        dropCounter++;
    }
    public void DecrementDropCounter()
    {
        dropCounter--;
    }
    public int GetDropCounter()
    {
        return dropCounter;
    }
    public int GetBounceCounter()
    {
        return localBounceCounter;
    }
    // The tile type and colour a drop fills with; NIL means the dropped tile's own.
    TileType fillType = TileType.NIL;
    TileColor fillColor = TileColor.NIL;
    public TileType GetTileType()
    {
        return fillType;
    }
    public TileColor GetTileColor()
    {
        return fillColor;
    }
}


public partial class BoardManager : MonoBehaviour
{
    

    public IEnumerator WinBonus()
    {
        // Waiting here keeps bonus tiles from being chosen while tiles are still moving.
        yield return new WaitUntil(() => !IsShifting);
        LevelManager.instance.levelOutcomeHandled = true;
        // Read before MoveCounter is set to zero further down, so the bonus uses the real
        // remaining count.
        int movesLeft = GUIManager.instance.MoveCounter;
        winBonusClear = false;
        List<GameObject> bonusTiles = new List<GameObject>();

        // The branch is chosen by move count: 3 moves left gives three bubble tiles, and 9 moves
        // left gives nine butterflies.
        if (movesLeft <= 4)
        {
            yield return StartCoroutine(ImpactTextManager.instance.DisplayWinBonusSprites());
            yield return StartCoroutine(ClearSpecialTiles());

            // A duplicate pick undoes the increment and draws again, so bonusTiles ends with
            // exactly movesLeft distinct tiles; draws A, B, A, C for 3 moves give [A, B, C].
            for (int i = 0; i < movesLeft; i++)
            {
                GameObject tile = GetRandomValidTile();
                if (!bonusTiles.Contains(tile))
                {
                    bonusTiles.Add(tile);
                }
                else
                {
                    i--;
                }
            }
            for (int i = 0; i < bonusTiles.Count; i++)
            {
                // Started without yield so all bubbles run at once; the wait on coroutineCounter
                // below joins them.
                StartCoroutine(BonusBubbles(bonusTiles[i]));
            }
            GUIManager.instance.MoveCounter = 0;
            yield return new WaitUntil(() => coroutineCounter == 0);
            yield return new WaitForSeconds(0.5f);

            // Destroy is deferred to the end of the frame, so childCount and the indices stay
            // stable while this loop runs.
            for (int i = 0; i < dummyParent.childCount; i++)
            {
                Destroy(dummyParent.GetChild(i).gameObject);
            }

            yield return StartCoroutine(ClearSpecialTiles());
        }
        else
        {
            // For example, 35 moves left becomes 20, which is both the number of tiles picked and
            // the value passed to CreateButterflies.
            if (movesLeft > 20)
            {
                movesLeft = 20;
            }
            yield return StartCoroutine(ImpactTextManager.instance.DisplayWinBonusSprites());
            yield return StartCoroutine(ClearSpecialTiles());

            for (int i = 0; i < movesLeft; i++)
            {
                GameObject tile = GetRandomValidTile();
                if (!bonusTiles.Contains(tile))
                {
                    bonusTiles.Add(tile);
                }
                else
                {
                    i--;
                }
            }
            for (int i = 0; i < bonusTiles.Count; i++)
            {
                StartCoroutine(CreateButterflies(movesLeft, bonusTiles[i]));
            }
            GUIManager.instance.MoveCounter = 0;
            yield return new WaitUntil(() => coroutineCounter == 0);
            yield return new WaitForSeconds(0.5f);

            for (int i = 0; i < dummyParent.childCount; i++)
            {
                Destroy(dummyParent.GetChild(i).gameObject);
            }

            yield return StartCoroutine(ClearSpecialTiles());
            yield return StartCoroutine(ClearSpecialTiles());
        }
        // The refill and the counter bonus are awaited in turn, so winBonusClear becomes true only
        // after both finish.
        yield return StartCoroutine(FillNew.instance.Fill(xSize, ySize, 0.3f));
        yield return StartCoroutine(AvuCounterBonus());
        winBonusClear = true;
    }

    /// <summary>
    /// Repeats passes over the whole grid until a pass finds no BUBBLE_BOMB_II tile and no tile
    /// outside the excluded types and blockers. Each such other tile gets a half-second pause and a
    /// match-three clear. After each pass it waits for counted coroutines, removes children of
    /// dummyParent and runs FindNullTiles to completion.
    /// </summary>
    IEnumerator IncreaseMatchThree()
    {
        bool allTilesChanged = true;
        while (allTilesChanged == true)
        {
            allTilesChanged = false;
            for (int i = 0; i < xSize; i++)
            {
                for (int j = 0; j < ySize; j++)
                {
                    if (tiles[i, j].GetComponent<Tile>().type == TileType.BUBBLE_BOMB_II)
                    {
                        allTilesChanged = true;
                    }
                    else if (tiles[i, j].GetComponent<Tile>().type != TileType.BASIC_ELEMENT && tiles[i, j].GetComponent<Tile>().type != TileType.WOOD && tiles[i, j].GetComponent<Tile>().type != TileType.FLOWER &&
                        tiles[i, j].GetComponent<Tile>().type != TileType.HONEYPOT && tiles[i, j].GetComponent<Tile>().type != TileType.RABBIT && tiles[i, j].GetComponent<Tile>().type != TileType.CARROT &&
                        tiles[i, j].GetComponent<Tile>().type != TileType.PAW && tiles[i, j].GetComponent<Tile>().type != TileType.BUBBLE_BOMB_II && tiles[i, j].GetComponent<Tile>().isBlocker != true
                        && tiles[i, j].GetComponent<Tile>().type != TileType.BLANK)
                    {
                        allTilesChanged = true;
                        yield return new WaitForSeconds(0.5f);
                        CheckMatchedTiles(tiles[i, j], AnimationMatchType.MATCH_THREE_CLEAR);
                    }
                }
            }
            yield return new WaitUntil(() => coroutineCounter == 0);


            yield return new WaitForSeconds(0.5f);

            for (int i = 0; i < dummyParent.childCount; i++)
            {
                Destroy(dummyParent.GetChild(i).gameObject);
            }

            StopCoroutine(FindNullTiles());
            yield return StartCoroutine(FindNullTiles());

        }
    }
    
    /// <summary>
    /// Moves a cloud effect from a random point at the top (x between -2 and 2, y 4) to the tile at
    /// 2 units per second. It then turns the tile into BUBBLE_BOMB_II with a matching sprite and
    /// animation, and is counted in coroutineCounter for the whole flight.
    /// </summary>
    IEnumerator CreateBombBubble(GameObject tile)
    {
        coroutineCounter++;
        float speed = 2;
        GameObject cloud = Instantiate(Resources.Load("Effects/CLOUD_SHOWER", typeof(GameObject))) as GameObject;
        cloud.GetComponent<MeshRenderer>().sortingOrder = 10;
        cloud.transform.position = new Vector3(UnityEngine.Random.Range(-2.0f, 2.0f), 4f, 0);
        cloud.GetComponent<SeventyOneSquared.PDUnity>().reset();
        // MoveTowards never overshoots, so the position ends up exactly equal and the loop ends;
        // if the tile moves, the cloud keeps following it.
        while (cloud.transform.position != tile.transform.position)
        {
            cloud.transform.position = Vector3.MoveTowards(cloud.transform.position, tile.transform.position, speed * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
        Destroy(cloud);
        if (cloud.transform.position == tile.transform.position)
        {
            tile.GetComponent<Tile>().type = TileType.BUBBLE_BOMB_II;
            tile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = GetTileSprite(tile.GetComponent<Tile>().type, tile.GetComponent<Tile>().color);
            AnimationHandler.instance.SetTileAnimation(tile);
        }
        coroutineCounter--;
    }


    /// <summary>
    /// Spawns a butterfly from dummyTile at the left or right edge (x of -2 or 2) at a random
    /// height, and flies it to the tile through AnimationHandler. With 7 or fewer moves left the
    /// tile always becomes BUBBLE_BOMB_II; otherwise it becomes one 70% of the time and is
    /// match-three cleared the other 30%.
    /// </summary>
    IEnumerator FlyBonusButterfly(int movesLeft, GameObject randomTile)
    {
        coroutineCounter++;
        float xPos;
        float yPos;

        if (UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f)
        {
            xPos = 2.0f;
        }
        else
        {
            xPos = -2.0f;
        }
        yPos = UnityEngine.Random.Range(-2.0f, 2.0f);

        GameObject butterfly = Instantiate<GameObject>(dummyTile, new Vector3(xPos, yPos, 0), Quaternion.identity);
        butterfly.GetComponent<SpriteRenderer>().sortingOrder = 10;
        butterfly.GetComponent<SpriteRenderer>().sprite = GetTileSprite(TileType.BUTTERFLY, GetAvailableColors());
        List<GameObject> tilesToFly = new List<GameObject>();
        GameObject destTile = randomTile;
        tilesToFly.Add(destTile);
       
         yield return StartCoroutine(AnimationHandler.instance.FlyButterfly(butterfly, tilesToFly));

        if (movesLeft <= 7)
        {
            destTile.GetComponent<Tile>().type = TileType.BUBBLE_BOMB_II;
            destTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = GetTileSprite(destTile.GetComponent<Tile>().type, destTile.GetComponent<Tile>().color);
            AnimationHandler.instance.SetTileAnimation(destTile);
        }
        else
        {
            if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.7f)
            {
               
                destTile.GetComponent<Tile>().type = TileType.BUBBLE_BOMB_II;
                destTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = GetTileSprite(destTile.GetComponent<Tile>().type, destTile.GetComponent<Tile>().color);
                AnimationHandler.instance.SetTileAnimation(destTile);
            }
            else
            {
                CheckMatchedTiles(destTile, AnimationMatchType.MATCH_THREE_CLEAR);
            }


        }
        // The score comes from ScoreCalculator with comboScore at 1 and noOfMatches raised by one,
        // and both shared fields are reset to zero right after.
        comboScore = 1;
        noOfMatches++;
        GUIManager.instance.Score += ScoreCalculator();
        noOfMatches = 0;
        comboScore = 0;
        // The sprite is destroyed 0.4 seconds later, but the counter drops at once, so WinBonus
        // may continue while it is still visible.
        Destroy(butterfly, 0.4f);
        coroutineCounter--;
    }
}
