using System.Collections;
using UnityEngine;

//the board's input: its obstacle blocks the player's input while a move is played out,
//and the range of columns whose box colliders take the touches
public class InputManager : MonoBehaviour
{
    public bool activateObstacle;
    public int minX;
    public int maxX;

    //the tile the touch went down on
    GameObject touchedTile;

    //a touch on a tile hides the hint and picks the tile (or takes the selected power-up, or the magic switch's swap);
    //its release swaps the tile towards the drag, which SwapHandler measures against dragLength
    void Update()
    {
        if (Input.GetMouseButtonDown(0) && !activateObstacle && !BoardManager.instance.IsShifting)
        {
            RaycastHit hit;
            if (!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit) || hit.transform.GetComponent<Tile>() == null)
            {
                return;
            }

            GameObject tile = hit.transform.gameObject;
            Tile t = tile.GetComponent<Tile>();
            BoardManager.instance.StopMatchHintAnim(BoardManager.instance.hintTiles);

            if (PowerUpHandler.instance.powerUpUsed != PowerUpType.NIL)
            {
                PowerUpHandler.instance.UsePowerUp(tile);
            }
            else if (PowerUpHandler.instance.magicSwapTiles.Contains(tile))
            {
                PowerUpHandler.instance.ClearMagicSwap();
                //the clicked tile's sprite went to its dummy (SetClickedDummy): it takes it back to swap it
                Tile c = SwapHandler.instance.clickedTile.GetComponent<Tile>();
                c.render.sprite = BoardManager.instance.GetTileSprite(c.type, c.color);
                SwapHandler.instance.tileToSwap = tile;
                SwapHandler.instance.MagicSwap();
            }
            //the tiles SwapHandler does not swap with are not picked either, nor any while the magic switch waits for a glowing tile
            else if (!BoardManager.instance.magicSwitchMode && t.type != TileType.STONE && !t.hasIce && t.type != TileType.EMPTY && t.type != TileType.EMPTY_BLOCKER &&
                t.type != TileType.RABBIT && t.type != TileType.CARROT)
            {
                touchedTile = tile;
                SwapHandler.instance.ClickPosition = Input.mousePosition;
                StartCoroutine(AnimationHandler.instance.OnTileClicked(tile));
            }
        }
        else if (Input.GetMouseButtonUp(0) && touchedTile != null)
        {
            SwapHandler.instance.DragPosition = Input.mousePosition;
            BoardManager.instance.IsShifting = true;
            StartCoroutine(Release(touchedTile));
            touchedTile = null;
        }
    }

    //the picked tile's scale up runs till its end before the swap (or its scale down)
    IEnumerator Release(GameObject tile)
    {
        yield return new WaitUntil(() => AnimationHandler.instance.clickScaleUpComplete);
        yield return StartCoroutine(SwapHandler.instance.SwapTiles(tile));
    }
}
