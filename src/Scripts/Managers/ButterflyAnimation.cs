using System.Collections;
using UnityEngine;

public class ButterflyAnimation : MonoBehaviour
{
    public static ButterflyAnimation instance;

    private void Awake()
    {
        instance = this;
    }

    //a butterfly (or whirlpool) swapped with a tile leaves its cell and flies to the target position; landing on the tile there
    //(landingTile, or the board's tile at the target when null), it clears that tile when the swap marked it as counted
    //(a whirlpool's target); a butterfly's target colour is cleared by the caller after the flight
    public IEnumerator ButterflyVSColor(GameObject flyingTile, GameObject landingTile, Vector3 target)
    {
        GameObject flier = Instantiate(BoardManager.instance.dummyTile, flyingTile.transform.position, Quaternion.identity);
        flier.GetComponent<SpriteRenderer>().sprite = flyingTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite;
        flier.GetComponent<SpriteRenderer>().sortingOrder = 10;
        flier.transform.parent = BoardManager.instance.dummyParent;

        flyingTile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
        flyingTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        flyingTile.GetComponent<Tile>().color = TileColor.NIL;
        AnimationHandler.instance.SetTileAnimation(flyingTile, true);

        Animator anim = flier.GetComponent<Animator>();
        anim.enabled = true;
        anim.SetBool("btrFly", true);

        while (flier.transform.position != target)
        {
            flier.transform.position = Vector3.MoveTowards(flier.transform.position, target, AnimationHandler.instance.butterflySpeed * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }

        anim.SetBool("btrFly", false);
        anim.SetBool("btrflyAtk", true);

        if (landingTile == null)
        {
            foreach (GameObject tile in BoardManager.instance.tiles)
            {
                if (tile.transform.position == target)
                {
                    landingTile = tile;
                }
            }
        }

        if (landingTile != null && landingTile.GetComponent<Tile>().isCounted)
        {
            BoardManager.instance.CheckMatchedTiles(landingTile, AnimationMatchType.MATCH_THREE_CLEAR);
        }

        Destroy(flier, 0.4f);
    }
}
