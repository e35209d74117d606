using System;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Pathfinding.Serialization.JsonFx;
using System.Linq;
using SeventyOneSquared;

public partial class BoardManager : MonoBehaviour
{
    /// <summary>
    /// Picks one colour at random among tiles that show an element, each distinct colour equally
    /// likely: 20 red tiles and 1 blue give each colour 1 in 2. With no coloured element on the
    /// board the list is empty and indexing it throws.
    /// </summary>
    public TileColor GetAvailableColors()
    {
        List<TileColor> availableColors = new List<TileColor>();

        for (int x = 0; x < xSize; x ++)
        {
            for (int y = 0; y < ySize; y++)
            {
                if (tiles[x, y].transform.Find("Element").GetComponent<SpriteRenderer>().sprite != null)
                {
                    if (tiles[x, y].GetComponent<Tile>().color != TileColor.NIL && tiles[x, y].GetComponent<Tile>().color != TileColor.NIL)
                    {
                        if (!availableColors.Contains(tiles[x, y].GetComponent<Tile>().color))
                        {
                            availableColors.Add(tiles[x, y].GetComponent<Tile>().color);
                        }
                    }
                }
            }
        }

        return availableColors[UnityEngine.Random.Range(0,availableColors.Count)];
    }
    
    // coroutine to destroy bubble bomb 
    // effect tile's surrounding tiles (8 directions)
    public IEnumerator BubbleBomb(int x, int y)
	{
		// Only a BUBBLE_BOMB_I does anything; any other type just yields once.
		if(tiles[x, y].GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I)
		{
            //check all tile's surrounding tiles; 8 directions
            for (int i = -1; i <=1 ; i ++)
            {
                for (int j = -1; j <= 1; j++ )
                {
                    //x axis border
                    if(x+i >= 0 && x + i < xSize)
                    {
                        //y axis border
                        if(y+j >= 0 && y + j < ySize)
                        {
                            //check the 8 directions
                            if(Mathf.Abs(i) == Mathf.Abs(j))
                            {
                                // |i| == |j| holds for the centre and the four diagonals, so only
                                // the 4 edge-adjacent tiles are hit.
                                continue;
                            }

                            // Each neighbour loses its ice if it has some, otherwise one stone
                            // layer; the element on it is not cleared here.
                            if (tiles[x + i, y + j].GetComponent<Tile>().hasIce)
                            {
                                //destroy ice layer
                                tiles[x + i, y + j].transform.Find("Ice").GetComponent<SpriteRenderer>().sprite = null;
                                CreateAnimEffect("ICE", tiles[x + i, y + j]);
                                tiles[x + i, y + j].GetComponent<Tile>().hasIce = false;
                            }
                            else
                            {
                                //destroy stone layer if there's no ice
                                tiles[x + i, y + j].GetComponent<Tile>().SetStoneLayer(tiles[x + i, y + j].GetComponent<Tile>().stoneLayer - 1);

                                CreateAnimEffect("STONE", tiles[x + i, y + j]);
                            }
                       } 
                    }
                }
            }
		} 

        yield return null;
    }

    // coroutine to destroy vertical line bomb 
    // effect tile's all vertical tiles
    public IEnumerator VerticalLineBomb(int x, int y)
	{
		// Walks down (i = -1) then up (i = 1) from the bomb, stopping at the board edge; the
		// bomb's own tile (j = 0) is never hit. With y = 2 and ySize = 9 it reaches rows 1, 0 and
		// then 3 to 8.
		if(tiles [x, y].GetComponent<Tile> ().type == TileType.V_LINE_BOMB)
		{
            //check up and down
            for (int i = -1; i <= 1; i += 2)
            {
                //all tiles in y direction
                for (int j = i; j >= -ySize && j <= ySize; j += i)
                {
                    //determines of the next tile is still within border bounds
                    if (y + j < ySize && y + j >= 0)
                    {
                        // Ice absorbs the hit, otherwise one stone layer comes off. Elements are
                        // not cleared here.
                        if (tiles[x, y + j].GetComponent<Tile>().hasIce)
                        {
                            //destroy ice layer
                            tiles[x, y + j].transform.Find("Ice").GetComponent<SpriteRenderer>().sprite = null;
                            CreateAnimEffect("ICE", tiles[x, y + j]);
                            tiles[x, y + j].GetComponent<Tile>().hasIce = false;
                        }
                        else
                        {
                            //destroy stone layer if there's no ice
                            tiles[x, y + j].GetComponent<Tile>().SetStoneLayer(tiles[x, y + j].GetComponent<Tile>().stoneLayer - 1);
                            CreateAnimEffect("STONE",tiles[x, y + j]);
                        }

                       
                    }
                    else
                        break;
                        
                }
            }  
		}

        yield return null;
    }

    // coroutine to destroy horizontal line bomb 
    // effect's all horizontal tiles
    public IEnumerator HorizontalLineBomb(int x, int y)
	{
		// The same walk as VerticalLineBomb along x: left, then right, to the edge, skipping the
		// bomb's own column.
		if(tiles [x, y].GetComponent<Tile> ().type == TileType.H_LINE_BOMB)
		{
            //check right and left
            for (int i = -1; i <= 1; i += 2)
            {
                for (int j = i; j >= -xSize && j <= xSize; j += i)
                {
                    //determines of the next tile is still within border bounds
                    if (x + j < xSize && x + j >= 0)
                    {
                        if (tiles[x + j, y].GetComponent<Tile>().hasIce)
                        {
                            //destroy ice layer
                            tiles[x + j, y].transform.Find("Ice").GetComponent<SpriteRenderer>().sprite = null;
                            CreateAnimEffect("ICE", tiles[x + j, y]);
                            tiles[x + j, y].GetComponent<Tile>().hasIce = false;
                        }
                        else
                        {
                            //destroy stone layer if there's no ice
                            tiles[x + j, y].GetComponent<Tile>().SetStoneLayer(tiles[x + j, y].GetComponent<Tile>().stoneLayer - 1);

                            CreateAnimEffect("STONE", tiles[x + j, y]);
                        }

                        
                    }
                    else
                        break;
                        
                }
            }
		}   

        yield return null;
    }

    private IEnumerator Butterfly(int x, int y)
    {
        //check if tile is butterfly
        if (tiles[x, y].GetComponent<Tile>().type == TileType.BUTTERFLY)
        {
            int targetX = x;
            int targetY = y;
            // The counter stays raised for the whole life of this coroutine. NormalMatches and
            // CheckMatches wait for it to return to zero, so stopping this coroutine midway would
            // hold the turn open.
            coroutineCounter++;

            // The target is chosen after the delay, from the board as it stands then.
            yield return new WaitForSeconds(0.5f);
            GameObject butterflyTarget = ButterflyTarget();

            // With no target nothing is hit, but the counter is still released and the game state
            // checked.
            if (butterflyTarget != null)
            {
                //set target tile to get cleared
                targetX = butterflyTarget.GetComponent<Tile>().coordX;
                targetY = butterflyTarget.GetComponent<Tile>().coordY;
                // The hit lands only after the flight animation has finished.
                yield return StartCoroutine(ButterflyAnimation.instance.ButterflyVSColor(tiles[x, y], butterflyTarget, butterflyTarget.transform.position));

                // Priority of the hit: bare ice, then one crystal layer, then ice over stone, then
                // one stone layer, and only then the element itself.
                if (butterflyTarget.GetComponent<Tile>().hasIce && butterflyTarget.GetComponent<Tile>().stoneLayer == 0)
                {
                    //destroy ice layer
                    butterflyTarget.transform.Find("Ice").GetComponent<SpriteRenderer>().sprite = null;
                    CreateAnimEffect("ICE", butterflyTarget);
                    butterflyTarget.transform.Find("Overlay").GetComponent<SpriteRenderer>().sprite = null;
                    butterflyTarget.GetComponent<Tile>().hasIce = false;
                    butterflyTarget.GetComponent<Tile>().isBlocker = false;
                }
                else if (butterflyTarget.GetComponent<Tile>().crystalLayer > 0)
                {
                    //destroy gem at given tile
                    butterflyTarget.GetComponent<Tile>().crystalLayer--;
                    CreateAnimEffect("CRYSTAL", butterflyTarget);
                    LevelManager.instance.CheckCrystalCounter();
                    // A small gem counts as soon as its tile is out of crystals. A big gem counts
                    // once, when the last of its tiles is emptied: a 4-tile gem counts on the 4th.
                    if (butterflyTarget.GetComponent<Tile>().crystalLayer <= 0)
                    {
                        if (smallGemTiles.Contains(butterflyTarget))
                        {
                            LevelManager.instance.CheckHiddenGemCounter();
                            smallGemTiles.Remove(butterflyTarget);
                        }
                        else
                        {
                            for (int j = 0; j < bigGemTiles.Count; j++)
                            {
                                if (bigGemTiles[j].Contains(butterflyTarget))
                                {
                                    bigGemTiles[j].Remove(butterflyTarget);
                                    if (bigGemTiles[j].Count == 0)
                                    {
                                        LevelManager.instance.CheckHiddenGemCounter();
                                    }
                                }
                            }
                        }
                    }
                }
                else if (butterflyTarget.GetComponent<Tile>().hasIce && butterflyTarget.GetComponent<Tile>().stoneLayer > 0)
                {
                    //destroy ice layer
                    butterflyTarget.transform.Find("Ice").GetComponent<SpriteRenderer>().sprite = null;
                    CreateAnimEffect("ICE", butterflyTarget);
                    butterflyTarget.transform.Find("Overlay").GetComponent<SpriteRenderer>().sprite = null;
                    butterflyTarget.GetComponent<Tile>().hasIce = false;
                }
                else if (butterflyTarget.GetComponent<Tile>().stoneLayer > 0)
                {
                    //destroy stone layer
                    butterflyTarget.GetComponent<Tile>().SetStoneLayer(butterflyTarget.GetComponent<Tile>().stoneLayer - 1);
                    CreateAnimEffect("STONE", butterflyTarget);
                }
                else
                {
                    if (butterflyTarget.GetComponent<Tile>().type == TileType.RABBIT)
                    {
                        //the hit moves the rabbit a step, as a cleared paw does (MoveRabbit below)
                        pawsCleared++;
                    }
                    if (butterflyTarget.GetComponent<Tile>().hasIce)
                    {
                        //destroy ice layer
                        butterflyTarget.transform.Find("Ice").GetComponent<SpriteRenderer>().sprite = null;
                        CreateAnimEffect("ICE", butterflyTarget);
                        butterflyTarget.transform.Find("Overlay").GetComponent<SpriteRenderer>().sprite = null;
                        butterflyTarget.GetComponent<Tile>().hasIce = false;
                    }

                    //get element info, for counter calculations when matching
                    TileType _element = butterflyTarget.GetComponent<Tile>().type;
                    // Type and colour are read before the tile is emptied below, because the
                    // counter update after the half-second wait needs them.
                    TileColor _color = butterflyTarget.GetComponent<Tile>().color;

                    //create animation to destroy butterflyTarget
                    GameObject dummyAnimation = Instantiate(dummyTile, butterflyTarget.transform.position, Quaternion.identity);
                    // The dummy carries the sprite for the clear animation, so the real tile can
                    // be emptied at once.
                    dummyAnimation.GetComponent<SpriteRenderer>().sprite = tiles[targetX, targetY].transform.Find("Element").GetComponent<SpriteRenderer>().sprite;
                    AnimationHandler.instance.MatchClearAnimation("CalculatedClear", dummyAnimation);
                    tiles[targetX, targetY].transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
                    tiles[targetX, targetY].GetComponent<Tile>().color = TileColor.NIL;
                    dummyAnimation.transform.parent = dummyParent;

                    yield return new WaitForSeconds(0.5f);

                    //update element counter value, counter is still set to zero, but check in verify so all elements possible get counted to be fail safe
                    LevelManager.instance.CheckElementCounter(_element, _color, 0);

                    //check if high star effect needs to be created
                    //if this is the laset tile that needs matching then high star effect for normal clear
                    //this is to ensure the special element clear hi star plays for 1 tile
                    if (tiles[targetX, targetY].GetComponent<Tile>().type == TileType.RABBIT && LevelManager.instance.curState == LevelState.LEVEL_COMPLETE_SEQUENCE)
                    {
                        // start rabbit carrot effect
                        GameObject carrotEffect = (GameObject)Instantiate(Resources.Load("Effects/StarHigh", typeof(GameObject)));
                        carrotEffect.transform.parent = transform.Find("Effects");
                        carrotEffect.GetComponent<MeshRenderer>().sortingOrder = 10;
                        carrotEffect.transform.position = tiles[targetX, targetY].transform.position;
                        carrotEffect.GetComponent<PDUnity>().reset();
                    }

                    if (tiles[targetX, targetY].GetComponent<Tile>().type == TileType.RABBIT)
                    {
                        MoveRabbit();
                    }

                    // Once the outcome is handled, the tile is reset instead of tiles dropping
                    // into it; in the complete sequence it is pulled in.
                    if (LevelManager.instance.levelOutcomeHandled)
                    {
                        tiles[targetX, targetY].GetComponent<Tile>().resetTile();
                        if (LevelManager.instance.curState == LevelState.LEVEL_COMPLETE_SEQUENCE)
                        {
                            StartCoroutine(AnimationHandler.instance.PullInTiles(tiles[targetX, targetY].GetComponent<Tile>().gameObject, null));
                        }
                    }
                    else
                    {
                        //apply gravity
                        StartCoroutine(ApplyGravity.instance.Gravity(xSize, ySize, 0.3f));
                    }
                }
            }

            // CheckGameState runs only while no outcome has been set.
            if (!LevelManager.instance.levelOutcomeHandled)
            {
                CheckGameState(this);
            }

            yield return new WaitForSeconds(0.1f);
            coroutineCounter--;
        }

        // Every call ends with this yield, butterfly or not.
        yield return new WaitForEndOfFrame();
    }

    // a public coroutine which will be linked with normal matches
    // opens up the combined routine in class
    public IEnumerator NormalMatches( GameObject clickedTile, GameObject swappedTile)
	{
        SFXManager.instance.PlaySFX(Clip.Swap);

        // Looked up under the board's parent, where Transform.Find also sees inactive children. At
        // the end of the turn it is found by GameObject.Find, which needs it active.
        GameObject blank = transform.parent.Find("Blank").gameObject;

        if (blank.activeSelf == false)
        {
            blank.SetActive(true);
        }

        // Stays set for the whole turn and is cleared near the end.
        gameObject.GetComponent<InputManager>().activateObstacle = true;

        SFXManager.instance.PlaySFX(Clip.TileMerge);

        // Both counters restart each turn; CheckMatchedTiles adds one to matchCount for every tile
        // it handles.
        noOfMatches = 0;

        matchCount = 0;

        #region Two special elements
        //  two special elements - 
        if ((clickedTile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I || 
            clickedTile.GetComponent<Tile>().type == TileType.H_LINE_BOMB || 
            clickedTile.GetComponent<Tile>().type == TileType.V_LINE_BOMB) && 
            (swappedTile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I || 
            swappedTile.GetComponent<Tile>().type == TileType.H_LINE_BOMB || 
            swappedTile.GetComponent<Tile>().type == TileType.V_LINE_BOMB))
		{
            // The combination coroutines are started without waiting; the turn waits only for the
            // gravity pass that follows.
            if (clickedTile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I)
            {
                if (swappedTile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I)
                {
                    //2 bubblebombs
                    StartCoroutine(SpecialMatches.BubbleBubble(xSize, ySize, tiles, clickedTile, swappedTile));
                }
                else if (swappedTile.GetComponent<Tile>().type == TileType.H_LINE_BOMB)
                {
                    //bubblebomb and line bomb form this
                    StartCoroutine(SpecialMatches.LineBubble(xSize, ySize, tiles, swappedTile, clickedTile));
                }
                else if (swappedTile.GetComponent<Tile>().type == TileType.V_LINE_BOMB)
                {
                    //bubblebomb and line bomb form this
                    StartCoroutine(SpecialMatches.LineBubble(xSize, ySize, tiles, clickedTile, swappedTile));
                }

                yield return StartCoroutine(ApplyGravity.instance.Gravity(xSize, ySize, 0.3f));
            }
            else
            {
                if (clickedTile.GetComponent<Tile>().type == TileType.H_LINE_BOMB)
                {

                    if (swappedTile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I)
                    {
                        //bubblebomb and line bomb form this
                        StartCoroutine(SpecialMatches.LineBubble(xSize, ySize, tiles, clickedTile, swappedTile));
                    }
                    else if (swappedTile.GetComponent<Tile>().type == TileType.H_LINE_BOMB)
                    {
                        //2 line bombs form this 
                        //horizontal line is form if two line bombs swap position
                        StartCoroutine(SpecialMatches.LineBubble(xSize, ySize, tiles, swappedTile, clickedTile));
                    }
                    else if (swappedTile.GetComponent<Tile>().type == TileType.V_LINE_BOMB)
                    {
                        //cross line is form if a line bomb swaps position with another perpendicular line bomb
                        StartCoroutine(SpecialMatches.LineLineCross(xSize, ySize, tiles, swappedTile, clickedTile));
                    }

                    yield return StartCoroutine(ApplyGravity.instance.Gravity(xSize, ySize, 0.3f));
                }
                else
                {
                    if (clickedTile.GetComponent<Tile>().type == TileType.V_LINE_BOMB)
                    {
                        if (swappedTile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I)
                        {
                            //bubblebomb and line bomb form this 
                            StartCoroutine(SpecialMatches.LineBubble(xSize, ySize, tiles, clickedTile, swappedTile));
                        }
                        else if (swappedTile.GetComponent<Tile>().type == TileType.H_LINE_BOMB)
                        {
                            //cross line is form if a line bomb swaps position with another perpendicular line bomb
                            StartCoroutine(SpecialMatches.LineLineCross(xSize, ySize, tiles, clickedTile, swappedTile));
                        }
                        else if (swappedTile.GetComponent<Tile>().type == TileType.V_LINE_BOMB)
                        {
                            //2 line bombs form this
                            //vertical line is form if two line bombs swap position
                            StartCoroutine(SpecialMatches.LineBubble(xSize, ySize, tiles, swappedTile, clickedTile));
                        }

                        yield return StartCoroutine(ApplyGravity.instance.Gravity(xSize, ySize, 0.3f));
                    }
                }  
            }
		}
        #endregion

        // two special elements - Butterfly
        else if (!LevelManager.instance.levelOutcomeHandled && (clickedTile.GetComponent<Tile>().type == TileType.BUTTERFLY ||
            swappedTile.GetComponent<Tile>().type == TileType.BUTTERFLY))
        {
            SFXManager.instance.PlaySFX(Clip.SpecialButterflyClear);

            //current coroutine needs to return before tile type gets set to NIL by butterfly cleaar
            //so clickedTile and swappedTile can be set as TileType.BUTTERFLY and then clearedn in case of two butterflies
            if(clickedTile.GetComponent<Tile>().type == TileType.BUTTERFLY && swappedTile.GetComponent<Tile>().type == TileType.BUTTERFLY)
            {
                // Two butterflies only fly when butterflies are a pickup goal of the level.
                // Otherwise both simply turn into basic elements and score nothing.
                if (LevelManager.instance.pickUpList.Contains(TileType.BUTTERFLY))
                {
                    LevelManager.instance.CheckPickUpCounter(swappedTile, false, TileType.BUTTERFLY);
                    LevelManager.instance.CheckPickUpCounter(clickedTile, false, TileType.BUTTERFLY);
                    //clear two butterflies
                    StartCoroutine(Butterfly(swappedTile.GetComponent<Tile>().coordX, swappedTile.GetComponent<Tile>().coordY));
                    StartCoroutine(Butterfly(clickedTile.GetComponent<Tile>().coordX, clickedTile.GetComponent<Tile>().coordY));
                    noOfMatches = 2;
                }
                else
                {
                    noOfMatches = 0;
                }

                //two butterflies assigned as tiletype.basic to prevent butterflies to destroy each other on calculated clear
                //when two butterflies spawn close to each other
                swappedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
                // StartCoroutine runs each Butterfly up to its first yield, past its type check,
                // before these assignments, so the change of type doesn't stop the flights already
                // started.
                clickedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
            }
            else
            {
                GameObject _butterfly = null;
                GameObject _colorTile = null;

                if (clickedTile.GetComponent<Tile>().type == TileType.BUTTERFLY)
                {
                    _butterfly = clickedTile;
                    _colorTile = swappedTile;
                }
                else
                {
                    _butterfly = swappedTile;
                    _colorTile = clickedTile;
                }

                _butterfly.transform.Find("Animated").GetComponent<Animated>().enabled = false;

                Vector3 target = _colorTile.transform.position;

                // In the fail sequence a shorter visual runs instead, paced by fixed waits of 0.5
                // s and 1.5 s.
                if (LevelManager.instance.curState == LevelState.LEVEL_FAIL_SEQUENCE)
                {
                    StartCoroutine(AnimationHandler.instance.MoveVisual(_butterfly, target));
                    yield return new WaitForSeconds(0.5f);

                    StartCoroutine(CalculatedClear.instance.ButterflyClear(_butterfly.GetComponent<Tile>().coordX, _butterfly.GetComponent<Tile>().coordY));
                    StartCoroutine(AnimationHandler.instance.ButterflyDisappearanceVisualzAnimation(_colorTile.GetComponent<Tile>().coordX, _colorTile.GetComponent<Tile>().coordY));
                    yield return new WaitForSeconds(1.5f);
                }
                else
                {
                    //register butterfly effect coroutines so settings layer can access the coroutines
                    //when player taps on the lay, goes to settings scene
                    IEnumerator butterflyColorTarget = ButterflyAnimation.instance.ButterflyVSColor(_butterfly, null, target);
                    LevelManager.instance.coroutineList.Add(butterflyColorTarget);
                    yield return StartCoroutine(butterflyColorTarget);
                }

                //vs color
                yield return GameObject.Find("LevelManager").GetComponent<LevelManager>().StartCoroutine(CandyColor(_colorTile));

                //update pickup counter only if pickups are counted
                if (LevelManager.instance.pickUpList.Contains(TileType.BUTTERFLY))
                {
                    //update counter
                    LevelManager.instance.CheckPickUpCounter(_butterfly, false, TileType.BUTTERFLY);
                }

                // noOfMatches fixes the multiplier the score uses below: 1 here, 2 for two
                // butterflies.
                noOfMatches = 1;
            }
        }

        // two special elements - Candy cane
        else if (clickedTile.GetComponent<Tile>().type == TileType.CANDY
            || swappedTile.GetComponent<Tile>().type == TileType.CANDY)
        {
            SFXManager.instance.PlaySFX(Clip.SpecialCandyClear);

            // Unlike the butterfly and whirlpool branches, the candy branch also runs after the
            // outcome is handled.
            if (clickedTile.GetComponent<Tile>().type == TileType.CANDY)
            {
                // Two candies clear the whole board, from row 0 up.
                if (swappedTile.GetComponent<Tile>().type == TileType.CANDY)
                {
                    //2 candy canes
                    StartCoroutine(CandyCane(xSize, ySize, tiles, clickedTile, swappedTile, 0));
                }

                else if (swappedTile.GetComponent<Tile>().type == TileType.FLOWER ||
                    swappedTile.GetComponent<Tile>().type == TileType.HONEYPOT ||
                    swappedTile.GetComponent<Tile>().type == TileType.WOOD)
                {
                    StartCoroutine(CandyToIngredient(clickedTile, swappedTile));
                }

                else if (swappedTile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I)
                {
                    //candy cane and bubble bomb 
                    StartCoroutine(CandyToDestroyer(clickedTile, swappedTile, "Bubble"));
                }

                else if (swappedTile.GetComponent<Tile>().type == TileType.H_LINE_BOMB ||
                     swappedTile.GetComponent<Tile>().type == TileType.V_LINE_BOMB)
                {
                    //candy cane and line bomb 
                    //if one tile is a horizontal bomb, converts the other tile into a horizontal bomb
                    StartCoroutine(CandyToDestroyer(clickedTile, swappedTile, "Line"));
                }
                else if (swappedTile.GetComponent<Tile>().type == TileType.WHIRLPOOL)
                {
                    //candy cane and whirlpool
                    StartCoroutine(CandyToDestroyer(clickedTile, swappedTile, "WhirlPool"));
                }
                else
                {
                    // With a plain partner, every tile of the partner's colour clears.
                    StartCoroutine(CandyColor(swappedTile));
                }
            }
            else
            {
                if (clickedTile.GetComponent<Tile>().type == TileType.FLOWER ||
                    clickedTile.GetComponent<Tile>().type == TileType.HONEYPOT ||
                    clickedTile.GetComponent<Tile>().type == TileType.WOOD)
                {
                    StartCoroutine(CandyToIngredient(swappedTile, clickedTile));
                }

                else if (clickedTile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I)
                {
                    //candy cane and bubble bomb 
                    StartCoroutine(CandyToDestroyer(swappedTile, clickedTile, "Bubble"));
                }

                else if (clickedTile.GetComponent<Tile>().type == TileType.H_LINE_BOMB ||
                    clickedTile.GetComponent<Tile>().type == TileType.V_LINE_BOMB)
                {
                    //candy cane and line bomb 
                    StartCoroutine(CandyToDestroyer(swappedTile, clickedTile, "Line"));
                }
            }
        }

        //two special elements - Whirlpool
        else if (!LevelManager.instance.levelOutcomeHandled && (clickedTile.GetComponent<Tile>().type == TileType.WHIRLPOOL ||
            swappedTile.GetComponent<Tile>().type == TileType.WHIRLPOOL))
        {
            SFXManager.instance.PlaySFX(Clip.SpecialWhirlpoolClear);

            GameObject _whirlPool = null;
            GameObject _nonWhirlPool = null;

            if (clickedTile.GetComponent<Tile>().type == TileType.WHIRLPOOL)
            {
                _whirlPool = clickedTile;
                _nonWhirlPool = swappedTile;
            }
            else
            {
                _whirlPool = swappedTile;
                _nonWhirlPool = clickedTile;
            }

            // The partner is flagged while the effect runs; only the plain-colour case below
            // clears the flag again.
            _nonWhirlPool.GetComponent<Tile>().isCounted = true;
            _whirlPool.GetComponent<Tile>().rotate = true;
            
            if(_nonWhirlPool.GetComponent<Tile>().type == TileType.WHIRLPOOL)
            {
                //2 whirlpools
                StartCoroutine(Whirlpools(xSize, ySize, tiles,  _whirlPool, _nonWhirlPool));
            }
            else if (_nonWhirlPool.GetComponent<Tile>().type == TileType.CANDY)
            {
                //candy cane and whirlpool
                StartCoroutine(CandyToDestroyer(_nonWhirlPool, _whirlPool, "WhirlPool"));
            }
            else if (_nonWhirlPool.GetComponent<Tile>().type == TileType.BUTTERFLY)
            {
                //butterfly and whirlpool
                _whirlPool.GetComponent<Tile>().StartCoroutine(WhirlpoolButterflyCombo(_whirlPool, _nonWhirlPool));
                // The combo runs on the whirlpool tile's own component. The turn gives it a fixed
                // 2 seconds instead of waiting for it.
                yield return new WaitForSeconds(2f);
            }
            else
            {
                Vector3 target = _nonWhirlPool.transform.position;
                IEnumerator whirlpoolTarget = ButterflyAnimation.instance.ButterflyVSColor(_whirlPool, null, target);
                LevelManager.instance.coroutineList.Add(whirlpoolTarget);
                yield return StartCoroutine(whirlpoolTarget);

                _nonWhirlPool.GetComponent<Tile>().isCounted = false;
            }

            //update pickup counter only if pickups are counted
            if (LevelManager.instance.pickUpList.Contains(TileType.WHIRLPOOL))
            {
                //update counter
                LevelManager.instance.CheckPickUpCounter(_whirlPool, false, TileType.WHIRLPOOL);
            }
        }

        else
        {
            SFXManager.instance.PlaySFX(Clip.SpecialRestClear);

            //check for 3,4 and 5 matches to set the normal clear on the swapped tile
            StartCoroutine(CheckNormalMatches(clickedTile, swappedTile));

            // The half second outlasts CheckNormalMatches' 0.3 s delay. By then every clear it
            // starts has begun and raised coroutineCounter, before the wait below checks it.
            yield return new WaitForSeconds(0.5f);
            yield return new WaitUntil(() => coroutineCounter == 0);

            //update rabbit
            if (LevelManager.instance.specialLevel == LevelType.TWO)
            {
                // Moves the rabbit one step per paw cleared this turn.
                MoveRabbit();
            }

            //apply gravity
            StartCoroutine(ApplyGravity.instance.Gravity(xSize,ySize, 0.3f));
        }

        //min and max box colliders get activated after merge completes
        if (gameObject.GetComponent<InputManager>().minX == 0)
        {
            gameObject.GetComponent<InputManager>().maxX = 9;
        }
        else
        {
            gameObject.GetComponent<InputManager>().minX = 0;
        }
        
        yield return new WaitForSeconds(0.2f);
        // Waits for every butterfly and cascade started during the turn.
        yield return new WaitUntil(() => coroutineCounter == 0);
        // Ingredients that reached the bottom row after gravity are collected before the refill,
        // each adding to matchCount.
        CollectIngredients();

        //fill empty space with new tiles
        yield return StartCoroutine(FillNew.instance.Fill(xSize, ySize, 0.3f));


        yield return new WaitForSeconds(0.2f);

        //score calculation
        if (matchCount >= 3)
        {
            // comboScore goes 2, 3, 5, 9, 17 over consecutive scoring turns (c * 2 - 1).
            // ScoreCalculator reads cascading as the previous turn left it, so base 155 applies
            // from the third such turn: 3 tiles give 600, 900, then 155 * 3 * 5 = 2325. The
            // cascade check started after scoring is not awaited.
            if (comboScore == 0)
            {
                comboScore += 2;
            }
            else
            {
                comboScore = comboScore * 2 - 1;
            }

            // Butterfly turns keep the 1 or 2 set above; otherwise every handled tile counts.
            if (noOfMatches == 0)
            {
                noOfMatches = matchCount;
            }

            score = ScoreCalculator();

            if (!LevelManager.instance.levelOutcomeHandled)
            {
                LevelManager.instance.AddScore(score);
                AnimationHandler.instance.ScoreIndicatorAnimation("blue", score);
            }

            //start another checkmatch if matches 
            StartCoroutine(CheckMatches(null));
        }
        else
        {
            // Fewer than 3 handled tiles break the combo chain.
            comboScore = 0;
            matchCount = 0;
        }

        //set and reset score
        if (comboScore == 0 || comboScore == 2)
        {
            // comboScore 2 marks the first scoring turn in a row, which doesn't count as a
            // cascade.
            cascading = false;
        }
        else
        {
            cascading = true;
        }

        Hint.HintActive = true;

        //play cascading SFX if cascade
        if(cascading && LevelManager.instance.curState == LevelState.REGULAR_PLAY)
        {
            SFXManager.instance.PlaySFX(Clip.CascadeClear);
        }

        //re-stores tiles as per stacking order
        for (int x = 0; x < xSize; x++)
        {
            for (int y = 0; y < ySize; y++)
            {
                if (tiles[x, y].GetComponent<Tile>() != null)
                {
                    // Tiles without a parent are left where they are.
                    if (tiles[x, y].transform.parent != null)
                    {
                        tiles[x, y].transform.parent = tiles[x, y].GetComponent<Tile>().parent.transform;
                    }
                }
            }
        }
        
        gameObject.GetComponent<InputManager>().activateObstacle = false;

        GameObject.Find("Blank").SetActive(false);

        GameObject.Find("ButterflyVisualz").transform.position = new Vector3(0, 20, 0);

        if (!LevelManager.instance.levelOutcomeHandled)
        {
            CheckGameState(this);
        }
    }

    /// <summary>
    /// Determines what happens to the clicked game object as a result of the matched tiles assigned
    /// </summary>
    /// <param name="matchedTile">matched tile</param>
    /// <param name="aMatchType">Determines which clear animation is played</param>
    /// <param name="createdTile">Tile the matched tiles get pulled into</param>
    public void CheckMatchedTiles(GameObject matchedTile, AnimationMatchType aMatchType, GameObject createdTile = null)
    {
        // matchCount rises on every call, including the second call MergeTiles makes for a special
        // tile of the match.
        SFXManager.instance.PlaySFX(Clip.Clear);      

        //score increment
        matchCount++;

        //hasWater updates the water meter's current water value
        if (LevelManager.instance.hasElementObjective)
        {
            // Only light blue tiles fill the water meter, one step per tile, and only on element
            // objective levels.
            if (matchedTile.GetComponent<Tile>().color == TileColor.LIGHTBLUE)
            {
                currentWaterCount++;
                HandleWaterMeter(currentWaterCount);
            }
        }

        // A tile just created by MergeTiles (createdTile) never fires. It falls to the last
        // branch, where it is counted, keeps its sprite and gets no clear animation. A special
        // tile that fires is not emptied here; the effect it starts handles it.
        if (!matchedTile.GetComponent<Tile>().createdTile && matchedTile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I)
        {
            //destroys all the elements in the 8 directions around it
            StartCoroutine(BubbleBombBlast(matchedTile.GetComponent<Tile>().coordX, matchedTile.GetComponent<Tile>().coordY));
        }
        else if (!matchedTile.GetComponent<Tile>().createdTile && matchedTile.GetComponent<Tile>().type == TileType.V_LINE_BOMB)
        {
            //destroys all the elements in its vertical direction
            StartCoroutine(LineRemoverCol(matchedTile.GetComponent<Tile>().coordX, matchedTile.GetComponent<Tile>().coordY));
        }
        else if (!matchedTile.GetComponent<Tile>().createdTile && matchedTile.GetComponent<Tile>().type == TileType.H_LINE_BOMB)
        {
            //destroys all the elements in its horizontal direction
            StartCoroutine(LineRemoverRow(matchedTile.GetComponent<Tile>().coordX, matchedTile.GetComponent<Tile>().coordY));
        }
        else if (!matchedTile.GetComponent<Tile>().createdTile && matchedTile.GetComponent<Tile>().type == TileType.BUTTERFLY)
        {
            //goes through all tiles, in normal matches, but avoids special tiles
            //counter decremented first, effects are selected with additional ifs
            StartCoroutine(Butterfly(matchedTile.GetComponent<Tile>().coordX, matchedTile.GetComponent<Tile>().coordY));                           
        }
        else if (!matchedTile.GetComponent<Tile>().createdTile && matchedTile.GetComponent<Tile>().type == TileType.WHIRLPOOL)
        {
            //if traversed to normal match, counter always gets decremented
            StartCoroutine(WhirlpoolHit(matchedTile));         
        }
        else if (!matchedTile.GetComponent<Tile>().createdTile && matchedTile.GetComponent <Tile>().type == TileType.CANDY)
        {
            StartCoroutine(CandyHit(matchedTile));
        }
        else if (!matchedTile.GetComponent<Tile>().createdTile && matchedTile.GetComponent<Tile>().type == TileType.STONE)
        {
            DestroyStone(matchedTile);
        }
        else
        {
            //updates paw counter
            if (matchedTile.GetComponent<Tile>().type == TileType.PAW)
            {
                pawsCleared++;
            }

            // An element carrying an avu counter credits that many to its counter, then resets it
            // so it is credited only once: a counter of 3 adds 3. Otherwise it adds 1.
            int avuCounter = 1;

            if (matchedTile.GetComponent<Tile>().GetAvuCounter() > 0)
            {
                avuCounter = matchedTile.GetComponent<Tile>().GetAvuCounter();
                matchedTile.GetComponent<Tile>().SetAvuCounter(0);
            }
            //updates the element counter so level can be compeleted when target reached
            else
            {
                avuCounter = 1;
            }

            LevelManager.instance.CheckElementCounter(matchedTile.GetComponent<Tile>().type, matchedTile.GetComponent<Tile>().color, avuCounter);

            // Edge-adjacent stones take a hit first, then this tile's own ice or crystal layer.
            CheckAdjacentStones(matchedTile);

            CheckLayers(matchedTile);

            //will only get run in normal matches
            if (!matchedTile.GetComponent<Tile>().createdTile && !matchedTile.GetComponent<Tile>().hasIce)
            {

                GameObject dummyAnimation = Instantiate(dummyTile, matchedTile.transform.position, Quaternion.identity);
                dummyAnimation.GetComponent<SpriteRenderer>().sprite = matchedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite;

                // Types other than these three play no animation, but the tile is still emptied
                // below.
                switch (aMatchType)
                {
                    case AnimationMatchType.MATCH_THREE_CLEAR:
                        AnimationHandler.instance.MatchClearAnimation("BasicClear", dummyAnimation);
                        break;
                    case AnimationMatchType.MATCH_SCALE_UP:
                        AnimationHandler.instance.MatchClearAnimation("BasicClear", dummyAnimation);
                        break;
                    case AnimationMatchType.MATCH_PULL_IN:
                        StartCoroutine(AnimationHandler.instance.PullInTiles(dummyAnimation, createdTile));
                        break;
                }

                // The tile is emptied at once; the dummy carries the visual.
                matchedTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
                matchedTile.GetComponent<Tile>().color = TileColor.NIL;
                
                dummyAnimation.transform.parent = dummyParent;
            }
        }
    }	

    //checks for normal matches
    public IEnumerator CheckNormalMatches(GameObject clickedTile, GameObject swappedTile)
    {
        bool _hasMatched = false;
        // During a cascade the first attempt is skipped and the fallback below runs at once,
        // without the 0.3 s wait.
        if (cascading)
        {

        }
        else
        {
            // The clicked tile is tried first and becomes the preferred merge tile; the swapped
            // tile is tried only when the clicked one has no match.
            List<GameObject> match = IsRowOrColumnsMatch(clickedTile);       

            if (match != null)
            {
                _hasMatched = true;
                // Runs on the matched tile's own component. MergeTiles does all its work before
                // its first yield, so the merge is done when StartCoroutine returns.
                match[0].GetComponent<Tile>().StartCoroutine(MergeTiles(clickedTile, swappedTile, match));
            }
            else
            {
                match = IsRowOrColumnsMatch(swappedTile);

                if (match != null)
                {
                    _hasMatched = true;
                    match[0].GetComponent<Tile>().StartCoroutine(MergeTiles(swappedTile, clickedTile, match));
                }
            }

            yield return new WaitForSeconds(0.3f);
        }

        // The fallback tries the swapped tile first. MergeTiles uses its first argument only if
        // that tile is in the match and basic, otherwise its second.
        if (!_hasMatched)
        {
            //proceed only if match, not all combinations
            if (IsRowOrColumnsMatch(swappedTile) != null)
            {
                List<GameObject> _match = IsRowOrColumnsMatch(swappedTile);
                _match[0].GetComponent<Tile>().StartCoroutine(MergeTiles(clickedTile, swappedTile, _match));
            }
            else if (IsRowOrColumnsMatch(clickedTile) != null)
            {
                List<GameObject> _match = IsRowOrColumnsMatch(clickedTile);
                _match[0].GetComponent<Tile>().StartCoroutine(MergeTiles(swappedTile, clickedTile, _match));
            }
        }
    }

    //specialized check for if tiles should be removed or not as per layers
    private void CheckLayers(GameObject lTile)
    {
        // Ice absorbs the whole hit; crystals below it stay until a later hit.
        if (lTile.GetComponent<Tile>().hasIce)
        {
            //destroy ice layer
            lTile.transform.Find("Ice").GetComponent<SpriteRenderer>().sprite = null;
            CreateAnimEffect("ICE", lTile);
            lTile.GetComponent<Tile>().hasIce = false;
            lTile.GetComponent<Tile>().isBlocker = false;

            LevelManager.instance.CheckIceCounter();
        }
        else if (lTile.GetComponent<Tile>().crystalLayer > 0)
        {
            //destroy gem layer
            lTile.GetComponent<Tile>().crystalLayer--;
            CreateAnimEffect("CRYSTAL", lTile);
            // The lowered value is written back through SetCrystalLayer.
            lTile.GetComponent<Tile>().SetCrystalLayer(lTile.GetComponent<Tile>().crystalLayer);

            // Same gem rule as in Butterfly: a small gem counts when its tile is out of crystals,
            // a big one when its last tile is.
            if (lTile.GetComponent<Tile>().crystalLayer <= 0)
            {
                if (smallGemTiles.Contains(lTile))
                {
                    LevelManager.instance.CheckHiddenGemCounter();
                    smallGemTiles.Remove(lTile);
                }
                else
                {
                    for (int i = 0; i < bigGemTiles.Count; i++)
                    {
                        if (bigGemTiles[i].Contains(lTile))
                        {
                            bigGemTiles[i].Remove(lTile);
                            if (bigGemTiles[i].Count == 0)
                            {
                                LevelManager.instance.CheckHiddenGemCounter();
                            }
                        }
                    }
                }
            }

            // The crystal counter moves on every layer removed, not only when a gem is freed.
            LevelManager.instance.CheckCrystalCounter();
        }
    }

    private void DestroyStone(GameObject tile)
    {
        // Ice absorbs the hit; otherwise one stone layer comes off.
        if (tile.GetComponent<Tile>().hasIce)
        {
            //destroy ice layer
            tile.transform.Find("Ice").GetComponent<SpriteRenderer>().sprite = null;
            CreateAnimEffect("ICE", tile);
            tile.GetComponent<Tile>().hasIce = false;
        }
        else
        {
            tile.GetComponent<Tile>().SetStoneLayer(tile.GetComponent<Tile>().stoneLayer - 1);
            CreateAnimEffect("STONE", tile);
        }
    }

    // same as CheckLayers but only check for stone layer
    private void CheckAdjacentStones(GameObject lTile)
    {
        //check 8 directions 
        for (int i = -1; i <=1; i++)
        {
            for (int j = -1; j <= 1; j++)
            {
                //x axis border
                if (lTile.GetComponent<Tile>().coordX + i >= 0 && lTile.GetComponent<Tile>().coordX + i < xSize)
                {
                    //y axis border
                    if (lTile.GetComponent<Tile>().coordY + j >= 0 && lTile.GetComponent<Tile>().coordY + j < ySize)
                    {
                        //check if diagonal
                        if (Mathf.Abs(i) == Mathf.Abs(j))
                        {
                            // Skips the tile itself and the diagonals, so only the 4 edge-adjacent
                            // tiles are checked, and only STONE tiles take a hit.
                            continue;
                        }

                        if(tiles[lTile.GetComponent<Tile>().coordX + i, lTile.GetComponent<Tile>().coordY + j].GetComponent<Tile>().type == TileType.STONE)
                        {
                            if(tiles[lTile.GetComponent<Tile>().coordX + i, lTile.GetComponent<Tile>().coordY + j].GetComponent<Tile>().hasIce)
                            {
                                //destroy ice layer
                                tiles[lTile.GetComponent<Tile>().coordX + i, lTile.GetComponent<Tile>().coordY + j].transform.Find("Ice").GetComponent<SpriteRenderer>().sprite = null;
                                CreateAnimEffect("ICE", tiles[lTile.GetComponent<Tile>().coordX + i, lTile.GetComponent<Tile>().coordY + j]);
                                tiles[lTile.GetComponent<Tile>().coordX + i, lTile.GetComponent<Tile>().coordY + j].GetComponent<Tile>().hasIce = false;
                            }
                            else
                            {
                                //destroy stone layer if no icec
                                tiles[lTile.GetComponent<Tile>().coordX + i, lTile.GetComponent<Tile>().coordY + j].GetComponent<Tile>().SetStoneLayer(tiles[lTile.GetComponent<Tile>().coordX + i, lTile.GetComponent<Tile>().coordY + j].GetComponent<Tile>().stoneLayer - 1);

                                CreateAnimEffect("STONE", tiles[lTile.GetComponent<Tile>().coordX + i, lTile.GetComponent<Tile>().coordY + j]);
                            }
                            
                        }
                    }
                }
            }
        }      
    }

    private int ScoreCalculator()
    {
        if (cascading)
        {
            baseScore = 155;
        }
        else
        {
            baseScore = 100;
        }
        // score = base * noOfMatches * comboScore: a first scoring turn with 3 tiles gives 100 * 3
        // * 2 = 600. The baseScore and score fields are overwritten too.
        score = baseScore * noOfMatches * comboScore;
        return score;
    }

    //traverses entire tile collection to find for butterflies target
    private GameObject ButterflyTarget()
    {
        GameObject target = null;

        List<GameObject> tilesWithIce = new List<GameObject>();
        List<GameObject> tilesWithGems = new List<GameObject>();
        List<GameObject> tilesWithObjectives = new List<GameObject>();
        List<GameObject> tilesWithIngredients = new List<GameObject>();
        List<GameObject> tilesWithOthers = new List<GameObject>();

        List<TileColor> tileColors = new List<TileColor>();
        List<TileType> tileElements = new List<TileType>();

        //populates tile lists to update target as per preference
        for (int x = 0; x < xSize; x++)
        {
            for (int y = 0; y < ySize; y++)
            {
                // Empty tiles, NIL and EMPTY_BLOCKER are never targets.
                if (tiles[x, y].transform.Find("Element").GetComponent<SpriteRenderer>().sprite != null)
                {
                    if (tiles[x, y].GetComponent<Tile>().type != TileType.NIL && 
                        tiles[x, y].GetComponent<Tile>().type != TileType.EMPTY_BLOCKER)
                    {
                        if(tiles[x, y].GetComponent<Tile>().hasIce)
                        {
                            tilesWithIce.Add(tiles[x, y]);
                        }
                        else if (tiles[x, y].GetComponent<Tile>().crystalLayer > 0 || tiles[x,y].GetComponent<Tile>().type == TileType.STONE)
                        {
                            tilesWithGems.Add(tiles[x, y]);
                        }
                        else if (LevelManager.instance.hasElementObjective || LevelManager.instance.hasIngredientsObjective)
                        {
                            // On element or ingredient objective levels, tiles that serve no
                            // objective go into no list, so the butterfly may find no target at
                            // all.
                            for (int i = 0; i < LevelManager.instance.objectiveList.Count; i++)
                            {
                                if (LevelManager.instance.objectiveList[i].objType == ObjectiveType.COLLECT_ELEMENTS)
                                {
                                    tileColors.Add(LevelManager.instance.objectiveList[i].collectionColor);
                                }
                                if (LevelManager.instance.objectiveList[i].objType == ObjectiveType.COLLECT_INGREDIENTS)
                                {
                                    tileElements.Add(LevelManager.instance.objectiveList[i].collectionType);
                                }
                            }

                            if (tileColors.Contains(tiles[x, y].GetComponent<Tile>().color))
                            {
                                tilesWithObjectives.Add(tiles[x, y]);
                            }

                            //the butterfly hits the tile under the ingredient: one on the bottom row has none
                            if(tileElements.Contains(tiles[x,y].GetComponent<Tile>().type) && y > 0)
                            {
                                tilesWithIngredients.Add(tiles[x, y]);
                            }
                        }
                        else
                        {
                            if (tiles[x, y].GetComponent<Tile>().type != TileType.WHIRLPOOL &&
                                tiles[x, y].GetComponent<Tile>().type != TileType.CANDY)
                            {
                                tilesWithOthers.Add(tiles[x, y]);
                            }
                        }
                    }
                }
            }
        }

        //determines target
        if(tilesWithIce.Count > 0)
        {
            // Order of preference: ice, crystals or stone, ingredients, objective colours, then
            // anything else. The pick is uniform within the first non-empty group, and null when
            // every group is empty.
            target = tilesWithIce[UnityEngine.Random.Range(0,tilesWithIce.Count)];
        }
        else if (tilesWithGems.Count > 0)
        {
            target = tilesWithGems[UnityEngine.Random.Range(0, tilesWithGems.Count)];
        }

        // if both ingredients and element objective are found then prioritize ingredients
        else if (tilesWithIngredients.Count > 0)
        {
            GameObject ingredientTile = tilesWithIngredients[UnityEngine.Random.Range(0, tilesWithIngredients.Count)];
            // The target is the tile under the ingredient; the y > 0 test above keeps that index
            // on the board.
            target = tiles[ingredientTile.GetComponent<Tile>().coordX,
                ingredientTile.GetComponent<Tile>().coordY - 1];
        }
        else if (tilesWithObjectives.Count > 0)
        {
            target = tilesWithObjectives[UnityEngine.Random.Range(0, tilesWithObjectives.Count)];
        }
        else if(tilesWithOthers.Count > 0)
        {
            target = tilesWithOthers[UnityEngine.Random.Range(0, tilesWithOthers.Count)];
        }

        return target;
    }

    //fills the empty spaces with new tiles
    private IEnumerator StartFill()
    {
        yield return new WaitForSeconds(0.3f);

        //fill new tiles
        yield return StartCoroutine(FillNew.instance.Fill(xSize, ySize, 0.3f));

        yield return new WaitForSeconds(0.1f);

        if (LevelManager.instance.curState == LevelState.REGULAR_PLAY)
        {
            AnimationHandler.instance.GenerateLevelCompleteTilesArray();
            AnimationHandler.instance.MoveToLeftOrRight();
        }
    }

    //collects the ingredients that reached the bottom row
    private void CollectIngredients()
    {
        for (int x = 0; x < xSize; x++)
        {
            // Only the bottom row collects.
            if (tiles[x, 0].GetComponent<Tile>().type == TileType.FLOWER ||
                tiles[x, 0].GetComponent<Tile>().type == TileType.HONEYPOT ||
                tiles[x, 0].GetComponent<Tile>().type == TileType.WOOD)
            {
                //update ingredient counter
                LevelManager.instance.CheckIngredientCounter(tiles[x,0].GetComponent<Tile>().type, tiles[x,0].GetComponent<Tile>().color);
                // The tile is left an empty basic element so the next fill replaces it.
                tiles[x,0].GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
                tiles[x,0].GetComponent<Tile>().color = TileColor.NIL;
                tiles[x,0].transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
                // Each ingredient counts as a handled tile, so three collected at once make a
                // scoring turn by themselves.
                matchCount++;
            }
        }
    }

    //adds the rabbit path tiles to a list, adding it from rabbit position to carrot position
    private void AddRabbitTiles(GameObject pathStart)
    {
        // Appends to rabbitList without clearing it first.
        endReached = false;

        GameObject nextTile = pathStart;

        int lastTileX = -1;
        int lastTileY = -1;

        //set end point of rabbit
        //prefab inspector is set that way also for the offsetted oobjects
        //the code here just is a precaution
        do
        {
            //first tile added will always be rabbit and last one will always be carrot
            rabbitList.Add(nextTile.GetComponent<Tile>());

            // Steps go up, down, right, left in that order of preference, never straight back to
            // the previous tile. The path must be a single chain ending on an isRabbitPathEnd
            // tile; a closed loop without one never ends.
            if (nextTile.GetComponent<Tile>().isRabbitPathEnd)
            {
                endReached = true;
            }
            else
            {
                //go up
                if (nextTile.GetComponent<Tile>().coordY + 1 != lastTileY && nextTile.GetComponent<Tile>().coordY + 1 < ySize
                    && tiles[nextTile.GetComponent<Tile>().coordX, nextTile.GetComponent<Tile>().coordY + 1].GetComponent<Tile>().isRabbitPath)
                {
                    lastTileX = nextTile.GetComponent<Tile>().coordX;
                    lastTileY = nextTile.GetComponent<Tile>().coordY;
                    nextTile = tiles[nextTile.GetComponent<Tile>().coordX, nextTile.GetComponent<Tile>().coordY + 1];
                }
                //go down
                else if (nextTile.GetComponent<Tile>().coordY - 1 != lastTileY && nextTile.GetComponent<Tile>().coordY - 1 >= 0
                    && tiles[nextTile.GetComponent<Tile>().coordX, nextTile.GetComponent<Tile>().coordY - 1].GetComponent<Tile>().isRabbitPath)
                {
                    lastTileX = nextTile.GetComponent<Tile>().coordX;
                    lastTileY = nextTile.GetComponent<Tile>().coordY;
                    nextTile = tiles[nextTile.GetComponent<Tile>().coordX, nextTile.GetComponent<Tile>().coordY - 1];
                }
                //go right
                else if (nextTile.GetComponent<Tile>().coordX + 1 != lastTileX && nextTile.GetComponent<Tile>().coordX + 1 < xSize
                    && tiles[nextTile.GetComponent<Tile>().coordX + 1, nextTile.GetComponent<Tile>().coordY].GetComponent<Tile>().isRabbitPath)
                {
                    lastTileX = nextTile.GetComponent<Tile>().coordX;
                    lastTileY = nextTile.GetComponent<Tile>().coordY;
                    nextTile = tiles[nextTile.GetComponent<Tile>().coordX + 1, nextTile.GetComponent<Tile>().coordY];
                }
                //go left
                else if (nextTile.GetComponent<Tile>().coordX - 1 != lastTileX && nextTile.GetComponent<Tile>().coordX - 1 >= 0
                    && tiles[nextTile.GetComponent<Tile>().coordX - 1, nextTile.GetComponent<Tile>().coordY].GetComponent<Tile>().isRabbitPath)
                {
                    lastTileX = nextTile.GetComponent<Tile>().coordX;
                    lastTileY = nextTile.GetComponent<Tile>().coordY;
                    nextTile = tiles[nextTile.GetComponent<Tile>().coordX - 1, nextTile.GetComponent<Tile>().coordY];
                }
                else
                {
                    // A broken path ends the list at the last reachable tile, which SetRabbitPath
                    // then turns into the carrot.
                    Debug.LogError("The path you have added is broken");
                    endReached = true;
                }
            }
        } while (!endReached);
    }

    //sets the required sprites for the route path to visualize it
    private void SetRabbitPath(List<Tile> pathList)
    {
        //record them in case they reach the end of the path and just stay there
        PathDir currentRabbitDir = PathDir.NIL;
        PathDir currentDir = PathDir.NIL;

        // The first tile becomes the rabbit and the last the carrot. With a one-tile list the
        // carrot overwrites the rabbit, and an empty list throws.
        pathList[0].type = TileType.RABBIT;
        pathList[0].color = TileColor.NIL;
        pathList[pathList.Count - 1].type = TileType.CARROT;
        pathList[pathList.Count - 1].color = TileColor.NIL;

        //updates the sprites of rabbit and carrot on the board
        pathList[0].transform.Find("Element").GetComponent<SpriteRenderer>().sprite = GetTileSprite(pathList[0].type, pathList[0].color);
        pathList[pathList.Count - 1].transform.Find("Element").GetComponent<SpriteRenderer>().sprite = GetTileSprite(pathList[pathList.Count - 1].type, pathList[pathList.Count - 1].color);

        //run coroutine to do a color indicating bounce animation
        StartCoroutine(AnimationHandler.instance.CarrotBounce(pathList[pathList.Count - 1].transform.Find("Element").gameObject));
               
        //starts at 1 as the previous element is needed ot do the calculation
        //notes the type of sprite needed to overlay th ebggroung for the path
        for (int i = 1; i < pathList.Count; i++)
        {
            //determines if the next dir is RIGHT
            if (pathList[i].coordX - pathList[i - 1].coordX == 1 && pathList[i].coordY - pathList[i - 1].coordY == 0)
            {
                // The tile before each step gets its background from the direction it was entered
                // (currentRabbitDir) and the direction it is left (currentDir); the first tile
                // gets a start cap instead. A reversal, or a step that isn't to an edge neighbour,
                // sets no sprite.
                currentDir = PathDir.RIGHT;

                if ((i - 1) == 0)
                {
                    pathList[i - 1].transform.Find("Background").GetComponent<SpriteRenderer>().sprite = pathStartHRt;
                    currentRabbitDir = currentDir;
                }
                else if (currentRabbitDir == PathDir.RIGHT)
                {
                    pathList[i - 1].transform.Find("Background").GetComponent<SpriteRenderer>().sprite = pathH;
                    currentRabbitDir = currentDir;
                }
                else if (currentRabbitDir == PathDir.UP)
                {
                    pathList[i - 1].transform.Find("Background").GetComponent<SpriteRenderer>().sprite = pathDownLt;
                    currentRabbitDir = currentDir;
                }
                else if (currentRabbitDir == PathDir.DOWN)
                {
                    pathList[i - 1].transform.Find("Background").GetComponent<SpriteRenderer>().sprite = pathUpLt;
                    currentRabbitDir = currentDir;
                }
            }

            //determines if the next dir is LEFT
            else if (pathList[i].coordX - pathList[i - 1].coordX == -1 && pathList[i].coordY - pathList[i - 1].coordY == 0)
            {
                currentDir = PathDir.LEFT;

                if ((i - 1) == 0)
                {
                    pathList[i - 1].transform.Find("Background").GetComponent<SpriteRenderer>().sprite = pathStartHLt;
                    currentRabbitDir = currentDir;
                }
                else if (currentRabbitDir == PathDir.LEFT)
                {
                    pathList[i - 1].transform.Find("Background").GetComponent<SpriteRenderer>().sprite = pathH;
                    currentRabbitDir = currentDir;
                }
                else if (currentRabbitDir == PathDir.UP)
                {
                    pathList[i - 1].transform.Find("Background").GetComponent<SpriteRenderer>().sprite = pathDownRt;
                    currentRabbitDir = currentDir;
                }
                else if (currentRabbitDir == PathDir.DOWN)
                {
                    pathList[i - 1].transform.Find("Background").GetComponent<SpriteRenderer>().sprite = pathUpRt;
                    currentRabbitDir = currentDir;
                }
            }

            //determines if the next dir is UP
            else if (pathList[i].coordX - pathList[i - 1].coordX == 0 && pathList[i].coordY - pathList[i - 1].coordY == 1)
            {
                currentDir = PathDir.UP;

                if ((i - 1) == 0)
                {
                    pathList[i - 1].transform.Find("Background").GetComponent<SpriteRenderer>().sprite = pathStartVUp;
                    currentRabbitDir = currentDir;
                }
                else if (currentRabbitDir == PathDir.UP)
                {
                    pathList[i - 1].transform.Find("Background").GetComponent<SpriteRenderer>().sprite = pathV;
                    currentRabbitDir = currentDir;
                }
                else if (currentRabbitDir == PathDir.LEFT)
                {
                    pathList[i - 1].transform.Find("Background").GetComponent<SpriteRenderer>().sprite = pathUpLt;
                    currentRabbitDir = currentDir;
                }
                else if (currentRabbitDir == PathDir.RIGHT)
                {
                    pathList[i - 1].transform.Find("Background").GetComponent<SpriteRenderer>().sprite = pathUpRt;
                    currentRabbitDir = currentDir;
                }
            }

            //determines if the next dir is DOWN
            else if (pathList[i].coordX - pathList[i - 1].coordX == 0 && pathList[i].coordY - pathList[i - 1].coordY == -1)
            {
                currentDir = PathDir.DOWN;

                if ((i - 1) == 0)
                {
                    pathList[i - 1].transform.Find("Background").GetComponent<SpriteRenderer>().sprite = pathStartVDown;
                    currentRabbitDir = currentDir;
                }
                else if (currentRabbitDir == PathDir.DOWN)
                {
                    pathList[i - 1].transform.Find("Background").GetComponent<SpriteRenderer>().sprite = pathV;
                    currentRabbitDir = currentDir;
                }
                else if (currentRabbitDir == PathDir.LEFT)
                {
                    pathList[i - 1].transform.Find("Background").GetComponent<SpriteRenderer>().sprite = pathDownLt;
                    currentRabbitDir = currentDir;
                }
                else if (currentRabbitDir == PathDir.RIGHT)
                {
                    pathList[i - 1].transform.Find("Background").GetComponent<SpriteRenderer>().sprite = pathDownRt;
                    currentRabbitDir = currentDir;
                }
            }

            // The last tile gets a cap facing back along the path: entered moving right, it takes
            // pathStartHLt.
            if (i == pathList.Count - 1)
            {
                //determines the sprite needed for the second last element of the route path
                if (currentDir == PathDir.RIGHT)
                {
                    pathList[i].transform.Find("Background").GetComponent<SpriteRenderer>().sprite = pathStartHLt;
                }
                else if (currentDir == PathDir.LEFT)
                {
                    pathList[i].transform.Find("Background").GetComponent<SpriteRenderer>().sprite = pathStartHRt;
                }
                else if (currentDir == PathDir.UP)
                {
                    pathList[i].transform.Find("Background").GetComponent<SpriteRenderer>().sprite = pathStartVDown;
                }
                else if (currentDir == PathDir.DOWN)
                {
                    pathList[i].transform.Find("Background").GetComponent<SpriteRenderer>().sprite = pathStartVUp;
                }
            }
        }
    }

    //moves rabbit and all the tiles in the rabbit trail to match with paw count
    //reduce number of for loops used to increase processing time
    //can be used to handle special cases too
    private void MoveRabbit()
    {        
        // Each paw moves the rabbit one tile along rabbitList, swapping with whatever stood there;
        // a blocker ahead uses up the paw without a move. With 3 paws, the rabbit at index 2 and 5
        // tiles, it goes to 3, then to 4 (the end), and the third paw finds no tile beyond the
        // end.
        for (int p = 0; p < pawsCleared; p++)
        {
            for (int r = 0; r < (rabbitList.Count - 1); r++)
            {
                if (rabbitList[r].type == TileType.RABBIT)
                {
                    if (!rabbitList[r + 1].isBlocker)
                    {
                        // Stepping onto the last tile first turns the carrot into an empty basic
                        // element, so the swap leaves no carrot behind the rabbit.
                        if (r + 1 == (rabbitList.Count - 1))
                        {
                            rabbitList[r + 1].type = TileType.BASIC_ELEMENT;
                            rabbitList[r + 1].color = TileColor.NIL;
                        }

                        TileType storeType = rabbitList[r].type;
                        TileColor storeColor = rabbitList[r].color;

                        rabbitList[r].type = rabbitList[r + 1].type;
                        rabbitList[r].color = rabbitList[r + 1].color;

                        rabbitList[r + 1].type = storeType;
                        rabbitList[r + 1].color = storeColor;

                        rabbitList[r].transform.Find("Element").GetComponent<SpriteRenderer>().sprite =
                            GetTileSprite(rabbitList[r].type, rabbitList[r].color);
                        rabbitList[r + 1].transform.Find("Element").GetComponent<SpriteRenderer>().sprite =
                            GetTileSprite(rabbitList[r + 1].type, rabbitList[r + 1].color);

                        //clears out "Move" animation from the element which just got moved swapped
                        AnimationHandler.instance.SetTileAnimation(rabbitList[r].gameObject, false);
                        AnimationHandler.instance.SetTileAnimation(rabbitList[r + 1].gameObject, false);

                        //if end of rabbit trail then rabbit goal check
                        if ((r + 1) == (rabbitList.Count - 1))
                        {
                            LevelManager.instance.CheckRabbitCounter();
                        }
                    }

                    // Only the first rabbit on the path moves per paw.
                    break;
                }
            }

        }
        
        //reset value to zero after all the paws have been used
        pawsCleared = 0;
    }

	/// <summary>
	/// Creates the dust cloud from the given tile 
	/// </summary>
    /// <param name="obj">The regular dust tile</param>
	public void CreateAnimEffect(string objName, GameObject obj, GameObject target = null)
    {
        string prefabName = "";
        switch (objName)
        {
            case "DUST":
            case "CRYSTAL":
            case "STONE":
            case "ICE":
            case "WHIRLPOOL":
            case "STAR":
            case "STAR_EFFECT":
            case "CLOUD_EFFECT":
            case "CLOUD_GLOW_EFFECT":
            case "LIGHTNING_STAR":
                prefabName = objName;
                break;
            case "STAR_GRAVITY_":
                // Colour-suffixed prefabs use the tile's colour name: a LIGHTBLUE tile with
                // "STAR_GRAVITY_" loads "Effects/STAR_GRAVITY_LIGHTBLUE".
                prefabName = objName + obj.GetComponent<Tile>().color.ToString();
                break;
            case "LIGHTNING_CREATION1_":
                prefabName = objName + obj.GetComponent<Tile>().color.ToString();
                break;
            case "LIGHTNING_CREATION2_":
                prefabName = objName + obj.GetComponent<Tile>().color.ToString();
                break;
        }
        
        // Unknown names load nothing. A listed name whose prefab is missing from Resources makes
        // Instantiate throw, and every prefab needs a MeshRenderer and a PDUnity.
        if (!string.IsNullOrEmpty(prefabName))
        {
            GameObject animationEffect = (GameObject)Instantiate(Resources.Load("Effects/" + prefabName, typeof(GameObject)));
            animationEffect.transform.parent = transform.Find("Effects");
            animationEffect.GetComponent<MeshRenderer>().sortingOrder = 10;
            animationEffect.transform.position = obj.transform.position;
            // The final parent is the tile, so the effect follows it and goes when the tile is
            // destroyed.
            animationEffect.transform.parent = obj.transform;
            animationEffect.GetComponent<PDUnity>().reset();

            // These three stay until removed elsewhere; every other effect is destroyed after half
            // a second.
            if (prefabName != "WHIRLPOOL" && prefabName != "LIGHTNING_STAR" && prefabName != "CLOUD_EFFECT")
            {
                Destroy(animationEffect, 0.5f);
            }
        }
    }

    #region Match and special tile helpers
    //ends the level as lost once the moves ran out with goals left; a won level is ended by LevelManager.CheckObjectiveCount
    public void CheckGameState(BoardManager board)
    {
        if (GUIManager.instance.MoveCounter <= 0 && LevelManager.instance.objectiveCount > 0)
        {
            // The flag is set before the fail sequence starts; the levelOutcomeHandled checks in
            // this file then skip further game-state checks and scoring.
            LevelManager.instance.levelOutcomeHandled = true;
            LevelManager.instance.curState = LevelState.LEVEL_FAIL_SEQUENCE;
            board.StartCoroutine(GUIManager.instance.WaitForShifting());
        }
    }

    //tiles a blast clears: not the ingredients, the rabbit and its carrot, nor the bubble bombs about to burst
    private bool IsClearable(GameObject tile)
    {
        TileType type = tile.GetComponent<Tile>().type;
        // BUBBLE_BOMB_II, not BUBBLE_BOMB_I, is excluded. Tiles with no element sprite never
        // clear.
        return tile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite != null && type != TileType.BUBBLE_BOMB_II &&
            type != TileType.WOOD && type != TileType.FLOWER && type != TileType.HONEYPOT && type != TileType.RABBIT && type != TileType.CARROT;
    }

    //clears every tile of the given tile's colour (the tile among them), pulling them into it
    public IEnumerator CandyColor(GameObject colorTile)
    {
        // The colour is read once up front, because CheckMatchedTiles sets colorTile's colour to
        // NIL when the scan reaches it. A NIL colour, such as a whirlpool's, clears nothing.
        // Special tiles of the colour fire their own effect instead of clearing.
        TileColor color = colorTile.GetComponent<Tile>().color;

        for (int x = 0; x < xSize; x++)
        {
            for (int y = 0; y < ySize; y++)
            {
                if (color != TileColor.NIL && tiles[x, y].GetComponent<Tile>().color == color && IsClearable(tiles[x, y]))
                {
                    CheckMatchedTiles(tiles[x, y], AnimationMatchType.MATCH_PULL_IN, colorTile);
                }
            }
        }

        yield return new WaitForSeconds(0.5f);
    }

    //two candy canes: every tile of the board clears, from the given row up
    public IEnumerator CandyCane(int xSize, int ySize, GameObject[,] tiles, GameObject clickedTile, GameObject swappedTile, int startRow)
    {
        // Both candies become basic first so that, when the scan reaches them, they clear as plain
        // tiles instead of firing CandyHit again.
        clickedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        swappedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;

        // Row by row from startRow up; rows below startRow are untouched.
        for (int y = startRow; y < ySize; y++)
        {
            for (int x = 0; x < xSize; x++)
            {
                if (IsClearable(tiles[x, y]))
                {
                    CheckMatchedTiles(tiles[x, y], AnimationMatchType.MATCH_THREE_CLEAR);
                }
            }
        }

        yield return new WaitForSeconds(0.5f);
    }

    //candy cane swapped with an ingredient: the candy fires on its own colour and the ingredient drops through the gaps
    public IEnumerator CandyToIngredient(GameObject candy, GameObject ingredient)
    {
        yield return StartCoroutine(CandyHit(candy));
    }

    //candy cane swapped with a destroyer: the candy's colour turns into bubble bombs or line bombs that fire,
    //or, with a whirlpool, the whole board takes the candy's colour
    public IEnumerator CandyToDestroyer(GameObject candy, GameObject destroyer, string destroyerType)
    {
        // Any other destroyerType does nothing.
        if (destroyerType == "Bubble")
        {
            yield return StartCoroutine(CandyVsBubble(candy, destroyer));
        }
        else if (destroyerType == "Line")
        {
            yield return StartCoroutine(CandyVsLine(candy, destroyer));
        }
        else if (destroyerType == "WhirlPool")
        {
            yield return StartCoroutine(CandyVsCandy(candy, destroyer));
        }
    }

    //two whirlpools: every tile of the board is pulled into the first
    public IEnumerator Whirlpools(int xSize, int ySize, GameObject[,] tiles, GameObject whirlPool, GameObject otherWhirlPool)
    {
        // As in CandyCane, turning both basic first makes them clear instead of starting
        // WhirlpoolHit.
        whirlPool.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        otherWhirlPool.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;

        for (int x = 0; x < xSize; x++)
        {
            for (int y = 0; y < ySize; y++)
            {
                if (IsClearable(tiles[x, y]))
                {
                    CheckMatchedTiles(tiles[x, y], AnimationMatchType.MATCH_PULL_IN, whirlPool);
                }
            }
        }

        yield return new WaitForSeconds(0.5f);
    }

    //cascade: clears the matches of the refilled board (or the one through the given tile), lets the tiles fall
    //and refills, until no match is left
    public IEnumerator CheckMatches(GameObject tile)
    {
        //the turn ends once its cascade has
        coroutineCounter++;
        bool matched = true;

        // Loops until a full pass after the refill finds no match.
        while (matched)
        {
            matched = false;

            for (int x = 0; x < xSize; x++)
            {
                for (int y = 0; y < ySize; y++)
                {
                    // On the first pass only the given tile is tested; after that (tile = null
                    // below) the whole board is.
                    List<GameObject> match = (tile == null || tile == tiles[x, y]) ? IsRowOrColumnsMatch(tiles[x, y]) : null;

                    if (match != null)
                    {
                        matched = true;
                        // Merges run one at a time; tiles emptied by earlier merges have no sprite
                        // and no longer match.
                        yield return StartCoroutine(MergeTiles(tiles[x, y], null, match));
                    }
                }
            }

            if (matched)
            {
                yield return new WaitForSeconds(0.3f);
                //the clears the matches fired (line bombs, butterflies) are over: only this cascade holds the turn
                yield return new WaitUntil(() => coroutineCounter == 1);
                yield return StartCoroutine(FillNew.instance.Fill(xSize, ySize, 0.3f));
            }

            tile = null;
        }

        coroutineCounter--;
    }

    //a matched whirlpool counts as picked up, leaves the board and pulls in every tile of a colour the board has
    public IEnumerator WhirlpoolHit(GameObject whirlpool)
    {
        if (LevelManager.instance.pickUpList.Contains(TileType.WHIRLPOOL))
        {
            LevelManager.instance.CheckPickUpCounter(whirlpool, false, TileType.WHIRLPOOL);
        }

        // The colour is picked before the whirlpool is cleared, and this throws when the board has
        // no coloured element left.
        TileColor color = GetAvailableColors();
        // Becoming basic first makes the next call clear the whirlpool instead of starting
        // WhirlpoolHit again.
        whirlpool.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        AnimationHandler.instance.SetTileAnimation(whirlpool, true);
        CheckMatchedTiles(whirlpool, AnimationMatchType.MATCH_SCALE_UP);

        for (int x = 0; x < xSize; x++)
        {
            for (int y = 0; y < ySize; y++)
            {
                if (tiles[x, y].GetComponent<Tile>().color == color && IsClearable(tiles[x, y]))
                {
                    CheckMatchedTiles(tiles[x, y], AnimationMatchType.MATCH_PULL_IN, whirlpool);
                }
            }
        }

        yield return new WaitForSeconds(0.5f);
    }

    //a matched candy cane clears every tile of its colour, itself among them
    public IEnumerator CandyHit(GameObject candy)
    {
        // As a basic element the candy clears when CandyColor reaches it, instead of restarting
        // CandyHit.
        candy.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;

        yield return StartCoroutine(CandyColor(candy));
    }

    //the tiles of the given tile's colour lined up with it, 3 or more in its row and/or in its column (the tile first); null when none
    public List<GameObject> IsRowOrColumnsMatch(GameObject tile)
    {
        if (tile == null || tile.GetComponent<Tile>().color == TileColor.NIL || tile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite == null)
        {
            return null;
        }

        Tile t = tile.GetComponent<Tile>();
        List<GameObject> row = new List<GameObject>();
        List<GameObject> column = new List<GameObject>();
        int[,] directions = { { 1, 0 }, { -1, 0 }, { 0, 1 }, { 0, -1 } };

        // Walks outward in each direction while tiles share the colour and show an element; d 0
        // and 1 fill the row, d 2 and 3 the column.
        for (int d = 0; d < 4; d++)
        {
            for (int x = t.coordX + directions[d, 0], y = t.coordY + directions[d, 1];
                x >= 0 && x < xSize && y >= 0 && y < ySize && tiles[x, y].GetComponent<Tile>().color == t.color &&
                tiles[x, y].transform.Find("Element").GetComponent<SpriteRenderer>().sprite != null;
                x += directions[d, 0], y += directions[d, 1])
            {
                (d < 2 ? row : column).Add(tiles[x, y]);
            }
        }

        List<GameObject> match = new List<GameObject>();
        match.Add(tile);

        // A line counts only with 2 or more others, i.e. 3 in a line. Red at x = 1..5 in the
        // tile's row plus 2 red above it gives 1 + 4 + 2 = 7 tiles.
        if (row.Count >= 2)
        {
            match.AddRange(row);
        }
        if (column.Count >= 2)
        {
            match.AddRange(column);
        }

        // Only lines through this tile are found; a NIL or empty tile never matches.
        return match.Count >= 3 ? match : null;
    }

    //merges a match into the swapped tile (else the other swapped tile, else the match's first basic tile): 4 in a row make
    //a vertical line bomb, 4 in a column a horizontal one, 5 in a line a whirlpool, a row with a column a bubble bomb;
    //the other tiles clear into it. A match of 3 just clears.
    public IEnumerator MergeTiles(GameObject mergeTile, GameObject otherTile, List<GameObject> match)
    {
        // TrueForAll runs over the whole match, so an L or T shape is neither a row nor a column
        // and becomes a bubble bomb, as the 7 tiles above would.
        bool inRow = match.TrueForAll(t => t.GetComponent<Tile>().coordY == match[0].GetComponent<Tile>().coordY);
        bool inColumn = match.TrueForAll(t => t.GetComponent<Tile>().coordX == match[0].GetComponent<Tile>().coordX);
        TileType special = TileType.BASIC_ELEMENT;

        if (!inRow && !inColumn)
        {
            special = TileType.BUBBLE_BOMB_I;
        }
        else if (match.Count >= 5)
        {
            special = TileType.WHIRLPOOL;
        }
        else if (match.Count == 4)
        {
            // A row of 4 gives a vertical line bomb, a column of 4 a horizontal one.
            special = inRow ? TileType.V_LINE_BOMB : TileType.H_LINE_BOMB;
        }

        GameObject target = null;

        if (special != TileType.BASIC_ELEMENT)
        {
            // otherTile is null in cascades; List.Contains(null) is false here, so it is never
            // dereferenced. Only a basic element can become the special tile.
            target = match.Contains(mergeTile) && mergeTile.GetComponent<Tile>().type == TileType.BASIC_ELEMENT ? mergeTile :
                match.Contains(otherTile) && otherTile.GetComponent<Tile>().type == TileType.BASIC_ELEMENT ? otherTile :
                match.Find(t => t.GetComponent<Tile>().type == TileType.BASIC_ELEMENT);
        }
        if (target == null)
        {
            // With no basic tile in the match, everything just clears.
            special = TileType.BASIC_ELEMENT;
        }
        else
        {
            //the created tile counts for its element but keeps its place
            target.GetComponent<Tile>().createdTile = true;
        }

        for (int i = 0; i < match.Count; i++)
        {
            CheckMatchedTiles(match[i], GetAnimType(special), target);

            //a special tile of the match fires above and is used up with it
            if (match[i] != target && match[i].transform.Find("Element").GetComponent<SpriteRenderer>().sprite != null)
            {
                // After the first call, a tile that still shows its sprite was a special tile that
                // fired. It is turned basic and handled again so it clears, adding to matchCount a
                // second time.
                match[i].GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
                AnimationHandler.instance.SetTileAnimation(match[i], true);
                CheckMatchedTiles(match[i], GetAnimType(special), target);
            }
        }

        if (target != null)
        {
            // createdTile is lowered before the type is set, so later hits treat the tile
            // normally. A whirlpool gets the NIL colour and so never matches by colour.
            target.GetComponent<Tile>().createdTile = false;
            target.GetComponent<Tile>().type = special;
            if (special == TileType.WHIRLPOOL)
            {
                target.GetComponent<Tile>().color = TileColor.NIL;
            }
            target.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = GetTileSprite(special, target.GetComponent<Tile>().color);
            AnimationHandler.instance.SetTileAnimation(target, false);
        }

        yield return null;
    }
    #endregion
}
