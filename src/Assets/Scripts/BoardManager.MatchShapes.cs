/*
 * Scans the whole tile grid cell by cell. At each non-empty cell it tests a fixed list of
 * same-colour shapes anchored there, from the largest down to a plain line of three. The first
 * shape that fits is collected into a list and scored through ScoreCalculator while the shared
 * noOfMatches and comboScore fields hold its size and weight. That list is then handed, with the
 * swapped pair, to the ClearMatches coroutine. Each shape also sets the specialSprite field to a
 * coloured candy, a whirlpool, a bubble bomb, a butterfly, a line bomb or null. After every clear
 * the scan waits for ClearMatches to finish and for coroutineCounter to read zero, then moves on
 * to the next cell.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class BoardManager : MonoBehaviour {
	/// <summary>
	/// Coroutine, so it has to be run with StartCoroutine. It yields only after a shape is found,
	/// so on a board with no matches it runs to completion inside the frame it starts. clickedTile
	/// and swappedTile are not read here and pass straight to every ClearMatches call.
	/// </summary>
	IEnumerator CheckForMatches (GameObject clickedTile, GameObject swappedTile) {
		// Each shape below is described relative to the anchor cell (x, y). Bounds tests come
		// first in every condition, and && stops at the first false one, so no out-of-range
		// neighbour is ever read from tiles.
		for (int x = 0; x < xSize; x++) 
		{
			// y is the inner loop, so a whole column of anchors is tried before x moves on. Shapes
			// anchored in lower columns are therefore found and cleared first.
			for (int y = 0; y < ySize; y++) 
			{
				// Only the anchor is tested for an empty Element sprite. Every neighbour must
				// equal the anchor's colour, which each branch requires to be other than NIL, so a
				// NIL-coloured neighbour can never complete a shape.
				if (tiles [x, y].transform.Find ("Element").GetComponent<SpriteRenderer> ().sprite != null) 
				{
					// Read anew for each cell. After a clear the scan keeps going from the next
					// cell, and cells already visited in this pass are not tried again.
					Tile currentTile = tiles [x, y].GetComponent<Tile> ();

					// Else-if stops at the first true test, so branch order decides which shape
					// wins at an anchor. Six-tile crosses come before the straight five, fives
					// before the L, T and block shapes, and those before the lines of four and
					// three. This first cross is five in a row along x plus (x + 2, y + 1) beside
					// the middle. With xSize = 8 it can anchor only at x 0 to 3, since x = 4 would
					// need column 8.
					if ((x + 4 < xSize) && (y + 1 < ySize) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
						&& (tiles [x + 1, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x + 2, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x + 2, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y + 1].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x + 3, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 3, y].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x + 4, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 4, y].GetComponent<Tile> ().color == currentTile.color)) 
					{
						// A weight of 2 marks every shape of five or more tiles and the plain 2x2
						// block. Lines of four and three use 1. The value lasts only until the
						// reset after scoring.
						comboScore = 2;

						// A fresh list for each match, so tiles from an earlier clear are never
						// passed again.
						List<GameObject> match = new List<GameObject> ();
						// Candy in the anchor's colour. Only the four six-tile crosses choose this
						// sprite.
						specialSprite = GetTileSprite (TileType.CANDY, currentTile.color);

						// Tiles go in the order the condition checked them, with the side tile
						// placed after the middle of the run. ClearMatches receives exactly these
						// six objects.
						match.Add (tiles [x, y]);
						match.Add (tiles [x + 1, y]);
						match.Add (tiles [x + 2, y]);
						match.Add (tiles [x + 2, y + 1]);
						match.Add (tiles [x + 3, y]);
						match.Add (tiles [x + 4, y]);

						// noOfMatches goes up by this match's count (6 here) just before
						// ScoreCalculator runs. noOfElementsRemoved keeps a running total that
						// this method never resets.
						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						// ScoreCalculator runs while noOfMatches and comboScore still hold this
						// match's values. The result is added to the score on the GUIManager
						// instance.
						GUIManager.instance.Score += ScoreCalculator ();
						// Both fields go back to zero straight after scoring, so the next match's
						// += does not build on this one's count.
						noOfMatches = 0;
						comboScore = 0;

						// Yielding the StartCoroutine result suspends this scan until ClearMatches
						// has run to its end.
						yield return StartCoroutine(ClearMatches (match, clickedTile, swappedTile));
						// Then it waits until the shared coroutineCounter reads zero. The loop
						// then moves to the next y, not back to the start of the board.
						yield return new WaitUntil (()=> (coroutineCounter == 0));
					}
					else if ((x + 4 < xSize) && (y - 1 >= 0) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
						&& (tiles [x + 1, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x + 2, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x + 2, y - 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y - 1].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x + 3, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 3, y].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x + 4, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 4, y].GetComponent<Tile> ().color == currentTile.color)) 
					{
						// Mirror of the first cross: the same five-run along x, with the side tile
						// below the middle at (x + 2, y - 1). The anchor row must be 1 or higher,
						// so y = 0 fails the y - 1 >= 0 test before any array is read.
						comboScore = 2;

						List<GameObject> match = new List<GameObject> ();
						// Same coloured candy as the first cross.
						specialSprite = GetTileSprite (TileType.CANDY, currentTile.color);

						match.Add (tiles [x, y]);
						match.Add (tiles [x + 1, y]);
						match.Add (tiles [x + 2, y]);
						// The side tile again follows the middle tile, giving six entries in all.
						match.Add (tiles [x + 2, y - 1]);
						match.Add (tiles [x + 3, y]);
						match.Add (tiles [x + 4, y]);

						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						GUIManager.instance.Score += ScoreCalculator ();
						noOfMatches = 0;
						comboScore = 0;

						// Same closing sequence as every branch: ClearMatches runs to its end
						// first, then the scan waits for coroutineCounter to return to zero.
						yield return StartCoroutine(ClearMatches (match, clickedTile, swappedTile));
						yield return new WaitUntil (()=> (coroutineCounter == 0)); 
					}
					else if ((y + 4 < ySize) && (x - 1 >= 0) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
						&& (tiles [x, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 1].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x, y + 2].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 2].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x - 1, y + 2].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x - 1, y + 2].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x, y + 3].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 3].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x, y + 4].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 4].GetComponent<Tile> ().color == currentTile.color)) 
					{
						// Vertical cross: five in a column from the anchor through y + 4, with the
						// side tile at (x - 1, y + 2) beside the middle. Column 0 is ruled out by
						// x - 1 >= 0. With ySize = 9 the anchor row can be 0 to 4.
						comboScore = 2;

						List<GameObject> match = new List<GameObject> ();
						specialSprite = GetTileSprite (TileType.CANDY, currentTile.color);

						match.Add (tiles [x, y]);
						match.Add (tiles [x, y + 1]);
						match.Add (tiles [x, y + 2]);
						// The side tile is added after the middle of the column.
						match.Add (tiles [x - 1, y + 2]);
						match.Add (tiles [x, y + 3]);
						match.Add (tiles [x, y + 4]);

						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						GUIManager.instance.Score += ScoreCalculator ();
						noOfMatches = 0;
						comboScore = 0;

						yield return StartCoroutine(ClearMatches (match, clickedTile, swappedTile));
						yield return new WaitUntil (()=> (coroutineCounter == 0));

					}
					else if ((y + 4 < ySize) && (x + 1 < xSize) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
						&& (tiles [x, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 1].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x, y + 2].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 2].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x + 1, y + 2].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y + 2].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x, y + 3].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 3].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x, y + 4].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 4].GetComponent<Tile> ().color == currentTile.color)) 
					{
						// Vertical cross with the side tile on the other side of the middle, at (x
						// + 1, y + 2). It needs x + 1 < xSize, so the last column cannot anchor
						// it.
						comboScore = 2;

						List<GameObject> match = new List<GameObject> ();
						// Last of the four branches that give a candy sprite.
						specialSprite = GetTileSprite (TileType.CANDY, currentTile.color);

						match.Add (tiles [x, y]);
						match.Add (tiles [x, y + 1]);
						match.Add (tiles [x, y + 2]);
						match.Add (tiles [x + 1, y + 2]);
						match.Add (tiles [x, y + 3]);
						match.Add (tiles [x, y + 4]);

						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						GUIManager.instance.Score += ScoreCalculator ();
						noOfMatches = 0;
						comboScore = 0;

						yield return StartCoroutine(ClearMatches (match, clickedTile, swappedTile));
						yield return new WaitUntil (()=> (coroutineCounter == 0));
					}
					else if ((x + 4 < xSize) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
						&& (tiles [x + 1, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x + 2, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x + 3, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 3, y].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x + 4, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 4, y].GetComponent<Tile> ().color == currentTile.color))
					{
						// Plain five in a row along x, with nothing beside it. It is reached when
						// neither side tile of the row crosses matched, or when the anchor row is
						// an edge where one of those side tiles falls outside the grid.
						comboScore = 2;

						List<GameObject> match = new List<GameObject> ();
						// Whirlpool sprite with NIL colour. Both straight fives give this, the
						// only special that does not take the anchor's colour.
						specialSprite = GetTileSprite (TileType.WHIRLPOOL, TileColor.NIL);

						match.Add (tiles [x, y]);
						match.Add (tiles [x + 1, y]);
						match.Add (tiles [x + 2, y]);
						match.Add (tiles [x + 3, y]);
						match.Add (tiles [x + 4, y]);

						// noOfMatches becomes 5 for this shape.
						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						GUIManager.instance.Score += ScoreCalculator ();
						noOfMatches = 0;
						comboScore = 0;

						yield return StartCoroutine(ClearMatches (match, clickedTile, swappedTile));
						yield return new WaitUntil (()=> (coroutineCounter == 0));
					}
						else if ((y + 4 < ySize) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
						&& (tiles [x, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 1].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x, y + 2].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 2].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x, y + 3].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 3].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x, y + 4].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 4].GetComponent<Tile> ().color == currentTile.color)) 
					{
						// Plain five in a column from the anchor through y + 4, tried only after
						// both vertical crosses and the row of five have failed.
						comboScore = 2;

						List<GameObject> match = new List<GameObject> ();
						// Same colourless whirlpool as the row of five.
						specialSprite = GetTileSprite (TileType.WHIRLPOOL, TileColor.NIL);

						match.Add (tiles [x, y]);
						match.Add (tiles [x, y + 1]);
						match.Add (tiles [x, y + 2]);
						match.Add (tiles [x, y + 3]);
						match.Add (tiles [x, y + 4]);

						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						GUIManager.instance.Score += ScoreCalculator ();
						noOfMatches = 0;
						comboScore = 0;

						yield return StartCoroutine(ClearMatches (match, clickedTile, swappedTile));
						yield return new WaitUntil (()=> (coroutineCounter == 0));
					}
					else if ((x + 2 < xSize) && (y + 2 < ySize) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
							&& (tiles [x + 1, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 2, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 1].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x, y + 2].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 2].GetComponent<Tile> ().color == currentTile.color)) 
					{
						// First of the five-tile L and T shapes, all of which give a bubble bomb.
						// This L has its corner at the anchor: a row of three along x and a column
						// of three along y sharing (x, y). Example: anchor (2, 3) with the same
						// colour at (3, 3), (4, 3), (2, 4) and (2, 5).
						comboScore = 2;

						List<GameObject> match = new List<GameObject> ();
						// The colour is read again from tiles[x, y], the same component as
						// currentTile, so the bomb takes the anchor's colour.
						specialSprite = GetTileSprite (TileType.BUBBLE_BOMB_I, tiles [x, y].GetComponent<Tile> ().color);

						match.Add (tiles [x, y]);
						match.Add (tiles [x + 1, y]);
						match.Add (tiles [x + 2, y]);
						match.Add (tiles [x, y + 1]);
						match.Add (tiles [x, y + 2]);

						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						GUIManager.instance.Score += ScoreCalculator ();
						noOfMatches = 0;
						comboScore = 0;

						yield return StartCoroutine (ClearMatches (match, clickedTile, swappedTile));
						yield return new WaitUntil(()=>(coroutineCounter == 0));
					}
					else if ((x + 2 < xSize) && (y + 2 < ySize) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
							&& (tiles [x + 1, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 2, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 2, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y + 1].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 2, y + 2].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y + 2].GetComponent<Tile> ().color == currentTile.color)) 
					{
						// L with its corner at the far end of the row: (x, y) to (x + 2, y), then
						// (x + 2, y + 1) and (x + 2, y + 2).
						List<GameObject> match = new List<GameObject> ();
						comboScore = 2;

						match.Add (tiles [x, y]);
						match.Add (tiles [x + 1, y]);
						match.Add (tiles [x + 2, y]);
						match.Add (tiles [x + 2, y + 1]);
						match.Add (tiles [x + 2, y + 2]);
						// Here the sprite is chosen after the list is filled. Either order works,
						// since both finish before ClearMatches starts.
						specialSprite = GetTileSprite (TileType.BUBBLE_BOMB_I, tiles [x, y].GetComponent<Tile> ().color);

						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						GUIManager.instance.Score += ScoreCalculator ();
						noOfMatches = 0;
						comboScore = 0;

						yield return StartCoroutine(ClearMatches (match, clickedTile, swappedTile));
						yield return new WaitUntil (()=>(coroutineCounter == 0));
					}
					else if ((x + 2 < xSize) && (y + 2 < ySize) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
							&& (tiles [x, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 1].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x, y + 2].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 2].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 1, y + 2].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y + 2].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 2, y + 2].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y + 2].GetComponent<Tile> ().color == currentTile.color)) 
					{
						// L cornered at (x, y + 2): a column of three from the anchor, then (x +
						// 1, y + 2) and (x + 2, y + 2) along that row.
						comboScore = 2;

						List<GameObject> match = new List<GameObject> ();
						match.Add (tiles [x, y]);
						match.Add (tiles [x, y + 1]);
						match.Add (tiles [x, y + 2]);
						match.Add (tiles [x + 1, y + 2]);
						match.Add (tiles [x + 2, y + 2]);
						specialSprite = GetTileSprite (TileType.BUBBLE_BOMB_I, tiles [x, y].GetComponent<Tile> ().color);

						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						GUIManager.instance.Score += ScoreCalculator ();
						noOfMatches = 0;
						comboScore = 0;

						yield return StartCoroutine(ClearMatches (match, clickedTile, swappedTile));
						yield return new WaitUntil (()=> (coroutineCounter == 0));
					}
					else if ((x + 2 < xSize) && (y - 2 >= 0) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
							&& (tiles [x + 1, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 2, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 2, y - 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y - 1].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 2, y - 2].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y - 2].GetComponent<Tile> ().color == currentTile.color)) 
					{
						// L from a row of three along x that turns at x + 2 towards lower y,
						// through (x + 2, y - 1) and (x + 2, y - 2). The anchor row must be at
						// least 2.
						comboScore = 2;

						List<GameObject> match = new List<GameObject> ();
						match.Add (tiles [x, y]);
						match.Add (tiles [x + 1, y]);
						match.Add (tiles [x + 2, y]);
						match.Add (tiles [x + 2, y - 1]);
						match.Add (tiles [x + 2, y - 2]);
						specialSprite = GetTileSprite (TileType.BUBBLE_BOMB_I, tiles [x, y].GetComponent<Tile> ().color);

						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						GUIManager.instance.Score += ScoreCalculator ();
						noOfMatches = 0;
						comboScore = 0;

						yield return StartCoroutine(ClearMatches (match, clickedTile, swappedTile));
						yield return new WaitUntil (()=> (coroutineCounter == 0));
					}
					else if ((x + 2 < xSize) && (y + 2 < ySize) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
							&& (tiles [x + 1, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 2, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 1, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y + 1].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 1, y + 2].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y + 2].GetComponent<Tile> ().color == currentTile.color)) 
					{
						// T shape: a row of three with a stem from its middle, (x + 1, y + 1) and
						// (x + 1, y + 2).
						List<GameObject> match = new List<GameObject> ();
						comboScore = 2;

						match.Add (tiles [x, y]);
						match.Add (tiles [x + 1, y]);
						match.Add (tiles [x + 2, y]);
						match.Add (tiles [x + 1, y + 1]);
						match.Add (tiles [x + 1, y + 2]);
						specialSprite = GetTileSprite (TileType.BUBBLE_BOMB_I, tiles [x, y].GetComponent<Tile> ().color);

						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						GUIManager.instance.Score += ScoreCalculator ();
						noOfMatches = 0;
						comboScore = 0;

						yield return StartCoroutine(ClearMatches (match, clickedTile, swappedTile));
						yield return new WaitUntil (()=>(coroutineCounter == 0));
					}
					else if ((x + 2 < xSize) && (y - 2 >= 0) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
							&& (tiles [x + 1, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 2, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 1, y - 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y - 1].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 1, y - 2].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y - 2].GetComponent<Tile> ().color == currentTile.color)) 
					{
						// T with the stem from the middle towards lower y, (x + 1, y - 1) and (x +
						// 1, y - 2). Rows 0 and 1 cannot anchor it.
						comboScore = 2;

						List<GameObject> match = new List<GameObject> ();
						match.Add (tiles [x, y]);
						match.Add (tiles [x + 1, y]);
						match.Add (tiles [x + 2, y]);
						match.Add (tiles [x + 1, y - 1]);
						match.Add (tiles [x + 1, y - 2]);
						specialSprite = GetTileSprite (TileType.BUBBLE_BOMB_I, tiles [x, y].GetComponent<Tile> ().color);

						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						GUIManager.instance.Score += ScoreCalculator ();
						noOfMatches = 0;
						comboScore = 0;

						yield return StartCoroutine(ClearMatches (match, clickedTile, swappedTile));
						yield return new WaitUntil (()=> (coroutineCounter == 0));
					}
					else if ((x + 2 < xSize) && (y + 2 < ySize) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
							&& (tiles [x, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 1].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x, y + 2].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 2].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 1, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y + 1].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 2, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y + 1].GetComponent<Tile> ().color == currentTile.color)) 
					{
						// T lying on its side: a column of three from the anchor, with a stem from
						// its middle through (x + 1, y + 1) and (x + 2, y + 1).
						comboScore = 2;

						List<GameObject> match = new List<GameObject> ();
						match.Add (tiles [x, y]);
						match.Add (tiles [x, y + 1]);
						match.Add (tiles [x, y + 2]);
						match.Add (tiles [x + 1, y + 1]);
						match.Add (tiles [x + 2, y + 1]);

						// Same bubble bomb in the anchor's colour as the other L and T branches.
						specialSprite = GetTileSprite (TileType.BUBBLE_BOMB_I, tiles [x, y].GetComponent<Tile> ().color);
						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						GUIManager.instance.Score += ScoreCalculator ();
						noOfMatches = 0;
						comboScore = 0;

						yield return StartCoroutine(ClearMatches (match, clickedTile, swappedTile));
						yield return new WaitUntil (()=> (coroutineCounter == 0));
					}
					else if ((x + 2 < xSize) && (y + 1 < ySize) && (y - 1 >= 0) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
							&& (tiles [x + 1, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 2, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 2, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y + 1].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 2, y - 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y - 1].GetComponent<Tile> ().color == currentTile.color)) 
					{
						// T whose crossbar is column x + 2 from y - 1 to y + 1, with the stem
						// running back along the row to the anchor. Because it checks both y + 1 <
						// ySize and y - 1 >= 0, the anchor can sit in neither the first nor the
						// last row.
						comboScore = 2;

						List<GameObject> match = new List<GameObject> ();
						match.Add (tiles [x, y]);
						match.Add (tiles [x + 1, y]);
						match.Add (tiles [x + 2, y]);
						match.Add (tiles [x + 2, y + 1]);
						match.Add (tiles [x + 2, y - 1]);
						specialSprite = GetTileSprite (TileType.BUBBLE_BOMB_I, tiles [x, y].GetComponent<Tile> ().color);

						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						GUIManager.instance.Score += ScoreCalculator ();
						noOfMatches = 0;
						comboScore = 0;

						yield return StartCoroutine(ClearMatches (match, clickedTile, swappedTile));
						yield return new WaitUntil (()=> (coroutineCounter == 0));

					}
					else if ((x + 2 < xSize) && (y + 1 < ySize) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
							&& (tiles [x + 1, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 2, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 1, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y + 1].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 2, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y + 1].GetComponent<Tile> ().color == currentTile.color))
					{
						// First of the butterfly shapes, each built around a 2x2 block. This one
						// is the row (x, y) to (x + 2, y) plus (x + 1, y + 1) and (x + 2, y + 1):
						// a block starting at x + 1, with the anchor attached on its side.
						List<GameObject> match = new List<GameObject> ();
						comboScore = 2;

						match.Add (tiles [x, y]);
						match.Add (tiles [x + 1, y]);
						match.Add (tiles [x + 2, y]);
						match.Add (tiles [x + 1, y + 1]);
						match.Add (tiles [x + 2, y + 1]);
						// Butterfly in the anchor's colour, the sprite that every block-based
						// branch from here down chooses.
						specialSprite = GetTileSprite (TileType.BUTTERFLY, tiles [x, y].GetComponent<Tile> ().color);

						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						GUIManager.instance.Score += ScoreCalculator ();
						noOfMatches = 0;
						comboScore = 0;

						yield return StartCoroutine(ClearMatches (match, clickedTile, swappedTile));
						yield return new WaitUntil (()=>(coroutineCounter == 0));
					}
					else if ((x + 2 < xSize) && (y + 1 < ySize) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
							&& (tiles [x + 1, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 2, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x , y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 1].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 1, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y + 1].GetComponent<Tile> ().color == currentTile.color)) 
					{
						// A 2x2 block at the anchor plus (x + 2, y) extending its first row. It is
						// tested before the plain block, so this fifth tile is cleared together
						// with the block.
						List<GameObject> match = new List<GameObject> ();
						comboScore = 2;

						match.Add (tiles [x, y]);
						match.Add (tiles [x + 1, y]);
						match.Add (tiles [x + 2, y]);
						match.Add (tiles [x, y + 1]);
						match.Add (tiles [x + 1, y + 1]);
						specialSprite = GetTileSprite (TileType.BUTTERFLY, tiles [x, y].GetComponent<Tile> ().color);

						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						GUIManager.instance.Score += ScoreCalculator ();
						noOfMatches = 0;
						comboScore = 0;

						yield return StartCoroutine (ClearMatches (match, clickedTile, swappedTile));
						yield return new WaitUntil(()=>(coroutineCounter == 0));
					}
					else if ((x + 1 < xSize) && (y + 2 < ySize) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
							&& (tiles [x, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 1].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x, y + 2].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 2].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 1, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y + 1].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 1, y + 2].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y + 2].GetComponent<Tile> ().color == currentTile.color)) 
					{
						// A column of three from the anchor plus (x + 1, y + 1) and (x + 1, y +
						// 2): a block at (x, y + 1) with the anchor attached below it.
						List<GameObject> match = new List<GameObject> ();
						comboScore = 2;

						match.Add (tiles [x, y]);
						match.Add (tiles [x, y + 1]);
						match.Add (tiles [x, y + 2]);
						match.Add (tiles [x + 1, y + 1]);
						match.Add (tiles [x + 1, y + 2]);
						specialSprite = GetTileSprite (TileType.BUTTERFLY, tiles [x, y].GetComponent<Tile> ().color);

						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						GUIManager.instance.Score += ScoreCalculator ();
						noOfMatches = 0;
						comboScore = 0;

						yield return StartCoroutine(ClearMatches (match, clickedTile, swappedTile));
						yield return new WaitUntil (()=> (coroutineCounter == 0));
					}
					else if ((x + 1 < xSize) && (y + 1 < ySize) && (y - 1 >= 0) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
							&& (tiles [x + 1, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 1].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 1, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y + 1].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 1, y - 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y - 1].GetComponent<Tile> ().color == currentTile.color)) 
					{
						// Block at the anchor plus (x + 1, y - 1), one row lower in its second
						// column. y must be at least 1, and y + 1 must be inside the grid.
						comboScore = 2;

						List<GameObject> match = new List<GameObject> ();
						match.Add (tiles [x, y]);
						match.Add (tiles [x + 1, y]);
						match.Add (tiles [x, y + 1]);
						match.Add (tiles [x + 1, y + 1]);
						match.Add (tiles [x + 1, y - 1]);
						specialSprite = GetTileSprite (TileType.BUTTERFLY, tiles [x, y].GetComponent<Tile> ().color);

						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						GUIManager.instance.Score += ScoreCalculator ();
						noOfMatches = 0;
						comboScore = 0;

						yield return StartCoroutine(ClearMatches (match, clickedTile, swappedTile));
						yield return new WaitUntil (()=> (coroutineCounter == 0));
					}
					else if ((x + 1 < xSize) && (y + 1 < ySize) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
							&& (tiles [x + 1, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 1].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 1, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y + 1].GetComponent<Tile> ().color == currentTile.color)) 
					{
						// Plain 2x2 block of four at the anchor, the only four-tile shape that is
						// weighted 2. With an 8 by 8 grid, x and y can each be 0 to 6.
						comboScore = 2;

						List<GameObject> match = new List<GameObject> ();
						match.Add (tiles [x, y]);
						match.Add (tiles [x + 1, y]);
						match.Add (tiles [x, y + 1]);
						match.Add (tiles [x + 1, y + 1]);
						// The butterfly here covers only four tiles, so noOfMatches is 4 for this
						// branch.
						specialSprite = GetTileSprite (TileType.BUTTERFLY, tiles [x, y].GetComponent<Tile> ().color);

						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						GUIManager.instance.Score += ScoreCalculator ();
						noOfMatches = 0;
						comboScore = 0;

						yield return StartCoroutine(ClearMatches (match, clickedTile, swappedTile));
						yield return new WaitUntil (()=>(coroutineCounter == 0));
					}
					else if ((x + 2 < xSize) && (y - 1 >= 0) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
							&& (tiles [x + 1, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 2, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 1, y - 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y - 1].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 2, y - 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y - 1].GetComponent<Tile> ().color == currentTile.color)) 
					{
						// Anchor followed by a 2x2 block reaching one row lower: (x + 1, y), (x +
						// 2, y), (x + 1, y - 1) and (x + 2, y - 1).
						comboScore = 2;

						List<GameObject> match = new List<GameObject> ();
						match.Add (tiles [x, y]);
						match.Add (tiles [x + 1, y]);
						match.Add (tiles [x + 2, y]);
						match.Add (tiles [x + 1, y - 1]);
						match.Add (tiles [x + 2, y - 1]);
						specialSprite = GetTileSprite (TileType.BUTTERFLY, tiles [x, y].GetComponent<Tile> ().color);

						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						GUIManager.instance.Score += ScoreCalculator ();
						noOfMatches = 0;
						comboScore = 0;

						yield return StartCoroutine(ClearMatches (match, clickedTile, swappedTile));
						yield return new WaitUntil (()=> (coroutineCounter == 0));
					}
					else if ((x + 2 < xSize) && (y + 1 < ySize) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
							&& (tiles [x + 1, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 1].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 1, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y + 1].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 2, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y + 1].GetComponent<Tile> ().color == currentTile.color)) 
					{
						// Block at the anchor with (x + 2, y + 1) extending its y + 1 row, while
						// the anchor's own row ends at x + 1.
						comboScore = 2;

						List<GameObject> match = new List<GameObject> ();
						match.Add (tiles [x, y]);
						match.Add (tiles [x + 1, y]);
						match.Add (tiles [x, y + 1]);
						match.Add (tiles [x + 1, y + 1]);
						match.Add (tiles [x + 2, y + 1]);
						specialSprite = GetTileSprite (TileType.BUTTERFLY, tiles [x, y].GetComponent<Tile> ().color);

						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						GUIManager.instance.Score += ScoreCalculator ();
						noOfMatches = 0;
						comboScore = 0;

						yield return StartCoroutine(ClearMatches (match, clickedTile, swappedTile));
						yield return new WaitUntil (()=> (coroutineCounter == 0));
					}
					else if ((x + 1 < xSize) && (y + 2 < ySize) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
							&& (tiles [x + 1, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 1].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 1, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y + 1].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x, y + 2].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 2].GetComponent<Tile> ().color == currentTile.color)) 
					{
						// Block at the anchor with (x, y + 2) extending its first column.
						List<GameObject> match = new List<GameObject> ();
						comboScore = 2;

						match.Add (tiles [x, y]);
						match.Add (tiles [x + 1, y]);
						match.Add (tiles [x, y + 1]);
						match.Add (tiles [x + 1, y + 1]);
						match.Add (tiles [x, y + 2]);
						specialSprite = GetTileSprite (TileType.BUTTERFLY, tiles [x, y].GetComponent<Tile> ().color);

						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						GUIManager.instance.Score += ScoreCalculator ();
						noOfMatches = 0;
						comboScore = 0;

						yield return StartCoroutine(ClearMatches (match, clickedTile, swappedTile));
						yield return new WaitUntil (()=> (coroutineCounter == 0));
					}
					else if ((x + 1 < xSize) && (y + 2 < ySize) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
							&& (tiles [x + 1, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 1].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 1, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y + 1].GetComponent<Tile> ().color == currentTile.color)
							&& (tiles [x + 1, y + 2].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y + 2].GetComponent<Tile> ().color == currentTile.color)) 
					{
						// Block at the anchor with (x + 1, y + 2) extending its second column.
						List<GameObject> match = new List<GameObject> ();
						comboScore = 2;

						match.Add (tiles [x, y]);
						match.Add (tiles [x + 1, y]);
						match.Add (tiles [x, y + 1]);
						match.Add (tiles [x + 1, y + 1]);
						match.Add (tiles [x + 1, y + 2]);
						specialSprite = GetTileSprite (TileType.BUTTERFLY, tiles [x, y].GetComponent<Tile> ().color);

						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						GUIManager.instance.Score += ScoreCalculator ();
						noOfMatches = 0;
						comboScore = 0;

						yield return StartCoroutine(ClearMatches (match, clickedTile, swappedTile));
						yield return new WaitUntil (()=> (coroutineCounter == 0));
					}
					else if ((x + 3 < xSize) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
						&& (tiles [x + 1, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x + 2, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x + 3, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 3, y].GetComponent<Tile> ().color == currentTile.color)) 
					{
						// Four in a row along x, back to a weight of 1. With xSize = 8 the anchor
						// can be at x 0 to 4.
						comboScore = 1;

						List<GameObject> match = new List<GameObject> ();
						match.Add (tiles [x, y]);
						match.Add (tiles [x + 1, y]);
						match.Add (tiles [x + 2, y]);
						match.Add (tiles [x + 3, y]);

						// A row of four gives V_LINE_BOMB and a column of four gives H_LINE_BOMB,
						// both in the anchor's colour.
						specialSprite = GetTileSprite (TileType.V_LINE_BOMB, tiles [x, y].GetComponent<Tile> ().color);

						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						GUIManager.instance.Score += ScoreCalculator ();
						noOfMatches = 0;
						comboScore = 0;

						yield return StartCoroutine(ClearMatches (match, clickedTile, swappedTile));
						yield return new WaitUntil (()=> (coroutineCounter == 0));

					}
					else if ((y + 3 < ySize) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
						&& (tiles [x, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 1].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x, y + 2].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 2].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x, y + 3].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 3].GetComponent<Tile> ().color == currentTile.color)) 
					{
						// Four in a column from the anchor through y + 3, tried only after the row
						// of four fails.
						comboScore = 1;

						List<GameObject> match = new List<GameObject> ();
						match.Add (tiles [x, y]);
						match.Add (tiles [x, y + 1]);
						match.Add (tiles [x, y + 2]);
						match.Add (tiles [x, y + 3]);

						// The column of four gets the H_LINE_BOMB sprite.
						specialSprite = GetTileSprite (TileType.H_LINE_BOMB, tiles [x, y].GetComponent<Tile> ().color);

						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						GUIManager.instance.Score += ScoreCalculator ();
						noOfMatches = 0;
						comboScore = 0;

						yield return StartCoroutine(ClearMatches (match, clickedTile, swappedTile));
						yield return new WaitUntil (()=> (coroutineCounter == 0));
					}
					else if ((x + 2 < xSize) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
						&& (tiles [x + 1, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 1, y].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x + 2, y].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x + 2, y].GetComponent<Tile> ().color == currentTile.color)) {
						
						// Plain three in a row. The two lines of three are the last shapes tried,
						// and neither sets a special sprite.
						comboScore = 1;

						List<GameObject> match = new List<GameObject> ();
						match.Add (tiles [x, y]);
						match.Add (tiles [x + 1, y]);
						match.Add (tiles [x + 2, y]);

						// Set to null explicitly so a sprite chosen by an earlier match in this
						// scan does not carry over.
						specialSprite = null;

						// noOfMatches is 3 here, the smallest count any branch scores.
						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						GUIManager.instance.Score += ScoreCalculator ();
						noOfMatches = 0;
						comboScore = 0;

						yield return StartCoroutine(ClearMatches (match, clickedTile, swappedTile));
						yield return new WaitUntil (()=> (coroutineCounter == 0));
					}
					else if ((y + 2 < ySize) && (currentTile.color != TileColor.NIL) && (currentTile.type != TileType.WHIRLPOOL)
						&& (tiles [x, y + 1].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 1].GetComponent<Tile> ().color == currentTile.color)
						&& (tiles [x, y + 2].GetComponent<Tile> ().type != TileType.WHIRLPOOL) && (tiles [x, y + 2].GetComponent<Tile> ().color == currentTile.color)) {
						
						// Three in a column, the final fallback. A cell that fits none of the
						// shapes is passed over with no score, clear or wait.
						comboScore = 1;

						List<GameObject> match = new List<GameObject> ();
						match.Add (tiles [x, y]);
						match.Add (tiles [x, y + 1]);
						match.Add (tiles [x, y + 2]);

						// Null for the same reason as the row of three.
						specialSprite = null;

						noOfMatches += match.Count;
						noOfElementsRemoved += match.Count;
						GUIManager.instance.Score += ScoreCalculator ();
						noOfMatches = 0;
						comboScore = 0;

						yield return StartCoroutine(ClearMatches (match, clickedTile, swappedTile));
						// After the last cell the method simply ends. The caller's wait on this
						// coroutine completes once the last matching branch's wait has returned.
						yield return new WaitUntil (()=> (coroutineCounter == 0));
					}
				}
			}
		}

	}
}
