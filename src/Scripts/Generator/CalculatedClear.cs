using System.Collections;
using UnityEngine;

public class CalculatedClear : MonoBehaviour
{
    public static CalculatedClear instance;

    private void Awake()
    {
        instance = this;
    }

    //clears the board cell (x, y) a butterfly has been used from: its element plays the calculated clear and leaves the cell empty
    public IEnumerator ButterflyClear(int x, int y)
    {
        GameObject tile = BoardManager.instance.tiles[x, y];

        GameObject dummyAnimation = Instantiate(BoardManager.instance.dummyTile, tile.transform.position, Quaternion.identity);
        dummyAnimation.GetComponent<SpriteRenderer>().sprite = tile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite;
        AnimationHandler.instance.MatchClearAnimation("CalculatedClear", dummyAnimation);
        dummyAnimation.transform.parent = BoardManager.instance.dummyParent;

        tile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
        tile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        tile.GetComponent<Tile>().color = TileColor.NIL;
        AnimationHandler.instance.SetTileAnimation(tile, true);

        yield return new WaitForSeconds(0.5f);

        Destroy(dummyAnimation);
    }
}
