/*
 * Turns a player's drag on a tile into a board swap: SwapTiles stores the pressed tile, GetSwapDir
 * reduces the vector from ClickPosition to DragPosition to one of four directions, and Swap checks
 * the neighbour in that direction before handing it to AnimationHandler or snapping the tile back.
 * The GameObject fields clickedTile and tileToSwap are the state shared by SwapSprites, MagicSwap,
 * SwapType and SwapBack, so both must be set before those run, and ClearClickAndSwap empties them.
 * SwapType rewrites the two Tile components' type and color for special-tile pairs and returns a
 * SwapCombinations value, which SwapSprites passes with both tiles to BoardManager.FindMatches.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// NO_DIR is what GetSwapDir returns for a drag that is too short or exactly diagonal, and Swap
/// treats it like any other unusable direction by snapping the tile back.
/// </summary>
public enum SwapDirection { NO_DIR, LEFT, RIGHT, UP, DOWN }

public class SwapHandler : MonoBehaviour {
    /// <summary>
    /// Global access point used as SwapHandler.instance; it is only assigned in Start, so anything
    /// reading it before this object's Start has run sees null.
    /// </summary>
    public static SwapHandler instance;

    /// <summary>
    /// Tile the player pressed; set by SwapTiles and read by every swap step until
    /// ClearClickAndSwap sets it to null.
    /// </summary>
    [HideInInspector]
    public GameObject clickedTile;
    /// <summary>
    /// Neighbour chosen by Swap; it stays null when the move is rejected, and SwapSprites,
    /// MagicSwap and SwapType all dereference it without a null check.
    /// </summary>
    [HideInInspector]
    public GameObject tileToSwap;

    /// <summary>
    /// Last direction computed by SwapTiles, kept public so other scripts can read it after the
    /// coroutine starts.
    /// </summary>
    [HideInInspector]
    public SwapDirection swapDirection;

    /// <summary>
    /// Result of the most recent SwapType call or of MagicSwap, which forces NORMAL; it is passed
    /// straight on to FindMatches.
    /// </summary>
    private SwapCombinations swapCombo;

    private Vector2 clickPosition;
    private Vector2 dragPosition;
    /// <summary>
    /// Minimum drag distance, in the same units as ClickPosition and DragPosition, that counts as a
    /// swap; the test is strictly greater than, so a drag of exactly 50 is still NO_DIR.
    /// </summary>
    public int dragLength = 50;

    public Vector2 ClickPosition {
        get {
            return clickPosition;
        }
        set {
            clickPosition = value;
        }
    }

    public Vector2 DragPosition {
        get {
            return dragPosition;
        }
        set {
            dragPosition = value;
        }
    }

    /// <summary>
    /// GetComponent returns a SwapHandler on this same GameObject, so with one such component per
    /// object this is equivalent to assigning this.
    /// </summary>
    void Start() {
        instance = GetComponent<SwapHandler>();
    }

    /// <summary>
    /// Picks the dominant axis of the drag and then its sign; Mathf.Sign returns 1 for zero or
    /// positive values and -1 for negative ones. Example: click (100,100), drag (170,120) gives
    /// distance about 72.8, above 50, and |dx| 70 beats |dy| 20 with positive dx, so RIGHT. Click
    /// (0,0), drag (40,40) gives distance about 56.6, but |dx| equals |dy|, so neither branch
    /// matches and NO_DIR is returned.
    /// </summary>
    public SwapDirection GetSwapDir() {
        SwapDirection swapDir = SwapDirection.NO_DIR;

        // Short drags end here without looking at direction, which keeps a simple click from being
        // read as a swap.
        if (Vector2.Distance(ClickPosition, DragPosition) > dragLength) {
            // Right or Left Swap
            if (Mathf.Abs(DragPosition.x - ClickPosition.x) > Mathf.Abs(DragPosition.y - ClickPosition.y)) {
                // Inside this branch |dx| is strictly larger than |dy|, so dx is never zero and
                // exactly one of these two sign tests succeeds.
                if (Mathf.Sign(DragPosition.x - ClickPosition.x) == 1) {
                    swapDir = SwapDirection.RIGHT;
                } else if (Mathf.Sign(DragPosition.x - ClickPosition.x) == -1) {
                    swapDir = SwapDirection.LEFT;
                }
            } else if (Mathf.Abs(DragPosition.x - ClickPosition.x) < Mathf.Abs(DragPosition.y - ClickPosition.y)) {
                if (Mathf.Sign(DragPosition.y - ClickPosition.y) == 1) {
                    swapDir = SwapDirection.UP;
                } else if (Mathf.Sign(DragPosition.y - ClickPosition.y) == -1) {
                    swapDir = SwapDirection.DOWN;
                }
            }
        } else {
            swapDir = SwapDirection.NO_DIR;
        }

        return swapDir;
    }

    /// <summary>
    /// Each direction first checks that the neighbour index stays inside 0..xSize-1 or 0..ySize-1,
    /// then fetches that Tile from BoardManager.tiles and accepts it only if it is not STONE,
    /// EMPTY, EMPTY_BLOCKER, RABBIT or CARROT and has no ice. Only the neighbour is tested here,
    /// not the clicked tile. An accepted neighbour becomes tileToSwap and the coroutine waits for
    /// SwapAnimation; a rejected one, an off-board index, or NO_DIR all wait for OnTileReleased and
    /// then reset IsShifting.
    /// </summary>
    public IEnumerator Swap(SwapDirection dir) {
        // The bounds test sits in the same condition as the direction, so a LEFT drag from column
        // 0 falls through to the final else instead of indexing column -1.
        if (dir == SwapDirection.LEFT && clickedTile.GetComponent<Tile>().coordX - 1 >= 0) {
            Tile neighbor = BoardManager.instance.tiles[clickedTile.GetComponent<Tile>().coordX - 1, clickedTile.GetComponent<Tile>().coordY].GetComponent<Tile>();

            if (neighbor.type != TileType.STONE && !neighbor.hasIce &&
                neighbor.type != TileType.EMPTY && neighbor.type != TileType.EMPTY_BLOCKER &&
                neighbor.type != TileType.RABBIT && neighbor.type != TileType.CARROT) {
                // Reads the GameObject back out of the board array at the neighbour's own
                // coordinates, giving the object that the animation and later swap steps work on.
                tileToSwap = BoardManager.instance.tiles[neighbor.coordX, neighbor.coordY];
                yield return StartCoroutine(AnimationHandler.instance.SwapAnimation(tileToSwap));
            } else {
                yield return StartCoroutine(AnimationHandler.instance.OnTileReleased());
                // Set after the snap-back animation completes, so the board is not left marked as
                // shifting after a rejected move.
                BoardManager.instance.IsShifting = false;
            }
        } else if (dir == SwapDirection.RIGHT && clickedTile.GetComponent<Tile>().coordX + 1 < BoardManager.instance.xSize) {
            Tile neighbor = BoardManager.instance.tiles[clickedTile.GetComponent<Tile>().coordX + 1, clickedTile.GetComponent<Tile>().coordY].GetComponent<Tile>();

            if (neighbor.type != TileType.STONE && !neighbor.hasIce &&
                neighbor.type != TileType.EMPTY && neighbor.type != TileType.EMPTY_BLOCKER &&
                neighbor.type != TileType.RABBIT && neighbor.type != TileType.CARROT) {
                tileToSwap = BoardManager.instance.tiles[neighbor.coordX, neighbor.coordY];
                yield return StartCoroutine(AnimationHandler.instance.SwapAnimation(tileToSwap));
            } else {
                yield return StartCoroutine(AnimationHandler.instance.OnTileReleased());
                BoardManager.instance.IsShifting = false;
            }
        } else if (dir == SwapDirection.UP && clickedTile.GetComponent<Tile>().coordY + 1 < BoardManager.instance.ySize) {
            Tile neighbor = BoardManager.instance.tiles[clickedTile.GetComponent<Tile>().coordX, clickedTile.GetComponent<Tile>().coordY + 1].GetComponent<Tile>();

            if (neighbor.type != TileType.STONE && !neighbor.hasIce &&
                neighbor.type != TileType.EMPTY && neighbor.type != TileType.EMPTY_BLOCKER &&
                neighbor.type != TileType.RABBIT && neighbor.type != TileType.CARROT) {
                tileToSwap = BoardManager.instance.tiles[neighbor.coordX, neighbor.coordY];
                yield return StartCoroutine(AnimationHandler.instance.SwapAnimation(tileToSwap));
            } else {
                yield return StartCoroutine(AnimationHandler.instance.OnTileReleased());
                BoardManager.instance.IsShifting = false;
            }
        } else if (dir == SwapDirection.DOWN && clickedTile.GetComponent<Tile>().coordY - 1 >= 0) {
            Tile neighbor = BoardManager.instance.tiles[clickedTile.GetComponent<Tile>().coordX, clickedTile.GetComponent<Tile>().coordY - 1].GetComponent<Tile>();

            if (neighbor.type != TileType.STONE && !neighbor.hasIce &&
                neighbor.type != TileType.EMPTY && neighbor.type != TileType.EMPTY_BLOCKER &&
                neighbor.type != TileType.RABBIT && neighbor.type != TileType.CARROT) {
                tileToSwap = BoardManager.instance.tiles[neighbor.coordX, neighbor.coordY];
                yield return StartCoroutine(AnimationHandler.instance.SwapAnimation(tileToSwap));
            } else {
                yield return StartCoroutine(AnimationHandler.instance.OnTileReleased());
                BoardManager.instance.IsShifting = false;
            }
        } else {
            // Animation snap back
            yield return StartCoroutine(AnimationHandler.instance.OnTileReleased());
            BoardManager.instance.IsShifting = false;
        }
    }

    /// <summary>
    /// Despite touching no SpriteRenderer, this is the step that commits a move: SwapType rewrites
    /// both tiles' data and returns the combination, then FindMatches is started with the clicked
    /// tile, the target tile and that combination. It needs clickedTile and tileToSwap set, which
    /// Swap does for accepted moves.
    /// </summary>
    public void SwapSprites() {
        swapCombo = SwapType();

        // StartCoroutine runs FindMatches up to its first yield before returning, so this method
        // returns while matching may still be in progress.
        StartCoroutine(BoardManager.instance.FindMatches(clickedTile, tileToSwap, swapCombo));
    }

    /// <summary>
    /// Exchanges the sprites of the two tiles' Element children directly, lets
    /// BoardManager.SetTileData update each tile after the exchange, and then runs matching as a
    /// NORMAL swap. It does not go through Swap's direction, bounds or neighbour checks; it uses
    /// whatever clickedTile and tileToSwap currently hold.
    /// </summary>
    public void MagicSwap() {
        // Each tile is expected to have a child named Element carrying a SpriteRenderer;
        // transform.Find returns null when it is missing, and the chained GetComponent would then
        // throw.
        Sprite tmpSprite = tileToSwap.transform.Find("Element").GetComponent<SpriteRenderer>().sprite;
        tileToSwap.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = clickedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite;
        clickedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = tmpSprite;

        // Called after the sprite exchange so that whatever SetTileData reads from each tile
        // already reflects the new sprite.
        BoardManager.instance.SetTileData(tileToSwap);
        BoardManager.instance.SetTileData(clickedTile);

        // Forces NORMAL without calling SwapType, so the special-pair rules below are not applied
        // to this kind of swap.
        swapCombo = SwapCombinations.NORMAL;
        StartCoroutine(BoardManager.instance.FindMatches(clickedTile, tileToSwap, swapCombo));
        // Set only after FindMatches has been started, so the first part of that coroutine runs
        // before the flag changes.
        BoardManager.instance.IsShifting = true;
    }

    /// <summary>
    /// Entry point for a drag: the caller must have set ClickPosition and DragPosition first,
    /// because GetSwapDir reads them here. The coroutine stays alive until Swap, including its
    /// animation, has finished.
    /// </summary>
    public IEnumerator SwapTiles(GameObject selectedTile) {
        clickedTile = selectedTile;

        swapDirection = GetSwapDir();

        yield return StartCoroutine(Swap(swapDirection));
    }

    /// <summary>
    /// Tests the ordered pair (clickedTile type, tileToSwap type) against a fixed chain; the first
    /// matching branch wins and any pair not listed, such as PAW with BASIC_ELEMENT, falls to the
    /// final else as NORMAL. The branches differ in how they rewrite data: some exchange type and
    /// color fully, some make one side WHIRLPOOL while it keeps its own color, and some leave both
    /// tiles untouched. Only this data, not the sprites, is changed here.
    /// </summary>
    private SwapCombinations SwapType() {
        SwapCombinations swapCombo = SwapCombinations.NORMAL;
        TileType tmpType;
        TileColor tmpColor;

        // CANDY branches give the clicked tile the other tile's type and color and make the other
        // tile a CANDY with the clicked tile's old color, which amounts to a full exchange.
        // Example: red CANDY clicked onto blue BASIC_ELEMENT leaves a blue BASIC_ELEMENT on the
        // clicked tile and a red CANDY on the target.
        if (clickedTile.GetComponent<Tile>().type == TileType.CANDY && tileToSwap.GetComponent<Tile>().type == TileType.BASIC_ELEMENT) {
            TileColor tmp = clickedTile.GetComponent<Tile>().color;
            clickedTile.GetComponent<Tile>().color = tileToSwap.GetComponent<Tile>().color;
            clickedTile.GetComponent<Tile>().type = tileToSwap.GetComponent<Tile>().type;

            tileToSwap.GetComponent<Tile>().type = TileType.CANDY;
            tileToSwap.GetComponent<Tile>().color = tmp;

            swapCombo = SwapCombinations.CANDY_ELEMENT;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.BASIC_ELEMENT && tileToSwap.GetComponent<Tile>().type == TileType.CANDY) {
            TileColor tmp = tileToSwap.GetComponent<Tile>().color;
            tileToSwap.GetComponent<Tile>().color = clickedTile.GetComponent<Tile>().color;
            tileToSwap.GetComponent<Tile>().type = clickedTile.GetComponent<Tile>().type;

            clickedTile.GetComponent<Tile>().type = TileType.CANDY;
            clickedTile.GetComponent<Tile>().color = tmp;

            swapCombo = SwapCombinations.CANDY_ELEMENT;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.CANDY && tileToSwap.GetComponent<Tile>().type == TileType.PAW) {
            TileColor tmp = clickedTile.GetComponent<Tile>().color;
            clickedTile.GetComponent<Tile>().color = tileToSwap.GetComponent<Tile>().color;
            clickedTile.GetComponent<Tile>().type = tileToSwap.GetComponent<Tile>().type;

            tileToSwap.GetComponent<Tile>().type = TileType.CANDY;
            tileToSwap.GetComponent<Tile>().color = tmp;

            swapCombo = SwapCombinations.CANDY_PAW;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.PAW && tileToSwap.GetComponent<Tile>().type == TileType.CANDY) {
            TileColor tmp = tileToSwap.GetComponent<Tile>().color;
            tileToSwap.GetComponent<Tile>().color = clickedTile.GetComponent<Tile>().color;
            tileToSwap.GetComponent<Tile>().type = clickedTile.GetComponent<Tile>().type;

            clickedTile.GetComponent<Tile>().type = TileType.CANDY;
            clickedTile.GetComponent<Tile>().color = tmp;

            swapCombo = SwapCombinations.CANDY_PAW;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.CANDY && tileToSwap.GetComponent<Tile>().type == TileType.CANDY) {
            TileColor tmp = tileToSwap.GetComponent<Tile>().color;
            tileToSwap.GetComponent<Tile>().color = clickedTile.GetComponent<Tile>().color;
            clickedTile.GetComponent<Tile>().color = tmp;

            swapCombo = SwapCombinations.CANDY_CANDY;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.CANDY && (tileToSwap.GetComponent<Tile>().type == TileType.H_LINE_BOMB || tileToSwap.GetComponent<Tile>().type == TileType.V_LINE_BOMB)) {
            TileColor tmp = clickedTile.GetComponent<Tile>().color;
            clickedTile.GetComponent<Tile>().color = tileToSwap.GetComponent<Tile>().color;
            clickedTile.GetComponent<Tile>().type = tileToSwap.GetComponent<Tile>().type;

            tileToSwap.GetComponent<Tile>().type = TileType.CANDY;
            tileToSwap.GetComponent<Tile>().color = tmp;

            swapCombo = SwapCombinations.CANDY_LINE;
        } else if ((clickedTile.GetComponent<Tile>().type == TileType.V_LINE_BOMB || clickedTile.GetComponent<Tile>().type == TileType.H_LINE_BOMB) && tileToSwap.GetComponent<Tile>().type == TileType.CANDY) {
            TileColor tmp = tileToSwap.GetComponent<Tile>().color;
            tileToSwap.GetComponent<Tile>().color = clickedTile.GetComponent<Tile>().color;
            tileToSwap.GetComponent<Tile>().type = clickedTile.GetComponent<Tile>().type;

            clickedTile.GetComponent<Tile>().type = TileType.CANDY;
            clickedTile.GetComponent<Tile>().color = tmp;

            AnimationHandler.instance.SetTileAnimation(clickedTile, true);
            AnimationHandler.instance.SetTileAnimation(tileToSwap, true);

            swapCombo = SwapCombinations.CANDY_LINE;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.CANDY && tileToSwap.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I) {
            TileColor tmp = clickedTile.GetComponent<Tile>().color;
            clickedTile.GetComponent<Tile>().color = tileToSwap.GetComponent<Tile>().color;
            clickedTile.GetComponent<Tile>().type = tileToSwap.GetComponent<Tile>().type;

            tileToSwap.GetComponent<Tile>().type = TileType.CANDY;
            tileToSwap.GetComponent<Tile>().color = tmp;

            swapCombo = SwapCombinations.CANDY_BUBBLE;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I && tileToSwap.GetComponent<Tile>().type == TileType.CANDY) {
            TileColor tmp = tileToSwap.GetComponent<Tile>().color;
            tileToSwap.GetComponent<Tile>().color = clickedTile.GetComponent<Tile>().color;
            tileToSwap.GetComponent<Tile>().type = clickedTile.GetComponent<Tile>().type;

            clickedTile.GetComponent<Tile>().type = TileType.CANDY;
            clickedTile.GetComponent<Tile>().color = tmp;

            swapCombo = SwapCombinations.CANDY_BUBBLE;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.CANDY && tileToSwap.GetComponent<Tile>().type == TileType.WHIRLPOOL) {
            TileColor tmp = clickedTile.GetComponent<Tile>().color;
            clickedTile.GetComponent<Tile>().color = tileToSwap.GetComponent<Tile>().color;
            clickedTile.GetComponent<Tile>().type = tileToSwap.GetComponent<Tile>().type;

            tileToSwap.GetComponent<Tile>().type = TileType.CANDY;
            tileToSwap.GetComponent<Tile>().color = tmp;

            swapCombo = SwapCombinations.CANDY_WHIRLPOOL;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.WHIRLPOOL && tileToSwap.GetComponent<Tile>().type == TileType.CANDY) {
            TileColor tmp = tileToSwap.GetComponent<Tile>().color;
            tileToSwap.GetComponent<Tile>().color = clickedTile.GetComponent<Tile>().color;
            tileToSwap.GetComponent<Tile>().type = clickedTile.GetComponent<Tile>().type;

            clickedTile.GetComponent<Tile>().type = TileType.CANDY;
            clickedTile.GetComponent<Tile>().color = tmp;

            swapCombo = SwapCombinations.CANDY_WHIRLPOOL;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.WHIRLPOOL && tileToSwap.GetComponent<Tile>().type == TileType.BASIC_ELEMENT) {
            clickedTile.GetComponent<Tile>().color = tileToSwap.GetComponent<Tile>().color;
            clickedTile.GetComponent<Tile>().type = tileToSwap.GetComponent<Tile>().type;

            tileToSwap.GetComponent<Tile>().type = TileType.WHIRLPOOL;

            swapCombo = SwapCombinations.WHIRLPOOL_ELEMENT;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.BASIC_ELEMENT && tileToSwap.GetComponent<Tile>().type == TileType.WHIRLPOOL) {
            tileToSwap.GetComponent<Tile>().color = clickedTile.GetComponent<Tile>().color;
            tileToSwap.GetComponent<Tile>().type = clickedTile.GetComponent<Tile>().type;

            clickedTile.GetComponent<Tile>().type = TileType.WHIRLPOOL;

            swapCombo = SwapCombinations.WHIRLPOOL_ELEMENT;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.WHIRLPOOL && tileToSwap.GetComponent<Tile>().type == TileType.PAW) {
            clickedTile.GetComponent<Tile>().color = tileToSwap.GetComponent<Tile>().color;
            clickedTile.GetComponent<Tile>().type = tileToSwap.GetComponent<Tile>().type;

            tileToSwap.GetComponent<Tile>().type = TileType.WHIRLPOOL;

            swapCombo = SwapCombinations.WHIRLPOOL_PAW;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.PAW && tileToSwap.GetComponent<Tile>().type == TileType.WHIRLPOOL) {
            tileToSwap.GetComponent<Tile>().color = clickedTile.GetComponent<Tile>().color;
            tileToSwap.GetComponent<Tile>().type = clickedTile.GetComponent<Tile>().type;

            clickedTile.GetComponent<Tile>().type = TileType.WHIRLPOOL;

            swapCombo = SwapCombinations.WHIRLPOOL_PAW;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.WHIRLPOOL && tileToSwap.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I) {
            clickedTile.GetComponent<Tile>().color = tileToSwap.GetComponent<Tile>().color;
            clickedTile.GetComponent<Tile>().type = tileToSwap.GetComponent<Tile>().type;

            tileToSwap.GetComponent<Tile>().type = TileType.WHIRLPOOL;

            swapCombo = SwapCombinations.WHIRLPOOL_BUBBLE;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I && tileToSwap.GetComponent<Tile>().type == TileType.WHIRLPOOL) {
            tileToSwap.GetComponent<Tile>().color = clickedTile.GetComponent<Tile>().color;
            tileToSwap.GetComponent<Tile>().type = clickedTile.GetComponent<Tile>().type;

            clickedTile.GetComponent<Tile>().type = TileType.WHIRLPOOL;

            swapCombo = SwapCombinations.WHIRLPOOL_BUBBLE;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.WHIRLPOOL && (tileToSwap.GetComponent<Tile>().type == TileType.H_LINE_BOMB || tileToSwap.GetComponent<Tile>().type == TileType.V_LINE_BOMB)) {
            clickedTile.GetComponent<Tile>().color = tileToSwap.GetComponent<Tile>().color;
            clickedTile.GetComponent<Tile>().type = tileToSwap.GetComponent<Tile>().type;

            tileToSwap.GetComponent<Tile>().type = TileType.WHIRLPOOL;

            swapCombo = SwapCombinations.WHIRLPOOL_LINE;
        } else if ((clickedTile.GetComponent<Tile>().type == TileType.V_LINE_BOMB || clickedTile.GetComponent<Tile>().type == TileType.H_LINE_BOMB) && tileToSwap.GetComponent<Tile>().type == TileType.WHIRLPOOL) {
            tileToSwap.GetComponent<Tile>().color = clickedTile.GetComponent<Tile>().color;
            tileToSwap.GetComponent<Tile>().type = clickedTile.GetComponent<Tile>().type;

            clickedTile.GetComponent<Tile>().type = TileType.WHIRLPOOL;

            swapCombo = SwapCombinations.WHIRLPOOL_LINE;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.WHIRLPOOL && tileToSwap.GetComponent<Tile>().type == TileType.WHIRLPOOL) {
            clickedTile.GetComponent<Tile>().color = tileToSwap.GetComponent<Tile>().color;
            clickedTile.GetComponent<Tile>().type = tileToSwap.GetComponent<Tile>().type;

            tileToSwap.GetComponent<Tile>().type = TileType.WHIRLPOOL;

            swapCombo = SwapCombinations.WHIRLPOOL_WHIRLPOOL;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.V_LINE_BOMB && tileToSwap.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I) {
            swapCombo = SwapCombinations.BUBBLE_V_LINE;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I && tileToSwap.GetComponent<Tile>().type == TileType.V_LINE_BOMB) {
            swapCombo = SwapCombinations.BUBBLE_V_LINE;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.H_LINE_BOMB && tileToSwap.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I) {
            swapCombo = SwapCombinations.BUBBLE_H_LINE;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I && tileToSwap.GetComponent<Tile>().type == TileType.H_LINE_BOMB) {
            swapCombo = SwapCombinations.BUBBLE_H_LINE;
        } else if ((clickedTile.GetComponent<Tile>().type == TileType.V_LINE_BOMB || clickedTile.GetComponent<Tile>().type == TileType.H_LINE_BOMB) &&
            (tileToSwap.GetComponent<Tile>().type == TileType.V_LINE_BOMB || tileToSwap.GetComponent<Tile>().type == TileType.H_LINE_BOMB)) {
            swapCombo = SwapCombinations.LINE_LINE;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I && tileToSwap.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I) {
            swapCombo = SwapCombinations.BUBBLE_BUBBLE;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.BUTTERFLY && (tileToSwap.GetComponent<Tile>().type == TileType.H_LINE_BOMB || tileToSwap.GetComponent<Tile>().type == TileType.V_LINE_BOMB) ||
                   tileToSwap.GetComponent<Tile>().type == TileType.BUTTERFLY && (clickedTile.GetComponent<Tile>().type == TileType.H_LINE_BOMB || clickedTile.GetComponent<Tile>().type == TileType.V_LINE_BOMB)) {
            tmpType = clickedTile.GetComponent<Tile>().type;
            clickedTile.GetComponent<Tile>().type = tileToSwap.GetComponent<Tile>().type;
            tileToSwap.GetComponent<Tile>().type = tmpType;

            tmpColor = clickedTile.GetComponent<Tile>().color;
            clickedTile.GetComponent<Tile>().color = tileToSwap.GetComponent<Tile>().color;
            tileToSwap.GetComponent<Tile>().color = tmpColor;

            swapCombo = SwapCombinations.LINE_BUTTERFLY;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.BUTTERFLY && tileToSwap.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I) {
            TileColor tmp = clickedTile.GetComponent<Tile>().color;
            clickedTile.GetComponent<Tile>().color = tileToSwap.GetComponent<Tile>().color;
            clickedTile.GetComponent<Tile>().type = tileToSwap.GetComponent<Tile>().type;

            tileToSwap.GetComponent<Tile>().type = TileType.BUTTERFLY;
            tileToSwap.GetComponent<Tile>().color = tmp;

            swapCombo = SwapCombinations.BUBBLE_BUTTERFLY;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I && tileToSwap.GetComponent<Tile>().type == TileType.BUTTERFLY) {
            TileColor tmp = tileToSwap.GetComponent<Tile>().color;
            tileToSwap.GetComponent<Tile>().color = clickedTile.GetComponent<Tile>().color;
            tileToSwap.GetComponent<Tile>().type = clickedTile.GetComponent<Tile>().type;

            clickedTile.GetComponent<Tile>().type = TileType.BUTTERFLY;
            clickedTile.GetComponent<Tile>().color = tmp;

            swapCombo = SwapCombinations.BUBBLE_BUTTERFLY;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.BUTTERFLY && tileToSwap.GetComponent<Tile>().type == TileType.BUTTERFLY) {
            TileColor tmp = clickedTile.GetComponent<Tile>().color;
            clickedTile.GetComponent<Tile>().color = tileToSwap.GetComponent<Tile>().color;
            clickedTile.GetComponent<Tile>().type = tileToSwap.GetComponent<Tile>().type;

            tileToSwap.GetComponent<Tile>().type = TileType.BUTTERFLY;
            tileToSwap.GetComponent<Tile>().color = tmp;

            swapCombo = SwapCombinations.BUTTERFLY_BUTTERFLY;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.BUTTERFLY && tileToSwap.GetComponent<Tile>().type == TileType.CANDY) {
            TileColor tmp = clickedTile.GetComponent<Tile>().color;
            clickedTile.GetComponent<Tile>().color = tileToSwap.GetComponent<Tile>().color;
            clickedTile.GetComponent<Tile>().type = tileToSwap.GetComponent<Tile>().type;

            tileToSwap.GetComponent<Tile>().type = TileType.BUTTERFLY;
            tileToSwap.GetComponent<Tile>().color = tmp;

            swapCombo = SwapCombinations.CANDY_BUTTERFLY;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.CANDY && tileToSwap.GetComponent<Tile>().type == TileType.BUTTERFLY) {
            TileColor tmp = tileToSwap.GetComponent<Tile>().color;
            tileToSwap.GetComponent<Tile>().color = clickedTile.GetComponent<Tile>().color;
            tileToSwap.GetComponent<Tile>().type = clickedTile.GetComponent<Tile>().type;

            clickedTile.GetComponent<Tile>().type = TileType.BUTTERFLY;
            clickedTile.GetComponent<Tile>().color = tmp;

            swapCombo = SwapCombinations.CANDY_BUTTERFLY;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.WHIRLPOOL && tileToSwap.GetComponent<Tile>().type == TileType.BUTTERFLY) {
            clickedTile.GetComponent<Tile>().color = tileToSwap.GetComponent<Tile>().color;
            clickedTile.GetComponent<Tile>().type = tileToSwap.GetComponent<Tile>().type;

            tileToSwap.GetComponent<Tile>().type = TileType.WHIRLPOOL;

            swapCombo = SwapCombinations.WHIRLPOOL_BUTTERFLY;
        } else if (clickedTile.GetComponent<Tile>().type == TileType.BUTTERFLY && tileToSwap.GetComponent<Tile>().type == TileType.WHIRLPOOL) {
            tileToSwap.GetComponent<Tile>().color = clickedTile.GetComponent<Tile>().color;
            tileToSwap.GetComponent<Tile>().type = clickedTile.GetComponent<Tile>().type;

            clickedTile.GetComponent<Tile>().type = TileType.WHIRLPOOL;

            swapCombo = SwapCombinations.WHIRLPOOL_BUTTERFLY;
        } else {
            // Ordinary move: type and color are exchanged in full and both tiles get animation
            // switched on, which SwapBack repeats when it undoes the move.
            tmpType = clickedTile.GetComponent<Tile>().type;
            clickedTile.GetComponent<Tile>().type = tileToSwap.GetComponent<Tile>().type;
            tileToSwap.GetComponent<Tile>().type = tmpType;

            tmpColor = clickedTile.GetComponent<Tile>().color;
            clickedTile.GetComponent<Tile>().color = tileToSwap.GetComponent<Tile>().color;
            tileToSwap.GetComponent<Tile>().color = tmpColor;

            swapCombo = SwapCombinations.NORMAL;

            AnimationHandler.instance.SetTileAnimation(clickedTile, true);
            AnimationHandler.instance.SetTileAnimation(tileToSwap, true);
        }

        return swapCombo;
    }

    /// <summary>
    /// Does nothing unless both tiles are set, so it is harmless after ClearClickAndSwap. It waits
    /// for the swap-back animation, then exchanges the Element sprites and the Tile type and color
    /// and turns animation on for both tiles. Exchanging type and color again undoes the NORMAL
    /// branch of SwapType, which made the same exchange.
    /// </summary>
    public IEnumerator SwapBack() {
        if (clickedTile != null && tileToSwap != null) {
            yield return StartCoroutine(AnimationHandler.instance.SwapBackAnimation(tileToSwap, clickedTile));

            Sprite tmpSprite = tileToSwap.transform.Find("Element").GetComponent<SpriteRenderer>().sprite;
            tileToSwap.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = clickedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite;
            clickedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = tmpSprite;

            // The sound plays after the animation coroutine has finished, not when it starts.
            SFXManager.instance.PlaySFX(Clip.Swap);

            TileType tmpType = clickedTile.GetComponent<Tile>().type;
            clickedTile.GetComponent<Tile>().type = tileToSwap.GetComponent<Tile>().type;
            tileToSwap.GetComponent<Tile>().type = tmpType;

            TileColor tmpColor = clickedTile.GetComponent<Tile>().color;
            clickedTile.GetComponent<Tile>().color = tileToSwap.GetComponent<Tile>().color;
            tileToSwap.GetComponent<Tile>().color = tmpColor;

            AnimationHandler.instance.SetTileAnimation(clickedTile, true);
            AnimationHandler.instance.SetTileAnimation(tileToSwap, true);
        }
    }

    /// <summary>
    /// Clears the shared tile references here and the matching ones on AnimationHandler;
    /// SwapSprites and MagicSwap need the two fields set again before they can run.
    /// </summary>
    public void ClearClickAndSwap() {
        clickedTile = null;
        tileToSwap = null;
        AnimationHandler.instance.clickedTile = null;
        AnimationHandler.instance.swappedTile = null;
    }
}
