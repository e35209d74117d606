using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class BoardManager : MonoBehaviour
{
    // Tiles waiting to be vacated (mystery gifts, whirlpool picks); WhirlPoolEnqueueHandler vacates them.
    private Queue<GameObject> mysteryGiftVQueue = new Queue<GameObject>();

    /// <summary>
    /// Returns a random BASIC_ELEMENT tile. At least one must be on the board: with none,
    /// Random.Range(0, 0) gives 0 and tileList[0] throws.
    /// </summary>
    public GameObject GetRandomValidTile()
    {
        List<GameObject> tileList = new List<GameObject>();
        for (int i = 0; i < xSize; i++)
        {
            for (int j = 0; j < ySize; j++)
            {
                if (tiles[i, j].GetComponent<Tile>().type == TileType.BASIC_ELEMENT)
                {
                    tileList.Add(tiles[i, j]);
                }
            }
        }

        int randomIndex = Random.Range(0, tileList.Count);

        return tileList[randomIndex];
    }
    
    /// <summary>
    /// The coconut clears the tiles to the left and right of the given one. If that neighbour's
    /// column is already clearing (it is held in indices), it instead sweeps outward from the next
    /// column, clearing one tile every 0.04 s of real time until it reaches the edge, a rabbit or a
    /// blocker. Example: a coconut at x 3 with column 4 busy clears x 5, 6 and so on.
    /// </summary>
    public IEnumerator Coconut(GameObject tile)
    {
        GameObject[] neighbors = new GameObject[4];
        neighbors = GetNeighbouringTiles(tile.GetComponent<Tile>().coordX, tile.GetComponent<Tile>().coordY);
        int x = tile.GetComponent<Tile>().coordX;
        int y = tile.GetComponent<Tile>().coordY;

        // Counted once per coconut, however many tiles it clears.
        AnimationHandler.instance.bonusFalls++;

        // implement a farthest neighbor return and increment available count
        if (x + 1 < xSize)
        {
            if (!indices.Contains(x + 1))
            {
                // This clear is not waited for; it starts at once.
                StartCoroutine(FallThatTile(x + 1, y));
                if (neighbors[1] == null)
                {
                    neighbors[1] = tiles[x + 1, y];
                }
            }
            else
            {
                x++;
                while (x + 1 < xSize && tiles[x + 1, y].GetComponent<Tile>().type != TileType.RABBIT && tiles[x + 1, y].GetComponent<Tile>().type != TileType.EMPTY_BLOCKER)
                {
                    StartCoroutine(FallThatTile(x + 1, y));
                    neighbors[1] = tiles[x + 1, y];
                    x++;
                    yield return new WaitForSecondsRealtime(0.04f);
                }
            }
        }
        // The right-hand sweep moved x, so it is reset before the left side.
        x = tile.GetComponent<Tile>().coordX;
        if (x - 1 >= 0)
        {
            if (!indices.Contains(x - 1))
            {
                StartCoroutine(FallThatTile(x - 1, y));
                if (neighbors[3] == null)
                {
                    neighbors[3] = tiles[x - 1, y];
                }
            }
            else
            {
                x--;
                while (x - 1 >= 0 && tiles[x - 1, y].GetComponent<Tile>().type != TileType.RABBIT && tiles[x - 1, y].GetComponent<Tile>().type != TileType.EMPTY_BLOCKER)
                {
                    StartCoroutine(FallThatTile(x - 1, y));
                    neighbors[3] = tiles[x - 1, y];
                    x--;
                    yield return new WaitForSecondsRealtime(0.04f);
                }
            }
        }
    }

    // The four tiles around x, y (up, right, down, left); null where the board has no tile.
    public GameObject[] GetNeighbouringTiles(int x, int y)
    {
        // Index order follows dx and dy: 0 up, 1 right, 2 down, 3 left. Example: at (0, 0),
        // entries 2 and 3 are null. An EMPTY_BLOCKER neighbour is null as well.
        GameObject[] neighbors = new GameObject[4];
        int[] dx = { 0, 1, 0, -1 };
        int[] dy = { 1, 0, -1, 0 };
        for (int i = 0; i < 4; i++)
        {
            if (x + dx[i] >= 0 && x + dx[i] < xSize && y + dy[i] >= 0 && y + dy[i] < ySize && tiles[x + dx[i], y + dy[i]].GetComponent<Tile>().type != TileType.EMPTY_BLOCKER)
            {
                neighbors[i] = tiles[x + dx[i], y + dy[i]];
            }
        }
        return neighbors;
    }

    // The coconut knocks the tile at x, y down: it clears as a match does; its column is busy meanwhile.
    public IEnumerator FallThatTile(int x, int y)
    {
        // The column stays in indices for the whole clear animation. Coconut reads it to tell
        // whether a column is busy.
        indices.Add(x);
        yield return StartCoroutine(DestroyMatchedTilesAt(x, y));
        indices.Remove(x);
    }

    /// <summary>
    /// True for a whirlpool or a candy. Otherwise true when the tile's colour and two more tiles of
    /// that colour form a shape that one swap turns into three in a row. Example, first T: (x, y)
    /// and (x, y+1) match and so does (x+1, y+2); moving that tile left to (x, y+2) makes a
    /// vertical three. NIL colour never counts. Each bound check comes before the tile lookups, so
    /// &amp;&amp; stops before indexing off the board.
    /// </summary>
    public bool CheckValidCombos(int x, int y)
    {
        bool isValidCombo = false;
        if (tiles[x, y].GetComponent<Tile>().type == TileType.WHIRLPOOL || tiles[x, y].GetComponent<Tile>().type == TileType.CANDY)
        {
            isValidCombo = true;
        }
        // first T
        else if (x + 1 < xSize && y + 2 < ySize && tiles[x, y].GetComponent<Tile>().color != TileColor.NIL && tiles[x, y + 1].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color && tiles[x + 1, y + 2].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color)
        {
            isValidCombo = true;
        }
        // second T
        else if (x - 1 >= 0 && y + 2 < ySize && tiles[x, y].GetComponent<Tile>().color != TileColor.NIL && tiles[x, y + 1].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color && tiles[x - 1, y + 2].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color)
        {
            isValidCombo = true;
        }
        // first Z
        else if (x - 1 >= 0 && y + 2 < ySize && tiles[x, y].GetComponent<Tile>().color != TileColor.NIL && tiles[x - 1, y + 1].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color && tiles[x - 1, y + 2].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color)
        {
            isValidCombo = true;
        }
        // second Z
        else if (x + 1 < xSize && y + 2 < ySize && tiles[x, y].GetComponent<Tile>().color != TileColor.NIL && tiles[x + 1, y + 1].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color && tiles[x + 1, y + 2].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color)
        {
            isValidCombo = true;
        }
        // third T
        else if (x + 1 < xSize && y + 2 < ySize && tiles[x, y].GetComponent<Tile>().color != TileColor.NIL && tiles[x + 1, y + 1].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color && tiles[x, y + 2].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color)
        {
            isValidCombo = true;
        }
        // second Z
        else if (x - 1 >= 0 && y + 2 < ySize && tiles[x, y].GetComponent<Tile>().color != TileColor.NIL && tiles[x - 1, y + 1].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color && tiles[x, y + 2].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color)
        {
            isValidCombo = true;
        }
        else if (x + 2 < xSize && y + 1 < ySize && tiles[x, y].GetComponent<Tile>().color != TileColor.NIL && tiles[x + 1, y].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color && tiles[x + 2, y + 1].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color)
        {
            isValidCombo = true;
        }
        // second Z
        else if (x + 2 < xSize && y - 1 >= 0 && tiles[x, y].GetComponent<Tile>().color != TileColor.NIL && tiles[x + 1, y].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color && tiles[x + 2, y - 1].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color)
        {
            isValidCombo = true;
        }
        // first T
        else if (x + 2 < xSize && y + 1 < ySize && tiles[x, y].GetComponent<Tile>().color != TileColor.NIL && tiles[x + 1, y + 1].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color && tiles[x + 2, y].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color)
        {
            isValidCombo = true;
            isValidCombo = true;
        }
        // second T
        else if (x + 2 < xSize && y - 1 >= 0 && tiles[x, y].GetComponent<Tile>().color != TileColor.NIL && tiles[x + 1, y - 1].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color && tiles[x + 2, y].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color)
        {
            isValidCombo = true;
        }
        // third Z
        else if (x + 2 < xSize && y + 1 < ySize && tiles[x, y].GetComponent<Tile>().color != TileColor.NIL && tiles[x + 1, y + 1].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color && tiles[x + 2, y + 1].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color)
        {
            isValidCombo = true;
        }
        // fourth Z
        else if (x + 2 < xSize && y - 1 >= 0 && tiles[x, y].GetComponent<Tile>().color != TileColor.NIL && tiles[x + 1, y - 1].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color && tiles[x + 2, y - 1].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color)
        {
            isValidCombo = true;
        }
        // first S
        else if (y + 3 < ySize && tiles[x, y].GetComponent<Tile>().color != TileColor.NIL && tiles[x, y + 1].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color && tiles[x, y + 3].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color)
        {
            isValidCombo = true;
        }
        // second S
        else if (y + 3 < ySize && tiles[x, y].GetComponent<Tile>().color != TileColor.NIL && tiles[x, y + 2].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color && tiles[x, y + 3].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color)
        {
            isValidCombo = true;
        }
        // first B
        else if (x + 3 < xSize && tiles[x, y].GetComponent<Tile>().color != TileColor.NIL && tiles[x + 1, y].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color && tiles[x + 3, y].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color)
        {
            isValidCombo = true;
        }
        // second B
        else if (x + 3 < xSize && tiles[x, y].GetComponent<Tile>().color != TileColor.NIL && tiles[x + 2, y].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color && tiles[x + 3, y].GetComponent<Tile>().color == tiles[x, y].GetComponent<Tile>().color)
        {
            isValidCombo = true;
        }
        return isValidCombo;
    }

    /// <summary>
    /// Looks for one swap that makes a match by trying each tile with its right and upper
    /// neighbours. The first hit stores the pair in hintTiles and ends the search. If there is
    /// none, the colours are reshuffled and a new search starts.
    /// </summary>
    public IEnumerator PotentialMatches()
    {
        bool isValidCombo = false;

        for (int i = 0; i < xSize; i++)
        {
            for(int j = 0; j < ySize; j++)
            {
                // if the tile is not already a cascade match
                if(tiles[i, j].GetComponent<Tile>().type != TileType.EMPTY_BLOCKER && tiles[i, j].GetComponent<Tile>().type != TileType.RABBIT)
                {
                    // check validity of moves in two clock direction
                    for (int k = 0; k < 2; k++)
                    {
                        // Blockers and rabbits are skipped and never take part in a swap.
                        GameObject neighbor = null;
                        if (k == 0)
                        {
                            neighbor = GetNeighbor(tiles[i, j].GetComponent<Tile>(), (Direction)CheckMoveNext(0));
                            // if there exists an available neighbor
                            if (neighbor != null)
                            {
                                // The trial swap is undone in both branches, so the board is
                                // unchanged when the search ends.
                                Utilty.Swap(tiles[i, j], neighbor);
                                if (IsRowOrColumnsMatch(tiles[i, j]) != null || IsRowOrColumnsMatch(neighbor) != null)
                                {
                                    // store the tiles, set isValidCombo to true, then break out of the from screen loop
                                    hintTiles.Add(tiles[i, j]);
                                    hintTiles.Add(neighbor);
                                    isValidCombo = true;
                                }
                                // swap back
                                Utilty.Swap(tiles[i, j], neighbor);
                            }
                        }
                        if (k == 1)
                        {
                            neighbor = GetNeighbor(tiles[i, j].GetComponent<Tile>(), (Direction)CheckMoveNext(1));
                            // if there exists an available neighbor
                            if (neighbor != null)
                            {
                                Utilty.Swap(tiles[i, j], neighbor);
                                if (IsRowOrColumnsMatch(tiles[i, j]) != null || IsRowOrColumnsMatch(neighbor) != null)
                                {
                                    // store the tiles, set isValidCombo to true, then break out of the from screen loop
                                    hintTiles.Add(tiles[i, j]);
                                    hintTiles.Add(neighbor);
                                    isValidCombo = true;
                                }
                                // swap back
                                Utilty.Swap(tiles[i, j], neighbor);
                            }
                        }   
                        // break out of the from screen loop if a valid combo is found
                        if (isValidCombo)
                        {
                            // Pushing i and j to their bounds ends both outer loops once the break
                            // leaves the k loop.
                            i = xSize;
                            j = ySize;
                            StopCoroutine(PotentialMatches());
                            break;
                        }
                    }
                }                         
            }
        }
        // if no valid combos exist then trigger the reshuffling
        if (!isValidCombo)
        {
            // The new search starts one frame after the reshuffle. This run found no pair, so it
            // shows no hint.
            ReshuffleTiles();
            yield return null;
            StartCoroutine(PotentialMatches());
        }

        // wait some seconds before acting on the result
        yield return new WaitForSecondsRealtime(2);
        // if match is valid then animate it
        if (cascading == false)
        {
            // After the 2 s real-time wait, which timeScale does not slow, the hint shakes only if
            // no cascade has started meanwhile. Otherwise it is stopped and cleared.
            if (hintTiles.Count > 0)
            {
                StartMatchHintAnim(hintTiles);
            }
        }
        else
        {
            if (hintTiles.Count > 0)
            {
                // StopMatchHintAnim also empties hintTiles, so the next search starts with no
                // pair.
                StopMatchHintAnim(hintTiles);
            }
        }
    }

    // The two directions tried from each tile: right, then up (left and down are the same pairs seen from the neighbour).
    public int CheckMoveNext(int k)
    {
        return k == 0 ? (int)Direction.RIGHT : (int)Direction.UP;
    }

    // The tile next to the given one in a direction, null if there is none to swap with.
    public GameObject GetNeighbor(Tile tile, Direction dir)
    {
        // Rabbits cannot be swapped, so a rabbit neighbour counts as none.
        GameObject[] neighbors = GetNeighbouringTiles(tile.coordX, tile.coordY);
        GameObject neighbor = dir == Direction.UP ? neighbors[0] : dir == Direction.RIGHT ? neighbors[1] : dir == Direction.DOWN ? neighbors[2] : dir == Direction.LEFT ? neighbors[3] : null;
        return neighbor != null && neighbor.GetComponent<Tile>().type != TileType.RABBIT ? neighbor : null;
    }

    public void StartMatchHintAnim(List<GameObject> bmList)
    {
        Animator animator = null;

        foreach(GameObject t in bmList)
        {
            // Each hint tile needs an "Element" child with an Animator. The animator is enabled
            // only while the tile shakes.
            animator = t.transform.Find("Element").GetComponent<Animator>();
            animator.enabled = true;
            animator.SetBool("bmShake", true);
        }
    }

    public void StopMatchHintAnim(List<GameObject> bmList)
    {
        Animator animator = null;

        foreach (GameObject t in bmList)
        {
            animator = t.transform.Find("Element").GetComponent<Animator>();
            animator.SetBool("bmShake", false);
            animator.enabled = false;
        }
        // Empties the list passed in (hintTiles from PotentialMatches), so stopped tiles are not
        // shaken again.
        bmList.Clear();
    }

    /// <summary>
    /// Moves colours among basic elements only; specials and obstacles stay put. Each colour keeps
    /// its count, since the list is only reordered. A reshuffle may still leave no move, in which
    /// case PotentialMatches reshuffles again.
    /// </summary>
    public void ReshuffleTiles()
    {
        List<GameObject> reshuffleTiles = new List<GameObject>();
        List<TileColor> colorList = new List<TileColor>();

        Debug.Log("shuffled");
        // get all normal tiles
        for (int i = 0; i < xSize; i++)
        {
            for(int j = 0; j < ySize; j++)
            {
                if(tiles[i,j].GetComponent<Tile>().type == TileType.BASIC_ELEMENT)
                {
                    reshuffleTiles.Add(tiles[i, j]);
                    colorList.Add(tiles[i, j].GetComponent<Tile>().color);
                }
            }
        }
        // swap color randomly
        Utilty.ShuffleList(colorList, 2);
        for (int i = 0; i < reshuffleTiles.Count; i++)
        {
            reshuffleTiles[i].GetComponent<Tile>().color = colorList[i];
            // Setting the colour does not redraw the tile, so its sprite is looked up again.
            reshuffleTiles[i].transform.Find("Element").GetComponent<SpriteRenderer>().sprite = GetTileSprite(reshuffleTiles[i].GetComponent<Tile>().type, reshuffleTiles[i].GetComponent<Tile>().color);
        }
    }

    /// <summary>
    /// Clears a matched set. First, if the swapped tile is in the set but no longer in a line
    /// through it, the swap is undone and counted as unmatched. Then each tile is scored, sounded
    /// and vacated according to its kind. clickedTile must not be null once a tile reaches the kind
    /// checks. The method returns at once, while the vacating runs in coroutines tracked by
    /// coroutineCounter.
    /// </summary>
    public IEnumerator ClearMatches(List<GameObject> matchedTiles, GameObject clickedTile, GameObject swappedTile)
    {
        List<GameObject> tilesForPosition = new List<GameObject>();
        GameObject tileToAdd = null;
        int unmatchedCount = 0;
       
        // stagger the shrink animation and match removal
        for (int i = 0; i < matchedTiles.Count; i++)
        {
            // swap the clicked tile if present
            if (swappedTile != null)
            {
                if (swappedTile.GetComponent<Tile>().GetInstanceID() == matchedTiles[i].GetComponent<Tile>().GetInstanceID())
                {
                    // A null result keeps the previous list.
                    tilesForPosition = IsRowOrColumnsMatch(matchedTiles[i]) ?? tilesForPosition;
                    // get the swap tile in position
                    foreach (GameObject t in tilesForPosition)
                    {
                        if (t.GetComponent<Tile>().GetInstanceID() == matchedTiles[i].GetComponent<Tile>().GetInstanceID())
                        {
                            tileToAdd = t;
                            break;
                        }
                    }
                    // if it is not in position then swap it again
                    if (tileToAdd == null)
                    {
                        Debug.Log("Errr!");
                        Utilty.Swap(clickedTile, swappedTile);
                        // handle the case where the clicked tile is a special
                        if ((clickedTile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I || clickedTile.GetComponent<Tile>().type == TileType.COCONUT) && swappedTile.GetComponent<Tile>().type == TileType.BASIC_ELEMENT || swappedTile.GetComponent<Tile>().type == TileType.WHIRLPOOL)
                        {
                            Utilty.Swap(clickedTile, swappedTile);
                        }
                        // increment the unmatched count
                        unmatchedCount += 1;
                    }
                    else
                    {
                        // if there are more than 3 tiles on the animation list, break out of the loop and start shrink anim
                        if (tilesForPosition.Count > 3)
                        {
                            // A line longer than three stops the check at this tile.
                            break;
                        }
                    }
                }
            }
        }

        // get count of angry cloud tiles
        int angryCount = AngryClouds();

        // +1 for the rabbit count if it was formed
        int rabbitCount = VerticalRabbits();

        // store total count of tiles
        int count = matchedTiles.Count + unmatchedCount + angryCount + rabbitCount;

        // a counter just to stagger the cascade sound
        int cascadeSoundCounter = 0;

        // shrink the tiles and make sure each tile goes through its shrink animation
        for (int i = 0; i < matchedTiles.Count; i++)
        {           
            // if the matched tile is hidden crystal then destroy it and add more score
            if (matchedTiles.Contains(matchedTiles[i]) && matchedTiles[i].GetComponent<Tile>().type == TileType.CRYSTAL)
            {
                // update score
                AnimationHandler.instance.ShowScore(matchedTiles[i]);
                // The crystal's gem is scored and its sprite removed. The tile itself still goes
                // through the branches below.
                AnimationHandler.instance.AdjustScore(TilePointValues.Instance.Crystal);
                matchedTiles[i].transform.Find("HiddenGem").GetComponent<SpriteRenderer>().sprite = null;
                // send it off to play the sound
                SoundHandler.instance.TriggerParticularHit(matchedTiles[i].GetComponent<Tile>().type);
            }
            // check if the tile is in a big hidden gem tile list, and then destoy the hidden gem
            for (int j = 0; j < bigGemTiles.Count; j++)
            {
                // A tile in a big gem's four-tile group clears the whole gem and drops the group,
                // so the gem scores only once.
                if (bigGemTiles[j].Contains(matchedTiles[i]))
                {
                    // update score
                    AnimationHandler.instance.ShowScore(matchedTiles[i]);
                    AnimationHandler.instance.AdjustScore(TilePointValues.Instance.GemBig);
                    StartCoroutine(matchedTiles[i].GetComponent<Tile>().DestroyHiddenGem(AnimationHandler.instance.gemDestroyTime));
                    bigGemTiles.RemoveAt(j);
                    // play sound by sending it off
                    if (SoundHandler.instance.gemSoundCounter == 0)
                    {
                        // The gem sound plays only while gemSoundCounter is 0; the hit sound
                        // always plays.
                        SoundHandler.instance.TriggerHiddenGems(TileType.GEM_BIG);
                    }
                    SoundHandler.instance.TriggerParticularHit(TileType.GEM_BIG);
                }
            }

            // if the matched tile is normal
            if (!matchedTiles[i].GetComponent<Tile>().isBlocker && matchedTiles[i].GetComponent<Tile>().type != TileType.EMPTY_BLOCKER && matchedTiles[i].GetComponent<Tile>().type != TileType.CANDY)
            {
                // if the matched tile is a special
                if (matchedTiles[i].GetComponent<Tile>().type == TileType.WHIRLPOOL || matchedTiles[i].GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I || matchedTiles[i].GetComponent<Tile>().type == TileType.COCONUT)
                {
                    // instantiate the sprite at the tile's position
                    StartCoroutine(Vacate(matchedTiles[i], count));
                }
                // if the matched tile is nt, a special tile and neither the clicked tile nor the swapped tile, play the destroy sound and proceed
                else if (clickedTile.GetComponent<Tile>().type != TileType.COCONUT && clickedTile.GetComponent<Tile>().type != TileType.BUBBLE_BOMB_I)
                {
                    // inst exploding gem prefab
                    AnimationHandler.instance.CreateDustEffect(matchedTiles[i]);

                    // go to the next cascade state
                    AnimationHandler.instance.DecidePopOrShrink(matchedTiles[i]);

                    // increment the cascadeSoundCounter
                    cascadeSoundCounter += 1;

                    // a static variable which is stagger time between cascade sounds played
                    switch (matchedTiles[i].GetComponent<Tile>().color)
                    {
                        case TileColor.MAROON:
                            // Each colour's tiles are listed on AnimationHandler. Colours without
                            // a case here, NIL among them, go on no list.
                            AnimationHandler.instance.red.Add(matchedTiles[i]);
                            break;
                        case TileColor.ORANGE:
                            AnimationHandler.instance.orange.Add(matchedTiles[i]);
                            break;
                        case TileColor.GREEN:
                            AnimationHandler.instance.green.Add(matchedTiles[i]);
                            break;
                        case TileColor.YELLOW:
                            AnimationHandler.instance.yellow.Add(matchedTiles[i]);
                            break;
                        case TileColor.PURPLE:
                            AnimationHandler.instance.purple.Add(matchedTiles[i]);
                            break;
                        case TileColor.LIGHTBLUE:
                            AnimationHandler.instance.blue.Add(matchedTiles[i]);
                            break;
                    }

                    // redue playback speed of sound as it gets deeper into a cascade
                    SoundHandler.instance.playback = (float)cascadeSoundCounter / count;
                    // count, used for playback above, is the matched tiles plus unmatched swaps
                    // plus every angry cloud and rabbit on the whole board, not only the matched
                    // ones. Example: three matched tiles and nothing else give count 3, so
                    // playback runs 1/3, 2/3, 1.
                    SoundHandler.instance.particleSoundSpeed = AnimationHandler.instance.tileDestroyTime + AnimationHandler.instance.tileShrinkTime;

                    // hacky fix for the sound being unstabe after holding down for a while
                    if (SoundHandler.instance.playback > 1f)
                    {
                        SoundHandler.instance.playback = 0;
                    }

                    // start cascade sound;
                    SoundHandler.instance.particleHitContainer.Play();
                    
                    // then hide the gem and perform vacancy on the tile
                    StartCoroutine(Vacate(matchedTiles[i], count));
                }
                // if one of the clouds has been struck, play a crack and break sound, then destroy the ebtiresity of the matched tiles
                else if (((clickedTile.GetComponent<Tile>().type == TileType.COCONUT || clickedTile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I) && matchedTiles[i].GetComponent<Tile>().type == TileType.ANGRY_CLOUD) || matchedTiles[i].GetComponent<Tile>().type == TileType.ANGRY_CLOUD)
                {
                    // decrement the cloud count
                    AnimationHandler.instance.angryCloudIsDestroyed = true;
                    // Reached only for angry clouds when the clicked tile is a coconut or a bubble
                    // bomb I. With such a clicked tile, basic matched tiles are not vacated in
                    // this loop.
                    AnimationHandler.instance.angryCloudCount--;

                    SoundHandler.instance.TriggerSpecialOperation(TileType.ANGRY_CLOUD);
                }
            }
            else if(matchedTiles[i].GetComponent<Tile>().type == TileType.CANDY)
            {
                // Candy is handled only by CandyBlast. Blockers and EMPTY_BLOCKER tiles get
                // nothing beyond the gem checks.
                StartCoroutine(CandyBlast(matchedTiles[i]));
            }
        }
        // Nothing here waits for the vacates; callers wait for coroutineCounter to reach 0.
        yield break;
    }

    // Number of angry cloud tiles on the board.
    int AngryClouds()
    {
        // Counts the whole board, not the matched set.
        int count = 0;
        foreach (GameObject t in tiles)
        {
            if (t.GetComponent<Tile>().type == TileType.ANGRY_CLOUD)
            {
                count++;
            }
        }
        return count;
    }

    // Number of rabbits on the board.
    int VerticalRabbits()
    {
        int count = 0;
        foreach (GameObject t in tiles)
        {
            if (t.GetComponent<Tile>().type == TileType.RABBIT)
            {
                count++;
            }
        }
        return count;
    }

    // Empties a matched tile (fires it if it is special) once its shrink animation is over; count tiles go with it.
    public IEnumerator Vacate(GameObject tile, int count)
    {
        // coroutineCounter is raised before the wait and lowered after the clear, so a WaitUntil
        // on 0 outlasts every vacate already started. This wait uses scaled time, unlike the
        // real-time waits elsewhere.
        coroutineCounter++;
        yield return new WaitForSeconds(AnimationHandler.instance.tileShrinkTime);
        yield return StartCoroutine(DestroyMatchedTilesAt(tile.GetComponent<Tile>().coordX, tile.GetComponent<Tile>().coordY));
        coroutineCounter--;
    }

    /// <summary>
    /// Places hiddenGemCount gems on random crystal tiles. Half the time it places a small gem;
    /// otherwise it places a large one over a 2x2 block of crystal tiles, falling back to small
    /// when no block fits. Used tiles leave crystalTiles, so no tile holds two gems. crystalTiles
    /// must not run out before the count does, since an empty list makes crystalTiles[0] throw.
    /// </summary>
    void PlaceHiddenGems()
    {
        if (LevelManager.instance.hasHiddenGems)
        {
            for (int i = 0; i < LevelManager.instance.hiddenGemCount; i++)
            {
                // get a random tile from the crystalTiles list
                int randomIndex = Random.Range(0, crystalTiles.Count);
                // Random.Range(0f, 1f) can return both 0 and 1. A value of 0.5 or less picks the
                // small gem.
                float specialGemChance = Random.Range(0f, 1f);
                GameObject largeInst = null;

                // 50% chance for small gem
                if (specialGemChance <= 0.5f)
                {
                    // change its sprite to a hidden gem sprite
                    crystalTiles[randomIndex].transform.Find("HiddenGem").GetComponent<SpriteRenderer>().sprite = smallGem;
                    smallGemTiles.Add(crystalTiles[randomIndex]);
                    crystalTiles.Remove(crystalTiles[randomIndex]);
                }
                else
                {
                    List<GameObject> bigGemTilesList = GetLargeGemTiles(crystalTiles[randomIndex]);
                    
                    if(bigGemTilesList.Count > 0)
                    {
                        // The large gem sits at the average of the four tile positions. Example:
                        // tiles at (0, 0), (1, 0), (1, 1) and (0, 1) put it at (0.5, 0.5).
                        Vector3 bigGemMidpoint = Vector3.zero;

                        for (int j = 0; j < bigGemTilesList.Count; j++)
                        {
                            bigGemMidpoint += bigGemTilesList[j].transform.position;
                            // remove each tile so it doesn't get selected later
                            crystalTiles.Remove(bigGemTilesList[j]);
                        }
                        // both statements to find midpoint, divide by number of tiles
                        bigGemMidpoint /= bigGemTilesList.Count;

                        // instantiate big gem
                        largeInst = Instantiate(largeGem);
                        // make sure we space everything manually
                        largeInst.transform.parent = transform;
                        // Parented to the board, then placed at the midpoint in world space.
                        largeInst.transform.position = bigGemMidpoint;
                        // also add it to the list
                        bigGemTiles.Add(bigGemTilesList);
                    }
                    else
                    {
                        // change its sprite to a hidden gem sprite
                        crystalTiles[randomIndex].transform.Find("HiddenGem").GetComponent<SpriteRenderer>().sprite = smallGem;
                        smallGemTiles.Add(crystalTiles[randomIndex]);
                        crystalTiles.Remove(crystalTiles[randomIndex]);
                    }

                }
            }
        }
    }

    /* method will get the four-tile list, or an empty list if there is none */
    List<GameObject> GetLargeGemTiles(GameObject randomTile)
    {
        // The start tile is a corner of the block. The four 2x2 blocks are tried in the order
        // right-up, right-down, left-up, left-down, and the first whose other three tiles are all
        // crystal tiles wins. The start tile comes first in the list.
        List<GameObject> largeGemTiles = new List<GameObject>();
        int x = randomTile.GetComponent<Tile>().coordX;
        int y = randomTile.GetComponent<Tile>().coordY;

        if (x + 1 < xSize && y + 1 < ySize && crystalTiles.Contains(tiles[x + 1, y]) && crystalTiles.Contains(tiles[x + 1, y + 1]) && crystalTiles.Contains(tiles[x, y + 1]))
        {
            largeGemTiles.Add(tiles[x, y]);
            largeGemTiles.Add(tiles[x + 1, y]);
            largeGemTiles.Add(tiles[x + 1, y + 1]);
            largeGemTiles.Add(tiles[x, y + 1]);
        }
        else if (x + 1 < xSize && y - 1 >= 0 && crystalTiles.Contains(tiles[x + 1, y]) && crystalTiles.Contains(tiles[x + 1, y - 1]) && crystalTiles.Contains(tiles[x, y - 1]))
        {
            largeGemTiles.Add(tiles[x, y]);
            largeGemTiles.Add(tiles[x + 1, y]);
            largeGemTiles.Add(tiles[x + 1, y - 1]);
            largeGemTiles.Add(tiles[x, y - 1]);
        }
        else if (x - 1 >= 0 && y + 1 < ySize && crystalTiles.Contains(tiles[x - 1, y]) && crystalTiles.Contains(tiles[x - 1, y + 1]) && crystalTiles.Contains(tiles[x, y + 1]))
        {
            largeGemTiles.Add(tiles[x, y]);
            largeGemTiles.Add(tiles[x - 1, y]);
            largeGemTiles.Add(tiles[x - 1, y + 1]);
            largeGemTiles.Add(tiles[x, y + 1]);
        }
        else if (x - 1 >= 0 && y - 1 >= 0 && crystalTiles.Contains(tiles[x - 1, y]) && crystalTiles.Contains(tiles[x - 1, y - 1]) && crystalTiles.Contains(tiles[x, y - 1]))
        {
            largeGemTiles.Add(tiles[x, y]);
            largeGemTiles.Add(tiles[x - 1, y]);
            largeGemTiles.Add(tiles[x - 1, y - 1]);
            largeGemTiles.Add(tiles[x, y - 1]);
        }

        return largeGemTiles;
    }

    /// <summary>
    /// Below maxWaterCount the count is only shown. At or above it, the max is subtracted once, the
    /// remainder is kept, and counters are flagged for PlaceCounters. Example: with a max of 10, a
    /// count of 13 leaves 3 and a count of 25 leaves 15.
    /// </summary>
    public void HandleWaterMeter(int count)
    {
        // max the water counter
        if (count < LevelManager.instance.maxWaterCount)
        {
            GUIManager.instance.SetCurrentDropCount(count);
        }
        else
        {
            // adjust and store the count
            count -= LevelManager.instance.maxWaterCount;
            this.currentWaterCount = count;
            GUIManager.instance.SetCurrentDropCount(count);
            this.placeCounters = true;
        }
    }
 
    /// <summary>
    /// Runs only when flagged, and clears the flag whether or not it placed anything. Tiles
    /// matching an open collect objective's type and colour are shuffled, and the first 15 to 35
    /// percent get counters. Example: 20 tiles at 0.2 gives 4; 4 tiles at 0.2 truncates to 0, so
    /// none get one. A tile matching two objectives is listed twice.
    /// </summary>
    public void PlaceCounters()
    {
        if (placeCounters)
        {
            List<GameObject> tilesWithCounters = new List<GameObject>();
            float multiplierChance = Random.Range(0.15f, 0.35f);

            for (int i = 0; i < xSize; i++)
            {
                for (int j = 0; j < ySize; j++)
                {
                    for (int k = 0; k < LevelManager.instance.objectiveList.Count; k++)
                    {
                        if (LevelManager.instance.objectiveList[k].objType == ObjectiveType.COLLECT_ELEMENTS)
                        {
                            if (LevelManager.instance.objectiveList[k].collectionType == tiles[i, j].GetComponent<Tile>().type && LevelManager.instance.objectiveList[k].collectionColor == tiles[i, j].GetComponent<Tile>().color)
                            {
                                if (LevelManager.instance.objectiveList[k].targetCounter > 0)
                                {
                                    tilesWithCounters.Add(tiles[i, j]);
                                }
                            }
                        }
                    }
                }
            }
            // shuffle list first
            Utilty.ShuffleList(tilesWithCounters, 2);

            // after shuffling the tiles, place the multipliers in the first 15-35% of the tiles
            int collectiblesCount = (int)(tilesWithCounters.Count * multiplierChance);

            for (int m = 0; m < collectiblesCount; m++)
            {
                // if the tile doesn't alreayd have a count, set its count to the sprite count
                if (tilesWithCounters[m].GetComponent<Tile>().GetAvuCounter() <= 0)
                {
                    // A tile without a counter gets waterMultiplier, with no cap.
                    tilesWithCounters[m].GetComponent<Tile>().SetAvuCounter(LevelManager.instance.waterMultiplier);
                }
                // if it already has a count, add a random number between 2 and 10 to the existing count
                else
                {
                    // The int form of Random.Range excludes its maximum, so this adds 2 to 9.
                    int randomCountChance = Random.Range(2, 10);
                    if (randomCountChance + tilesWithCounters[m].GetComponent<Tile>().GetAvuCounter() > 9)
                    {
                        // Nine is the highest counter, matching the nine AVU_ sprites. Example: 4
                        // plus 7 would be 11, so the counter is set to 9.
                        tilesWithCounters[m].GetComponent<Tile>().SetAvuCounter(9);
                    }
                    else
                    {
                        tilesWithCounters[m].GetComponent<Tile>().SetAvuCounter(randomCountChance + tilesWithCounters[m].GetComponent<Tile>().GetAvuCounter());
                    }
                }
            }
        }

        placeCounters = false;
    }

    // this method decrements the counter of tiles on the field
    public void DecrementCounters()
    {
        // only applies this color tile is present
        if (LevelManager.instance.hasElementObjective && LevelManager.instance.tileColorList.Contains(TileColor.LIGHTBLUE))
        {
            // Counters above 1 go down by one per call. A counter of 1 stays at 1, so none reaches
            // 0 here.
            for (int i = 0; i < xSize; i++)
            {
                for (int j = 0; j < ySize; j++)
                {
                    // decrement the tile count when ever possible
                    if (tiles[i, j].GetComponent<Tile>().GetAvuCounter() > 1)
                    {
                        tiles[i, j].GetComponent<Tile>().SetAvuCounter(tiles[i, j].GetComponent<Tile>().GetAvuCounter() - 1);
                    }
                }
            }
        }
    }

    // just gives us a gold bonus at the end if we have one
    private IEnumerator AvuCounterBonus()
    {
        // Each counter point on a basic element scores 100 times tileMultiplier, shown one at a
        // time. Example: a counter of 3 with a multiplier of 2 shows three scores of 200.
        for (int i = 0; i < xSize; i++)
        {
            for (int j = 0; j < ySize; j++)
            {
                // count all eligible counter conversions in game play count
                if (tiles[i, j].GetComponent<Tile>().type == TileType.BASIC_ELEMENT && tiles[i, j].GetComponent<Tile>().GetAvuCounter() > 0)
                {
                    int tileCount = tiles[i, j].GetComponent<Tile>().GetAvuCounter();
                    for(int k = 0; k < tileCount; k++)
                    {
                        AnimationHandler.instance.ShowScore(tiles[i, j]);
                        AnimationHandler.instance.AdjustScore(100 * AnimationHandler.instance.tileMultiplier);
                        yield return new WaitForSecondsRealtime(AnimationHandler.instance.bonusStaggerTime);
                    }
                }
            }
        }
        yield return new WaitForSecondsRealtime(AnimationHandler.instance.extraMovesStaggerTime);
    }

    // just decrements the special tiles one thru 8 for now
    public IEnumerator ClearSpecialTiles()
    {
        // Fires every special on the board, column by column. After each cell it waits until every
        // vacate has ended, so specials go off one cell at a time.
        for (int i = 0; i < xSize; i++)
        {
            for (int j = 0; j < ySize; j++)
            {
                // && binds tighter than ||, so the counter check applies only to MYSTERY_PRESENT;
                // the other types fire whatever their counter.
                if (tiles[i, j].GetComponent<Tile>().type == TileType.COCONUT || tiles[i, j].GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I || tiles[i, j].GetComponent<Tile>().type == TileType.WHIRLPOOL || tiles[i, j].GetComponent<Tile>().type == TileType.BUBBLE_BOMB_II || tiles[i, j].GetComponent<Tile>().type == TileType.MYSTERY_PRESENT && tiles[i, j].GetComponent<Tile>().GetSpecialTileCounter() > 0)
                {
                    // coconut 
                    if(tiles[i, j].GetComponent<Tile>().type == TileType.COCONUT)
                    {
                        StartCoroutine(Coconut(tiles[i, j]));
                    }
                    // bubble 1
                    if (tiles[i, j].GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I)
                    {
                        // the bubble bomb will accurately vacate the four tiles nearest its pos, decrebenting the available blocker count
                        StartCoroutine(BubbleBombBlast(tiles[i, j].GetComponent<Tile>().coordX, tiles[i, j].GetComponent<Tile>().coordY));
                    }
                    // whirlpool
                    if (tiles[i, j].GetComponent<Tile>().type == TileType.WHIRLPOOL)
                    {
                        // delay for "one sec before next cascade"
                        yield return new WaitForSecondsRealtime(0.75f);
                        // Each pass picks a random basic tile, and the same tile may be picked
                        // twice. StartCoroutine runs WhirlpoolVacancy up to its first yield at
                        // once, so every pick is queued before WhirlPoolEnqueueHandler empties the
                        // queue.
                        for (int k = 0; k < tiles[i, j].GetComponent<Tile>().GetSpecialTileCounter(); k++)
                        {
                            // vacate a random tile and then implode
                            StartCoroutine(WhirlpoolVacancy(tiles[i, j]));
                        }
                        // after finding a random coordinate, await whirlpool implosion
                        WhirlPoolEnqueueHandler();
                    }
                    // bubble 2 and 3
                    if (tiles[i, j].GetComponent<Tile>().type == TileType.BUBBLE_BOMB_II)
                    {
                        // Only doubleBubble1 sets off BubbleVsBubble. Any other BUBBLE_BOMB_II,
                        // doubleBubble2 among them, blasts on its own.
                        if (tiles[i, j] == doubleBubble1)
                        {
                            BubbleVsBubble(doubleBubble1, doubleBubble2);
                        }
                        else
                        {
                            StartCoroutine(BubbleBombBlast(tiles[i, j].GetComponent<Tile>().coordX, tiles[i, j].GetComponent<Tile>().coordY));
                        }
                    }
                }
                yield return new WaitUntil(() => coroutineCounter == 0);
            }
        }
        yield return new WaitUntil(() => coroutineCounter == 0);
    }

    // The whirlpool picks a random tile and puts it in the vacate queue, then waits for the implosion to take it.
    public IEnumerator WhirlpoolVacancy(GameObject whirlpool)
    {
        // Ends once the target has left the queue. A tile queued twice keeps it waiting until both
        // entries are dequeued.
        GameObject target = GetRandomValidTile();
        mysteryGiftVQueue.Enqueue(target);
        yield return new WaitUntil(() => !mysteryGiftVQueue.Contains(target));
    }

    // The whirlpool implosion: every tile in the vacate queue is vacated at once.
    void WhirlPoolEnqueueHandler()
    {
        // The count is taken before dequeuing, so every Vacate gets the same total.
        int count = mysteryGiftVQueue.Count;
        while (mysteryGiftVQueue.Count > 0)
        {
            StartCoroutine(Vacate(mysteryGiftVQueue.Dequeue(), count));
        }
    }

    /// <summary>
    /// Random.Range(1, 11) gives 1 to 10. That many random basic tiles turn into BUBBLE_BOMB_II,
    /// 0.25 s apart in real time; each is queued for vacating and counted toward a collect
    /// objective of its colour. A converted tile is no longer BASIC_ELEMENT, so it is not picked
    /// again.
    /// </summary>
    public IEnumerator BonusBubbles(GameObject tile)
    {
        // randomly decides where the reward will go and how many
        // up to eleven bombs can be scored
        int rand = UnityEngine.Random.Range(1, 11);
        GameObject tileToDet;
        // Held for the whole run, so a WaitUntil on coroutineCounter outlasts the last conversion.
        coroutineCounter++;

        for (int i = 0; i < rand; i++)
        {
            tileToDet = tile;
            yield return new WaitForSecondsRealtime(0.25f);

            // get random tile
            tileToDet = GetRandomValidTile();

            // assign to certain tile as a mystery
            tileToDet.GetComponent<Tile>().type = TileType.BUBBLE_BOMB_II;
            tileToDet.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = GetTileSprite(TileType.BUBBLE_BOMB_II, tileToDet.GetComponent<Tile>().color);

            // add to vacate queue
            mysteryGiftVQueue.Enqueue(tileToDet);
            var col = tileToDet.GetComponent<Tile>().color;

            // only applies when element objective is present
            if (LevelManager.instance.hasElementObjective && LevelManager.instance.tileColorList.Contains(col))
            {
                for (int j = 0; j < LevelManager.instance.objectiveList.Count; j++)
                {
                    if (LevelManager.instance.objectiveList[j].objType == ObjectiveType.COLLECT_ELEMENTS)
                    {
                        if (LevelManager.instance.objectiveList[j].collectionType == TileType.BASIC_ELEMENT && LevelManager.instance.objectiveList[j].collectionColor == col)
                        {
                            if (LevelManager.instance.objectiveList[j].targetCounter > 0)
                            {
                                // The counter stops at 0. Reaching 0 marks the objective met and
                                // swaps in its checkmark, and the shown count updates while the
                                // counter is 0 or above.
                                LevelManager.instance.objectiveList[j].targetCounter--;
                            }
                            if (LevelManager.instance.objectiveList[j].targetCounter <= 0)
                            {
                                GUIManager.instance.SwapCheckmark(LevelManager.instance.objectiveList[j].colorGlow, LevelManager.instance.objectiveList[j].colorCheckmark, col);
                                LevelManager.instance.objectiveIsMet[j] = true;
                                LevelManager.instance.targetElementMet = LevelManager.instance.ObjectivesMet();
                            }

                            if (LevelManager.instance.objectiveList[j].targetCounter >= 0)
                            {
                                GUIManager.instance.UpdateElementCounts(LevelManager.instance.objectiveGlows[j], LevelManager.instance.objectiveList[j].targetCounter);
                            }
                        }
                    }
                }
            }
        }
        coroutineCounter--;
        StopCoroutine(BonusBubbles(tile));
        yield return null;
    }

    /// <summary>
    /// Each pass sends a butterfly toward the tile chosen on the previous pass (the first goes
    /// toward randomTile), then picks and clears a new random tile and counts it toward a collect
    /// objective of its colour. Runs while currentMoves is above 0; this loop does not lower it.
    /// </summary>
    public IEnumerator CreateButterflies(int movesLeft, GameObject randomTile)
    {
        // play the birth sound, fly, vacate random tile, decrement moves left index, then destroy
        int butterflyStaggerID = 0;
        while(AnimationHandler.instance.currentMoves > 0)
        {
            // play the sound
            if (butterflyStaggerID == 0)
            {
                // The sound plays on every other butterfly: the first, the third, the fifth and so
                // on.
                SoundHandler.instance.TriggerSpecialOperation(TileType.BUTTERFLY);
            }
            butterflyStaggerID++;
            if(butterflyStaggerID == 2)
            {
                butterflyStaggerID = 0;
            }
            StartCoroutine(FlyBonusButterfly(movesLeft, randomTile));

            randomTile = GetRandomValidTile();

            // animate so we have a delay or we can just wait some secs before destroying it
            AnimationHandler.instance.TriggerButterfly(200, 500, dummyTile);
            
            yield return new WaitForSecondsRealtime(0.01f);
            // Waited for, so each tile's clear animation ends before the next butterfly is sent.
            yield return StartCoroutine(DestroyMatchedTilesAt(randomTile.GetComponent<Tile>().coordX, randomTile.GetComponent<Tile>().coordY));

            if (LevelManager.instance.hasElementObjective && LevelManager.instance.tileColorList.Contains(randomTile.GetComponent<Tile>().color))
            {
                for (int k = 0; k < LevelManager.instance.objectiveList.Count; k++)
                {
                    if (LevelManager.instance.objectiveList[k].objType == ObjectiveType.COLLECT_ELEMENTS)
                    {
                        
                        if (LevelManager.instance.objectiveList[k].collectionType == TileType.BASIC_ELEMENT && LevelManager.instance.objectiveList[k].collectionColor == randomTile.GetComponent<Tile>().color)
                        {
                            if (LevelManager.instance.objectiveList[k].targetCounter > 0)
                            {
                                Debug.Log("ERRR");
                                LevelManager.instance.objectiveList[k].targetCounter--;
                            }
                            if (LevelManager.instance.objectiveList[k].targetCounter <= 0)
                            {
                                GUIManager.instance.SwapCheckmark(LevelManager.instance.objectiveList[k].colorGlow, LevelManager.instance.objectiveList[k].colorCheckmark, randomTile.GetComponent<Tile>().color);
                                LevelManager.instance.objectiveIsMet[k] = true;
                                LevelManager.instance.targetElementMet = LevelManager.instance.ObjectivesMet();
                            }

                            if (LevelManager.instance.objectiveList[k].targetCounter >= 0)
                            {
                                GUIManager.instance.UpdateElementCounts(LevelManager.instance.objectiveGlows[k], LevelManager.instance.objectiveList[k].targetCounter);
                            }
                        }
                    }
                }
            }
            yield return new WaitForSecondsRealtime(0.01f);
        }
        StopCoroutine(CreateButterflies(movesLeft, randomTile));
        yield return null;
    }

    // Destroys the tile at x, y as a match does and waits for its clear animation.
    public IEnumerator DestroyMatchedTilesAt(int x, int y)
    {
        // The tile goes through the match path as a three-match clear, with null as the third
        // argument.
        CheckMatchedTiles(tiles[x, y], AnimationMatchType.MATCH_THREE_CLEAR, null);
        // Uses scaled time, so a timeScale of 0 holds it, unlike the real-time waits.
        yield return new WaitForSeconds(AnimationHandler.instance.tileDestroyTime);
    }
}
