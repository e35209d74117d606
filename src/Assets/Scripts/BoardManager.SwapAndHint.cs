/*
 * Drives what happens after a player swaps two tiles, clears a whole column, turns part of a match
 * into a special tile, and searches the board for a move to hint at. StartTypeOfSwap runs match
 * detection, then either swaps the tiles back or charges a move, waits for every CreateSpecialTile
 * run to finish through the shared coroutineCounter, and refills the board with FindNullTiles.
 * ClearColumn and CreateSpecialTile both hand their tiles to CheckMatchedTiles. StartMatchHint
 * scans the tiles grid for one-move patterns and plays a hint on one of them after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class BoardManager : MonoBehaviour {

    #region TypeOfSwap
    /// <summary>
    /// Runs a full player swap. Match detection must finish before matchCount is read, and the
    /// refill must wait until all special-tile coroutines are done.
    /// </summary>
    public IEnumerator StartTypeOfSwap(GameObject clickedTile, GameObject swappedTile){
        yield return StartCoroutine(NormalMatches(clickedTile , swappedTile));

        // A swap that made no match is undone only when it was a direct player move; during
        // cascades or the magic switch the tiles stay where they are.
        if (matchCount == 0 && !cascading && !magicSwitchMode) {
			yield return StartCoroutine (SwapHandler.instance.SwapBack ());
            SoundManager.instance.PlaySound("NoMatch");
		}
        else
        {
            // A move is charged only for a direct swap that matched; cascades and magic switches
            // cost nothing.
            if (matchCount > 0 && !cascading && !magicSwitchMode)
            {
                GUIManager.instance.MoveCounter--;
                SoundManager.instance.PlaySound("Match");
                Debug.Log("<b> LOG: SOUND for the MATCH is played </b>");
            }
        }

		// The magic switch lasts for one swap; clearing IsShifting here lets input resume after
		// it.
		if (magicSwitchMode) {
			magicSwitchMode = false;
			IsShifting = false;
		}
		
		// CreateSpecialTile raises coroutineCounter on entry and lowers it on exit, so this waits
		// until every special-tile creation started by the matches has finished. The extra half
		// second follows that.
		yield return new WaitUntil (() => coroutineCounter == 0);
		yield return new WaitForSeconds (0.5f);

        // Destroy is deferred by Unity until later in the frame, so childCount does not shrink
        // during this loop and every child under dummyParent is visited.
        for (int i = 0; i < dummyParent.childCount; i++)
        {
            Destroy(dummyParent.GetChild(i).gameObject);
            
        }


        StopCoroutine(FindNullTiles());

        // matchCount is reset before the refill, so later reads start from zero for the next
        // round.
        if (matchCount > 0)
        {
            matchCount = 0;
            yield return StartCoroutine(FindNullTiles());
        }
       
    }
    #endregion

    #region CleaningUpNullTiles
	/// <summary>
	/// Thin coroutine wrapper so other code can wait on the refill pass without starting
	/// FindNullTiles itself.
	/// </summary>
	public IEnumerator CleanUpNullTiles(){
		yield return StartCoroutine (FindNullTiles ());
	}
    #endregion

    #region ColumnClear
	/// <summary>
	/// Clears every eligible tile in the tapped tile's column, scores them as one batch, then
	/// passes each to CheckMatchedTiles with the plain clear animation.
	/// </summary>
	public IEnumerator ClearColumn(GameObject tile){
		int x = tile.GetComponent<Tile> ().coordX;
		int y = tile.GetComponent<Tile> ().coordY;
		List<GameObject> columnTiles = new List<GameObject> ();
		// comboScore is set just for the ScoreCalculator call below and is reset to 0 right after
		// it.
		comboScore = 2;

		// Walks outward from row y, so nearer tiles come first. The tile itself is taken at i == 0
		// from the lower branch only. Example with ySize 9 and y 3: order is 3, then 2 and 4, 1
		// and 5, 0 and 6, then only 7 and 8 once y - i is negative.
		for (int i = 0; i < ySize; i++) {
			if (y - i >= 0) {
				TileType lowerType = tiles [x, y - i].GetComponent<Tile> ().type;
				// Blockers and collectible types are left out, so they are neither counted nor
				// cleared by a column blast.
				if (lowerType != TileType.BUBBLE_BOMB_II && lowerType != TileType.WOOD && lowerType != TileType.FLOWER &&
					lowerType != TileType.HONEYPOT && lowerType != TileType.RABBIT && lowerType != TileType.CARROT) {
					columnTiles.Add (tiles [x, y - i]);
					noOfMatches++;
					noOfElementsRemoved++;
				}
			}
			if (y + i < ySize && i != 0) {
				TileType upperType = tiles [x, y + i].GetComponent<Tile> ().type;
				if (upperType != TileType.BUBBLE_BOMB_II && upperType != TileType.WOOD && upperType != TileType.FLOWER &&
					upperType != TileType.HONEYPOT && upperType != TileType.RABBIT && upperType != TileType.CARROT) {
					columnTiles.Add (tiles [x, y + i]);
					noOfMatches++;
					noOfElementsRemoved++;
				}
			}
		}

		// Score is added once for the whole column, before any tile is cleared. Then the per-match
		// counters and specialSprite are reset so the next match starts clean.
		GUIManager.instance.Score += ScoreCalculator ();
		noOfMatches = 0;
		comboScore = 0;
		specialSprite = null;

		// Yields after each tile, so the clears are spread out in time rather than all issued
		// together.
		for (int i = 0; i < columnTiles.Count; i++) {
			CheckMatchedTiles (columnTiles [i], AnimationMatchType.MATCH_THREE_CLEAR, null);
			yield return new WaitForSeconds (0f);
		}
	}
    #endregion

    #region SpecialTileCreation
	/// <summary>
	/// Turns one tile of a match into a special tile when specialSprite is set, plays its push-out,
	/// then clears the whole match. coroutineCounter brackets the body so StartTypeOfSwap waits for
	/// it.
	/// </summary>
	public IEnumerator CreateSpecialTile(List<GameObject> matchedTiles, GameObject clickedTile, GameObject swappedTile){
		coroutineCounter++;

		AnimationMatchType tempAnimType = AnimationMatchType.NIL;
		TileType tempTileType = TileType.BASIC_ELEMENT;
		GameObject special = null;

		// When specialSprite is null, every pass takes the last branch and the match clears with
		// MATCH_THREE_CLEAR. Otherwise the anim type comes from the tile type of specialSprite.
		for (int i = 0; i < matchedTiles.Count; i++) {
			if (!cascading && specialSprite != null) {
				tempTileType = GetTileType (specialSprite);
				tempAnimType = GetAnimType (tempTileType);
				// On a direct swap the special tile belongs where the player moved. Only the
				// clicked or swapped tile qualifies, and if both are in the list the later one
				// wins.
				if (matchedTiles [i].GetInstanceID () == clickedTile.GetInstanceID () || matchedTiles [i].GetInstanceID () == swappedTile.GetInstanceID ()) {
					// A tile that is already special is not overwritten. Another tile of the same
					// match gets the new type instead.
					if (matchedTiles [i].GetComponent<Tile> ().type != TileType.BASIC_ELEMENT) {
						// randomList 1 picks a tile before i and 2 picks one after it. The first
						// entry can only look forward and the last only backward. Example with
						// Count 4 and i 2: 1 gives index 0 or 1, 2 gives index 3.
						int randomList = (i == 0) ? 2 : (i == matchedTiles.Count - 1) ? 1 : UnityEngine.Random.Range (1, 3);
						int index = (randomList == 1) ? UnityEngine.Random.Range (0, i) : UnityEngine.Random.Range (i + 1, matchedTiles.Count);

						// Conversion order: set the Element sprite, then SetTileData, CheckLayers
						// and CheckAdjacentStones on that tile, then set createdTile.
						matchedTiles [index].transform.Find ("Element").GetComponent<SpriteRenderer> ().sprite = specialSprite;
						SetTileData (matchedTiles [index]);
						CheckLayers (matchedTiles [index]);
						CheckAdjacentStones (matchedTiles [index]);
						matchedTiles [index].GetComponent<Tile> ().createdTile = true;
						special = matchedTiles [index];
					} else {
						matchedTiles [i].transform.Find ("Element").GetComponent<SpriteRenderer> ().sprite = specialSprite;
						SetTileData (matchedTiles [i]);
						CheckLayers (matchedTiles [i]);
						CheckAdjacentStones (matchedTiles [i]);
						matchedTiles [i].GetComponent<Tile> ().createdTile = true;
						special = matchedTiles [i];
					}
				}
			} else if (cascading && specialSprite != null) {
				tempTileType = GetTileType (specialSprite);
				tempAnimType = GetAnimType (tempTileType);

				// During cascades there is no player-moved tile, so the first tile of the match is
				// used, or a random later one if it is already special.
				if (i == 0) {
					if (matchedTiles [i].GetComponent<Tile> ().type != TileType.BASIC_ELEMENT) {
						int index = UnityEngine.Random.Range (i + 1, matchedTiles.Count);

						matchedTiles [index].transform.Find ("Element").GetComponent<SpriteRenderer> ().sprite = specialSprite;
						SetTileData (matchedTiles [index]);
						CheckLayers (matchedTiles [index]);
						CheckAdjacentStones (matchedTiles [index]);
						matchedTiles [index].GetComponent<Tile> ().createdTile = true;
						special = matchedTiles [index];
					} else {
						matchedTiles [i].transform.Find ("Element").GetComponent<SpriteRenderer> ().sprite = specialSprite;
						SetTileData (matchedTiles [i]);
						CheckLayers (matchedTiles [i]);
						CheckAdjacentStones (matchedTiles [i]);
						matchedTiles [i].GetComponent<Tile> ().createdTile = true;
						special = matchedTiles [i];
					}
				}
			} else {
				tempAnimType = AnimationMatchType.MATCH_THREE_CLEAR;
			}
		}

		// The push-out of the new special tile is awaited before any tile of the match is cleared.
		if (special != null) {
			yield return StartCoroutine (AnimationHandler.instance.PushOutEffect (special));
			yield return new WaitForSeconds (0f);
		}

		// Every tile, including the new special one, goes through CheckMatchedTiles with the
		// special tile passed along.
		for (int i = 0; i < matchedTiles.Count; i++) {
			CheckMatchedTiles (matchedTiles [i], tempAnimType, special);
		}

		// createdTile stays true only for the CheckMatchedTiles pass above and is cleared once
		// that pass has run.
		if (special != null) {
			special.GetComponent<Tile> ().createdTile = false;
		}

		coroutineCounter--;
	}
    #endregion

    #region MatchHintIMP
    /// <summary>
    /// Starts the match hint.
    /// </summary>
    /// <returns>The match hint.</returns>
    public IEnumerator StartMatchHint()
    {
        // Each entry is one three-tile hint: the current tile plus two same-colour tiles that one
        // swap could line up with it.
        List<List<GameObject>> matches = new List<List<GameObject>>();
        for (int x = 0; x < xSize; x++)
        {
            for (int y = 0; y < ySize; y++)
            {
                // Every cell is a possible anchor. WHIRLPOOL and CANDY tiles are skipped as
                // anchors, and tiles with colour NONE never match.
                Tile m_Tile = tiles[x, y].GetComponent<Tile>();
                //Special tile or candy
                if (m_Tile.type == TileType.WHIRLPOOL || m_Tile.type == TileType.CANDY)
                    continue;
                //If any of the 16 possibilities are triggered, add tiles to a list
                #region sixteenPossibilities
                if (x + 1 < xSize && (y + 2) < ySize)
                {
                    if (m_Tile.color != TileColor.NONE)
                    {
                        // Vertical near-misses in column x: two stacked tiles plus one tile beside
                        // row y + 2. Moving that tile from x + 1 or x - 1 into (x, y + 2)
                        // completes three in a column. Each bounds test guards every index its
                        // pattern reads.
                        if (tiles[x, y + 1].GetComponent<Tile>().color == m_Tile.color
                            && tiles[x + 1, y + 2].GetComponent<Tile>().color == m_Tile.color)
                        {
                            List<GameObject> args = new List<GameObject>();
                            args.Add(tiles[x, y]);
                            args.Add(tiles[x, y + 1]);
                            args.Add(tiles[x + 1, y + 2]);
                            matches.Add(args);
                        }
                    }
                }

                if (x - 1 >= 0 && (y + 2) < ySize)
                {
                    if (m_Tile.color != TileColor.NONE)
                    {
                        if (tiles[x, y + 1].GetComponent<Tile>().color == m_Tile.color
                            && tiles[x - 1, y + 2].GetComponent<Tile>().color == m_Tile.color)
                        {
                            List<GameObject> args = new List<GameObject>();
                            args.Add(tiles[x, y]);
                            args.Add(tiles[x, y + 1]);
                            args.Add(tiles[x - 1, y + 2]);
                            matches.Add(args);
                        }
                    }
                }

                if (x - 1 >= 0 && (y + 2) < ySize)
                {
                    if (m_Tile.color != TileColor.NONE)
                    {
                        // The anchor is the odd one out: two tiles stacked in the next column, so
                        // moving (x, y) sideways makes three in that column.
                        if (tiles[x - 1, y + 1].GetComponent<Tile>().color == m_Tile.color
                            && tiles[x - 1, y + 2].GetComponent<Tile>().color == m_Tile.color)
                        {
                            List<GameObject> args = new List<GameObject>();
                            args.Add(tiles[x, y]);
                            args.Add(tiles[x - 1, y + 1]);
                            args.Add(tiles[x - 1, y + 2]);
                            matches.Add(args);
                        }
                    }
                }

                if (x + 1 < xSize && (y + 2) < ySize)
                {
                    if (m_Tile.color != TileColor.NONE)
                    {
                        if (tiles[x + 1, y + 1].GetComponent<Tile>().color == m_Tile.color
                            && tiles[x + 1, y + 2].GetComponent<Tile>().color == m_Tile.color)
                        {
                            List<GameObject> args = new List<GameObject>();
                            args.Add(tiles[x, y]);
                            args.Add(tiles[x + 1, y + 1]);
                            args.Add(tiles[x + 1, y + 2]);
                            matches.Add(args);
                        }
                    }
                }

                if (x + 1 < xSize && (y + 2) < ySize)
                {
                    if (m_Tile.color != TileColor.NONE)
                    {
                        // Middle tile offset: (x, y) and (x, y + 2) match, and the tile beside row
                        // y + 1 could slide into the gap.
                        if (tiles[x + 1, y + 1].GetComponent<Tile>().color == m_Tile.color
                            && tiles[x, y + 2].GetComponent<Tile>().color == m_Tile.color)
                        {
                            List<GameObject> args = new List<GameObject>();
                            args.Add(tiles[x, y]);
                            args.Add(tiles[x + 1, y + 1]);
                            args.Add(tiles[x, y + 2]);
                            matches.Add(args);
                        }
                    }
                }

                if (x - 1 >= 0 && (y + 2) < ySize)
                {
                    if (m_Tile.color != TileColor.NONE)
                    {
                        if (tiles[x - 1, y + 1].GetComponent<Tile>().color == m_Tile.color
                            && tiles[x, y + 2].GetComponent<Tile>().color == m_Tile.color)
                        {
                            List<GameObject> args = new List<GameObject>();
                            args.Add(tiles[x, y]);
                            args.Add(tiles[x - 1, y + 1]);
                            args.Add(tiles[x, y + 2]);
                            matches.Add(args);
                        }
                    }
                }

                if ((x + 2) < xSize && y + 1 < ySize)
                {
                    if (m_Tile.color != TileColor.NONE)
                    {
                        // Horizontal versions of the same shapes, with rows and columns swapped.
                        // Here two tiles lie in row y and the third sits one row above or below
                        // column x + 2.
                        if (tiles[x + 1, y].GetComponent<Tile>().color == m_Tile.color
                            && tiles[x + 2, y + 1].GetComponent<Tile>().color == m_Tile.color)
                        {
                            List<GameObject> args = new List<GameObject>();
                            args.Add(tiles[x, y]);
                            args.Add(tiles[x + 1, y]);
                            args.Add(tiles[x + 2, y + 1]);
                            matches.Add(args);
                        }
                    }
                }

                if ((x + 2) < xSize && (y - 1) >= 0)
                {
                    if (m_Tile.color != TileColor.NONE)
                    {
                        if (tiles[x + 1, y].GetComponent<Tile>().color == m_Tile.color
                            && tiles[x + 2, y - 1].GetComponent<Tile>().color == m_Tile.color)
                        {
                            List<GameObject> args = new List<GameObject>();
                            args.Add(tiles[x, y]);
                            args.Add(tiles[x + 1, y]);
                            args.Add(tiles[x + 2, y - 1]);
                            matches.Add(args);
                        }
                    }
                }

                if ((x + 2) < xSize && (y + 1) < ySize)
                {
                    if (m_Tile.color != TileColor.NONE)
                    {
                        // Middle offset, horizontal: (x, y) and (x + 2, y) match, and (x + 1, y ±
                        // 1) could drop into the gap.
                        if (tiles[x + 1, y + 1].GetComponent<Tile>().color == m_Tile.color
                            && tiles[x + 2, y].GetComponent<Tile>().color == m_Tile.color)
                        {
                            List<GameObject> args = new List<GameObject>();
                            args.Add(tiles[x, y]);
                            args.Add(tiles[x + 1, y + 1]);
                            args.Add(tiles[x + 2, y]);
                            matches.Add(args);
                        }
                    }
                }

                if ((x + 2) < xSize && (y - 1) >= 0)
                {
                    if (m_Tile.color != TileColor.NONE)
                    {
                        if (tiles[x + 1, y - 1].GetComponent<Tile>().color == m_Tile.color
                            && tiles[x + 2, y].GetComponent<Tile>().color == m_Tile.color)
                        {
                            List<GameObject> args = new List<GameObject>();
                            args.Add(tiles[x, y]);
                            args.Add(tiles[x + 1, y - 1]);
                            args.Add(tiles[x + 2, y]);
                            matches.Add(args);
                        }
                    }
                }

                if ((x + 2) < xSize && (y + 1) < ySize)
                {
                    if (m_Tile.color != TileColor.NONE)
                    {
                        // Anchor odd one out, horizontal: two tiles side by side in row y ± 1, so
                        // moving (x, y) up or down makes three.
                        if (tiles[x + 1, y + 1].GetComponent<Tile>().color == m_Tile.color
                            && tiles[x + 2, y + 1].GetComponent<Tile>().color == m_Tile.color)
                        {
                            List<GameObject> args = new List<GameObject>();
                            args.Add(tiles[x, y]);
                            args.Add(tiles[x + 1, y + 1]);
                            args.Add(tiles[x + 2, y + 1]);
                            matches.Add(args);
                        }
                    }
                }

                if ((x + 2) < xSize && (y - 1) >= 0)
                {
                    if (m_Tile.color != TileColor.NONE)
                    {
                        if (tiles[x + 1, y - 1].GetComponent<Tile>().color == m_Tile.color
                            && tiles[x + 2, y - 1].GetComponent<Tile>().color == m_Tile.color)
                        {
                            List<GameObject> args = new List<GameObject>();
                            args.Add(tiles[x, y]);
                            args.Add(tiles[x + 1, y - 1]);
                            args.Add(tiles[x + 2, y - 1]);
                            matches.Add(args);
                        }
                    }
                }

                if ((y + 3) < ySize)
                {
                    if (m_Tile.color != TileColor.NONE)
                    {
                        // Gap patterns along a line of four: three matching tiles with one gap,
                        // where the lone tile slides in along the line. Example: tiles at rows y,
                        // y + 1 and y + 3 need the y + 3 tile moved to y + 2.
                        if (tiles[x, y + 1].GetComponent<Tile>().color == m_Tile.color
                            && tiles[x, y + 3].GetComponent<Tile>().color == m_Tile.color)
                        {
                            List<GameObject> args = new List<GameObject>();
                            args.Add(tiles[x, y]);
                            args.Add(tiles[x, y + 1]);
                            args.Add(tiles[x, y + 3]);
                            matches.Add(args);
                        }
                    }
                }

                if ((y + 3) < ySize)
                {
                    if (m_Tile.color != TileColor.NONE)
                    {
                        if (tiles[x, y + 2].GetComponent<Tile>().color == m_Tile.color
                            && tiles[x, y + 3].GetComponent<Tile>().color == m_Tile.color)
                        {
                            List<GameObject> args = new List<GameObject>();
                            args.Add(tiles[x, y]);
                            args.Add(tiles[x, y + 2]);
                            args.Add(tiles[x, y + 3]);
                            matches.Add(args);
                        }
                    }
                }

                if ((x + 3) < xSize)
                {
                    if (m_Tile.color != TileColor.NONE)
                    {
                        if (tiles[x + 1, y].GetComponent<Tile>().color == m_Tile.color
                            && tiles[x + 3, y].GetComponent<Tile>().color == m_Tile.color)
                        {
                            List<GameObject> args = new List<GameObject>();
                            args.Add(tiles[x, y]);
                            args.Add(tiles[x + 1, y]);
                            args.Add(tiles[x + 3, y]);
                            matches.Add(args);
                        }
                    }
                }

                if ((x + 3) < xSize)
                {
                    if (m_Tile.color != TileColor.NONE)
                    {
                        if (tiles[x + 2, y].GetComponent<Tile>().color == m_Tile.color
                            && tiles[x + 3, y].GetComponent<Tile>().color == m_Tile.color)
                        {
                            List<GameObject> args = new List<GameObject>();
                            args.Add(tiles[x, y]);
                            args.Add(tiles[x + 2, y]);
                            args.Add(tiles[x + 3, y]);
                            matches.Add(args);
                        }
                    }
                }
                #endregion
            }
        }

        //no possible match: no hint
        if (matches.Count == 0)
        {
            // hintCoroutine is cleared on both exits, so it is null whenever no scan is running.
            hintCoroutine = null;
            yield break;
        }

        // One candidate is picked at random. Clearing the outer list drops only its references, so
        // the chosen inner list in hintTiles stays intact.
        hintTiles = matches[UnityEngine.Random.Range(0, matches.Count)];
        matches.Clear();

        // The hint shows only after five seconds, using the tiles chosen before the wait.
        yield return new WaitForSeconds(5);
        StartMatchHintAnim(hintTiles);
        hintCoroutine = null;

        yield break;
    }
    #endregion
}
