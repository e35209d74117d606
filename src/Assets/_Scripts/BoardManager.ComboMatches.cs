/*
 * Resolves a swap between two special tiles and drives the rest of that turn. CheckComboMatches
 * sends the swap combination to a combo routine. Each combo routine empties the two swapped tiles,
 * gathers the affected tiles from the grid, adds to the score and lowers coroutineCounter when it
 * is done. The dispatcher waits for that counter to reach zero, then runs normal matches, spends a
 * move, refills the board, cascades and ends the turn. The routines share the noOfMatches,
 * noOfElementsRemoved, comboScore and specialSprite fields, and each routine resets them after
 * adding its score. DropTile is separate: it animates one refill drop and reports through a
 * CounterHelper.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public partial class BoardManager : MonoBehaviour
{
    #region Shifting

    /// <summary>
    /// Slides dummyObject onto listObj at dropSpeed units per second, then hands its sprite to
    /// listObj's Element child and destroys the dummy. The matching increment and decrement on
    /// cHelper let a caller wait until every concurrent drop has finished. The parameter i is not
    /// read.
    /// </summary>
    public IEnumerator DropTile(CounterHelper cHelper, GameObject dummyObject, GameObject listObj, float dropSpeed, List<GameObject> tileList, int i)
    {
        cHelper.IncrementDropCounter();
        // Exact equality works as the exit test because MoveTowards never overshoots its target.
        // For example, with dropSpeed 10 and deltaTime 0.02 the dummy moves 0.2 units a frame, so
        // a 1-unit drop takes 5 frames.
        while (dummyObject.transform.position != listObj.transform.position)
        {
            dummyObject.transform.position = Vector3.MoveTowards(dummyObject.transform.position, listObj.transform.position, dropSpeed * Time.deltaTime);
            yield return new WaitForEndOfFrame();

        }
        // The sprite is copied only on arrival, so the target cell shows nothing while the dummy
        // is moving.
        listObj.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = dummyObject.GetComponent<SpriteRenderer>().sprite;
        Destroy(dummyObject);

        // Tile data is refreshed only if a real sprite arrived. A dropped null sprite leaves the
        // target's counter and data unchanged.
        if (listObj.transform.Find("Element").GetComponent<SpriteRenderer>().sprite != null)
        {
            listObj.GetComponent<Tile>().SetAvuCounter(0);
            SetTileData(listObj);
        }

        // tileList is used as a queue. Its head is removed once its Element has a sprite,
        // whichever listObj this call filled.
        if (tileList[0].transform.Find("Element").GetComponent<SpriteRenderer>().sprite != null)
        {
            tileList.Remove(tileList[0]);
        }
        // Decremented last, so anything waiting on the drop counter sees the copied sprite and the
        // updated list.
        cHelper.DecrementDropCounter();
    }
    #endregion
    #region Match Checks
    /// <summary>
    /// Most branches start their routine without waiting for it. Each of those routines raises
    /// coroutineCounter before its first yield, so the WaitUntil below still covers them.
    /// WHIRLPOOL_PAW and WHIRLPOOL_LINE are awaited directly. The bubble/line and bubble/bubble
    /// pairs are plain calls that finish before the wait.
    /// </summary>
    public IEnumerator CheckComboMatches(SwapCombinations sCombo, GameObject clickedTile, GameObject swappedTile)
    {
        // Cleared at the start of the combo. EndTurnScore clears it again at the end of the turn.
        cascading = false;

        if (sCombo == SwapCombinations.CANDY_ELEMENT)
        {
            StartCoroutine(CandyBasicCombo(clickedTile, swappedTile));
        }
        // A CANDY_PAW swap is handled by the same routine as a candy/element swap.
        if (sCombo == SwapCombinations.CANDY_PAW)
        {
            StartCoroutine(CandyBasicCombo(clickedTile, swappedTile));
        }
        else if (sCombo == SwapCombinations.CANDY_CANDY)
        {
            StartCoroutine(CandyVsCandy(clickedTile, swappedTile));
        }
        else if (sCombo == SwapCombinations.CANDY_WHIRLPOOL)
        {
            StartCoroutine(CandyVsCandy(clickedTile, swappedTile));
        }
        else if (sCombo == SwapCombinations.CANDY_LINE)
        {
            StartCoroutine(CandyVsLine(clickedTile, swappedTile));
        }
        else if (sCombo == SwapCombinations.CANDY_BUBBLE)
        {
            StartCoroutine(CandyVsBubble(clickedTile, swappedTile));
        }
        else if (sCombo == SwapCombinations.WHIRLPOOL_ELEMENT)
        {
            StartCoroutine(Whirlpool(clickedTile, swappedTile));
        }
        else if (sCombo == SwapCombinations.WHIRLPOOL_PAW)
        {
            yield return StartCoroutine(Whirlpool(clickedTile, swappedTile));
        }
        else if (sCombo == SwapCombinations.WHIRLPOOL_BUBBLE)
        {
            StartCoroutine(BubbleVsWhirlpool(clickedTile, swappedTile));
        }
        else if (sCombo == SwapCombinations.WHIRLPOOL_LINE)
        {
            yield return StartCoroutine(LineVsWhirlpool(clickedTile, swappedTile));
        }
        else if (sCombo == SwapCombinations.WHIRLPOOL_WHIRLPOOL)
        {
            StartCoroutine(WhirlpoolVsWhirlpool(clickedTile, swappedTile));
        }
        else if (sCombo == SwapCombinations.BUBBLE_H_LINE)
        {
            BubbleVLineH(clickedTile, swappedTile);
        }
        else if (sCombo == SwapCombinations.BUBBLE_V_LINE)
        {
            BubbleVLineV(clickedTile, swappedTile);
        }
        else if (sCombo == SwapCombinations.LINE_LINE)
        {
            LineVLine(clickedTile, swappedTile);
        }
        else if (sCombo == SwapCombinations.BUBBLE_BUBBLE)
        {
            BubbleVsBubble(clickedTile, swappedTile);
        }
        else if (sCombo == SwapCombinations.LINE_BUTTERFLY)
        {
            StartCoroutine(ButterflyVsLine(clickedTile, swappedTile));
        }
        else if (sCombo == SwapCombinations.BUBBLE_BUTTERFLY)
        {
            StartCoroutine(ButterflyVsBubble(clickedTile, swappedTile));
        }
        else if (sCombo == SwapCombinations.BUTTERFLY_BUTTERFLY)
        {
            StartCoroutine(ButterflyVsButterfly(clickedTile, swappedTile));
        }
        else if (sCombo == SwapCombinations.CANDY_BUTTERFLY)
        {
            StartCoroutine(CandyButterflyCombo(clickedTile, swappedTile));
        }
        else if (sCombo == SwapCombinations.WHIRLPOOL_BUTTERFLY)
        {
            StartCoroutine(WhirlpoolButterflyCombo(clickedTile, swappedTile));
        }
        // StartCoroutine runs a routine up to its first yield at once, so every counted routine
        // has already raised the counter by this point. This line resumes only after all of them
        // have lowered it.
        yield return new WaitUntil(() => coroutineCounter == 0);
        // Once the combos settle, normal matches are checked around the two swapped tiles. The
        // refill follows, then a board-wide match pass with null and the end-of-turn methods, each
        // awaited in order.
        yield return StartCoroutine(CheckNormalMatches(clickedTile, swappedTile));
        //the combination spends its move, the cleared cells refill and cascade
        GUIManager.instance.MoveCounter--;
        yield return StartCoroutine(FillNew.instance.Fill(xSize, ySize, 0.3f));
        yield return StartCoroutine(CheckMatches(null));
        yield return StartCoroutine(EndTurnMethods());
    }

    /// <summary>
    /// Closes a turn. The impact text is shown only if elements were removed. The method then
    /// clears the swap selection, checks the score against the level and, if needed, starts the
    /// out-of-moves flow. It clears IsShifting and cascading last.
    /// </summary>
    private IEnumerator EndTurnScore()
    {
        if (noOfElementsRemoved > 0)
        {
            yield return StartCoroutine(ImpactTextManager.instance.DisplayImpactText(noOfElementsRemoved));
        }
        // Reset whether or not text was shown, so the next turn counts from zero.
        noOfElementsRemoved = 0;

        SwapHandler.instance.ClearClickAndSwap();
        LevelManager.instance.CheckScore(GUIManager.instance.Score);

        // Both conditions must hold: no moves left and at least one objective still open.
        // WaitForShifting is started without waiting, so the flags below are cleared right away.
        if (GUIManager.instance.MoveCounter <= 0 && LevelManager.instance.objectiveCount > 0)
        {
            StartCoroutine(GUIManager.instance.WaitForShifting());
        }

        IsShifting = false;
        cascading = false;
    }

    /// <summary>
    /// Handles a candy swapped with a candy or a whirlpool. The clicked tile wins if it is a candy,
    /// and the candy's colour becomes clrId. If neither tile is a CANDY, candyTile stays null and
    /// clrId stays NIL. Every other tile that still shows a sprite and has a colour other than NIL
    /// is recoloured to clrId and collected.
    /// </summary>
    public IEnumerator CandyVsCandy(GameObject clickedTile, GameObject swappedTile)
    {
        coroutineCounter++;
        List<GameObject> matchedTileList = new List<GameObject>();
        TileColor clrId = TileColor.NIL;
        GameObject candyTile = null;

        if (clickedTile.GetComponent<Tile>().type == TileType.CANDY)
        {
            candyTile = clickedTile;

            clrId = clickedTile.GetComponent<Tile>().color;
        }
        else if (swappedTile.GetComponent<Tile>().type == TileType.CANDY)
        {
            candyTile = swappedTile;

            clrId = swappedTile.GetComponent<Tile>().color;
        }

        // At most one whirlpool overlay is destroyed. The swapped tile is checked only if the
        // clicked tile has none.
        if (clickedTile.transform.Find("WHIRLPOOL(Clone)") != null)
        {
            Destroy(clickedTile.transform.Find("WHIRLPOOL(Clone)").gameObject);
        }
        else if (swappedTile.transform.Find("WHIRLPOOL(Clone)") != null)
        {
            Destroy(swappedTile.transform.Find("WHIRLPOOL(Clone)").gameObject);
        }

        // Each swapped tile counts as one match and two removed elements. Every tile gathered in
        // the grid scans below counts the same way.
        clickedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
        noOfMatches++;
        noOfElementsRemoved++;
        noOfElementsRemoved++;
        swappedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
        noOfMatches++;
        noOfElementsRemoved++;
        noOfElementsRemoved++;
        comboScore = 2;
        specialSprite = null;

        // The two swapped tiles already have null sprites, so the scan below skips them.
        clickedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        swappedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;

        // Example: with 60 visible coloured tiles left, noOfMatches ends at 2+60=62 and
        // noOfElementsRemoved at 4+120=124.
        for (int x = 0; x < xSize; x++)
        {
            for (int y = 0; y < ySize; y++)
            {
                if (tiles[x, y].transform.Find("Element").GetComponent<SpriteRenderer>().sprite != null)
                {
                    if (tiles[x, y].GetComponent<Tile>().color != TileColor.NIL && tiles[x, y].GetComponent<Tile>().color != TileColor.NIL)
                    {
                        tiles[x, y].GetComponent<Tile>().color = clrId;
                        matchedTileList.Add(tiles[x, y]);
                        noOfMatches++;
                        noOfElementsRemoved++;
                        noOfElementsRemoved++;
                    }
                }
            }
        }

        // Layer checks, stone checks and scoring wait for the animation. Unlike the line and
        // bubble combos, the gathered tiles are not passed to CheckMatchedTiles here.
        yield return StartCoroutine(AnimationHandler.instance.CandyAnimation(clrId, candyTile, matchedTileList, false));

        CheckLayers(swappedTile);
        CheckLayers(clickedTile);
        CheckAdjacentStones(clickedTile);
        CheckAdjacentStones(swappedTile);
        // The counters and comboScore are reset only after the score is added, so this combo's
        // totals are still in place when ScoreCalculator runs.
        GUIManager.instance.Score += ScoreCalculator();
        noOfMatches = 0;
        comboScore = 0;
        specialSprite = null;
        // Lowering the counter last is what lets CheckComboMatches move past its WaitUntil.
        coroutineCounter--;
    }

    /// <summary>
    /// Handles a candy swapped with a line piece. The non-candy tile becomes the animation target.
    /// The scan collects every visible tile whose colour matches either the candy's colour or the
    /// other tile's colour.
    /// </summary>
    public IEnumerator CandyVsLine(GameObject clickedTile, GameObject swappedTile)
    {
        coroutineCounter++;
        List<GameObject> matchedTileList = new List<GameObject>();
        TileColor clrId = TileColor.NIL;
        TileColor otherClrId = TileColor.NIL;
        GameObject target = null;

        if (clickedTile.GetComponent<Tile>().type == TileType.CANDY)
        {
            target = swappedTile;
            clrId = clickedTile.GetComponent<Tile>().color;
            otherClrId = swappedTile.GetComponent<Tile>().color;
        }
        else if (swappedTile.GetComponent<Tile>().type == TileType.CANDY)
        {
            target = clickedTile;
            clrId = swappedTile.GetComponent<Tile>().color;
            otherClrId = clickedTile.GetComponent<Tile>().color;
        }

        // Same one-side rule as the whirlpool overlay: the swapped tile's star is removed only if
        // the clicked tile has none.
        if (clickedTile.transform.Find("LIGHTNING_STAR(Clone)") != null)
        {
            Destroy(clickedTile.transform.Find("LIGHTNING_STAR(Clone)").gameObject);
        }
        else if (swappedTile.transform.Find("LIGHTNING_STAR(Clone)") != null)
        {
            Destroy(swappedTile.transform.Find("LIGHTNING_STAR(Clone)").gameObject);
        }

        clickedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
        noOfMatches++;
        noOfElementsRemoved++;
        noOfElementsRemoved++;
        swappedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
        noOfMatches++;
        noOfElementsRemoved++;
        noOfElementsRemoved++;
        comboScore = 2;
        specialSprite = null;

        for (int x = 0; x < xSize; x++)
        {
            for (int y = 0; y < ySize; y++)
            {
                // Colour is tested first. A tile with a matching colour but no sprite is not
                // counted.
                if (tiles[x, y].GetComponent<Tile>().color == otherClrId || tiles[x, y].GetComponent<Tile>().color == clrId)
                {
                    if (tiles[x, y].transform.Find("Element").GetComponent<SpriteRenderer>().sprite != null)
                    {
                        matchedTileList.Add(tiles[x, y]);
                        noOfMatches++;
                        noOfElementsRemoved++;
                        noOfElementsRemoved++;
                    }
                }
            }
        }

        yield return StartCoroutine(AnimationHandler.instance.CandyAnimation(clrId, target, matchedTileList, true));

        // Here the tile types are reset after the animation, whereas CandyVsCandy resets them
        // before its scan.
        clickedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        swappedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;

        CheckLayers(swappedTile);
        CheckLayers(clickedTile);
        CheckAdjacentStones(clickedTile);
        CheckAdjacentStones(swappedTile);
        GUIManager.instance.Score += ScoreCalculator();
        noOfMatches = 0;
        comboScore = 0;
        specialSprite = null;

        // Each gathered tile is cleared with MATCH_THREE_CLEAR after scoring, with no delay
        // between tiles.
        for (int i = 0; i < matchedTileList.Count; i++)
        {
            CheckMatchedTiles(matchedTileList[i], AnimationMatchType.MATCH_THREE_CLEAR, null);
        }

        coroutineCounter--;
    }

    /// <summary>
    /// Same candy and target selection as CandyVsLine, but no overlay is removed. Each matching
    /// visible tile is recoloured to the candy's colour and made a BUBBLE_BOMB_I.
    /// </summary>
    public IEnumerator CandyVsBubble(GameObject clickedTile, GameObject swappedTile)
    {
        coroutineCounter++;
        List<GameObject> matchedTileList = new List<GameObject>();
        TileColor clrId = TileColor.NIL;
        TileColor otherClrId = TileColor.NIL;
        GameObject target = null;

        if (clickedTile.GetComponent<Tile>().type == TileType.CANDY)
        {
            target = swappedTile;
            clrId = clickedTile.GetComponent<Tile>().color;
            otherClrId = swappedTile.GetComponent<Tile>().color;
        }
        else if (swappedTile.GetComponent<Tile>().type == TileType.CANDY)
        {
            target = clickedTile;
            clrId = swappedTile.GetComponent<Tile>().color;
            otherClrId = clickedTile.GetComponent<Tile>().color;
        }
        clickedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
        noOfMatches++;
        noOfElementsRemoved++;
        noOfElementsRemoved++;
        swappedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
        noOfMatches++;
        noOfElementsRemoved++;
        noOfElementsRemoved++;
        comboScore = 2;
        specialSprite = null;
        for (int x = 0; x < xSize; x++)
        {
            for (int y = 0; y < ySize; y++)
            {
                if (tiles[x, y].GetComponent<Tile>().color == otherClrId || tiles[x, y].GetComponent<Tile>().color == clrId)
                {
                    if (tiles[x, y].transform.Find("Element").GetComponent<SpriteRenderer>().sprite != null)
                    {
                        // Colour and type are changed before CandyAnimation and CheckMatchedTiles
                        // run, so both see the new values.
                        tiles[x, y].GetComponent<Tile>().color = clrId;
                        tiles[x, y].GetComponent<Tile>().type = TileType.BUBBLE_BOMB_I;
                        matchedTileList.Add(tiles[x, y]);
                        noOfMatches++;
                        noOfElementsRemoved++;
                        noOfElementsRemoved++;
                    }
                }
            }
        }
        yield return StartCoroutine(AnimationHandler.instance.CandyAnimation(clrId, target, matchedTileList, false));

        clickedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        swappedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;

        CheckLayers(swappedTile);
        CheckLayers(clickedTile);
        CheckAdjacentStones(clickedTile);
        CheckAdjacentStones(swappedTile);
        GUIManager.instance.Score += ScoreCalculator();
        noOfMatches = 0;
        comboScore = 0;
        specialSprite = null;
        // Tiles are cleared 0.1 s apart, so 20 tiles take about 2 s. The counter stays raised for
        // that whole time, which holds CheckComboMatches at its wait.
        for (int i = 0; i < matchedTileList.Count; i++)
        {
            CheckMatchedTiles(matchedTileList[i], AnimationMatchType.MATCH_THREE_CLEAR, null);
            yield return new WaitForSeconds(0.1f);
        }
        coroutineCounter--;
    }

    /// <summary>
    /// Clears the whole board. Both whirlpool overlays are checked separately, unlike in the candy
    /// combos. Every grid cell is collected whether or not it shows a sprite, and each counts one
    /// match and one removal. comboScore is 1 and no candy animation is played.
    /// </summary>
    public IEnumerator Whirlpool(GameObject clickedTile, GameObject swappedTile)
    {
        coroutineCounter++;
        List<GameObject> matchedTileList = new List<GameObject>();
        if (clickedTile.transform.Find("WHIRLPOOL(Clone)") != null)
        {
            Destroy(clickedTile.transform.Find("WHIRLPOOL(Clone)").gameObject);
        }
        if (swappedTile.transform.Find("WHIRLPOOL(Clone)") != null)
        {
            Destroy(swappedTile.transform.Find("WHIRLPOOL(Clone)").gameObject);
        }
        clickedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
        swappedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
        noOfMatches++;
        noOfElementsRemoved++;
        noOfMatches++;
        noOfElementsRemoved++;
        comboScore = 1;
        // Example: on an 8x8 board the scan adds 64, so both counters end at 66.
        for (int x = 0; x < xSize; x++)
        {
            for (int y = 0; y < ySize; y++)
            {
                matchedTileList.Add(tiles[x, y]);
                noOfMatches++;
                noOfElementsRemoved++;
            }
        }

        clickedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        swappedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        CheckLayers(clickedTile);
        CheckLayers(swappedTile);
        CheckAdjacentStones(clickedTile);
        CheckAdjacentStones(swappedTile);
        GUIManager.instance.Score += ScoreCalculator();
        noOfMatches = 0;
        comboScore = 0;
        specialSprite = null;
        // Every cell is cleared 0.1 s apart, so an 8x8 board keeps coroutineCounter raised for
        // about 6.4 s.
        for (int i = 0; i < matchedTileList.Count; i++)
        {
            CheckMatchedTiles(matchedTileList[i], AnimationMatchType.MATCH_THREE_CLEAR, null);
            yield return new WaitForSeconds(0.1f);
        }
        coroutineCounter--;
    }
    #endregion
}
