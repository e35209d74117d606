/*
 * Runs the board's visual effects as coroutines on one MonoBehaviour, which other scripts reach
 * through the static instance. Clicks and swaps work on dummy copies. A dummy is made from
 * BoardManager.dummyTile, the real tile's sprite is blanked, and the dummy is scaled and moved. On
 * scale-down the real sprite is rebuilt from BoardManager and the dummy is destroyed. Public flags
 * such as swapComplete, together with BoardManager's coroutineCounter and parallelFallCounter and
 * the private spiralCounter and pushOutCounter, tell how many animations are still running.
 * Special tiles get Animator bools and effect objects through SetTileAnimation. Blast effects
 * spawn temporary objects and drive them with Vector3.MoveTowards once per frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

//Handles all animation and game visual effects
public class AnimationHandler : MonoBehaviour
{
    /// <summary>
    /// Awake assigns this component here; if more than one AnimationHandler wakes, the last one
    /// assigned is kept.
    /// </summary>
    public static AnimationHandler instance;

    /// <summary>
    /// The real board tiles of the current click and swap; the dummies only stand in for them on
    /// screen. ScoreIndicatorAnimation also places its popup over swappedTile.
    /// </summary>
    [HideInInspector]
    public GameObject clickedTile, swappedTile;

    //Click Scale vales
    [Header("Click Animation Values Start")]
    public float clickScaleAmount = 0.5f;
    /// <summary>
    /// Used by all four scale coroutines (clicked and swapped, up and down) as localScale change
    /// per second, because every step is multiplied by Time.deltaTime.
    /// </summary>
    public float clickScaleSpeed = 10f;
    /// <summary>
    /// Captured when a click starts: the final scale is the initial one plus clickScaleAmount on
    /// every axis, so a scale of 1 with 0.5 grows to 1.5, and ClickedScaleDown returns it to 1.
    /// </summary>
    Vector3 clickedInitialScale, clickedFinalScale;
    /// <summary>
    /// Same pair for the swapped dummy, captured in SwapAnimation.
    /// </summary>
    Vector3 swappedInitialScale, swappedFinalScale;

    /// <summary>
    /// Instances of BoardManager.dummyTile under dummyParent. They are null when no click or swap
    /// is shown, and the scale-down coroutines destroy them and set them back to null.
    /// </summary>
    public GameObject clickedDummy, swappedDummy;

    //Click and Swap values
    [Header("Swap Animation Values Start")]
    public float swapMoveSpeed = 3f;

    /// <summary>
    /// Header attaches to the next serialized field, so this label shows in the Inspector above
    /// glowSprites.
    /// </summary>
    [Header("Click Animation Values End")]

    //Glove sprites for all tiles with different colors
    public GlowSpriteType[] glowSprites;

    //Swap value
    Vector3 clickedTilePos, swappedTilePos;

    //Bool values to ensure each scaling animation runs till end
    public bool
        swapComplete = true,
        swapScaleUpComplete = true, swapScaleDownComplete = true,
        clickScaleUpComplete = true, clickScaleDownComplete = true;

    //Animations Values for Special Tiles

    GameObject cloudTile;

    //tiles whose whirlpool or candy rotation runs: one rotation a tile, however often its animation is set
    HashSet<Transform> rotatingWhirlpools = new HashSet<Transform>(), rotatingCandies = new HashSet<Transform>();

    [Header("Swap Animation Values End")]
    [Header("Whirlpool Rotate Animation Values Start")]
    public float whirlpoolRotateSpeed = 100f;
    [Header("Whirlpool Rotate Animation Values End")]

    [Header("Whirlpool Blast Animation Values Start")]
    public float elementScaleAmt = 0.3f;
    /// <summary>
    /// Rate at which ScaleWhirlpool grows the whirlpool Element toward whirlScaleUpAmt and later
    /// shrinks it to zero.
    /// </summary>
    public float whirlScaleSpeed = 20f;
    public float whirlScaleUpAmt = 3f;
    /// <summary>
    /// Degrees per second the whirlpool Element spins during a blast; rotAroundSpeed is the speed
    /// at which dummies travel along the spiral.
    /// </summary>
    public float whirlRotSpeed = 1080f;
    public float rotAroundSpeed = 1080f;
    public float pullInSpeed = 3f;
    /// <summary>
    /// Divided in FollowSpiralPath by each dummy's starting distance from the whirlpool, so dummies
    /// that start farther away shrink more slowly.
    /// </summary>
    public float elementScaleDownSpeed = 0.3f;
    /// <summary>
    /// Number of FollowSpiralPath coroutines alive. ScaleWhirlpool grows the whirlpool while it is
    /// nonzero, and WhirlpoolBlast waits for zero. The counter is shared by every running blast, so
    /// one blast also waits for another blast's dummies.
    /// </summary>
    int spiralCounter = 0;
    /// <summary>
    /// Rebuilt by CreateSpiralPoints at the start of each WhirlpoolBlast; FollowSpiralPath always
    /// reads the latest list.
    /// </summary>
    List<Vector3> spiralPoints;
    [Header("Whirlpool Blast Animation Values End")]

    [Header("Line Remover Animation Values Start")]
    public float lineRemoverEffectSpeed = 4f;
    public float lineRemoverElementClearDelay = 0.1f;
    [Header("Line Remover Animation Values End")]

    [Header("Butterfly Animation Values Start")]
    public float butterflySpeed = 3f;
    [Header("Butterfly Animation Values End")]

    [Header("Candy Rotation Animation Values Start")]

    public float candyRotationSpeed = 100f;
    [Header("Candy Rotation Animation Values End")]

    [Header("Candy Blast Animation Values Start")]
    public float splashScaleSpeed = 10f;
    public float splashMoveSpeed = 10f;
    /// <summary>
    /// Pause between every candy ball reaching its scatter point and all of them flying at their
    /// targets.
    /// </summary>
    public float splashAttackDelay = 0.5f;


    //Special Tiles Effect Animations
    public GameObject spiralObject;

    [Header("Candy Blast Animation Values End")]
    [Header("TileDrop Animation Values Start")]

    public float tileDropSpeed = 0.5f;
    [Header("TileDrop Animation Values End")]

    [Header("Tile Drop Bounce Animation Values")]
    public float bounceHeight = 1f;
    public float bounceSpeed = 1f;
    public float overShoot = 1f;

    [Header("Carrot Bounce Animation Values")]
    public float carrotBounceHeight = 0.2f;
    public float carrotBounceSpeed = 5f;

    [Header("Adjacent Tile Animation Values Start")]

    public float moveSpeed = 1f;
    public float scaleSpeed = 1f;
    public float moveFactor = 0.25f;
    public float scaleFactor = 0.25f;

    [Header("Tile Pull In Effect Animation Values Start")]

    public float tilePullInSpeed = 2f;
    /// <summary>
    /// Replaced on every PushOutEffect with the Element child of every board tile, sorted nearest
    /// first.
    /// </summary>
    public List<GameObject> affectedTiles;

    /// <summary>
    /// Number of ExpandMoveAndScale coroutines still running; PushOutEffect waits until it returns
    /// to zero.
    /// </summary>
    int pushOutCounter = 0;

    /// <summary>
    /// Number of BounceAnimation coroutines running, raised at each start and lowered on both exit
    /// paths.
    /// </summary>
    public int dBounceCRCounter = 0;

    [Header("Clear Animation Values")]
    public float tileDestroyTime = 0.2f;
    public float tileShrinkTime = 0.3f;
    public float gemDestroyTime = 0.5f;

    [Header("Score Popup Values")]
    //prefab of the score shown over the board, with a Text and an Animator (a trigger per score color)
    public GameObject scorePopup;
    /// <summary>
    /// RiseScore lifts a popup this far, at scorePopupSpeed units per second, before destroying it.
    /// </summary>
    public float scorePopupHeight = 0.5f;
    public float scorePopupSpeed = 1f;
    /// <summary>
    /// The popup from the last ShowScore that is still waiting for its text. AdjustScore fills it
    /// and clears this field, so each popup receives the points of just one later AdjustScore.
    /// </summary>
    GameObject shownScore;

    [Header("Win Bonus Values")]
    public float bonusStaggerTime = 0.1f;
    public float extraMovesStaggerTime = 0.5f;
    public int tileMultiplier = 1;
    [HideInInspector]
    public int bonusFalls = 0;

    [HideInInspector]
    public int angryCloudCount = 0;
    [HideInInspector]
    public bool angryCloudIsDestroyed = false;

    //matched tiles of a cascade, by color
    [HideInInspector]
    public List<GameObject> red = new List<GameObject>(), orange = new List<GameObject>(), green = new List<GameObject>(),
        yellow = new List<GameObject>(), purple = new List<GameObject>(), blue = new List<GameObject>();

    //moves the player has left
    public int currentMoves
    {
        // Reads and writes go straight through to GUIManager.MoveCounter, so TriggerButterfly's
        // decrement changes the GUI's count.
        get { return GUIManager.instance.MoveCounter; }
        set { GUIManager.instance.MoveCounter = value; }
    }


    private void Awake()
    {
        // GetComponent on this object returns this same component.
        instance = GetComponent<AnimationHandler>();
    }

    /// <summary>
    /// Linear search over glowSprites. If several entries match the type and colour, the last one
    /// wins, and null means no glow exists. Callers treat null as a cue to keep the tile's normal
    /// sprite.
    /// </summary>
    public Sprite GetGlowSprite(TileType tType, TileColor tColor)
    {
        Sprite glowSprite = null;

        for (int i = 0; i < glowSprites.Length; i++)
        {
            if (tType == glowSprites[i].type && tColor == glowSprites[i].color)
            {
                glowSprite = glowSprites[i].sprite;
            }
        }

        return glowSprite;
    }

    //It creates a duplicate tile of the clicked tile, so that no serialized data will be overwritten
    public void SetClickedDummy()
    {
        // Requires clickedTile to be set. The dummy takes the tile's sprite at the tile's
        // position, and the real sprite is then blanked so that only the dummy is visible.
        clickedDummy = Instantiate(BoardManager.instance.dummyTile, clickedTile.transform.position, Quaternion.Euler(0f, 0f, 0f), BoardManager.instance.dummyParent);
        clickedDummy.GetComponent<SpriteRenderer>().sprite = clickedTile.GetComponent<Tile>().render.sprite;
        clickedTile.GetComponent<Tile>().render.sprite = null;
    }

    //This method is called when a tile is clicked by the player, ands triggers a scale effect.
    public void RaiseClicked()
    {
        //We assign a different sprite based on the type of tile it is currently
        if (GetGlowSprite(clickedTile.GetComponent<Tile>().type, clickedTile.GetComponent<Tile>().color) != null)
        {
            clickedDummy.GetComponent<SpriteRenderer>().sprite = GetGlowSprite(clickedTile.GetComponent<Tile>().type, clickedTile.GetComponent<Tile>().color);
        }
        else
        {
            clickedDummy.GetComponent<SpriteRenderer>().sprite = clickedTile.GetComponent<Tile>().render.sprite;
        }

        clickedInitialScale = clickedDummy.transform.localScale;
        // For a dummy at scale 1 with clickScaleAmount 0.5, the target is 1.5 on each axis.
        clickedFinalScale = new Vector3(clickedDummy.transform.localScale.x + clickScaleAmount, clickedDummy.transform.localScale.y + clickScaleAmount, clickedDummy.transform.localScale.z + clickScaleAmount);

        // Started without waiting; callers can watch clickScaleUpComplete.
        StartCoroutine(ClickedScaleUp());
    }

    //Sets glow sprite and initiates scale up coroutine, if the tile is clicked.
    public IEnumerator OnTileClicked(GameObject tile)
    {
        // A null tile makes the coroutine end at once with no state changed.
        if (tile != null)
        {
            clickedTile = tile;

            TileType tType = tile.GetComponent<Tile>().type;
            TileColor tColor = tile.GetComponent<Tile>().color;

            clickedDummy = Instantiate(BoardManager.instance.dummyTile, clickedTile.transform.position, Quaternion.Euler(0f, 0f, 0f), BoardManager.instance.dummyParent);

            // Stops the tile's own Element animation while the dummy is shown; ClickedScaleDown
            // turns it back on through SetTileAnimation.
            tile.transform.Find("Element").GetComponent<Animator>().enabled = false;

            if (GetGlowSprite(tType, tColor) != null)
            {
                clickedDummy.GetComponent<SpriteRenderer>().sprite = GetGlowSprite(tType, tColor);
            }
            else
            {
                clickedDummy.GetComponent<SpriteRenderer>().sprite = clickedTile.GetComponent<Tile>().render.sprite;
            }

            // Blanking the real sprite leaves only the scaled dummy on screen; ClickedScaleDown
            // restores the sprite.
            clickedTile.GetComponent<Tile>().render.sprite = null;
            

            clickedInitialScale = clickedDummy.transform.localScale;
            clickedFinalScale = new Vector3(clickedDummy.transform.localScale.x + clickScaleAmount, clickedDummy.transform.localScale.y + clickScaleAmount, clickedDummy.transform.localScale.z + clickScaleAmount);

            // Yielding on the inner coroutine makes OnTileClicked finish only after the grow ends.
            yield return StartCoroutine(ClickedScaleUp());
        }
    }

    //initiates scale up animation for clicked tile
    IEnumerator ClickedScaleUp()
    {
        // The flag is cleared only when there is a dummy to animate; otherwise the coroutine
        // leaves it untouched and ends.
        if (clickedDummy != null)
        {
            clickScaleUpComplete = false;
        }
        else
        {
            yield break;
        }

        // MoveTowards lands exactly on the target, so the inequality does end the loop. A
        // destroyed dummy compares equal to null and also stops it. At speed 10 and 60 fps each
        // step is about 0.17, so growing by 0.5 takes 3 frames.
        while (clickedDummy != null && clickedDummy.transform.localScale != clickedFinalScale)
        {
            clickedDummy.transform.localScale = Vector3.MoveTowards(clickedDummy.transform.localScale, clickedFinalScale, Time.deltaTime * clickScaleSpeed);

            yield return new WaitForEndOfFrame();
        }

        // Set even when the dummy vanished mid-grow, so anything waiting on the flag is released.
        clickScaleUpComplete = true;
    }

    //initates scale up animation for swapped tile
    IEnumerator SwappedScaleUp()
    {
        if (swappedDummy != null)
        {
            swapScaleUpComplete = false;
        }
        else
        {
            yield break;
        }

        while (swappedDummy != null && swappedDummy.transform.localScale != swappedFinalScale)
        {
            //BoardManager startConvertCR may delete clicked tile during its animation like bubblebomb bomb
            //So this null check is being put here
            swappedDummy.transform.localScale = Vector3.MoveTowards(swappedDummy.transform.localScale, swappedFinalScale, Time.deltaTime * clickScaleSpeed);

            yield return new WaitForEndOfFrame();
        }

        swapScaleUpComplete = true;
    }

    //initiates scale down animation for clicked tile
    IEnumerator ClickedScaleDown()
    {
        if (clickedDummy != null)
        {
            clickScaleDownComplete = false;
        }
        else
        {
            yield break;
        }

        // Same loop as the grow, shrinking back to the scale captured when the click began.
        while (clickedDummy != null && clickedDummy.transform.localScale != clickedInitialScale)
        {
            //BoardManager startConvertCR may delete clicked tile during its animation like bubblebomb bomb
            //So this null check is being put here
            clickedDummy.transform.localScale = Vector3.MoveTowards(clickedDummy.transform.localScale, clickedInitialScale, Time.deltaTime * clickScaleSpeed);

            yield return new WaitForEndOfFrame();
        }
        // The sprite is rebuilt from the tile's current type and colour rather than from the
        // sprite that was blanked, so a type change made during the click shows here. clickedTile
        // must still be set.
        clickedTile.GetComponent<Tile>().render.sprite = BoardManager.instance.GetTileSprite(clickedTile.GetComponent<Tile>().type, clickedTile.GetComponent<Tile>().color);
        if (clickedDummy != null)
        {
            clickedDummy.GetComponent<SpriteRenderer>().sprite = null;
            // The dummy is destroyed and the field set to null, so a later scale coroutine finds
            // no dummy and exits at once.
            Destroy(clickedDummy);
        }
        clickedDummy = null;
        clickScaleDownComplete = true;
        // Passing true restarts the tile's Animator without spawning its one-off sparkle effects.
        SetTileAnimation(clickedTile,true);
    }

    //initiates scale down animation for swapped tile
    IEnumerator SwappedScaleDown()
    {
        if (swappedDummy != null)
        {
            swapScaleDownComplete = false;
        }
        else
        {
            yield break;
        }

        while (swappedDummy != null && swappedDummy.transform.localScale != swappedInitialScale)
        {
            //BoardManager startConvertCR may delete clicked tile during its animation like bubblebomb bomb
            //So this null check is being put here
            swappedDummy.transform.localScale = Vector3.MoveTowards(swappedDummy.transform.localScale, swappedInitialScale, Time.deltaTime * clickScaleSpeed);

            yield return new WaitForEndOfFrame();
        }
        // Same restore as for the clicked tile; unlike ClickedScaleDown, no SetTileAnimation call
        // follows.
        swappedTile.GetComponent<Tile>().render.sprite = BoardManager.instance.GetTileSprite(swappedTile.GetComponent<Tile>().type, swappedTile.GetComponent<Tile>().color);
        if (swappedDummy != null)
        {
            swappedDummy.GetComponent<SpriteRenderer>().sprite = null;
            Destroy(swappedDummy);
        }
        swappedDummy = null;
        swapScaleDownComplete = true;
    }


    public IEnumerator OnTileReleased()
    {
        // Completes only after the clicked dummy has shrunk and been removed.
        yield return StartCoroutine(ClickedScaleDown());
    }



    public IEnumerator SwapAnimation(GameObject tile)
    {
        // A swap only animates while a clicked dummy from an earlier click exists; otherwise
        // nothing happens.
        if(clickedDummy != null && tile != null)
        {
            swappedTile = tile;

            // Each dummy's start is the other's destination: the clicked dummy heads to
            // swappedTilePos and the swapped dummy to clickedTilePos.
            clickedTilePos = clickedDummy.transform.position;
            //start moving swapped tile position to previous position of clicked tile
            swappedDummy = Instantiate(BoardManager.instance.dummyTile, swappedTile.transform.position, Quaternion.Euler(0f, 0f, 0f), BoardManager.instance.dummyParent);

            swappedTilePos = swappedDummy.transform.position;

            TileType tType = tile.GetComponent<Tile>().type;
            TileColor tColor = tile.GetComponent<Tile>().color;

            if (GetGlowSprite(tType, tColor) != null)
            {
                swappedDummy.GetComponent<SpriteRenderer>().sprite = GetGlowSprite(tType, tColor);
            }
            else
            {
                swappedDummy.GetComponent<SpriteRenderer>().sprite = swappedTile.GetComponent<Tile>().render.sprite;
            }

            // The real swapped tile is blanked just as the clicked tile was, so only the two
            // dummies are seen moving.
            swappedTile.GetComponent<Tile>().render.sprite = null;

            swappedInitialScale = swappedDummy.transform.localScale;
            swappedFinalScale = new Vector3(swappedDummy.transform.localScale.x + clickScaleAmount, swappedDummy.transform.localScale.y + clickScaleAmount, swappedDummy.transform.localScale.z + clickScaleAmount);

            // Both coroutines run on their own, and SwapAnimation returns as soon as setup is
            // done. Callers watch swapComplete for the end of the move.
            StartCoroutine(SwappedScaleUp());

            StartCoroutine(MoveSwapped());
        }
        else
        {
            yield break;
        }
    }

    IEnumerator MoveSwapped()
    {
        // Needs both dummies. Without them swapComplete is left as it was.
        if (clickedDummy != null && swappedDummy != null)
        {
            swapComplete = false;
        }
        else
        {
            yield break;
        }

        // The two dummies cross the same distance at the same speed, so they normally arrive in
        // the same frame. The loop stops as soon as either one arrives.
        while (clickedDummy.transform.position != swappedTilePos && swappedDummy.transform.position != clickedTilePos)
        {
            clickedDummy.transform.position = Vector3.MoveTowards(clickedDummy.transform.position, swappedTilePos, swapMoveSpeed * Time.deltaTime);
            swappedDummy.transform.position = Vector3.MoveTowards(swappedDummy.transform.position, clickedTilePos, swapMoveSpeed * Time.deltaTime);

            yield return new WaitForEndOfFrame();
        }

        // Only an exact arrival of both leads to the scale-down and sprite exchange; otherwise the
        // coroutine just marks the swap complete.
        if (clickedDummy.transform.position == swappedTilePos && swappedDummy.transform.position == clickedTilePos)
        {
            StartCoroutine(SwappedScaleDown());
            StartCoroutine(ClickedScaleDown());
            // Both scale-downs first restore each tile's own sprite; the exchange below waits
            // until both have finished.
            yield return new WaitUntil(() => swapScaleDownComplete == true && clickScaleDownComplete == true);

            // Each real tile now shows the sprite matching the other tile's type and colour before
            // SwapHandler.SwapSprites is called.
            clickedTile.GetComponent<Tile>().render.sprite = BoardManager.instance.GetTileSprite(swappedTile.GetComponent<Tile>().type, swappedTile.GetComponent<Tile>().color);
            swappedTile.GetComponent<Tile>().render.sprite = BoardManager.instance.GetTileSprite(clickedTile.GetComponent<Tile>().type, clickedTile.GetComponent<Tile>().color);
            SwapHandler.instance.SwapSprites();
        }


        // Reached on both paths, so a waiter is never left blocked after a mismatched arrival.
        swapComplete = true;
    }

    //sets tile animation based on the tile type
    public void SetTileAnimation(GameObject tile, bool tileDropping = false)
    {   
        // Requires a child named Element that has an Animator.
        Animator anim = tile.transform.Find("Element").GetComponent<Animator>();

        //Disabling Animator to update changes
        anim.enabled = false;

        //Destorying special tile effects, if tile no longer special
        if(tile.transform.Find("WHIRLPOOL(Clone)") != null)
        {
            // Instantiated objects get "(Clone)" appended to their names, which is how the effect
            // children are found. Find returns the first match only, so one of each kind is
            // removed per call, and other effects such as STAR or DUST are not removed here.
            Destroy(tile.transform.Find("WHIRLPOOL(Clone)").gameObject);
        }
        if (tile.transform.Find("LIGHTNING_STAR(Clone)") != null)
        {
            Destroy(tile.transform.Find("LIGHTNING_STAR(Clone)").gameObject);
        }

        // Every bool parameter is reset so that states from the tile's previous type do not carry
        // over. Triggers, ints and floats are left alone.
        for(int i = 0; i < anim.parameters.Length; i++)
        {
            if(anim.parameters[i].type == AnimatorControllerParameterType.Bool)
            {
                anim.SetBool(anim.parameters[i].name, false);
            }
        }

        // Re-enabled before the new bools are set, so the Animator picks them up.
        anim.enabled = true;

        // tileDropping true skips the one-off sparkle effects for most special types while keeping
        // the lasting ones, such as LIGHTNING_STAR and WHIRLPOOL. BUBBLE_BOMB_II creates
        // CLOUD_EFFECT either way.
        switch (tile.GetComponent<Tile>().type)
        {
            case TileType.BUBBLE_BOMB_I:
                if(!tileDropping)
                {
                    BoardManager.instance.CreateAnimEffect("CLOUD_EFFECT", tile, null);
                    BoardManager.instance.CreateAnimEffect("CLOUD_GLOW_EFFECT", tile, null);
                    BoardManager.instance.CreateAnimEffect("STAR", tile, null);
                    BoardManager.instance.CreateAnimEffect("STAR_EFFECT", tile, null);
                    BoardManager.instance.CreateAnimEffect("STAR_GRAVITY_", tile, null);
                    BoardManager.instance.CreateAnimEffect("DUST", tile, null);
                }

                anim.SetBool("cloudScaleUp", true);
                anim.SetBool("cloudStatic", true);
                break;
            case TileType.BUBBLE_BOMB_II:
                BoardManager.instance.CreateAnimEffect("CLOUD_EFFECT", tile, null);

                anim.SetBool("cloudScaleUp", true);
                anim.SetBool("cloudStatic", true);
                anim.SetBool("cloudBurst", true);
                break;
            case TileType.V_LINE_BOMB:
                if (!tileDropping)
                {
                    BoardManager.instance.CreateAnimEffect("STAR", tile, null);
                    BoardManager.instance.CreateAnimEffect("STAR_EFFECT", tile, null);
                    BoardManager.instance.CreateAnimEffect("STAR_GRAVITY_", tile, null);
                    BoardManager.instance.CreateAnimEffect("DUST", tile, null);
                }

                BoardManager.instance.CreateAnimEffect("LIGHTNING_STAR", tile, null);
                break;
            case TileType.H_LINE_BOMB:
                if (!tileDropping)
                {
                    BoardManager.instance.CreateAnimEffect("STAR", tile, null);
                    BoardManager.instance.CreateAnimEffect("STAR_EFFECT", tile, null);
                    BoardManager.instance.CreateAnimEffect("STAR_GRAVITY_", tile, null);
                    BoardManager.instance.CreateAnimEffect("DUST", tile, null);
                }

                BoardManager.instance.CreateAnimEffect("LIGHTNING_STAR", tile, null);
                break;
            case TileType.WHIRLPOOL:
                if(!tileDropping)
                {
                    BoardManager.instance.CreateAnimEffect("STAR", tile, null);
                    BoardManager.instance.CreateAnimEffect("DUST", tile, null);
                }

                BoardManager.instance.CreateAnimEffect("WHIRLPOOL", tile, null);

                // HashSet.Add returns false when the tile is already rotating, so repeated calls
                // after drops or bounces never stack rotation coroutines. RotateWhirlpool removes
                // the entry when the tile stops being a whirlpool.
                if (rotatingWhirlpools.Add(tile.transform))
                {
                    StartCoroutine(RotateWhirlpool(tile.transform));
                }
                break;
            case TileType.CANDY:
                if (!tileDropping)
                {
                    BoardManager.instance.CreateAnimEffect("STAR", tile, null);
                    BoardManager.instance.CreateAnimEffect("CLOUD_EFFECT", tile, null);
                    BoardManager.instance.CreateAnimEffect("CLOUD_GLOW_EFFECT", tile, null);
                    BoardManager.instance.CreateAnimEffect("STAR_GRAVITY_", tile, null);
                    BoardManager.instance.CreateAnimEffect("DUST", tile, null);
                }

                // Same guard for candies; RotateCandy removes the entry when its tile's type
                // changes.
                if (rotatingCandies.Add(tile.transform))
                {
                    StartCoroutine(RotateCandy(tile.transform));
                }
                break;
            case TileType.BUTTERFLY:
                if (!tileDropping)
                {
                    BoardManager.instance.CreateAnimEffect("STAR", tile, null);
                    BoardManager.instance.CreateAnimEffect("STAR_GRAVITY_", tile, null);
                    BoardManager.instance.CreateAnimEffect("DUST", tile, null);
                }

                anim.SetBool("btrCreate", true);
                break;
            default:
                // Plain tiles run no Animator. Their Element gets back the scale and rotation
                // stored on Tile, which also undoes any turn left by RotateCandy or
                // RotateWhirlpool.
                anim.enabled = false;

                tile.transform.Find("Element").localScale = tile.GetComponent<Tile>().tileScale;
                tile.transform.Find("Element").rotation = tile.GetComponent<Tile>().tileRotation;

                break;
        }
    }

    //Reset Animator to default values
    public void ResetAnimator(GameObject tile)
    {
        Animator anim = tile.transform.Find("Element").GetComponent<Animator>();

        anim.enabled = false;

        tile.transform.Find("Element").localScale = tile.GetComponent<Tile>().tileScale;
        tile.transform.Find("Element").rotation = tile.GetComponent<Tile>().tileRotation;

        for (int i = 0; i < anim.parameters.Length; i++)
        {
            if (anim.parameters[i].type == AnimatorControllerParameterType.Bool)
            {
                anim.SetBool(anim.parameters[i].name, false);
            }
        }
    }

    //plays scale animation based on match cases given by enum
    public void MatchClearAnimation(string matchCase, GameObject tile)
    {
        Animator anim = tile.GetComponent<Animator>();
        
        anim.enabled = true;

        switch (matchCase)
        {
            case "BasicClear":
                anim.SetBool("clearScale", true);
                break;
            case "Match1":
                anim.SetBool("matchScale1", true);
                break;
            case "Match2":
                anim.SetBool("matchScale2", true);
                break;
            case "Match3":
                anim.SetBool("matchScale3", true);
                break;
        }
    }

    //candy blasting animation
    public IEnumerator CandyAnimation(TileColor color, GameObject candy, List<GameObject> targetList, bool lineClear)
    {
        BoardManager.instance.coroutineCounter++;

        List<GameObject> splashList = new List<GameObject>();
        GameObject splash = null;

        List<Vector3> randomPos = new List<Vector3>();

        // The resource name is the colour's enum name in upper case followed by _BALL, loaded from
        // Resources/CandyAnimations.
        string tileColorName = color.ToString().ToUpper() + "_BALL";

        float splashTime = 0f;

        int counter = 0;

        bool stopMove = false;

        bool startAttack = false;

        bool maxCounter = false;

        for (int i = 0; i < targetList.Count; i++)
        {
            // Scatter points are absolute world positions, x in [-2, 2] and y in [1, 3], not
            // offsets from the candy.
            randomPos.Add(new Vector3(UnityEngine.Random.Range(-2f, 2f), UnityEngine.Random.Range(1f, 3f), 0f));

            splash = Instantiate(Resources.Load("CandyAnimations/" + tileColorName, typeof(GameObject))) as GameObject;
            splash.transform.parent = BoardManager.instance.transform.Find("Effects");
            splash.transform.position = candy.transform.position;
            // Balls start at scale 0.1, grow toward 0.2 while scattering and shrink back to 0.1
            // while attacking.
            splash.transform.localScale = Vector3.one * 0.1f;
            splash.GetComponent<MeshRenderer>().sortingOrder = 10;

            splashList.Add(splash);
        }

        while (!maxCounter)
        {
            splashTime += Time.deltaTime;

            for (int i = 0; i < splashList.Count; i++)
            {
                if (!stopMove)
                {
                    splashList[i].transform.localScale = Vector3.MoveTowards(splashList[i].transform.localScale, Vector3.one * 0.2f, Time.deltaTime * splashScaleSpeed);
                    splashList[i].transform.position = Vector3.MoveTowards(splashList[i].transform.position, randomPos[i], Time.deltaTime * splashMoveSpeed);
                }
            }

            if (!startAttack)
            {
                // startAttack becomes true only when every ball sits exactly on its point; the
                // first ball still travelling resets both flags and ends the check.
                for (int i = 0; i < splashList.Count; i++)
                {
                    if (splashList[i].transform.position == randomPos[i])
                    {
                        stopMove = true;
                        startAttack = true;
                    }
                    else
                    {
                        stopMove = false;
                        startAttack = false;
                        break;
                    }
                }

                if (startAttack)
                {
                    // This pause happens once, because startAttack stays true and this block is
                    // skipped afterwards.
                    yield return new WaitForSeconds(splashAttackDelay);
                }
            }


            if (startAttack)
            {
                for (int i = 0; i < splashList.Count; i++)
                {
                    // A ball is destroyed when it arrives, so on later frames the null check skips
                    // it and each target is counted once.
                    if (splashList[i] != null)
                    {
                        splashList[i].transform.localScale = Vector3.MoveTowards(splashList[i].transform.localScale, Vector3.one * 0.1f, Time.deltaTime * splashScaleSpeed);
                        splashList[i].transform.position = Vector3.MoveTowards(splashList[i].transform.position, targetList[i].transform.position, Time.deltaTime * splashMoveSpeed);

                        if (splashList[i].transform.position == targetList[i].transform.position)
                        {
                            tileColorName = color.ToString().ToUpper() + "_SPLASH1";
                            Destroy(splashList[i]);

                            splash = Instantiate(Resources.Load("CandyAnimations/" + tileColorName, typeof(GameObject))) as GameObject;
                            splash.transform.parent = BoardManager.instance.transform.Find("Effects");
                            splash.GetComponent<MeshRenderer>().sortingOrder = 10;
                            splash.transform.position = targetList[i].transform.position;

                            if (lineClear)
                            {
                                // Targets alternate by index: 0 and 2 become V_LINE_BOMB, 1 and 3
                                // become H_LINE_BOMB. Without lineClear a target keeps its type
                                // and only takes the candy's colour.
                                if (i % 2 == 0)
                                {
                                    targetList[i].GetComponent<Tile>().type = TileType.V_LINE_BOMB;

                                    targetList[i].transform.Find("Element").GetComponent<SpriteRenderer>().sprite = BoardManager.instance.GetTileSprite(targetList[i].GetComponent<Tile>().type, color);
                                    SetTileAnimation(targetList[i], false);
                                }
                                else
                                {
                                    targetList[i].GetComponent<Tile>().type = TileType.H_LINE_BOMB;

                                    targetList[i].transform.Find("Element").GetComponent<SpriteRenderer>().sprite = BoardManager.instance.GetTileSprite(targetList[i].GetComponent<Tile>().type, color);
                                    SetTileAnimation(targetList[i], false);
                                }
                            }
                            else
                            {
                                targetList[i].transform.Find("Element").GetComponent<SpriteRenderer>().sprite = BoardManager.instance.GetTileSprite(targetList[i].GetComponent<Tile>().type, color);
                                SetTileAnimation(targetList[i], false);
                            }

                            // The splash effect object is removed half a second after it appears.
                            Destroy(splash, 0.5f);
                            counter = counter + 1;
                        }
                    }
                }
            }

            // Ends only once every target has been reached, which is also the only point where
            // coroutineCounter is lowered.
            if (counter == targetList.Count)
            {
                maxCounter = true;
                BoardManager.instance.coroutineCounter--;
                yield break;
            }

            yield return new WaitForEndOfFrame();
        }
    }

    //Rotates candy tile
    public IEnumerator RotateCandy(Transform candyTransform)
    {
        bool rotating = true;
        float candyTimer = 0f;

        while (rotating)
        {
            if (candyTransform.GetComponent<Tile>().type == TileType.CANDY)
            {
                candyTimer += Time.deltaTime;

                if (candyTimer > 0.5f)
                {
                    candyTransform.Find("Element").GetComponent<Animator>().enabled = false;
                    candyTransform.Find("Element").Rotate(Vector3.forward * Time.deltaTime * candyRotationSpeed);
                }

                yield return new WaitForEndOfFrame();
            }
            else
            {
                candyTimer = 0f;
                rotating = false;
                rotatingCandies.Remove(candyTransform);

                yield break;
            }
        }
    }

    //Scales and Rotates whirlpool tile
    public IEnumerator RotateWhirlpool(Transform whirlpoolTransform)
    {
        bool rotating = true;
        float whirlpoolTimer = 0f;

        while (rotating)
        {
            if (whirlpoolTransform.GetComponent<Tile>().type == TileType.WHIRLPOOL)
            {
                whirlpoolTimer += Time.deltaTime;

                if (whirlpoolTimer > 0.5f)
                {
                    whirlpoolTransform.Find("Element").GetComponent<Animator>().enabled = false;
                    whirlpoolTransform.Find("Element").Rotate(Vector3.forward * Time.deltaTime * whirlpoolRotateSpeed);
                }

                yield return new WaitForEndOfFrame();
            }
            else
            {
                whirlpoolTimer = 0f;
                rotating = false;
                rotatingWhirlpools.Remove(whirlpoolTransform);

                yield break;
            }
        }
    }

    /// <summary>
    /// Builds 200 points that start at (x, y). Step t uses angle a = -0.1t and adds 0.02·a·(cos a,
    /// sin a), so the step length grows with t and the points wind outward. t = 0 adds nothing, so
    /// the first point is the centre. t = 10 gives a = -1 and adds about (-0.011, 0.017).
    /// </summary>
    void CreateSpiralPoints(float x, float y)
    {
        spiralPoints = new List<Vector3>();
        float a = 0f, L = 0.1f, k = 0.2f, period = 200;

        for (int t = 0; t < period; t++)
        {
            a = -0.1f * t;
            x += L * k * a * Mathf.Cos(a);
            y += L * k * a * Mathf.Sin(a);

            spiralPoints.Add(new Vector3(x, y, 0f));
        }
    }

    //Scaling and Rotating animation for whirlpool spiral path
    IEnumerator FollowSpiralPath(Transform element)
    {
        // spiralPoints[0] is the whirlpool centre, so dist is the dummy's starting distance from
        // it; it later slows the shrink of distant dummies.
        float dist = Vector3.Distance(element.position, spiralPoints[0]);

        // Counted before the first yield, so the WaitUntil in WhirlpoolBlast already sees this
        // dummy.
        spiralCounter++;

        int index = 0;
        Vector3 closest = spiralPoints[spiralPoints.Count - 1];

        // Linear search for the spiral point nearest the dummy's position.
        for (int i = 0; i < spiralPoints.Count; i++)
        {
            if (Vector3.Distance(element.position, spiralPoints[i]) < Vector3.Distance(element.position, closest))
            {
                closest = spiralPoints[i];
                index = i;
            }
        }

        while (element.position != closest)
        {
            element.position = Vector3.MoveTowards(element.position, closest, rotAroundSpeed * Time.deltaTime);

            yield return new WaitForEndOfFrame();
        }

        // From the nearest point the dummy walks the spiral toward index 0, the centre. It steps
        // to the next index only after landing exactly on the current one.
        int spiralIndex = index;

        while (element.localScale != Vector3.zero)
        {
            // The shake is switched off and the Animator disabled each frame, so the Animator does
            // not overwrite the position and scale set below.
            element.GetComponent<Animator>().SetBool("whirlShake", false);
            element.GetComponent<Animator>().enabled = false;

            if (spiralIndex >= 0)
            {
                element.position = Vector3.MoveTowards(element.position, spiralPoints[spiralIndex], rotAroundSpeed * Time.deltaTime);
            }

            // MoveTowards limits the change in the scale vector's length. With dist 1.5 and the
            // default 0.3, that allows 0.2 per second. A (0.3, 0.3, 0.3) scale has length about
            // 0.52, so it takes about 2.6 s to vanish.
            element.transform.localScale = Vector3.MoveTowards(element.localScale, Vector3.zero, elementScaleDownSpeed / dist * Time.deltaTime);

            if (spiralIndex >= 0)
            {
                if (element.position == spiralPoints[spiralIndex])
                {
                    // After index 0 is reached, spiralIndex drops to -1 and the dummy stays put
                    // while it finishes shrinking.
                    spiralIndex = spiralIndex - 1;
                }
            }

            yield return new WaitForEndOfFrame();
        }

        Destroy(element.gameObject);
        spiralCounter--;
    }

    //Main whirlpool blast animation
    public IEnumerator WhirlpoolBlast(GameObject whirlTile, List<GameObject> matchedTiles)
    {
        BoardManager.instance.coroutineCounter++;
        CreateSpiralPoints(whirlTile.transform.position.x, whirlTile.transform.position.y);

        List<GameObject> dummyList = new List<GameObject>();

        for (int i = 0; i < matchedTiles.Count; i++)
        {
            // The dummies carry the visuals, so the matched tiles stay on the board and are not
            // moved.
            GameObject dummyTile = Instantiate(BoardManager.instance.dummyTile, matchedTiles[i].transform.position, Quaternion.Euler(0f, 0f, 0f));
            dummyTile.transform.parent = BoardManager.instance.dummyParent;

            dummyList.Add(dummyTile);

            dummyList[i].GetComponent<Animator>().enabled = false;

            // With no glow sprite for the type and colour, the dummy keeps whatever sprite the
            // dummy prefab carries.
            if (GetGlowSprite(matchedTiles[i].GetComponent<Tile>().type, matchedTiles[i].GetComponent<Tile>().color) != null)
            {
                dummyTile.GetComponent<SpriteRenderer>().sprite = GetGlowSprite(matchedTiles[i].GetComponent<Tile>().type, matchedTiles[i].GetComponent<Tile>().color);
            }

            // Only basic elements have their real sprite blanked; other matched tiles stay visible
            // beneath their dummies.
            if (matchedTiles[i].GetComponent<Tile>().type == TileType.BASIC_ELEMENT)
            {
                matchedTiles[i].transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
            }

            dummyTile.transform.GetComponent<SpriteRenderer>().sortingOrder = 10;

            dummyTile.transform.localScale = Vector3.one * elementScaleAmt;

            dummyTile.GetComponent<Animator>().enabled = true;
            dummyTile.GetComponent<Animator>().SetBool("whirlShake", true);
        }

        // One below the dummies' sorting order of 10, so the dummies draw over the whirlpool.
        whirlTile.transform.Find("Element").GetComponent<SpriteRenderer>().sortingOrder = 9;

        for (int i = 0; i < dummyList.Count; i++)
        {
            StartCoroutine(FollowSpiralPath(dummyList[i].transform));
        }

        // Grows while spiralCounter is nonzero, then shrinks; with no dummies it goes straight to
        // shrinking.
        StartCoroutine(ScaleWhirlpool(whirlTile));

        yield return new WaitUntil(() => spiralCounter == 0 && whirlTile.transform.Find("Element").localScale == Vector3.zero);

        BoardManager.instance.coroutineCounter--;
    }

    //Scales Whirlpool Tile
    IEnumerator ScaleWhirlpool(GameObject whirlTile)
    {
        while (spiralCounter != 0)
        {
            whirlTile.transform.Find("Element").localScale = Vector3.MoveTowards(whirlTile.transform.Find("Element").localScale, Vector3.one * whirlScaleUpAmt, whirlScaleSpeed * Time.deltaTime);
            whirlTile.transform.Find("Element").Rotate(Vector3.forward * Time.deltaTime * whirlRotSpeed);

            yield return new WaitForEndOfFrame();
        }

        while (whirlTile.transform.Find("Element").localScale != Vector3.zero)
        {
            whirlTile.transform.Find("Element").localScale = Vector3.MoveTowards(whirlTile.transform.Find("Element").localScale, Vector3.zero, whirlScaleSpeed * Time.deltaTime);
            whirlTile.transform.Find("Element").Rotate(Vector3.forward * Time.deltaTime * whirlRotSpeed);

            yield return new WaitForEndOfFrame();
        }
    }


    //Main line remover animation
    public IEnumerator LineRemoverAnimation(GameObject tile, bool isVertical, TileColor color)
    {
        string tileColorName = null;

        if (isVertical)
        {
            // The prefab name is the colour's enum name in upper case plus _LINEV or _LINEH,
            // loaded from Resources/LineAnimations.
            tileColorName = color.ToString().ToUpper() + "_LINEV";
        }
        else
        {
            tileColorName = color.ToString().ToUpper() + "_LINEH";
        }


        GameObject line1 = Instantiate(Resources.Load("LineAnimations/" + tileColorName, typeof(GameObject))) as GameObject;
        line1.GetComponent<MeshRenderer>().sortingOrder = 10;
        line1.transform.position = tile.transform.position;
        line1.transform.parent = BoardManager.instance.transform.Find("Effects");

        GameObject line2 = Instantiate(Resources.Load("LineAnimations/" + tileColorName, typeof(GameObject))) as GameObject;
        line2.GetComponent<MeshRenderer>().sortingOrder = 10;
        line2.transform.position = tile.transform.position;
        line2.transform.parent = BoardManager.instance.transform.Find("Effects");

        if (isVertical)
        {
            while (line1.transform.position.y < 10 && line2.transform.position.y > -10)
            {
                line1.transform.position = Vector3.MoveTowards(line1.transform.position, new Vector3(line1.transform.position.x, line1.transform.position.y + 10f, line1.transform.position.z), lineRemoverEffectSpeed * Time.deltaTime);
                line2.transform.position = Vector3.MoveTowards(line2.transform.position, new Vector3(line2.transform.position.x, line2.transform.position.y - 10f, line2.transform.position.z), lineRemoverEffectSpeed * Time.deltaTime);

                yield return new WaitForEndOfFrame();
            }

            Destroy(line1);
            Destroy(line2);
        }
        else
        {
            while (line1.transform.position.x < 10 && line2.transform.position.x > -10)
            {
                line1.transform.position = Vector3.MoveTowards(line1.transform.position, new Vector3(line1.transform.position.x + 10f, line1.transform.position.y, line1.transform.position.z), lineRemoverEffectSpeed * Time.deltaTime);
                line2.transform.position = Vector3.MoveTowards(line2.transform.position, new Vector3(line2.transform.position.x - 10f, line2.transform.position.y, line2.transform.position.z), lineRemoverEffectSpeed * Time.deltaTime);

                yield return new WaitForEndOfFrame();
            }

            Destroy(line1);
            Destroy(line2);
        }
    }

    //Main butterfly flying animation per element
    //handles flying coroutine
    public IEnumerator FlyButterfly(GameObject butterfly, List<GameObject> pathTiles)
    {
        BoardManager.instance.coroutineCounter++;

        bool stopMove = false;

        Animator anim = butterfly.GetComponent<Animator>();

        anim.enabled = true;

        anim.SetBool("btrFly", true);

        while (!stopMove)
        {
            int index = 0;

            while (index < pathTiles.Count)
            {
                butterfly.transform.position = Vector3.MoveTowards(butterfly.transform.position, pathTiles[index].transform.position, butterflySpeed * Time.deltaTime);

                if (butterfly.transform.position == pathTiles[index].transform.position)
                {
                    index = index + 1;
                }

                // One step per frame, so the index advances at most once per frame.
                yield return new WaitForEndOfFrame();
            }

            stopMove = true;
            // coroutineCounter is lowered when the flight ends, without waiting for the attack
            // animation to play.
            BoardManager.instance.coroutineCounter--;
            anim.SetBool("btrFly", false);
            anim.SetBool("btrflyAtk", true);
        }
    }

    //Main butterfly flying animation to match 3-columns tiles
    //handles flying coroutine
    public IEnumerator FlyThreeButterfly(GameObject butterfly, GameObject target1, GameObject target2, GameObject target3)
    {
        BoardManager.instance.coroutineCounter++;

        List<GameObject> path1 = new List<GameObject>();
        List<GameObject> path2 = new List<GameObject>();
        List<GameObject> path3 = new List<GameObject>();

        GameObject dummy1 = Instantiate(BoardManager.instance.dummyTile, butterfly.transform.position, Quaternion.Euler(0f, 0f, 0f));
        dummy1.GetComponent<SpriteRenderer>().sortingOrder = 10;
        dummy1.GetComponent<SpriteRenderer>().sprite = BoardManager.instance.GetTileSprite(butterfly.GetComponent<Tile>().type, butterfly.GetComponent<Tile>().color);

        GameObject dummy2 = Instantiate(BoardManager.instance.dummyTile, butterfly.transform.position, Quaternion.Euler(0f, 0f, 0f));
        dummy2.GetComponent<SpriteRenderer>().sortingOrder = 10;
        dummy2.GetComponent<SpriteRenderer>().sprite = BoardManager.instance.GetTileSprite(butterfly.GetComponent<Tile>().type, butterfly.GetComponent<Tile>().color);

        GameObject dummy3 = Instantiate(BoardManager.instance.dummyTile, butterfly.transform.position, Quaternion.Euler(0f, 0f, 0f));
        dummy3.GetComponent<SpriteRenderer>().sortingOrder = 10;
        dummy3.GetComponent<SpriteRenderer>().sprite = BoardManager.instance.GetTileSprite(butterfly.GetComponent<Tile>().type, butterfly.GetComponent<Tile>().color);


        // Random.Range with ints excludes the top value, so there are 1 to 3 attempts. A random
        // tile is kept only if both its column and its row differ from the target's, so a path has
        // 0 to 3 stops before the target.
        for (int j = 0, n = UnityEngine.Random.Range(1, 4); j < n; j++)
        {
            int tX = UnityEngine.Random.Range(0, BoardManager.instance.xSize);
            int tY = UnityEngine.Random.Range(0, BoardManager.instance.ySize);

            if (tX != target1.GetComponent<Tile>().coordX && tY != target1.GetComponent<Tile>().coordY)
            {
                path1.Add(BoardManager.instance.tiles[tX, tY]);
            }

        }

        path1.Add(target1);

        for (int j = 0, n = UnityEngine.Random.Range(1, 4); j < n; j++)
        {
            int tX = UnityEngine.Random.Range(0, BoardManager.instance.xSize);
            int tY = UnityEngine.Random.Range(0, BoardManager.instance.ySize);

            if (tX != target2.GetComponent<Tile>().coordX && tY != target2.GetComponent<Tile>().coordY)
            {
                path2.Add(BoardManager.instance.tiles[tX, tY]);
            }

        }

        path2.Add(target2);

        for (int j = 0, n = UnityEngine.Random.Range(1, 4); j < n; j++)
        {
            int tX = UnityEngine.Random.Range(0, BoardManager.instance.xSize);
            int tY = UnityEngine.Random.Range(0, BoardManager.instance.ySize);

            if (tX != target3.GetComponent<Tile>().coordX && tY != target3.GetComponent<Tile>().coordY)
            {
                path3.Add(BoardManager.instance.tiles[tX, tY]);
            }
        }

        path3.Add(target3);

        bool stopMove = false;

        // A fixed local speed, separate from butterflySpeed.
        float butterflyMoveSpeedEffect = 2f;

        Animator anim1 = dummy1.GetComponent<Animator>();
        anim1.enabled = true;
        anim1.SetBool("btrFly", true);

        Animator anim2 = dummy2.GetComponent<Animator>();
        anim2.enabled = true;
        anim2.SetBool("btrFly", true);

        Animator anim3 = dummy3.GetComponent<Animator>();
        anim3.enabled = true;
        anim3.SetBool("btrFly", true);

        int index1 = 0;
        int index2 = 0;
        int index3 = 0;

        while (!stopMove)
        {
            if (index1 < path1.Count)
            {
                dummy1.transform.position = Vector3.MoveTowards(dummy1.transform.position, path1[index1].transform.position, butterflyMoveSpeedEffect * Time.deltaTime);

                if (dummy1.transform.position == path1[index1].transform.position)
                {
                    index1 = index1 + 1;
                }

                // This runs in the same frame as the final arrival. Afterwards the index equals
                // the count and this branch is never entered again, so each target is checked only
                // once.
                if (index1 == path1.Count)
                {
                    anim1.SetBool("btrFly", false);
                    anim1.SetBool("btrflyAtk", true);


                    BoardManager.instance.CheckMatchedTiles(path1[index1 - 1], AnimationMatchType.MATCH_THREE_CLEAR, null);
                    Destroy(dummy1, 0.4f);
                }
            }

            if (index2 < path2.Count)
            {
                dummy2.transform.position = Vector3.MoveTowards(dummy2.transform.position, path2[index2].transform.position, butterflyMoveSpeedEffect * Time.deltaTime);

                if (dummy2.transform.position == path2[index2].transform.position)
                {
                    index2 = index2 + 1;
                }

                if (index2 == path2.Count)
                {
                    anim2.SetBool("btrFly", false);
                    anim2.SetBool("btrflyAtk", true);


                    BoardManager.instance.CheckMatchedTiles(path2[index2 - 1], AnimationMatchType.MATCH_THREE_CLEAR, null);
                    Destroy(dummy2, 0.4f);
                }
            }

            if (index3 < path3.Count)
            {
                dummy3.transform.position = Vector3.MoveTowards(dummy3.transform.position, path3[index3].transform.position, butterflyMoveSpeedEffect * Time.deltaTime);

                if (dummy3.transform.position == path3[index3].transform.position)
                {
                    index3 = index3 + 1;
                }

                if (index3 == path3.Count)
                {
                    anim3.SetBool("btrFly", false);
                    anim3.SetBool("btrflyAtk", true);


                    BoardManager.instance.CheckMatchedTiles(path3[index3 - 1], AnimationMatchType.MATCH_THREE_CLEAR, null);
                    Destroy(dummy3, 0.4f);
                }
            }

            yield return new WaitForEndOfFrame();

            // Checked after the yield, so coroutineCounter is lowered exactly once and only after
            // all three dummies have arrived.
            if (index1 >= path1.Count && index2 >= path2.Count && index3 >= path3.Count)
            {
                stopMove = true;
                BoardManager.instance.coroutineCounter--;
            }
        }
    }


    //drop animation of tiles, scale up and move up
    public IEnumerator PullInTiles(GameObject dummyTile, GameObject targetTile)
    {
        // Held raised until the dummy reaches the target's position, which is read afresh each
        // frame; the dummy only moves, it is not scaled.
        BoardManager.instance.coroutineCounter++;

        while (dummyTile.transform.position != targetTile.transform.position)
        {
            dummyTile.transform.position = Vector3.MoveTowards(dummyTile.transform.position, targetTile.transform.position, tilePullInSpeed * Time.deltaTime);

            yield return new WaitForEndOfFrame();
        }

        BoardManager.instance.coroutineCounter--;
    }

    //Push animation, adjacent tiles are scaled and moved about the given centreTile tile
    public IEnumerator PushOutEffect(GameObject centreTile)
    {
        // This raise covers only setup; each ExpandMoveAndScale raises the counter for itself.
        BoardManager.instance.coroutineCounter++;

        //Collect effected tile objects in affectedTiles
        affectedTiles = new List<GameObject>();

        // Every tile on the board is affected, not just the neighbours.
        for (int i = 0; i < BoardManager.instance.xSize; i++)
        {
            for (int j = 0; j < BoardManager.instance.ySize; j++)
            {
                Transform childTile = BoardManager.instance.tiles[i, j].transform.Find("Element");

                affectedTiles.Add(childTile.gameObject);
            }
        }

        //Order affected tile objects based on distance from tile, ascending
        affectedTiles = affectedTiles
        .OrderBy(affectedTile => Vector3.Distance(affectedTile.transform.position, centreTile.transform.position))
        .ToList();

        //Start expand animation for every affected tiles
        for (int i = 0; i < affectedTiles.Count; i++)
        {
            float affectDXTile = affectedTiles[i].GetComponentInParent<Tile>().coordX - centreTile.GetComponent<Tile>().coordX;
            float affectDYTile = affectedTiles[i].GetComponentInParent<Tile>().coordY - centreTile.GetComponent<Tile>().coordY;

            float distance = 0f;

            // The ring distance is the larger of |dx| and |dy|. The centre (3,3) and a tile at
            // (5,2) give 2, so its weight is 5 - 2 = 3. The centre itself weighs 5. Tiles five or
            // more away get zero or negative weight, so they shrink and move toward the centre.
            if (Mathf.Abs(affectDXTile) > Mathf.Abs(affectDYTile))
            {
                distance = Mathf.Abs(affectDXTile);
            }
            else
            {
                distance = Mathf.Abs(affectDYTile);
            }

            distance = 5f - distance;

            StartCoroutine(ExpandMoveAndScale(affectedTiles[i], distance, (int)affectDXTile, (int)affectDYTile));
        }

        // By now each started coroutine has already run to its first yield and raised
        // pushOutCounter, so the wait below sees all of them.
        BoardManager.instance.coroutineCounter--;

        yield return new WaitUntil(() => pushOutCounter == 0);
    }

    //push out scale and move animation for a tile
    IEnumerator ExpandMoveAndScale(GameObject affectedTile, float distance, int x, int y)
    {
        if (affectedTile.GetComponent<Animator>().enabled == true)
        {
            // The Animator is turned off so it does not overwrite the manual transform;
            // SetTileAnimation restores it at the end.
            affectedTile.GetComponent<Animator>().enabled = false;
        }

        BoardManager.instance.coroutineCounter++;
        pushOutCounter++;

        Vector3 initialTransform = affectedTile.GetComponentInParent<Tile>().tilePosition;
        Vector3 initialScale = affectedTile.GetComponentInParent<Tile>().tileScale;

        Vector3 scaleTransformToReach = new Vector3(initialScale.x + ((distance * scaleFactor)), initialScale.y + ((distance * scaleFactor)), initialScale.z);

        // Offsets are cut to their sign, so a diagonal tile moves the same amount on each axis.
        // With weight 3, moveFactor 0.25 and dx = 2, x moves by 0.75 and the scale grows by 0.75.
        if (x != 0)
        {
            x = (int)Mathf.Sign(x);
        }

        if (y != 0)
        {
            y = (int)Mathf.Sign(y);
        }

        Vector3 tileTransformToReach = new Vector3((initialTransform.x + (x * distance * moveFactor)), initialTransform.y + (y * distance * moveFactor), initialTransform.z);

        float expandTimer = 0f;


        // A weight of exactly 5 marks the centre tile, which only scales and never moves.
        if (distance == 5)
        {
            while (affectedTile.transform.localScale != scaleTransformToReach)
            {
                expandTimer += Time.deltaTime;

                affectedTile.transform.localScale = Vector3.MoveTowards(affectedTile.transform.localScale, scaleTransformToReach, scaleSpeed * Time.deltaTime);

                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            // The loop stops as soon as either the scale or the position reaches its target.
            while (affectedTile.transform.localScale != scaleTransformToReach && affectedTile.transform.position != tileTransformToReach)
            {
                expandTimer += Time.deltaTime;

                affectedTile.transform.position = Vector3.MoveTowards(affectedTile.transform.position, tileTransformToReach, moveSpeed * Time.deltaTime);
                affectedTile.transform.localScale = Vector3.MoveTowards(affectedTile.transform.localScale, scaleTransformToReach, scaleSpeed * Time.deltaTime);

                yield return new WaitForEndOfFrame();
            }
        }


        {
            expandTimer = 0f;

            if (distance == 5)
            {
                while (affectedTile.transform.localScale != initialScale)
                {
                    expandTimer += Time.deltaTime;

                    affectedTile.transform.localScale = Vector3.MoveTowards(affectedTile.transform.localScale, initialScale, scaleSpeed * Time.deltaTime);

                    yield return new WaitForEndOfFrame();
                }
            }
            else
            {
                // Same rule on the way back: the loop stops once either the scale or the position
                // is home.
                while (affectedTile.transform.localScale != initialScale && affectedTile.transform.position != initialTransform)
                {
                    expandTimer += Time.deltaTime;

                    affectedTile.transform.position = Vector3.MoveTowards(affectedTile.transform.position, initialTransform, moveSpeed * Time.deltaTime);
                    affectedTile.transform.localScale = Vector3.MoveTowards(affectedTile.transform.localScale, initialScale, scaleSpeed * Time.deltaTime);

                    yield return new WaitForEndOfFrame();
                }
            }

            // Passing true restores the tile's Animator state without spawning sparkle effects.
            SetTileAnimation(affectedTile.transform.parent.gameObject, true);

            pushOutCounter--;
            BoardManager.instance.coroutineCounter--;
        }
    }

    //Bounce Coroutine method
    public void DropBounce(List<GameObject> tileList, CounterHelper cHelper)
    {
        // Every tile's Element bounces in its own coroutine, and all of them report to the same
        // CounterHelper.
        for (int i = 0; i < tileList.Count; i++)
        {
            StartCoroutine(BounceAnimation(tileList[i].transform.Find("Element").gameObject, cHelper));
        }
    }

    //Bounce animation
    IEnumerator BounceAnimation(GameObject tile, CounterHelper counterHelper)
    {
        // All three counters are raised before the isBouncing check, so both exit paths lower them
        // again.
        dBounceCRCounter++;
        counterHelper.IncrementBounceCounter();

        BoardManager.instance.parallelFallCounter++;

        Vector3 initialBounceTransform = tile.GetComponentInParent<Tile>().tilePosition;
        // The dip and peak are measured from where the Element is when the bounce starts. The rest
        // point is the tile's stored position. For an Element at y = 0 with both values 1, it goes
        // to -1, then to 1, then to tilePosition.
        Vector3 overShootTransform = new Vector3(tile.transform.position.x, tile.transform.position.y - overShoot, tile.transform.position.z);
        Vector3 bounceHeightTransform = new Vector3(tile.transform.position.x, tile.transform.position.y + bounceHeight, tile.transform.position.z);

        // A second call on a tile that is already bouncing starts no new bounce: it clears
        // isBouncing, undoes its own counter raises and returns, while the first bounce keeps
        // running.
        if (!tile.GetComponentInParent<Tile>().isBouncing)
        {
            tile.GetComponentInParent<Tile>().isBouncing = true;
        }
        else
        {
            tile.GetComponentInParent<Tile>().isBouncing = false;
            counterHelper.DecrementBounceCounter();
            BoardManager.instance.parallelFallCounter--;
            dBounceCRCounter--;

            yield break;
        }

        while (tile.transform.position != overShootTransform)
        {
            tile.transform.position = Vector3.MoveTowards(tile.transform.position, overShootTransform, Time.deltaTime * bounceSpeed);

            yield return new WaitForEndOfFrame();
        }

        while (tile.transform.position != bounceHeightTransform)
        {
            tile.transform.position = Vector3.MoveTowards(tile.transform.position, bounceHeightTransform, Time.deltaTime * bounceSpeed);

            yield return new WaitForEndOfFrame();
        }

        while (tile.transform.position != initialBounceTransform)
        {
            tile.transform.position = Vector3.MoveTowards(tile.transform.position, initialBounceTransform, Time.deltaTime * bounceSpeed);

            yield return new WaitForEndOfFrame();
        }

        tile.GetComponentInParent<Tile>().isBouncing = false;

        counterHelper.DecrementBounceCounter();
        BoardManager.instance.parallelFallCounter--;

        dBounceCRCounter--;
    }

    //Carrot falling bounce effect
    public IEnumerator CarrotBounce(GameObject tile)
    {
        Vector3 initialBounceTransform = tile.transform.position;

        float y = 0;
        float tempHeight = 0;


        while (tile.GetComponent<SpriteRenderer>().sprite == BoardManager.instance.GetTileSprite(TileType.CARROT, TileColor.NIL))
        {
            y = y + 1 * Time.deltaTime * carrotBounceSpeed;
            tempHeight = Mathf.Sin(y) * carrotBounceHeight;
            tile.transform.position = new Vector3(initialBounceTransform.x, initialBounceTransform.y + tempHeight, initialBounceTransform.z);

            yield return new WaitForEndOfFrame();
        }

        tile.transform.position = initialBounceTransform;
    }

    //Swap Back Animation
    public IEnumerator SwapBackAnimation(GameObject tile1, GameObject tile2)
    {
        Vector3 initialTransform1 = tile1.GetComponent<Tile>().tilePosition;
        Vector3 initialTransform2 = tile2.GetComponent<Tile>().tilePosition;

        while (tile1.transform.Find("Element").position != initialTransform2 && tile2.transform.Find("Element").position != initialTransform1)
        {
            tile1.transform.Find("Element").position = Vector3.MoveTowards(tile1.transform.Find("Element").position, initialTransform2, swapMoveSpeed * Time.deltaTime);
            tile2.transform.Find("Element").position = Vector3.MoveTowards(tile2.transform.Find("Element").position, initialTransform1, swapMoveSpeed * Time.deltaTime);

            yield return new WaitForEndOfFrame();
        }

        tile1.transform.Find("Element").position = initialTransform1;
        tile2.transform.Find("Element").position = initialTransform2;
    }

    //adds points to the player's score
    public void AdjustScore(int points)
    {
        GUIManager.instance.Score += points;

        //the popup of the last ShowScore shows these points
        if (shownScore != null)
        {
            shownScore.GetComponentInChildren<UnityEngine.UI.Text>().text = points.ToString();
            shownScore = null;
        }
    }

    //shows a score popup at the tile, its points are set by the AdjustScore that follows
    public void ShowScore(GameObject tile)
    {
        // Parented to dummyParent at the tile's position; the text is set later by AdjustScore.
        shownScore = Instantiate(scorePopup, tile.transform.position, Quaternion.identity, BoardManager.instance.dummyParent);
        StartCoroutine(RiseScore(shownScore));
    }

    //score popup of a match, over the swapped tile, animated in the given color
    public void ScoreIndicatorAnimation(string color, int score)
    {
        // With no swapped tile the popup appears at the board's own position. The colour string
        // must name a trigger on the popup's Animator.
        Vector3 pos = swappedTile != null ? swappedTile.transform.position : BoardManager.instance.transform.position;
        GameObject indicator = Instantiate(scorePopup, pos, Quaternion.identity, BoardManager.instance.dummyParent);
        indicator.GetComponentInChildren<UnityEngine.UI.Text>().text = score.ToString();
        indicator.GetComponent<Animator>().SetTrigger(color);
        StartCoroutine(RiseScore(indicator));
    }

    //moves a score popup up, then removes it
    IEnumerator RiseScore(GameObject popup)
    {
        // The target is fixed when the rise starts. The loop also stops if the popup is destroyed,
        // and Destroy on an already destroyed object does nothing.
        Vector3 target = popup.transform.position + Vector3.up * scorePopupHeight;

        while (popup != null && popup.transform.position != target)
        {
            popup.transform.position = Vector3.MoveTowards(popup.transform.position, target, scorePopupSpeed * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }

        Destroy(popup);
    }

    //exploding effect of a cleared tile
    public void CreateDustEffect(GameObject tile)
    {
        BoardManager.instance.CreateAnimEffect("DUST", tile, null);
    }

    //clear animation of a matched tile: a tile with a counter pops, others shrink
    public void DecidePopOrShrink(GameObject tile)
    {
        GameObject dummyAnimation = Instantiate(BoardManager.instance.dummyTile, tile.transform.position, Quaternion.identity, BoardManager.instance.dummyParent);
        dummyAnimation.GetComponent<SpriteRenderer>().sprite = tile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite;

        // A tile whose GetAvuCounter is above zero plays the Match1 scale; all others play
        // BasicClear.
        if (tile.GetComponent<Tile>().GetAvuCounter() > 0)
        {
            MatchClearAnimation("Match1", dummyAnimation);
        }
        else
        {
            MatchClearAnimation("BasicClear", dummyAnimation);
        }

        Destroy(dummyAnimation, tileShrinkTime + tileDestroyTime);
    }

    //a move left turns into a butterfly: it flies to a tile, scores points and goes after lifeTimeMs
    public void TriggerButterfly(int points, int lifeTimeMs, GameObject butterflyRef)
    {
        // The start point is x = 2 or -2 at random, with y from -2 to 2.
        Vector3 start = new Vector3(UnityEngine.Random.Range(0f, 1f) > 0.5f ? 2f : -2f, UnityEngine.Random.Range(-2f, 2f), 0f);
        GameObject butterfly = Instantiate(butterflyRef, start, Quaternion.identity, BoardManager.instance.dummyParent);

        // The target is taken once from a random valid tile, so the butterfly does not follow that
        // tile if it moves.
        StartCoroutine(MoveVisual(butterfly, BoardManager.instance.GetRandomValidTile().transform.position));

        // The move is spent and the points are added at once, not on arrival.
        currentMoves--;
        AdjustScore(points);

        // lifeTimeMs is in milliseconds, so 1500 destroys the butterfly after 1.5 s, whether or
        // not it has arrived.
        Destroy(butterfly, lifeTimeMs / 1000f);
    }

    //moves a visual to the target
    public IEnumerator MoveVisual(GameObject visual, Vector3 target)
    {
        // Stops when the target is reached or the visual has been destroyed.
        while (visual != null && visual.transform.position != target)
        {
            visual.transform.position = Vector3.MoveTowards(visual.transform.position, target, butterflySpeed * Time.deltaTime);

            yield return new WaitForEndOfFrame();
        }
    }

    //the butterfly that reached the tile at x, y attacks and shrinks away
    public IEnumerator ButterflyDisappearanceVisualzAnimation(int x, int y)
    {
        // The dummy takes the butterfly sprite in the colour of the tile at x, y and sorts above
        // the board at order 10.
        GameObject tile = BoardManager.instance.tiles[x, y];
        GameObject dummyButterfly = Instantiate(BoardManager.instance.dummyTile, tile.transform.position, Quaternion.identity, BoardManager.instance.dummyParent);
        dummyButterfly.GetComponent<SpriteRenderer>().sortingOrder = 10;
        dummyButterfly.GetComponent<SpriteRenderer>().sprite = BoardManager.instance.GetTileSprite(TileType.BUTTERFLY, tile.GetComponent<Tile>().color);

        Animator anim = dummyButterfly.GetComponent<Animator>();
        anim.enabled = true;
        anim.SetBool("btrflyAtk", true);

        while (dummyButterfly != null && dummyButterfly.transform.localScale != Vector3.zero)
        {
            // The scale vector's length shrinks by 1/tileShrinkTime per second. A dummy starting
            // at (1, 1, 1), length about 1.73, would vanish in about 0.52 s with tileShrinkTime
            // 0.3.
            dummyButterfly.transform.localScale = Vector3.MoveTowards(dummyButterfly.transform.localScale, Vector3.zero, Time.deltaTime / tileShrinkTime);

            yield return new WaitForEndOfFrame();
        }

        Destroy(dummyButterfly);
    }

    //BoardManager calls this after each fill; nothing here keeps the level complete tiles
    public void GenerateLevelCompleteTilesArray()
    {
    }

    //BoardManager calls this after each fill; nothing here keeps the level complete tiles
    public void MoveToLeftOrRight()
    {
    }
}
