/*
 * These coroutines carry out special-tile effects on the board: candy and whirlpool combos with
 * butterfly or basic tiles, single candy and whirlpool blasts, and the bubble bomb's 3x3 blast.
 * Each one increments coroutineCounter on entry and decrements it on exit. They all share the
 * class fields noOfMatches, noOfElementsRemoved, comboScore and specialSprite as a running tally,
 * which ScoreCalculator reads before most of it is reset. A tile is cleared by nulling the sprite
 * of its "Element" child, and the colour scans skip any tile whose sprite is already null.
 */
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

public partial class BoardManager : MonoBehaviour
{
    /// <summary>
    /// Turns every live tile whose colour matches either swapped tile into a butterfly of the
    /// candy's colour. For example, with a red candy swapped with a blue tile, every remaining red
    /// or blue tile becomes a red butterfly. The butterflies are sent to CheckMatchedTiles only
    /// after the animation and scoring are done. If neither tile is CANDY, candy stays null and
    /// both colours stay NIL.
    /// </summary>
    public IEnumerator CandyButterflyCombo(GameObject clickedTile, GameObject swappedTile)
    {
        // The counter goes up before any yield so that code waiting for zero treats this combo as
        // pending.
        coroutineCounter++;
        List<GameObject> butterflyTiles = new List<GameObject>();
        TileColor candyColor = TileColor.NIL;
        TileColor otherColor = TileColor.NIL;
        GameObject candy = null;

        if (clickedTile.GetComponent<Tile>().type == TileType.CANDY)
        {
            candyColor = clickedTile.GetComponent<Tile>().color;
            otherColor = swappedTile.GetComponent<Tile>().color;
            candy = clickedTile;
        }
        else if (swappedTile.GetComponent<Tile>().type == TileType.CANDY)
        {
            candyColor = swappedTile.GetComponent<Tile>().color;
            otherColor = clickedTile.GetComponent<Tile>().color;
            candy = swappedTile;
        }

        // Each swapped tile is cleared here and counts as one match and one removed element, so
        // the tally starts at 2 before the scan.
        clickedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
        noOfMatches++;
        noOfElementsRemoved++;
        swappedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
        noOfMatches++;
        noOfElementsRemoved++;
        // comboScore must be set before ScoreCalculator runs after the animation; it is reset to 0
        // right after scoring.
        comboScore = 2;
        specialSprite = null;

        for (int x = 0; x < xSize; x++)
        {
            for (int y = 0; y < ySize; y++)
            {
                if (tiles[x, y].GetComponent<Tile>().color == otherColor || tiles[x, y].GetComponent<Tile>().color == candyColor)
                {
                    // Both swapped tiles had their sprites nulled above, so they are left out here
                    // even though their colours match.
                    if (tiles[x, y].transform.Find("Element").GetComponent<SpriteRenderer>().sprite != null)
                    {
                        tiles[x, y].GetComponent<Tile>().color = candyColor;
                        tiles[x, y].GetComponent<Tile>().type = TileType.BUTTERFLY;
                        butterflyTiles.Add(tiles[x, y]);
                        noOfMatches++;
                        noOfElementsRemoved++;
                    }
                }
            }
        }

        // Type resets and scoring wait for the whole candy animation to finish.
        yield return StartCoroutine(AnimationHandler.instance.CandyAnimation(candyColor, candy, butterflyTiles, false));

        clickedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        swappedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        CheckLayers(swappedTile);
        CheckLayers(clickedTile);
        CheckAdjacentStones(clickedTile);
        CheckAdjacentStones(swappedTile);
        // noOfMatches and comboScore are reset after scoring, but noOfElementsRemoved keeps
        // accumulating.
        GUIManager.instance.Score += ScoreCalculator();
        noOfMatches = 0;
        comboScore = 0;
        specialSprite = null;

        for (int i = 0; i < butterflyTiles.Count; i++)
        {
            // Butterflies are handed on after the reset, so their handling starts with noOfMatches
            // and comboScore at zero.
            CheckMatchedTiles(butterflyTiles[i], AnimationMatchType.MATCH_THREE_CLEAR, null);
        }

        coroutineCounter--;
        // The counter is lowered before the wait so this coroutine's own count does not block it;
        // it resumes only once every other counted coroutine has also lowered the counter.
        yield return new WaitUntil(() => coroutineCounter == 0);
    }

    /// <summary>
    /// Strips the whirlpool overlay from one tile, then turns every live tile of the clicked tile's
    /// colour into a butterfly one at a time and scales each one up through CheckMatchedTiles. The
    /// clicked tile's colour is used whichever of the two tiles held the whirlpool.
    /// </summary>
    public IEnumerator WhirlpoolButterflyCombo(GameObject clickedTile, GameObject swappedTile)
    {
        coroutineCounter++;
        List<GameObject> butterflyTiles = new List<GameObject>();

        // Only the first tile found with the overlay loses it; the clicked tile is checked first.
        if (clickedTile.transform.Find("WHIRLPOOL(Clone)") != null)
        {
            Destroy(clickedTile.transform.Find("WHIRLPOOL(Clone)").gameObject);
        }
        else if (swappedTile.transform.Find("WHIRLPOOL(Clone)") != null)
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

        for (int x = 0; x < xSize; x++)
        {
            for (int y = 0; y < ySize; y++)
            {
                // clickedTile's own sprite was nulled above, so the clicked tile is not converted
                // even though its colour always matches.
                if (tiles[x, y].GetComponent<Tile>().color == clickedTile.GetComponent<Tile>().color && tiles[x, y].transform.Find("Element").GetComponent<SpriteRenderer>().sprite != null)
                {
                    AnimationHandler.instance.MatchClearAnimation("Match3", tiles[x, y].transform.Find("Element").gameObject);
                    // The wait is inside the loop, so tiles convert one after another; 8 matching
                    // tiles take at least 1.6 seconds.
                    yield return new WaitForSeconds(0.2f);
                    tiles[x, y].GetComponent<Tile>().type = TileType.BUTTERFLY;
                    AnimationHandler.instance.SetTileAnimation(tiles[x, y], true);
                    // The new sprite is built from the BUTTERFLY type and the unchanged colour,
                    // which makes the tile live again.
                    tiles[x, y].transform.Find("Element").GetComponent<SpriteRenderer>().sprite = GetTileSprite(tiles[x, y].GetComponent<Tile>().type, tiles[x, y].GetComponent<Tile>().color);
                    butterflyTiles.Add(tiles[x, y]);
                    noOfMatches++;
                    noOfElementsRemoved++;
                }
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

        for (int i = 0; i < butterflyTiles.Count; i++)
        {
            CheckMatchedTiles(butterflyTiles[i], AnimationMatchType.MATCH_SCALE_UP, null);
        }

        coroutineCounter--;
        yield return new WaitUntil(() => coroutineCounter == 0);
    }

    /// <summary>
    /// Recolours every live tile of the non-candy tile's colour to the candy's colour without
    /// changing its type. With a green candy and a yellow tile, every yellow tile turns green and
    /// joins the animation. Unlike the butterfly combos, it does not call CheckMatchedTiles and
    /// does not wait for the counter to reach zero.
    /// </summary>
    public IEnumerator CandyBasicCombo(GameObject clickedTile, GameObject swappedTile)
    {
        coroutineCounter++;
        List<GameObject> recoloredTiles = new List<GameObject>();
        GameObject target = null;
        TileColor candyColor = TileColor.NIL;
        TileColor otherColor = TileColor.NIL;

        // target is the non-candy tile; if neither tile is CANDY it stays null and both colours
        // stay NIL.
        if (clickedTile.GetComponent<Tile>().type == TileType.CANDY)
        {
            target = swappedTile;
            candyColor = clickedTile.GetComponent<Tile>().color;
            otherColor = swappedTile.GetComponent<Tile>().color;
        }
        else if (swappedTile.GetComponent<Tile>().type == TileType.CANDY)
        {
            target = clickedTile;
            candyColor = swappedTile.GetComponent<Tile>().color;
            otherColor = clickedTile.GetComponent<Tile>().color;
        }

        clickedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
        noOfMatches++;
        noOfElementsRemoved++;
        swappedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
        noOfMatches++;
        noOfElementsRemoved++;
        comboScore = 2;
        specialSprite = null;

        for (int x = 0; x < xSize; x++)
        {
            for (int y = 0; y < ySize; y++)
            {
                if (tiles[x, y].GetComponent<Tile>().color == otherColor && tiles[x, y].transform.Find("Element").GetComponent<SpriteRenderer>().sprite != null)
                {
                    tiles[x, y].GetComponent<Tile>().color = candyColor;
                    recoloredTiles.Add(tiles[x, y]);
                    noOfMatches++;
                    noOfElementsRemoved++;
                }
            }
        }

        // The candy animation receives the non-candy tile as its origin.
        yield return StartCoroutine(AnimationHandler.instance.CandyAnimation(candyColor, target, recoloredTiles, false));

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
        coroutineCounter--;
    }

    /// <summary>
    /// Works like CandyBasicCombo for a single candy, with the target colour taken from
    /// GetAvailableColors instead of a swapped tile. If the target colour equals the candy's
    /// colour, matching tiles are still counted even though their colour does not change.
    /// </summary>
    public IEnumerator CandyBlast(GameObject candy)
    {
        coroutineCounter++;
        List<GameObject> recoloredTiles = new List<GameObject>();

        // Only the candy itself is cleared before the scan, so the tally starts at 1.
        candy.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
        noOfMatches++;
        noOfElementsRemoved++;
        comboScore = 2;
        specialSprite = null;

        TileColor candyColor = candy.GetComponent<Tile>().color;
        TileColor targetColor = GetAvailableColors();

        for (int x = 0; x < xSize; x++)
        {
            for (int y = 0; y < ySize; y++)
            {
                if (tiles[x, y].GetComponent<Tile>().color == targetColor && tiles[x, y].transform.Find("Element").GetComponent<SpriteRenderer>().sprite != null)
                {
                    tiles[x, y].GetComponent<Tile>().color = candyColor;
                    recoloredTiles.Add(tiles[x, y]);
                    noOfMatches++;
                    noOfElementsRemoved++;
                }
            }
        }

        yield return StartCoroutine(AnimationHandler.instance.CandyAnimation(candyColor, candy, recoloredTiles, false));

        candy.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        CheckLayers(candy);
        CheckAdjacentStones(candy);
        GUIManager.instance.Score += ScoreCalculator();
        noOfMatches = 0;
        comboScore = 0;
        specialSprite = null;
        coroutineCounter--;
    }

    /// <summary>
    /// Picks the whirlpool tile by type, falling back to swappedTile, then collects every live
    /// non-whirlpool tile of the clicked tile's colour and clears them through the whirlpool blast.
    /// Scoring happens before the animation here, the reverse of the candy combos.
    /// </summary>
    public IEnumerator WhirlpoolBasicCombo(GameObject clickedTile, GameObject swappedTile)
    {
        coroutineCounter++;
        List<GameObject> clearedTiles = new List<GameObject>();
        GameObject whirlpool = null;

        if (clickedTile.GetComponent<Tile>().type == TileType.WHIRLPOOL)
        {
            whirlpool = clickedTile;
        }
        else
        {
            whirlpool = swappedTile;
        }

        // The overlay is looked up separately from the type check, clicked tile first, and at most
        // one overlay is destroyed.
        if (clickedTile.transform.Find("WHIRLPOOL(Clone)") != null)
        {
            Destroy(clickedTile.transform.Find("WHIRLPOOL(Clone)").gameObject);
        }
        else if (swappedTile.transform.Find("WHIRLPOOL(Clone)") != null)
        {
            Destroy(swappedTile.transform.Find("WHIRLPOOL(Clone)").gameObject);
        }

        // The pair is counted as two removed elements, although their sprites are not nulled
        // before the scan.
        noOfMatches++;
        noOfElementsRemoved++;
        noOfMatches++;
        noOfElementsRemoved++;
        comboScore = 2;
        specialSprite = null;

        for (int x = 0; x < xSize; x++)
        {
            for (int y = 0; y < ySize; y++)
            {
                // The type test excludes the whirlpool tile, which is why its type is reset only
                // after the scan. A swapped basic tile of the same colour still has its sprite and
                // is collected.
                if (tiles[x, y].GetComponent<Tile>().color == clickedTile.GetComponent<Tile>().color && tiles[x, y].transform.Find("Element").GetComponent<SpriteRenderer>().sprite != null && tiles[x, y].GetComponent<Tile>().type != TileType.WHIRLPOOL)
                {
                    clearedTiles.Add(tiles[x, y]);
                    noOfMatches++;
                    noOfElementsRemoved++;
                }
            }
        }

        // Setting the colour to NIL keeps the spent whirlpool out of later colour scans.
        whirlpool.GetComponent<Tile>().color = TileColor.NIL;
        whirlpool.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        CheckAdjacentStones(whirlpool);
        CheckLayers(whirlpool);
        GUIManager.instance.Score += ScoreCalculator();
        noOfMatches = 0;
        comboScore = 0;
        specialSprite = null;

        yield return StartCoroutine(AnimationHandler.instance.WhirlpoolBlast(whirlpool, clearedTiles));

        // The whirlpool's sprite is removed only after the blast animation, so it stays visible
        // while the blast plays.
        whirlpool.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
        for (int i = 0; i < clearedTiles.Count; i++)
        {
            // AnimationMatchType.NIL is passed because the blast animation has already played for
            // these tiles.
            CheckMatchedTiles(clearedTiles[i], AnimationMatchType.NIL, null);
        }
        coroutineCounter--;
    }

    /// <summary>
    /// Fires a lone whirlpool at a colour chosen by GetAvailableColors, following the same order as
    /// WhirlpoolBasicCombo: scan, score, animate, then clear.
    /// </summary>
    public IEnumerator WhirlpoolSingleBlast(GameObject whirlpool)
    {
        coroutineCounter++;
        List<GameObject> clearedTiles = new List<GameObject>();

        Destroy(whirlpool.transform.Find("WHIRLPOOL(Clone)").gameObject);
        comboScore = 2;
        specialSprite = null;

        TileColor targetColor = GetAvailableColors();

        for (int x = 0; x < xSize; x++)
        {
            for (int y = 0; y < ySize; y++)
            {
                if (tiles[x, y].GetComponent<Tile>().color == targetColor && tiles[x, y].transform.Find("Element").GetComponent<SpriteRenderer>().sprite != null && tiles[x, y].GetComponent<Tile>().type != TileType.WHIRLPOOL)
                {
                    clearedTiles.Add(tiles[x, y]);
                    noOfMatches++;
                    noOfElementsRemoved++;
                }
            }
        }

        // The whirlpool counts as a match only after the scan, so the tally is the matched tiles
        // plus one.
        noOfMatches++;
        noOfElementsRemoved++;
        whirlpool.GetComponent<Tile>().color = TileColor.NIL;
        whirlpool.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        CheckAdjacentStones(whirlpool);
        CheckLayers(whirlpool);
        GUIManager.instance.Score += ScoreCalculator();
        noOfMatches = 0;
        comboScore = 0;
        specialSprite = null;

        yield return StartCoroutine(AnimationHandler.instance.WhirlpoolBlast(whirlpool, clearedTiles));

        whirlpool.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
        for (int i = 0; i < clearedTiles.Count; i++)
        {
            CheckMatchedTiles(clearedTiles[i], AnimationMatchType.NIL, null);
        }
        coroutineCounter--;
    }

    /// <summary>
    /// Blasts the 3x3 block centred on (x, y), clipped at the board edges. A BUBBLE_BOMB_I at the
    /// centre upgrades to BUBBLE_BOMB_II and stays on the board, while a BUBBLE_BOMB_II at the
    /// centre is cleared after a one-second delay.
    /// </summary>
    public IEnumerator BubbleBombBlast(int x, int y)
    {
        coroutineCounter++;
        List<GameObject> clearedTiles = new List<GameObject>();
        comboScore = 2;

        for (int i = -1; i <= 1; i++)
        {
            for (int j = -1; j <= 1; j++)
            {
                // Cells outside the board are skipped; at (0,0) only the four cells with offsets 0
                // and +1 remain.
                if (x + i < 0 || x + i >= xSize || y + j < 0 || y + j >= ySize)
                {
                    continue;
                }

                GameObject tile = tiles[x + i, y + j];

                // The centre check applies only when i and j are both 0; a centre tile of any
                // other type falls through to the last branch like a neighbour.
                if (i == 0 && j == 0 && tile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I)
                {
                    specialSprite = GetTileSprite(TileType.BUBBLE_BOMB_II, tiles[x, y].GetComponent<Tile>().color);
                    tile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = specialSprite;
                    noOfMatches++;
                    noOfElementsRemoved++;
                    tile.GetComponent<Tile>().type = TileType.BUBBLE_BOMB_II;
                    CheckLayers(tile);
                    // The upgraded bomb is kept as tile data rather than cleared, so it can blast
                    // again.
                    SetTileData(tile);
                }
                else if (i == 0 && j == 0 && tile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_II)
                {
                    specialSprite = null;
                    // The centre is the fifth cell visited, so this delay falls after the first
                    // four cells are listed and before the rest.
                    yield return new WaitForSeconds(1f);
                    tile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = specialSprite;
                    noOfMatches++;
                    noOfElementsRemoved++;
                    tile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
                    CheckLayers(tile);
                }
                else if (tile.GetComponent<Tile>().type != TileType.BUBBLE_BOMB_II && tile.GetComponent<Tile>().type != TileType.WOOD && tile.GetComponent<Tile>().type != TileType.FLOWER && tile.GetComponent<Tile>().type != TileType.HONEYPOT && tile.GetComponent<Tile>().type != TileType.RABBIT && tile.GetComponent<Tile>().type != TileType.CARROT)
                {
                    clearedTiles.Add(tile);
                    noOfMatches++;
                    noOfElementsRemoved++;
                }
            }
        }

        GUIManager.instance.Score += ScoreCalculator();
        noOfMatches = 0;
        comboScore = 0;
        specialSprite = null;

        for (int i = 0; i < clearedTiles.Count; i++)
        {
            // Every collected neighbour is handed on only after the tally is scored and reset.
            CheckMatchedTiles(clearedTiles[i], AnimationMatchType.MATCH_THREE_CLEAR, null);
        }
        coroutineCounter--;
    }
}
