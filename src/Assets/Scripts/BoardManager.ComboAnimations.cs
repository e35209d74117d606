/*
 * Coroutines that play the combo sequences started when two special tiles are swapped into each
 * other. Each raises coroutineCounter on entry and lowers it after its last yield. Each adds the
 * combo's tiles into the shared noOfMatches and noOfElementsRemoved counters and sets comboScore,
 * then adds ScoreCalculator() to GUIManager's score and resets the counters. The rainbow and
 * three-line-square sequences turn every tile of one color into a bomb and then fire each bomb
 * through CheckMatchedTiles. The butterfly sequences fly a sprite copy over random cells to a
 * ButterflyTarget tile, clear it, give it the butterfly's saved type and color, and launch three
 * more butterflies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Pathfinding.Serialization.JsonFx;
using UnityEngine.UI;
using UnityEngine.Networking;

public partial class BoardManager : MonoBehaviour
{
    //Method to handle  animation for rainbow bomb and basic bomb sequence
    IEnumerator AnimateRainbowBomb(GameObject clickedTile, GameObject swappedTile)
    {
        // coroutineCounter stays raised across every WaitForSeconds below and only drops after the
        // last burst has been started.
        coroutineCounter++;
        List<GameObject> colorGrp = new List<GameObject>();

       // Both swapped tiles are blanked before the colour scan, which only picks tiles with a
       // non-null sprite, so the two swapped tiles never join colorGrp even when they share the
       // colour.
       clickedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
        swappedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;

        //Destroying lightning star if any association 
        if (clickedTile.transform.Find("LIGHTNING_STAR(Clone)") != null)
        {
            // Only one lightning star is removed: when clickedTile has one, the else-if never
            // checks swappedTile.
            Destroy(clickedTile.transform.Find("LIGHTNING_STAR(Clone)").gameObject);
        }
        else if (swappedTile.transform.Find("LIGHTNING_STAR(Clone)") != null)
        {
            Destroy(swappedTile.transform.Find("LIGHTNING_STAR(Clone)").gameObject);
        }

        //Destroying whirlPool if any association 
        if (clickedTile.transform.Find("WHIRLPOOL(Clone)") != null)
        {
            Destroy(clickedTile.transform.Find("WHIRLPOOL(Clone)").gameObject);
        }
        else if (swappedTile.transform.Find("WHIRLPOOL(Clone)") != null)
        {
            Destroy(swappedTile.transform.Find("WHIRLPOOL(Clone)").gameObject);
        }

        // These two pairs of increments count the two swapped tiles, and each same-coloured tile
        // found below adds one more.
        noOfMatches++;
        noOfElementsRemoved++;
        noOfMatches++;
        noOfElementsRemoved++;
        comboScore = 1;
        for (int i = 0; i < xSize; i++)
        {
            for (int j = 0; j < ySize; j++)
            {

                //Picking all tiles which has same color as rainbow bomb and Storing it in colorGrp
                if (tiles[i, j].GetComponent<Tile>().color == clickedTile.GetComponent<Tile>().color && tiles[i, j].transform.Find("Element").GetComponent<SpriteRenderer>().sprite != null)
                {
                    // The colour compared is clickedTile's, so the group is picked by the clicked
                    // tile's colour. Tiles whose sprite is already null are treated as empty and
                    // skipped.
                    colorGrp.Add(tiles[i, j]);
                    noOfMatches++;
                    noOfElementsRemoved++;
                }
            }
        }


        //All tiles in colorGrp are changed to Line bomb
        for (int i = 0; i < colorGrp.Count; i += 1)
        {
            // Bomb direction alternates by list index, so five tiles become vertical, horizontal,
            // vertical, horizontal, vertical. The sprite is rebuilt from the new type and the
            // tile's unchanged colour.
            if (i % 2 == 0)
            {
                colorGrp[i].GetComponent<Tile>().type = TileType.V_LINE_BOMB;
                colorGrp[i].transform.Find("Element").GetComponent<SpriteRenderer>().sprite = GetTileSprite(colorGrp[i].GetComponent<Tile>().type, colorGrp[i].GetComponent<Tile>().color);
            }

            else
            {
                colorGrp[i].GetComponent<Tile>().type = TileType.H_LINE_BOMB;
                colorGrp[i].transform.Find("Element").GetComponent<SpriteRenderer>().sprite = GetTileSprite(colorGrp[i].GetComponent<Tile>().type, colorGrp[i].GetComponent<Tile>().color);
            }
            // Each conversion waits 0.1 s, so five tiles take 0.5 s before any bomb bursts.
            yield return new WaitForSeconds(0.1f);
        }

        // The swapped tiles drop back to plain elements once their effect has been spread to the
        // group.
        clickedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        swappedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;

        // The score is taken while the counters still hold the combo's totals. For example, five
        // matching tiles give noOfMatches 7 with comboScore 1, and both are then zeroed so the
        // bursts below start counting from nothing.
        GUIManager.instance.Score += ScoreCalculator();
        //Start Burst of all line bombs
        noOfMatches = 0;
        comboScore = 0;
        CheckLayers(clickedTile);
        CheckLayers(swappedTile);
        CheckAdjacentStones(clickedTile);
        CheckAdjacentStones(swappedTile);
        specialSprite = null;
        for (int i = 0; i < colorGrp.Count; i++)
        {
            // The bombs fire one at a time, 0.1 s apart, in the order the grid scan found them
            // (column by column). A bomb is still fired even if an earlier blast reached its tile.
            CheckMatchedTiles(colorGrp[i], AnimationMatchType.NIL);
            yield return new WaitForSeconds(0.1f);
        }
        coroutineCounter--;
    }

    //Method to handle  butterfly and special tile sequence, the target takes the type of the other tile
    IEnumerator AnimateButterflyWithSpecial(GameObject clickedTile, GameObject swappedTile)
    {
        // Raised here and lowered only after FlyThreeButterfly has finished, so the counter covers
        // the whole flight.
        coroutineCounter++;
        GameObject butterflyItself = null;
        GameObject otherTile = null;
        GameObject targetTile = null;
        List<GameObject> targetTiles = new List<GameObject>();
        TileType targetType;
        TileColor targetColor;
        GameObject butterflyFly = null;

        // Counts the two swapped tiles. The flying copy and the target add one each below.
        noOfMatches++;
        noOfElementsRemoved++;
        noOfMatches++;
        noOfElementsRemoved++;

        //Finding which of the two tiles is the butterfly
        if (clickedTile.GetComponent<Tile>().type == TileType.BUTTERFLY)
        {
            // The clicked tile is checked first, so it is taken as the butterfly when both
            // qualify.
            butterflyItself = clickedTile;
            otherTile = swappedTile;
        }
        else if (swappedTile.GetComponent<Tile>().type == TileType.BUTTERFLY)
        {
            butterflyItself = swappedTile;
            otherTile = clickedTile;
        }

        //Destroying lightning star if any association 
        if (clickedTile.transform.Find("LIGHTNING_STAR(Clone)") != null)
        {
            // As in the rainbow sequence, only the first tile found with a lightning star loses
            // it.
            Destroy(clickedTile.transform.Find("LIGHTNING_STAR(Clone)").gameObject);
        }
        else if (swappedTile.transform.Find("LIGHTNING_STAR(Clone)") != null)
        {
            Destroy(swappedTile.transform.Find("LIGHTNING_STAR(Clone)").gameObject);
        }

        // Saved before the butterfly is reset to BASIC_ELEMENT below. Because butterflyItself was
        // chosen for being BUTTERFLY, this holds BUTTERFLY, and it is written onto the target tile
        // at the end.
        targetType = butterflyItself.GetComponent<Tile>().type;
        targetColor = butterflyItself.GetComponent<Tile>().color;

        //Generate fly of butterfly
        butterflyFly = Instantiate(dummyTile, butterflyItself.transform.position, Quaternion.identity);
        // The flying copy is a dummyTile drawn at sorting order 10 so it shows above the board.
        // Its sprite is copied here, before the swapped tiles' sprites are blanked.
        butterflyFly.GetComponent<SpriteRenderer>().sortingOrder = 10;
        butterflyFly.GetComponent<SpriteRenderer>().sprite = butterflyItself.transform.Find("Element").GetComponent<SpriteRenderer>().sprite;

        // A butterfly combo scores with comboScore 2, against 1 for the colour-group combos.
        comboScore = 2;
        noOfMatches++;
        noOfElementsRemoved++;

        //Picking the target tile of the butterfly
        targetTile = ButterflyTarget();
        // Counts the target tile.
        noOfMatches++;
        noOfElementsRemoved++;

        // Only a plain, ice-free target takes the other tile's special type. This must run before
        // otherTile is reset, or it would copy BASIC_ELEMENT.
        if (targetTile.GetComponent<Tile>().type == TileType.BASIC_ELEMENT && !targetTile.GetComponent<Tile>().hasIce)
            targetTile.GetComponent<Tile>().type = otherTile.GetComponent<Tile>().type;

        //Setting butterfly and other tile to basic element
        butterflyItself.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        otherTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;

        // Blanked only after the butterfly sprite has been copied to the flying object.
        clickedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
        swappedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;

        //Check which are matched tile wanted to destroy
        CheckMatchedTiles(butterflyItself, AnimationMatchType.MATCH_THREE_CLEAR);
        CheckMatchedTiles(otherTile, AnimationMatchType.MATCH_THREE_CLEAR);

        //Start fly of butterfly
        for (int i = 0, n = UnityEngine.Random.Range(1, 4); i < n; i++)
        {
            // n is 1 to 3 because the integer Random.Range excludes its maximum. A random cell is
            // kept only if it lies outside both the target's row and column, so fewer than n
            // waypoints may be added.
            int x = UnityEngine.Random.Range(0, xSize);
            int y = UnityEngine.Random.Range(0, ySize);
            //Add tiles outside the row and column of the target tile
            if (x != targetTile.GetComponent<Tile>().coordX && y != targetTile.GetComponent<Tile>().coordY)
            {
                targetTiles.Add(tiles[x, y]);
            }
        }
        // The target is appended last so the flight ends on it, and the yield waits for
        // FlyButterfly to finish before the target is cleared.
        targetTiles.Add(targetTile);
        yield return StartCoroutine(AnimationHandler.instance.FlyButterfly(butterflyFly, targetTiles));

        // The target is cleared on arrival, with a 0.4 s pause before the flying copy is removed.
        CheckMatchedTiles(targetTile, AnimationMatchType.MATCH_THREE_CLEAR);
        yield return new WaitForSeconds(0.4f);

        Destroy(butterflyFly);

        // Totals before scoring are 2 + 1 + 1 + 3 = 7 matches with comboScore 2.
        noOfMatches += 3;
        noOfElementsRemoved += 3;

        CheckLayers(clickedTile);
        CheckLayers(swappedTile);
        CheckAdjacentStones(clickedTile);
        CheckAdjacentStones(swappedTile);
        GUIManager.instance.Score += ScoreCalculator();
        noOfMatches = 0;
        comboScore = 0;

        specialSprite = null;

        // After being cleared, the target takes the butterfly's saved type and colour.
        targetTile.GetComponent<Tile>().type = targetType;

        targetTile.GetComponent<Tile>().color = targetColor;
        // Three more ButterflyTarget picks are flown to, and the counter only drops once that
        // animation finishes.
        yield return StartCoroutine(AnimationHandler.instance.FlyThreeButterfly(targetTile, ButterflyTarget(), ButterflyTarget(), ButterflyTarget()));
        coroutineCounter--;
    }

    //Method to handle  animation for  butterfly combination sequence
    IEnumerator AnimateButterflyCombination(GameObject clickedTile, GameObject swappedTile)
    {
        // The flow matches the special-tile sequence, but the target becomes a bubble bomb and no
        // lightning star is removed.
        coroutineCounter++;
        List<GameObject> targetTiles = new List<GameObject>();
        GameObject butterflyItself = null;
        GameObject otherTile = null;
        GameObject targetTile = null;
        TileType targetType;
        TileColor targetColor;
        GameObject butterflyFly = null;

        noOfMatches++;
        noOfElementsRemoved++;
        noOfMatches++;
        noOfElementsRemoved++;

        //Finding which of the two tiles is the butterfly
        if (clickedTile.GetComponent<Tile>().type == TileType.BUTTERFLY)
        {
            butterflyItself = clickedTile;
            otherTile = swappedTile;
        }
        else if (swappedTile.GetComponent<Tile>().type == TileType.BUTTERFLY)
        {
            butterflyItself = swappedTile;
            otherTile = clickedTile;
        }

        targetType = butterflyItself.GetComponent<Tile>().type;
        targetColor = butterflyItself.GetComponent<Tile>().color;

        //Generate fly of butterfly
        butterflyFly = Instantiate(dummyTile, butterflyItself.transform.position, Quaternion.identity);
        butterflyFly.GetComponent<SpriteRenderer>().sortingOrder = 10;
        butterflyFly.GetComponent<SpriteRenderer>().sprite = butterflyItself.transform.Find("Element").GetComponent<SpriteRenderer>().sprite;

        comboScore = 2;

        //Picking the target tile of the butterfly
        targetTile = ButterflyTarget();

        // A plain, ice-free target is turned into BUBBLE_BOMB_I before the flight, so clearing it
        // on arrival sets off that bomb's type.
        if (targetTile.GetComponent<Tile>().type == TileType.BASIC_ELEMENT && !targetTile.GetComponent<Tile>().hasIce)
            targetTile.GetComponent<Tile>().type = TileType.BUBBLE_BOMB_I;

        //Setting butterfly and other tile to basic element
        butterflyItself.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        otherTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;

        clickedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
        swappedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;

        //Check which are matched tile wanted to destroy
        CheckMatchedTiles(butterflyItself, AnimationMatchType.MATCH_THREE_CLEAR);
        CheckMatchedTiles(otherTile, AnimationMatchType.MATCH_THREE_CLEAR);

        //Start fly of butterfly
        for (int i = 0, n = UnityEngine.Random.Range(1, 4); i < n; i++)
        {
            int x = UnityEngine.Random.Range(0, xSize);
            int y = UnityEngine.Random.Range(0, ySize);
            //Add tiles outside the row and column of the target tile
            if (x != targetTile.GetComponent<Tile>().coordX && y != targetTile.GetComponent<Tile>().coordY)
            {
                targetTiles.Add(tiles[x, y]);
            }
        }
        targetTiles.Add(targetTile);
        yield return StartCoroutine(AnimationHandler.instance.FlyButterfly(butterflyFly, targetTiles));

        CheckMatchedTiles(targetTile, AnimationMatchType.MATCH_THREE_CLEAR);

        // The delayed Destroy does not yield, so scoring and the next flight start at once while
        // the copy lingers for 0.4 s.
        Destroy(butterflyFly, 0.4f);

        // Totals here are 2 + 1 + 3 = 6 matches with comboScore 2.
        noOfMatches++;
        noOfElementsRemoved++;
        noOfMatches += 3;
        noOfElementsRemoved += 3;
        CheckLayers(clickedTile);
        CheckLayers(swappedTile);
        CheckAdjacentStones(clickedTile);
        CheckAdjacentStones(swappedTile);
        GUIManager.instance.Score += ScoreCalculator();
        noOfMatches = 0;
        comboScore = 0;
        specialSprite = null;

        targetTile.GetComponent<Tile>().type = targetType;

        targetTile.GetComponent<Tile>().color = targetColor;
        // The counter is lowered only after the three extra butterflies have landed.
        yield return StartCoroutine(AnimationHandler.instance.FlyThreeButterfly(targetTile, ButterflyTarget(), ButterflyTarget(), ButterflyTarget()));
        coroutineCounter--;
    }
    //Method to handle  butterfly and bomb sequence
    IEnumerator AnimateButterflyS(GameObject clickedTile, GameObject swappedTile)
    {
        // This variant leaves the target's type as it is before the flight and only clears it on
        // arrival.
        coroutineCounter++;
        List<GameObject> targetTiles = new List<GameObject>();
        GameObject butterflyItself = null;
        GameObject otherTile = null;
        GameObject target = null;
        TileType targetType;
        TileColor targetColor;
        GameObject butterflyFly = null;

        noOfMatches++;
        noOfElementsRemoved++;
        noOfMatches++;
        noOfElementsRemoved++;

        //Finding which of the two tiles is the butterfly
        if (clickedTile.GetComponent<Tile>().type == TileType.BUTTERFLY)
        {
            butterflyItself = clickedTile;
            otherTile = swappedTile;
        }
        else if (swappedTile.GetComponent<Tile>().type == TileType.BUTTERFLY)
        {
            butterflyItself = swappedTile;
            otherTile = clickedTile;
        }

        targetType = butterflyItself.GetComponent<Tile>().type;
        targetColor = butterflyItself.GetComponent<Tile>().color;

        //Generate fly of butterfly
        butterflyFly = Instantiate(dummyTile, butterflyItself.transform.position, Quaternion.identity);
        butterflyFly.GetComponent<SpriteRenderer>().sortingOrder = 10;
        butterflyFly.GetComponent<SpriteRenderer>().sprite = butterflyItself.transform.Find("Element").GetComponent<SpriteRenderer>().sprite;

        comboScore = 2;

        //Picking the target tile of the butterfly
        target = ButterflyTarget();

        //Setting butterfly and other tile to basic element
        butterflyItself.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        otherTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;

        clickedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
        swappedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;


        //Check which are matched tile wanted to destroy
        CheckMatchedTiles(butterflyItself, AnimationMatchType.MATCH_THREE_CLEAR);
        // Both swapped tiles were reset to BASIC_ELEMENT above, so they are cleared here as plain
        // tiles.
        CheckMatchedTiles(otherTile, AnimationMatchType.MATCH_THREE_CLEAR);


        //Start fly of butterfly

        for (int i = 0, n = UnityEngine.Random.Range(1, 4); i < n; i++)
        {
            int x = UnityEngine.Random.Range(0, xSize);
            int y = UnityEngine.Random.Range(0, ySize);
            //Add tiles outside the row and column of the target tile
            if (x != target.GetComponent<Tile>().coordX && y != target.GetComponent<Tile>().coordY)
            {
                targetTiles.Add(tiles[x, y]);
            }
        }
        targetTiles.Add(target);
        yield return StartCoroutine(AnimationHandler.instance.FlyButterfly(butterflyFly, targetTiles));

        CheckMatchedTiles(target, AnimationMatchType.MATCH_THREE_CLEAR);

        // As in the combination sequence, the copy is destroyed after a delay without the
        // coroutine waiting.
        Destroy(butterflyFly, 0.4f);

        // Totals come to 2 + 1 + 3 = 6 matches before scoring.
        noOfMatches++;
        noOfElementsRemoved++;
        noOfMatches += 3;
        noOfElementsRemoved += 3;

        CheckLayers(clickedTile);
        CheckLayers(swappedTile);
        CheckAdjacentStones(clickedTile);
        CheckAdjacentStones(swappedTile);
        GUIManager.instance.Score += ScoreCalculator();
        noOfMatches = 0;
        comboScore = 0;

        specialSprite = null;

        // The target receives the butterfly's saved type and colour after clearing, just as in the
        // other butterfly sequences.
        target.GetComponent<Tile>().type = targetType;

        target.GetComponent<Tile>().color = targetColor;
        yield return StartCoroutine(AnimationHandler.instance.FlyThreeButterfly(target, ButterflyTarget(), ButterflyTarget(), ButterflyTarget()));
        // Lowered only after FlyThreeButterfly completes.
        coroutineCounter--;
    }

    //Method to handle  animation for three line bomb crossed sequence
    IEnumerator AnimateThreeLineSquareBomb(GameObject clickedTile, GameObject swappedTile)
    {
        // The counter stays raised through every conversion and burst pause below.
        coroutineCounter++;
        List<GameObject> colorGrp = new List<GameObject>();

        //Destroying whirlPool if any association 
        if (clickedTile.transform.Find("WHIRLPOOL(Clone)") != null)
        {
            // Only one whirlpool is removed: when clickedTile has one, swappedTile is not checked.
            Destroy(clickedTile.transform.Find("WHIRLPOOL(Clone)").gameObject);
        }
        else if (swappedTile.transform.Find("WHIRLPOOL(Clone)") != null)
        {
            Destroy(swappedTile.transform.Find("WHIRLPOOL(Clone)").gameObject);
        }

        //Clearing the sprites of clicked tile and swap tile
        clickedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
        // Blanking first keeps both swapped tiles out of the colour scan, which needs a non-null
        // sprite.
        swappedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;

        noOfMatches++;
        noOfElementsRemoved++;
        noOfMatches++;
        noOfElementsRemoved++;
        // comboScore 1 applies only to the conversion score. It is zeroed before the bubble bombs
        // burst.
        comboScore = 1;

        //Picking all tiles with the clicked tile's color and turning into bubble bomb 
        for (int i = 0; i < xSize; i++)
        {
            for (int j = 0; j < ySize; j++)
            {
                if (tiles[i, j].GetComponent<Tile>().color == clickedTile.GetComponent<Tile>().color && tiles[i, j].transform.Find("Element").GetComponent<SpriteRenderer>().sprite!=null)
                {
                    // Unlike the rainbow sequence, tiles are converted during the scan itself,
                    // with a 0.1 s pause each, so four matching tiles take 0.4 s.
                    tiles[i, j].GetComponent<Tile>().type = TileType.BUBBLE_BOMB_I;
                    tiles[i, j].transform.Find("Element").GetComponent<SpriteRenderer>().sprite = GetTileSprite(tiles[i, j].GetComponent<Tile>().type, tiles[i, j].GetComponent<Tile>().color);
                    colorGrp.Add(tiles[i, j]);
                    noOfMatches++;
                    noOfElementsRemoved++;
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }

        clickedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        swappedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;

        CheckLayers(clickedTile);
        CheckLayers(swappedTile);
        CheckAdjacentStones(clickedTile);
        CheckAdjacentStones(swappedTile);
        // Scored while the counters hold the combo totals, so four matching tiles give noOfMatches
        // 6.
        GUIManager.instance.Score += ScoreCalculator();

        //Start Burst of all bubble bombs
        noOfMatches = 0;
        comboScore = 0;
        for (int i = 0; i < colorGrp.Count; i++)
        {
            // Each bubble bomb fires through CheckMatchedTiles with NIL, 0.1 s apart, in scan
            // order.
            CheckMatchedTiles(colorGrp[i], AnimationMatchType.NIL);
            yield return new WaitForSeconds(0.1f);
        }
        // The counter drops only after the last bubble bomb has been fired.
        coroutineCounter--;
    }
}
