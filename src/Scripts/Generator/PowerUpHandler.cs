/*
 * Tracks which one board power-up the player has armed and carries out its effect when a tile is
 * then clicked. The click handlers switch powerUpUsed between NIL and one of SHOVEL, COCONUT or
 * MAGIC_SWITCH, and toggle three separate boolean flags. UsePowerUp then sends the clicked tile to
 * the matching coroutine. The shovel and coconut coroutines lock the board with
 * BoardManager.IsShifting while they run clear, match, refill and end-turn steps in order. The
 * magic switch instead highlights valid neighbours and records them in magicSwapTiles until
 * ClearMagicSwap restores them. The other coroutines resolve special-tile combinations on the pair
 * held in SwapHandler's clickedTile and tileToSwap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PowerUpHandler : MonoBehaviour
{
    /// <summary>
    /// Static handle that other scripts use to reach this component; it is assigned in Awake, so it
    /// is null before any Awake has run.
    /// </summary>
    public static PowerUpHandler instance;
    [HideInInspector]
    public PowerUpType powerUpUsed = PowerUpType.NIL;
    [HideInInspector]
    public bool whirlpoolAdded = false;
    [HideInInspector]
    public bool lineBubbleAdded = false;
    [HideInInspector]
    public bool extraMovesAdded = false;
    /// <summary>
    /// Neighbours currently showing the glow sprite from MagicSwitch; ClearMagicSwap puts their
    /// normal sprites back and empties the list.
    /// </summary>
    public List<GameObject> magicSwapTiles = new List<GameObject>();
    
    private void Awake() 
    {
        // GetComponent returns the first PowerUpHandler on this GameObject. If several handlers
        // wake, the last Awake to run wins.
        instance = GetComponent<PowerUpHandler>();    
    }
    private void OnDisable() 
    {
        // Empties the list when the component is disabled, but leaves the tiles' sprites as they
        // are.
        magicSwapTiles.Clear();
    }
    /// <summary>
    /// Acts as a toggle: a second click disarms the shovel, and a click while another power-up is
    /// armed switches straight to the shovel.
    /// </summary>
    public void ShovelClicked()
    {
        if(powerUpUsed != PowerUpType.NIL && powerUpUsed != PowerUpType.SHOVEL)
        {
            // ClearMagicSwap itself sets powerUpUsed to NIL, so it must run before SHOVEL is
            // assigned, or the selection would be lost.
            if(powerUpUsed == PowerUpType.MAGIC_SWITCH)
                ClearMagicSwap();
            powerUpUsed = PowerUpType.SHOVEL;
        }
        else if(powerUpUsed == PowerUpType.SHOVEL)
        {
            powerUpUsed = PowerUpType.NIL;
        }
        else
        {
            powerUpUsed = PowerUpType.SHOVEL;
        }
    }
    public void MagicSwitchClicked()
    {
        // Switching to the magic switch from the shovel or coconut needs no cleanup, because only
        // the magic switch fills magicSwapTiles.
        if(powerUpUsed != PowerUpType.NIL && powerUpUsed != PowerUpType.MAGIC_SWITCH)
        {
            powerUpUsed = PowerUpType.MAGIC_SWITCH;
        }
        else if(powerUpUsed == PowerUpType.MAGIC_SWITCH)
        {
            // Disarming removes the glow from any neighbours highlighted by an earlier MagicSwitch
            // call.
            ClearMagicSwap();
            powerUpUsed = PowerUpType.NIL;
        }
        else
        {
            powerUpUsed = PowerUpType.MAGIC_SWITCH;
        }
    }
    public void CoconutClicked()
    {
        if(powerUpUsed != PowerUpType.NIL && powerUpUsed != PowerUpType.COCONUT)
        {
            if(powerUpUsed == PowerUpType.MAGIC_SWITCH)
                ClearMagicSwap();
            powerUpUsed = PowerUpType.COCONUT;
        }
        else if(powerUpUsed == PowerUpType.COCONUT)
        {
            powerUpUsed = PowerUpType.NIL;
        }
        else
        {
            powerUpUsed = PowerUpType.COCONUT;
        }
    }
    /// <summary>
    /// The three flag toggles below only flip a bool and touch no board state here.
    /// </summary>
    public void ExtraMovesClicked()
    {
        if(!extraMovesAdded)
        {
            extraMovesAdded = true;
        }
        else
        {
            extraMovesAdded = false;
        }
    }
    public void LineBubbleClicked()
    {
        if(!lineBubbleAdded)
        {
            lineBubbleAdded = true;
        }
        else
        {
            lineBubbleAdded = false;
        }
    }
    public void WhirlpoolClicked()
    {
        if(!whirlpoolAdded)
        {
            whirlpoolAdded = true;
        }
        else
        {
            whirlpoolAdded = false;
        }
    }
    /// <summary>
    /// Starts the coroutine on this component, so it stops if this GameObject is disabled partway
    /// through.
    /// </summary>
    public void UsePowerUp(GameObject tileClicked)
    {
        if(powerUpUsed == PowerUpType.SHOVEL)
        {
            StartCoroutine(UseShovel(tileClicked));
        }
        else if(powerUpUsed == PowerUpType.COCONUT)
        {
            StartCoroutine(UseCoconut(tileClicked));
        }
        else if(powerUpUsed == PowerUpType.MAGIC_SWITCH)
        {
            StartCoroutine(MagicSwitch(tileClicked));
        }
    }
    public IEnumerator UseShovel(GameObject tile)
    {
        // The shovel has no effect on flower, wood, honeypot, rabbit or carrot tiles. powerUpUsed
        // then stays SHOVEL, so the player can click another tile.
        if(tile.GetComponent<Tile>().type != TileType.FLOWER && 
            tile.GetComponent<Tile>().type != TileType.WOOD &&
            tile.GetComponent<Tile>().type != TileType.HONEYPOT &&
            tile.GetComponent<Tile>().type != TileType.RABBIT &&
            tile.GetComponent<Tile>().type != TileType.CARROT)
        {
            // IsShifting stays true across every step until the final frame, so the board is
            // locked while tiles clear, fall and refill.
            BoardManager.instance.IsShifting = true;
            BoardManager.instance.CheckMatchedTiles(tile,AnimationMatchType.MATCH_THREE_CLEAR);
            // Each step is awaited in turn: matches are resolved, the board refills at 0.3 per
            // tile, cascades are checked, and then end-of-turn logic runs.
            yield return StartCoroutine(BoardManager.instance.CheckNormalMatches(null, null));
            yield return StartCoroutine(FillNew.instance.Fill(BoardManager.instance.xSize, BoardManager.instance.ySize, 0.3f));
            yield return StartCoroutine(BoardManager.instance.CheckMatches(null));
            yield return StartCoroutine(BoardManager.instance.EndTurnMethods());
            yield return null;
            BoardManager.instance.IsShifting = false;
            // The selection is only disarmed after a successful use, so a rejected tile costs
            // nothing.
            powerUpUsed = PowerUpType.NIL; 
        }
    }
    public IEnumerator UseCoconut(GameObject tile)
    {
        // Only tiles with coordY 0 accept the coconut. Any other click leaves the coconut armed
        // and does nothing.
        if(tile.GetComponent<Tile>().coordY == 0)
        {
            BoardManager.instance.IsShifting = true;
            yield return StartCoroutine(BoardManager.instance.Coconut(tile));
            yield return StartCoroutine(BoardManager.instance.CheckNormalMatches(null, null));
            yield return StartCoroutine(FillNew.instance.Fill(BoardManager.instance.xSize, BoardManager.instance.ySize, 0.3f));
            yield return StartCoroutine(BoardManager.instance.CheckMatches(null));
            yield return StartCoroutine(BoardManager.instance.EndTurnMethods());
            yield return null;
            BoardManager.instance.IsShifting = false;
            powerUpUsed = PowerUpType.NIL;
        }        
    }
    public IEnumerator MagicSwitch(GameObject tile)
    {
        Tile tileClicked = tile.GetComponent<Tile>();
        // The clicked tile must be a movable element. Blockers, rabbits, carrots, stones, NIL and
        // empty blockers reject the click and disarm the power-up.
        if(!tileClicked.isBlocker && tileClicked.type != TileType.RABBIT
        && tileClicked.type != TileType.CARROT && tileClicked.type != TileType.STONE
        && tileClicked.type != TileType.NIL && tileClicked.type != TileType.EMPTY_BLOCKER)
        {
            SwapHandler.instance.clickedTile = tile;
            AnimationHandler.instance.clickedTile = tile;
            AnimationHandler.instance.SetClickedDummy();
            // BoardManager reads magicSwitchMode to handle the next swap as a magic switch. The
            // flag is not reset here.
            BoardManager.instance.magicSwitchMode = true;
            
            // The four orthogonal neighbours are each bounds-checked. For example, on an 8-wide
            // board a tile at x 0 skips its left neighbour, and a tile at x 7 skips its right one.
            if(tileClicked.coordX - 1 >= 0)
            {
                GameObject leftTile = BoardManager.instance.tiles[tileClicked.coordX - 1,tileClicked.coordY];
                // The neighbour test drops the carrot check that applies to the clicked tile, so a
                // carrot next to it can still be highlighted.
                if(!leftTile.GetComponent<Tile>().isBlocker && leftTile.GetComponent<Tile>().type != TileType.RABBIT
                && leftTile.GetComponent<Tile>().type != TileType.STONE && leftTile.GetComponent<Tile>().type != TileType.NIL
                && leftTile.GetComponent<Tile>().type != TileType.EMPTY_BLOCKER)
                {
                    leftTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = 
                        AnimationHandler.instance.GetGlowSprite(leftTile.GetComponent<Tile>().type,leftTile.GetComponent<Tile>().color);
                    leftTile.GetComponent<Tile>().isSwitchable = true;
                    magicSwapTiles.Add(leftTile);
                }
            }
            if(tile.GetComponent<Tile>().coordX + 1 < BoardManager.instance.xSize)
            {
                GameObject rightTile = BoardManager.instance.tiles[tile.GetComponent<Tile>().coordX + 1,tile.GetComponent<Tile>().coordY];
                if(!rightTile.GetComponent<Tile>().isBlocker && rightTile.GetComponent<Tile>().type != TileType.RABBIT
                && rightTile.GetComponent<Tile>().type != TileType.STONE && rightTile.GetComponent<Tile>().type != TileType.NIL
                && rightTile.GetComponent<Tile>().type != TileType.EMPTY_BLOCKER)
                {
                    rightTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = 
                        AnimationHandler.instance.GetGlowSprite(rightTile.GetComponent<Tile>().type,rightTile.GetComponent<Tile>().color);
                    rightTile.GetComponent<Tile>().isSwitchable = true;
                    magicSwapTiles.Add(rightTile);
                }
            }
            if(tileClicked.coordY - 1 >= 0)
            {
                GameObject bottomTile = BoardManager.instance.tiles[tile.GetComponent<Tile>().coordX,tile.GetComponent<Tile>().coordY - 1];
                if(!bottomTile.GetComponent<Tile>().isBlocker && bottomTile.GetComponent<Tile>().type != TileType.RABBIT
                && bottomTile.GetComponent<Tile>().type != TileType.STONE && bottomTile.GetComponent<Tile>().type != TileType.NIL
                && bottomTile.GetComponent<Tile>().type != TileType.EMPTY_BLOCKER)
                {
                    bottomTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = 
                        AnimationHandler.instance.GetGlowSprite(bottomTile.GetComponent<Tile>().type,bottomTile.GetComponent<Tile>().color);
                    bottomTile.GetComponent<Tile>().isSwitchable = true;
                    magicSwapTiles.Add(bottomTile);
                }
            }
            if(tileClicked.coordY + 1 < BoardManager.instance.ySize)
            {
                GameObject topTile = BoardManager.instance.tiles[tile.GetComponent<Tile>().coordX,tile.GetComponent<Tile>().coordY + 1];
                if(!topTile.GetComponent<Tile>().isBlocker && topTile.GetComponent<Tile>().type != TileType.RABBIT
                && topTile.GetComponent<Tile>().type != TileType.STONE && topTile.GetComponent<Tile>().type != TileType.NIL
                && topTile.GetComponent<Tile>().type != TileType.EMPTY_BLOCKER)
                {
                    topTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = 
                        AnimationHandler.instance.GetGlowSprite(topTile.GetComponent<Tile>().type,topTile.GetComponent<Tile>().color);
                    topTile.GetComponent<Tile>().isSwitchable = true;
                    magicSwapTiles.Add(topTile);
                }
            }
            // The power-up is spent once the highlights are set. The glowing neighbours then wait
            // for the swap, with no power-up armed.
            powerUpUsed = PowerUpType.NIL;
        }
        else 
        {
            powerUpUsed = PowerUpType.NIL;
        }
        yield break;
    }
    /// <summary>
    /// Each recorded tile's sprite is rebuilt from its current type and color, so a tile changed
    /// since it was highlighted gets the sprite for its new state.
    /// </summary>
    public void ClearMagicSwap()
    {
        for(int i = 0; i < magicSwapTiles.Count; i++)
        {
            magicSwapTiles[i].transform.Find("Element").GetComponent<SpriteRenderer>().sprite = 
                BoardManager.instance.GetTileSprite(magicSwapTiles[i].GetComponent<Tile>().type,magicSwapTiles[i].GetComponent<Tile>().color);
        }
        magicSwapTiles.Clear();
        powerUpUsed = PowerUpType.NIL;
    }
    // clears every element of the board, column by column from the left when wave is set, else all at once
    public IEnumerator ClearWhole(bool wave)
    {
        // The counter stays raised for the whole clear, including the wave delays, and is lowered
        // only after the last column.
        BoardManager.instance.coroutineCounter++;
        // the swapped pair clears with the board, without its own effect
        SwapHandler.instance.clickedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        SwapHandler.instance.tileToSwap.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        for(int x = 0; x < BoardManager.instance.xSize; x++)
        {
            for(int y = 0; y < BoardManager.instance.ySize; y++)
            {
                Tile tile = BoardManager.instance.tiles[x,y].GetComponent<Tile>();
                // A tile is cleared if it is not a blocker and has a color, except that the
                // swapped pair always qualifies. Flower, wood, honeypot, rabbit, carrot and
                // empty-blocker tiles are skipped.
                if(!tile.isBlocker && (tile.color != TileColor.NIL || tile.gameObject == SwapHandler.instance.clickedTile || tile.gameObject == SwapHandler.instance.tileToSwap) && tile.type != TileType.FLOWER && tile.type != TileType.WOOD
                && tile.type != TileType.HONEYPOT && tile.type != TileType.RABBIT && tile.type != TileType.CARROT && tile.type != TileType.EMPTY_BLOCKER)
                {
                    BoardManager.instance.CheckMatchedTiles(tile.gameObject, AnimationMatchType.MATCH_THREE_CLEAR, null);
                }
            }
            // In wave mode each column adds 0.1 seconds, so an 8-column board takes about 0.8
            // seconds. Without it every tile clears in the same frame.
            if(wave)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
        BoardManager.instance.coroutineCounter--;
        yield return null;
    }
    // bubble and whirlpool: every element of the bubble's color turns into a bubble bomb and blasts
    public IEnumerator BubbleWhirlpoolMatch()
    {
        BoardManager.instance.coroutineCounter++;
        // The bubble is whichever of the pair has type BUBBLE_BOMB_I, and the whirlpool is the
        // other one. If the clicked tile is not a bubble, tileToSwap is taken as the bubble.
        GameObject bubble = SwapHandler.instance.clickedTile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I ? SwapHandler.instance.clickedTile : SwapHandler.instance.tileToSwap;
        GameObject whirlpool = bubble == SwapHandler.instance.clickedTile ? SwapHandler.instance.tileToSwap : SwapHandler.instance.clickedTile;
        TileColor bubbleColor = bubble.GetComponent<Tile>().color;
        List<GameObject> bubbles = new List<GameObject>();
        for(int x = 0; x < BoardManager.instance.xSize; x++)
        {
            for(int y = 0; y < BoardManager.instance.ySize; y++)
            {
                GameObject t = BoardManager.instance.tiles[x,y];
                // Only basic elements of the bubble's color are converted. The bubble itself
                // already has a bomb type, so it is not added to the list.
                if(t.GetComponent<Tile>().type == TileType.BASIC_ELEMENT && t.GetComponent<Tile>().color == bubbleColor)
                {
                    t.GetComponent<Tile>().type = TileType.BUBBLE_BOMB_I;
                    t.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = BoardManager.instance.GetTileSprite(TileType.BUBBLE_BOMB_I, bubbleColor);
                    AnimationHandler.instance.SetTileAnimation(t, false);
                    bubbles.Add(t);
                }
            }
        }
        // This pause lets the converted bubbles be seen before anything blasts.
        yield return new WaitForSeconds(0.5f);
        // Setting the whirlpool to a basic element first makes it clear as a plain tile, without
        // its own effect.
        whirlpool.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        BoardManager.instance.CheckMatchedTiles(whirlpool, AnimationMatchType.MATCH_THREE_CLEAR, null);
        BoardManager.instance.CheckMatchedTiles(bubble, AnimationMatchType.MATCH_THREE_CLEAR, null);
        // The converted bubbles blast one after another, 0.1 seconds apart. With five converted
        // tiles the chain takes about 0.5 seconds.
        for(int i = 0; i < bubbles.Count; i++)
        {
            BoardManager.instance.CheckMatchedTiles(bubbles[i], AnimationMatchType.MATCH_THREE_CLEAR, null);
            yield return new WaitForSeconds(0.1f);
        }
        BoardManager.instance.coroutineCounter--;
    }
    // butterfly and line bomb: three butterflies fly to three elements turned into line bombs, which fire
    public IEnumerator LineButterfly()
    {
        yield return StartCoroutine(ButterfliesToSpecials(TileType.H_LINE_BOMB));
    }
    // butterfly and bubble bomb: three butterflies fly to three elements turned into bubble bombs, which blast
    public IEnumerator ButterflyBubbleMatch()
    {
        yield return StartCoroutine(ButterfliesToSpecials(TileType.BUBBLE_BOMB_I));
    }
    /// <summary>
    /// Shared by the two butterfly combinations. The butterfly is whichever of the swapped pair has
    /// type BUTTERFLY, and the other tile is the partner.
    /// </summary>
    IEnumerator ButterfliesToSpecials(TileType special)
    {
        GameObject butterfly = SwapHandler.instance.clickedTile.GetComponent<Tile>().type == TileType.BUTTERFLY ? SwapHandler.instance.clickedTile : SwapHandler.instance.tileToSwap;
        GameObject other = butterfly == SwapHandler.instance.clickedTile ? SwapHandler.instance.tileToSwap : SwapHandler.instance.clickedTile;
        List<GameObject> elements = new List<GameObject>();
        for(int x = 0; x < BoardManager.instance.xSize; x++)
        {
            for(int y = 0; y < BoardManager.instance.ySize; y++)
            {
                GameObject t = BoardManager.instance.tiles[x,y];
                // Candidates are basic, colored elements other than the swapped pair, so no tile
                // gets converted twice.
                if(t != butterfly && t != other && t.GetComponent<Tile>().type == TileType.BASIC_ELEMENT && t.GetComponent<Tile>().color != TileColor.NIL)
                {
                    elements.Add(t);
                }
            }
        }
        List<GameObject> targets = new List<GameObject>();
        // Picks up to three distinct tiles at random, since each pick is removed from the pool.
        // Fewer are picked if the board has fewer candidates.
        while(targets.Count < 3 && elements.Count > 0)
        {
            GameObject t = elements[Random.Range(0, elements.Count)];
            elements.Remove(t);
            // line bombs alternate between horizontal and vertical
            t.GetComponent<Tile>().type = special == TileType.H_LINE_BOMB && targets.Count % 2 == 1 ? TileType.V_LINE_BOMB : special;
            t.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = BoardManager.instance.GetTileSprite(t.GetComponent<Tile>().type, t.GetComponent<Tile>().color);
            AnimationHandler.instance.SetTileAnimation(t, false);
            targets.Add(t);
        }
        // The flight animation is used only when exactly three targets were found.
        if(targets.Count == 3)
        {
            yield return StartCoroutine(AnimationHandler.instance.FlyThreeButterfly(butterfly, targets[0], targets[1], targets[2]));
        }
        else
        {
            // With fewer than three targets there is no flight, and the converted tiles are
            // cleared at once. With none, this step does nothing.
            for(int i = 0; i < targets.Count; i++)
            {
                BoardManager.instance.CheckMatchedTiles(targets[i], AnimationMatchType.MATCH_THREE_CLEAR, null);
            }
        }
        // The butterfly becomes a basic element so it clears as a plain tile, while the partner
        // tile is cleared with its type unchanged.
        butterfly.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        BoardManager.instance.CheckMatchedTiles(butterfly, AnimationMatchType.MATCH_THREE_CLEAR, null);
        BoardManager.instance.CheckMatchedTiles(other, AnimationMatchType.MATCH_THREE_CLEAR, null);
    }
}
