using System.Collections;
using UnityEngine;

/// <summary>
/// One board cell. The element sprite sits on the "Element" child, and the layer sprites sit on the
/// "Ice", "Crystal", "Overlay" and "HiddenGem" children.
/// </summary>
public class Tile : MonoBehaviour
{
    public TileType type;
    public TileColor color;

    [HideInInspector]
    public int coordX, coordY;

    public int crystalLayer;
    public int stoneLayer;

    public bool hasIce;
    public bool isBlocker;
    public bool isRabbitPath;
    public bool isRabbitPathStart;
    public bool isRabbitPathEnd;

    [HideInInspector]
    public bool createdTile, isBouncing, isCounted, isSwitchable, rotate;

    [HideInInspector]
    public Vector3 tilePosition;
    [HideInInspector]
    public Vector3 tileScale;
    [HideInInspector]
    public Quaternion tileRotation;

    [HideInInspector]
    public int newpos;

    // renderer of the "Element" child
    [HideInInspector]
    public SpriteRenderer render;

    // the tile's home in the board ("Tiles")
    [HideInInspector]
    public GameObject parent;

    // layer sprites: ice, crystal layers 1..3, stone layers 1..5
    public Sprite ice;
    public Sprite[] crystalLayers;
    public Sprite[] stoneLayers;

    private int avuCounter = 0;

    private void Awake()
    {
        // Scale and rotation are captured here, before any animation runs; resetTile and
        // AnimationHandler restore them.
        render = transform.Find("Element").GetComponent<SpriteRenderer>();
        tileScale = render.transform.localScale;
        tileRotation = render.transform.rotation;
    }

    private void Start()
    {
        parent = transform.parent.gameObject;

        if (hasIce)
        {
            transform.Find("Ice").GetComponent<SpriteRenderer>().sprite = ice;
        }
        SetCrystalLayer(crystalLayer);
        SetStoneLayer(stoneLayer);
    }

    public int GetAvuCounter()
    {
        return avuCounter;
    }

    // the counter shown on the tile, with BoardManager's counter sprites (avuCounters[n - 1] shows n)
    public void SetAvuCounter(int count)
    {
        avuCounter = count;
        // Count n shows avuCounters[n - 1], so 3 uses index 2; zero or less clears the overlay.
        transform.Find("Overlay").GetComponent<SpriteRenderer>().sprite = count > 0 ? BoardManager.instance.avuCounters[count - 1] : null;
    }

    // a special tile's counter
    public int GetSpecialTileCounter()
    {
        // Basic elements always report 0, whatever counter they hold.
        return type == TileType.BASIC_ELEMENT ? 0 : avuCounter;
    }

    // a stone shows its layers; when the last one breaks the cell is left empty to be refilled
    public void SetStoneLayer(int layer)
    {
        // Negative layers clamp to 0, so -1 acts like the last layer breaking.
        stoneLayer = layer < 0 ? 0 : layer;
        if (type == TileType.STONE)
        {
            if (stoneLayer > 0)
            {
                // Layer n uses stoneLayers[n - 1], so the array needs at least as many sprites as
                // the highest layer.
                render.sprite = stoneLayers[stoneLayer - 1];
            }
            else
            {
                render.sprite = null;
                // After this the tile is no longer STONE, so later calls only store the layer.
                type = TileType.BASIC_ELEMENT;
                color = TileColor.NIL;
            }
        }
    }

    public void SetCrystalLayer(int layer)
    {
        crystalLayer = layer < 0 ? 0 : layer;
        // Same scheme as stones: layer n shows crystalLayers[n - 1], and 0 clears the sprite.
        transform.Find("Crystal").GetComponent<SpriteRenderer>().sprite = crystalLayer > 0 ? crystalLayers[crystalLayer - 1] : null;
    }

    // back to the tile's resting state
    public void resetTile()
    {
        render.transform.position = tilePosition;
        render.transform.localScale = tileScale;
        render.transform.rotation = tileRotation;
        createdTile = false;
        isBouncing = false;
        isCounted = false;
        isSwitchable = false;
        rotate = false;
        SetAvuCounter(0);
    }

    // the hidden gem under the tile goes once its destroy animation has run
    public IEnumerator DestroyHiddenGem(float gemDestroyTime)
    {
        yield return new WaitForSeconds(gemDestroyTime);
        transform.Find("HiddenGem").GetComponent<SpriteRenderer>().sprite = null;
    }
}
