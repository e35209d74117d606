/*
 * Builds and runs a match-three grid. GenerateBoard copies the level's cell data into a grid of
 * tile objects placed by CoordToPosition, then adds any pending power-up pieces and the rabbit
 * path. Each cell's Element sprite is treated as the truth, and SetTileData, GetTileSprite and
 * GetTileType convert between that sprite and a tile type and colour through the spriteTypes
 * table. After clears, FindNullTiles looks for EMPTY_BLOCKER cells and runs ParallelFall on each
 * column to move contents along and refill them with weighted random sprites, then runs the clock,
 * bomb, ice and hidden gem steps. FindMatches sends a swap to a normal match, to
 * CheckComboMatches, or to one of the special pairings; the pairings count matches, add score and
 * pass cells to CheckMatchedTiles before EndTurnMethods ends the turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class BoardManager : MonoBehaviour {
    /// <summary>
    /// Static handle set in Awake; other code and this class's own coroutines reach the board
    /// through it.
    /// </summary>
    public static BoardManager instance;

    /// <summary>
    /// Prefab cloned for every cell; the size of its Background child's sprite sets the cell
    /// spacing stored in offset.
    /// </summary>
    public GameObject targetTile;
    /// <summary>
    /// Set from GenerateBoard's arguments; these sizes bound every loop over tiles and the centring
    /// done in CoordToPosition.
    /// </summary>
    [HideInInspector]
    public int xSize, ySize;

    /// <summary>
    /// Last special sprite picked during a combo; each combo handler sets it back to null after
    /// scoring.
    /// </summary>
    private Sprite specialSprite = null;

    /// <summary>
    /// Table that pairs each sprite with a tile type, colour and spawn weight; SetTileData,
    /// GetTileSprite, GetTileType and GetNewSprite all scan it in array order.
    /// </summary>
    public SpriteType[] spriteTypes;

    public Sprite[] avuCounters;

    /// <summary>
    /// Grid of cell objects indexed [x, y], replaced as a whole by CreateBoard; y = 0 is the row
    /// that CoordToPosition places at the most negative y.
    /// </summary>
    [HideInInspector]
    public GameObject[,] tiles;
        
    /// <summary>
    /// Width and height of one cell in world units, taken from the Background sprite bounds; Awake
    /// and GenerateBoard both set it from the current targetTile.
    /// </summary>
    private Vector2 offset;

    /// <summary>
    /// Set by CreateBoard when a level cell is flagged as the rabbit path start or end;
    /// GenerateBoard builds the path only when both have been found.
    /// </summary>
    private GameObject rabbitPathStart = null;
    private GameObject rabbitPathEnd = null;
    private List<Tile> rabbitList = new List<Tile>();

    /// <summary>
    /// Cells with a crystal layer, collected only when the level has hidden gems; FindNullTiles and
    /// EndTurnMethods place gems while the list is non-empty.
    /// </summary>
    private List<GameObject> crystalTiles = new List<GameObject>();

    // A flag to check if tiles are in shifting state
    private bool isShifting;

    [HideInInspector]
    private int matchCount = 0;

    private int baseScore;
    /// <summary>
    /// Per-combo counters: each special handler adds one to noOfMatches and noOfElementsRemoved per
    /// counted cell, adds ScoreCalculator's result to the GUI score, then zeroes noOfMatches and
    /// comboScore; noOfElementsRemoved is reset only in OnDisable.
    /// </summary>
    private int noOfMatches = 0;
    private int score;
    private int comboScore;
    /// <summary>
    /// When true, ComboSoundPlay plays the cascade clip at the end of a refill; OnDisable clears
    /// it.
    /// </summary>
    bool cascading = false;
    private int noOfElementsRemoved = 0;

    private int pawsCleared = 0;

    /// <summary>
    /// Upper bound for the random draw in GetNewSprite, which matches the drawn value against the
    /// spawn weights in spriteTypes; OnDisable resets it to zero.
    /// </summary>
    [HideInInspector]
    public int probabilitySum = 0;

    /// <summary>
    /// Raised by DropTargetTiles around a rebuild; GenerateBoard lowers it again as soon as the new
    /// grid exists.
    /// </summary>
    public bool fillStart = false;

    [HideInInspector]
    public bool endReached = false;

    /// <summary>
    /// The two tiles of the latest BubbleVsBubble swap, kept in fields after the handler returns.
    /// </summary>
    private GameObject doubleBubble1;
    private GameObject doubleBubble2;

    /// <summary>
    /// Nesting count of running combo handlers: FindMatches and each synchronous handler add one on
    /// entry and subtract one when done, so the count stays above zero while any of them is
    /// running.
    /// </summary>
    [HideInInspector]
    public int coroutineCounter = 0;

    public Sprite pathStartHRt;
    public Sprite pathStartHLt;
    public Sprite pathStartVUp;
    public Sprite pathStartVDown;
    public Sprite pathH;
    public Sprite pathV;
    public Sprite pathUpRt;
    public Sprite pathDownRt;
    public Sprite pathUpLt;
    public Sprite pathDownLt;

    public Sprite smallGem;
    public GameObject largeGem;

    [HideInInspector]
    public bool magicSwitchMode = false;
    [HideInInspector]
    public int currentWaterCount = 0;
    /// <summary>
    /// Tiles picked for the current hint; cleared in OnDisable.
    /// </summary>
    public List<GameObject> hintTiles = new List<GameObject>();
    private List<int> indices = new List<int>();

    /// <summary>
    /// dummyParent's children are destroyed in OnDisable, and DropTargetTiles clears a dummy
    /// object's children before a full rebuild.
    /// </summary>
    public GameObject dummyTile;
    public Transform dummyParent;

    /// <summary>
    /// Passed to AnimationHandler.SetTileAnimation by SetTileData each time a cell's type is
    /// refreshed from its sprite.
    /// </summary>
    private bool tileDropping;
    /// <summary>
    /// ShiftTilesDown sets this to true; it goes back to false when ShiftTilesDown or ParallelFall
    /// finishes, and in OnDisable.
    /// </summary>
    public bool IsShifting
    {
        get
        {
            return isShifting;
        }
        set
        {
            isShifting = value;
        }
    }
    /// <summary>
    /// Latest HintHandler coroutine, reassigned by both FindMatches and EndTurnMethods.
    /// </summary>
    [HideInInspector]
    public Coroutine hintCoroutine;

    public List<GameObject> occupiedEntry = new List<GameObject>();

    private bool placeCounters;

    /// <summary>
    /// Counts FindNullTiles calls since the last OnDisable: the first call runs ParallelFall one
    /// column at a time with pauses, and every later call starts all columns at once.
    /// </summary>
    [HideInInspector]
    public int parallelFallCounter = 0;

    private List<GameObject> smallGemTiles = new List<GameObject>();
    private List<List<GameObject>> bigGemTiles = new List<List<GameObject>>();

    public bool winBonusClear = false;

    private void Awake()
    {
        // Takes the BoardManager component on this object as the shared instance; the static field
        // is overwritten on every Awake, so the latest one to run wins.
        instance = GetComponent<BoardManager>();

        // Size of one cell from the prefab's Background sprite bounds, so CoordToPosition has a
        // spacing before any board is built.
        offset = (Vector2)targetTile.transform.Find("Background").GetComponent<SpriteRenderer>().bounds.size;
    }

    private void OnDisable()
    {
        // Resets per-board state so the next board starts from zeroed counters and empty lists.
        noOfElementsRemoved = 0;
        rabbitList.Clear();
        probabilitySum = 0;
        winBonusClear = false;
        hintTiles.Clear();

        // Destroy is deferred to the end of the frame, so childCount does not change during these
        // loops and every child is visited.
        for (int i = 0; i < transform.Find("Tiles").childCount; i++)
        {
            Destroy(transform.Find("Tiles").GetChild(i).gameObject);
        }

        for (int i = 0; i < transform.Find("Effects").childCount; i++)
        {
            Destroy(transform.Find("Effects").GetChild(i).gameObject);
        }

        for (int i = 0; i < dummyParent.childCount; i++)
        {
            Destroy(dummyParent.GetChild(i).gameObject);
        }
        // Clears the busy flags and coroutine counters so values left by unfinished coroutines do
        // not carry over to the next board.
        IsShifting = false;
        cascading = false;
        coroutineCounter = 0;
        parallelFallCounter = 0;
    }

    /// <summary>
    /// Builds the grid from LevelManager's cells, then adds pending power-up pieces and the rabbit
    /// path; DropTargetTiles also calls it to rebuild the board after a full refill.
    /// </summary>
    public void GenerateBoard(int x, int y)
    {
        LevelBackroundHandler.instance.LoadBackground();
        xSize = x;
        ySize = y;
        // Recomputed from targetTile at build time, since targetTile is public and can be
        // reassigned after Awake.
        offset = (Vector2)targetTile.transform.Find("Background").GetComponent<SpriteRenderer>().bounds.size;
        CreateBoard(offset.x, offset.y);

        // A pending line-bubble power-up turns the tile from GetRandomValidTile into a horizontal
        // line bomb when r is 0.5 or less and a vertical one otherwise, and turns a second picked
        // tile into a bubble bomb; the flag is then cleared so it applies to one board only.
        if (PowerUpHandler.instance != null && PowerUpHandler.instance.lineBubbleAdded)
        {
            GameObject t = GetRandomValidTile();
            float r = UnityEngine.Random.Range(0f, 1f);
            if (r <= 0.5f)
            {
                t.GetComponent<Tile>().type = TileType.H_LINE_BOMB;
            }
            else
            {
                t.GetComponent<Tile>().type = TileType.V_LINE_BOMB;
            }
            t.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = GetTileSprite(t.GetComponent<Tile>().type, t.GetComponent<Tile>().color);
            t = GetRandomValidTile();
            t.GetComponent<Tile>().type = TileType.BUBBLE_BOMB_I;
            t.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = GetTileSprite(t.GetComponent<Tile>().type, t.GetComponent<Tile>().color);
            SetTileData(t);
            PowerUpHandler.instance.lineBubbleAdded = false;
        }

        // A pending whirlpool power-up places one colourless whirlpool, with its sprite looked up
        // under TileColor.NIL, and then clears its flag.
        if (PowerUpHandler.instance != null && PowerUpHandler.instance.whirlpoolAdded)
        {
            GameObject t = GetRandomValidTile();
            t.GetComponent<Tile>().type = TileType.WHIRLPOOL;
            t.GetComponent<Tile>().color = TileColor.NIL;
            t.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = GetTileSprite(t.GetComponent<Tile>().type, t.GetComponent<Tile>().color);
            SetTileData(t);
            PowerUpHandler.instance.whirlpoolAdded = false;
        }

        // fillStart is lowered here, so the raise in DropTargetTiles lasts only until the new grid
        // is built.
        if (fillStart)
        {
            fillStart = false;
        }

        // The path is traced only when CreateBoard found both a start cell and an end cell;
        // SetRabbitPath then runs on whatever tiles were collected.
        if (rabbitPathStart != null && rabbitPathEnd != null)
        {
            AddRabbitTiles(rabbitPathStart);
        }

        if (rabbitList.Count > 0)
        {
            SetRabbitPath(rabbitList);
        }
    }

    /// <summary>
    /// Centres the grid on the origin: with xSize 8, x = 0 gives (-4 + 0.5) * offset.x = -3.5 cells
    /// and x = 7 gives 3.5 cells, so cell centres sit half a cell in from each edge.
    /// </summary>
    public Vector3 CoordToPosition(int x, int y)
    {
        return new Vector3((-xSize / 2f + 0.5f + x) * offset.x, (-ySize / 2f + 0.5f + y) * offset.y, 0);
    }

    /// <summary>
    /// Allocates a new tiles array and clones the prefab for each cell, copying type, colour, ice,
    /// stone, crystal, blocker and rabbit flags from LevelManager's cells.
    /// </summary>
    private void CreateBoard(float xOffset, float yOffset)
    {
        tiles = new GameObject[xSize, ySize];
        transform.localScale = new Vector3(1, 1, 1);
        for (int x = 0; x < xSize; x++)
        {
            for (int y = 0; y < ySize; y++)
            {
                Vector3 position = CoordToPosition(x, y);            
                GameObject newtile = Instantiate(targetTile, position, targetTile.transform.rotation);
                tiles[x, y] = newtile;
                newtile.transform.GetComponent<Tile>().tilePosition = position;
                newtile.transform.GetComponent<Tile>().type = LevelManager.instance.cells[x, y].tileType;
                newtile.transform.GetComponent<Tile>().color = LevelManager.instance.cells[x, y].tileColor;
                newtile.transform.GetComponent<Tile>().coordX = x;
                newtile.transform.GetComponent<Tile>().coordY = y;
                newtile.transform.GetComponent<Tile>().hasIce = LevelManager.instance.cells[x, y].hasIce;
                newtile.transform.GetComponent<Tile>().stoneLayer = LevelManager.instance.cells[x, y].stoneLayer;                
                newtile.transform.GetComponent<Tile>().crystalLayer = LevelManager.instance.cells[x, y].crystalLayer;

                // Crystal cells are tracked only when the level uses hidden gems; this list feeds
                // PlaceHiddenGems.
                if (LevelManager.instance.hasHiddenGems && newtile.transform.GetComponent<Tile>().crystalLayer > 0)
                {
                    crystalTiles.Add(newtile);
                }

                newtile.transform.GetComponent<Tile>().isBlocker = LevelManager.instance.cells[x, y].isBlocker;
                newtile.transform.GetComponent<Tile>().isRabbitPath = LevelManager.instance.cells[x, y].isRabbitPath;
                newtile.transform.GetComponent<Tile>().isRabbitPathStart = LevelManager.instance.cells[x, y].isRabbitPathStart;
                newtile.transform.GetComponent<Tile>().isRabbitPathEnd = LevelManager.instance.cells[x, y].isRabbitPathEnd;

                newtile.transform.parent = transform.Find("Tiles");
                if (newtile.transform.GetComponent<Tile>().isRabbitPathStart)
                {
                    rabbitPathStart = newtile;
                }

                if (newtile.transform.GetComponent<Tile>().isRabbitPathEnd)
                {
                    rabbitPathEnd = newtile;
                }

                // The sprite is chosen from type and colour, then SetTileData reads type and
                // colour back from that sprite; a pair with no entry in spriteTypes gets a null
                // sprite and keeps the level's values.
                newtile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite = GetTileSprite(LevelManager.instance.cells[x, y].tileType, LevelManager.instance.cells[x, y].tileColor);
                SetTileData(newtile);

                // Runs after SetTileData, so a cell whose type ends up as BASIC_ELEMENT is not
                // left marked as a blocker, whatever the level data said.
                if (newtile.GetComponent<Tile>().type == TileType.BASIC_ELEMENT)
                {
                    newtile.transform.GetComponent<Tile>().isBlocker = false;
                }

                // Checkerboard index: (x + y) % 2 alternates between 0 and 1, for example 0 for
                // (0,0) and 1 for (1,0), and picks one of two background sprites; the crystal pair
                // is used when any level cell has a crystal layer.
                int tileVal = (x + y) % 2;
                if (isCrystalPresent())
                {
                    newtile.transform.Find("Background").GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("UIIcons/Crystal" + tileVal);

                }
                else
                {
                    newtile.transform.Find("Background").GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("UIIcons/NonCrystal" + tileVal);
                }

                // BASIC_ELEMENT and EMPTY_BLOCKER cells get no background, which overrides the
                // checkerboard sprite just set.
                if (newtile.GetComponent<Tile>().type == TileType.BASIC_ELEMENT ||
                    newtile.GetComponent<Tile>().type == TileType.EMPTY_BLOCKER)
                {
                    newtile.transform.Find("Background").GetComponent<SpriteRenderer>().sprite = null;
                }
            }
        }
        PlaceHiddenGems();
    }

    /// <summary>
    /// Reads LevelData rather than LevelManager and returns on the first cell with a crystal layer
    /// above zero; CreateBoard calls it once per cell.
    /// </summary>
    private bool isCrystalPresent()
    {
        foreach (var item in LevelData.Instance.cells)
        {
            if (item.crystalLayer > 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Compacts one column: counts its EMPTY_BLOCKER cells, moves other cells' sprites toward
    /// higher y into empty cells, then refills the lowest rows with weighted random sprites. An x
    /// outside the grid only clears IsShifting.
    /// </summary>
    public IEnumerator ParallelFall(int x)
    {
        int columnToFall = 0;
        int newTilesBelow = 0;
        int top = ySize - 1;

        if (x >= 0 && x < xSize)
        {
            // The first pass counts empty cells in the whole column; that count is both the
            // furthest a sprite can move and the number of low-y rows that get refilled.
            for (int y = top; y >= 0; y--)
            {
                GameObject tSquare = tiles[x, y];
                if (tSquare.GetComponent<Tile>().type == TileType.EMPTY_BLOCKER)
                {
                    columnToFall++;
                }
            }
            if (columnToFall > 0)
            {
                // Starts columnToFall rows below the top so that y + gapFill never goes past top.
                for (int y = top - columnToFall; y >= 0; y--)
                {
                    GameObject tSquare = tiles[x, y];
                    // Fixed blockers stay where they are; an EMPTY_BLOCKER cell is still
                    // processed, so its null sprite is moved along like any other.
                    if (tSquare.GetComponent<Tile>().isBlocker && tSquare.GetComponent<Tile>().type != TileType.EMPTY_BLOCKER)
                    {
                        continue;
                    }
                    Transform t = tSquare.transform.Find("Element");
                    GameObject sVoid;
                    // If tiles has to fall more than one space along Y axis?
                    if (columnToFall > 1)
                    {
                        // Checks the farthest candidate first, from y + columnToFall back to y +
                        // 1, and moves the sprite into the first empty cell it finds; the source
                        // becomes EMPTY_BLOCKER so later passes can fill it.
                        for (int gapFill = columnToFall; gapFill > 0; gapFill--)
                        {
                            GameObject tUnder = tiles[x, y + gapFill];
                            if (tUnder.GetComponent<Tile>().type == TileType.EMPTY_BLOCKER)
                            {
                                tUnder.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
                                sVoid = tUnder.transform.Find("Element").gameObject;
                                sVoid.GetComponent<SpriteRenderer>().sprite = tSquare.transform.Find("Element").GetComponent<SpriteRenderer>().sprite;

                                SetTileData(tUnder);

                                t.GetComponent<SpriteRenderer>().sprite = null;
                                t.GetComponent<SpriteRenderer>().size = Vector2.one;
                                tSquare.GetComponent<Tile>().type = TileType.EMPTY_BLOCKER;
                                break;
                            }
                        }
                    }
                    // If tiles has to fall just one space along Y axis?
                    else if (columnToFall == 1)
                    {
                        // With one gap the cell at y + 1 is overwritten without checking its type:
                        // for example, with ySize 4 and only y = 3 empty, y = 2 moves to 3, then 1
                        // to 2, then 0 to 1, leaving y = 0 empty for the refill loop.
                        GameObject tUnder = tiles[x, y + 1];
                        tUnder.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
                        sVoid = tUnder.transform.Find("Element").gameObject;
                        sVoid.GetComponent<SpriteRenderer>().sprite = tSquare.transform.Find("Element").GetComponent<SpriteRenderer>().sprite;
                        SetTileData(tUnder);
                        t.GetComponent<SpriteRenderer>().sprite = null;
                        t.GetComponent<SpriteRenderer>().size = Vector2.one;
                        tSquare.GetComponent<Tile>().type = TileType.EMPTY_BLOCKER;
                    }
                }
                // Refills rows columnToFall - 1 down to 0 and skips blockers; one sprite is drawn
                // per row, and newTilesBelow is shared across rows, which bounds how many cells
                // one call refills.
                for (int y = columnToFall - 1; y >= 0; y--)
                {
                    GameObject tSquare = tiles[x, y];
                    if (tSquare.GetComponent<Tile>().isBlocker)
                    {
                        continue;
                    }

                    Transform sObj = tSquare.transform.Find("Element");
                    Sprite newSprite = BoardManager.instance.GetComponent<BoardManager>().GetNewSprite();
                    // Limit the number of bubbles along a column (scaling purpose)
                    while (sObj.GetComponent<SpriteRenderer>().sprite == null && newTilesBelow <= 4)
                    {
                        sObj.GetComponent<SpriteRenderer>().size = Vector2.one;
                        sObj.GetComponent<SpriteRenderer>().sprite = newSprite;
                        tSquare.transform.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
                        newTilesBelow++;
                        tSquare.transform.GetComponent<Tile>().isBlocker = false;
                        tSquare.transform.GetComponent<Tile>().stoneLayer = 0;
                        SetTileData(tSquare);
                        if (newTilesBelow == 4)
                        {
                            break;
                        }
                    }
                }
                // Yields once per column that had an empty cell, before IsShifting is cleared.
                yield return null;
            }
        }
        IsShifting = false;
        yield break;
    }

    // Finds the positions where tiles can be placed.
    public IEnumerator FindNullTiles() //based on brute force
    {
        // Each call raises parallelFallCounter, which chooses between sequential and simultaneous
        // column falls below; any pending Pulling invoke is cancelled before the refill starts.
        parallelFallCounter++;
        // Reset the pulling count.
        GUIManager.instance.PullingCount = 0;
        GUIManager.instance.CancelInvoke("Pulling");
        bool nullFound = false;
        bool special = false;
        bool mclFound = false;
        List<int> mclCounter = new List<int>();

        // One scan notes whether any cell is EMPTY_BLOCKER and, for each column, records the
        // lowest-y MOVING_CLOCK as (ySize + 1) * x - y; for example, ySize 9 with a clock at (2,
        // 3) gives 10 * 2 - 3 = 17.
        for (int x = 0; x < xSize; x++)
        {
            for (int y = 0; y < ySize; y++)
            {
                if (tiles[x, y].transform.GetComponent<Tile>().type == TileType.EMPTY_BLOCKER)
                {
                    nullFound = true;
                }
                else if (tiles[x, y].transform.GetComponent<Tile>().type == TileType.MOVING_CLOCK)
                {
                    if (!mclFound)
                    {
                        mclCounter.Add((ySize + 1) * x - y);
                        mclFound = true;
                    }
                }
            }
            mclFound = false;
        }
        // Sorted ascending, so mclCounter[clocksLeft - 1] reads the largest remaining key first.
        mclCounter.Sort();

        // Tiles could get collapsed
        if (nullFound)
        {
            // Reached only when some cell is EMPTY_BLOCKER; otherwise the clock, bomb, ice, gem
            // and sound steps below are all skipped.
            int clocksLeft = mclCounter.Count;
            int newpos = 0;

            for (int i = 0; i < xSize; i++ )
            {
                // The column number is read from the bottom cell's coordX, which CreateBoard set
                // equal to i.
                int column = tiles[i, 0].transform.GetComponent<Tile>().coordX;

#region MovingClock
                // Check and add if we have a moving clock.
                if (clocksLeft > 0)
                {
                    // Inverts a key for this column: with ySize 9 and key 17, column 2 gives 10 *
                    // 2 - 17 = 3, the clock's y. The result is stored on tiles[0, 0]'s Tile, and
                    // clocksLeft drops whenever newpos differs from the column number.
                    newpos = (ySize + 1) * column - mclCounter[clocksLeft - 1];
                    tiles[0, 0].transform.GetComponent<Tile>().newpos = newpos;
                }
                
                if (newpos != column)
                {
                    clocksLeft--;
                }
#endregion MovingClock
                // On the first call each column falls in turn, with a 0.3 s pause after each; on
                // later calls every column starts together and this coroutine does not wait for
                // them.
                if (parallelFallCounter == 1)
                {
                    yield return StartCoroutine(ParallelFall(column));
                    yield return new WaitForSeconds(0.3f);
                }
                else if (parallelFallCounter >= 2)
                {
                    StartCoroutine(ParallelFall(column));
                }
            }

            // Check and add if we have a moving clock.
            // Is tiles are cascading ? and do we have any clocks - repositioning
            if (IsTileClockCascadeFalling())
            {
                // MovingClockHandler receives the sorted clock keys and gets a 0.1 s head start;
                // this coroutine does not wait for it to finish.
                StartCoroutine(MovingClockHandler.instance.PreProcessBoardCascade(mclCounter));
                yield return new WaitForSeconds(0.1f);
            }

            // The bomb count is refreshed only while the level still has bombs and bombMatch is
            // false, so hasBomb drops to false once the last bubble bomb is gone.
            if (LevelManager.instance.hasBomb && !LevelManager.instance.bombMatch)
            {
                CheckBombCount();
                yield return new WaitForSeconds(0.5f);
            }

            // Each follow-up step is followed by a fixed wait (0.7 s for ice, 0.5 s for gems), and
            // ComboSoundPlay runs last.
            if (TileColorIce.Instance.IceTileInsertReady)
            {
                TileColorIce.Instance.InsertIce();
                yield return new WaitForSeconds(0.7f);
            }

            if (LevelManager.instance.hasHiddenGems && crystalTiles.Count > 0)
            {
                PlaceHiddenGems();
                Match3GemHandler.instance.InsertGemWithType();
                yield return new WaitForSeconds(0.5f);
            }
            ComboSoundPlay();
        }
    }

    // A moving clock is still falling while the cell under it is empty.
    private bool IsTileClockCascadeFalling()
    {
        // Starts at y = 1 so that y - 1 stays in range, and returns on the first clock found with
        // an EMPTY_BLOCKER at y - 1.
        for (int x = 0; x < xSize; x++)
        {
            for (int y = 1; y < ySize; y++)
            {
                if (tiles[x, y].GetComponent<Tile>().type == TileType.MOVING_CLOCK && tiles[x, y - 1].GetComponent<Tile>().type == TileType.EMPTY_BLOCKER)
                {
                    return true;
                }
            }
        }
        return false;
    }

    // Counts the bubble bombs left on the board: with none left the level has no bomb to match.
    private void CheckBombCount()
    {
        int bombCount = 0;
        for (int x = 0; x < xSize; x++)
        {
            for (int y = 0; y < ySize; y++)
            {
                // Both bubble bomb stages count, and hasBomb is set from the total: true if at
                // least one remains.
                if (tiles[x, y].GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I || tiles[x, y].GetComponent<Tile>().type == TileType.BUBBLE_BOMB_II)
                {
                    bombCount++;
                }
            }
        }
        LevelManager.instance.hasBomb = bombCount > 0;
    }

    // Plays the cascade sound when the refill goes on as a combo.
    private void ComboSoundPlay()
    {
        if (cascading)
        {
            SFXManager.instance.PlaySFX(Clip.CascadeClear);
        }
    }

    /// <summary>
    /// This would shift a line of tile to the down.
    /// </summary>
    /// <param name="xStart">Start position along X axis.</param>
    /// <param name="yStart">Start position along Y axis.</param>
    private IEnumerator ShiftTilesDown(int xStart, int yStart, float shiftDelay = .01f)
    {
        // Walks the column from yStart toward higher y while cells still hold a sprite; the walk
        // stops at the first cell with no sprite.
        IsShifting = true;
        for (int y = yStart; y < ySize; y++)
        {
            Transform element = tiles[xStart, y].transform.Find("Element");
            Sprite currSprite = element.GetComponent<SpriteRenderer>().sprite;
            if (currSprite != null)
            {
                element.GetComponent<SpriteRenderer>().sprite = null;
                element.GetComponent<SpriteRenderer>().size = Vector2.one;
                tiles[xStart, y].GetComponent<Tile>().type = TileType.EMPTY_BLOCKER;
            }
            else
            {
                break;
            }

            // Copies each following non-blocker cell's sprite into cell y in turn, one frame
            // apart, and clears each source to EMPTY_BLOCKER, so cell y ends up with the sprite of
            // the last cell copied; a blocker ends the inner loop.
            for (int y2 = y + 1; y2 < ySize; y2++)
            {
                if (!tiles[xStart, y2].GetComponent<Tile>().isBlocker)
                {
                    tiles[xStart, y2].GetComponent<Tile>().type = TileType.EMPTY_BLOCKER;
                    // Set the sprite with which this need to replaced.
                    element.GetComponent<SpriteRenderer>().sprite = tiles[xStart, y2].transform.Find("Element").GetComponent<SpriteRenderer>().sprite;
                    // The type is derived from the copied sprite, so a special piece keeps its
                    // type; a sprite missing from spriteTypes, including null, becomes
                    // BASIC_ELEMENT.
                    TileType newType = GetTileType(element.GetComponent<SpriteRenderer>().sprite);
                    // Clear the source.
                    tiles[xStart, y2].transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
                    tiles[xStart, y2].transform.Find("Element").GetComponent<SpriteRenderer>().size = Vector2.one;
                    tiles[xStart, y2].GetComponent<Tile>().type = TileType.EMPTY_BLOCKER;

                    tiles[xStart, y].GetComponent<Tile>().type = newType;
                    SetTileData(tiles[xStart, y]);
                    // wait;
                    yield return null;
                }
                else
                {
                    break;
                }
            }
        }
        IsShifting = false;
    }

    /// <summary>
    /// This method is to drop the target tiles of Double bubble.
    /// </summary>
    /// <param name="dropSpeed">Speed of dropping</param>
    /// <returns><see cref="IEnumerator"/></returns>
    private IEnumerator DropTargetTiles(GameObject dummyObject, GameObject listObj, float dropSpeed, List<GameObject> tileList, int i, CounterHelper cHelper)
    {
        // Slides listObj toward the cell at dummyObject's coordinates at dropSpeed units per
        // second; MoveTowards lands exactly on the target, so the distance reaches zero and the
        // loop ends.
        while (Vector3.Distance(BoardManager.instance.tiles[dummyObject.GetComponent<Tile>().coordX, dummyObject.GetComponent<Tile>().coordY].transform.position, listObj.transform.position) > 0)
        {
            listObj.transform.position = Vector3.MoveTowards(listObj.transform.position,
                                                        BoardManager.instance.tiles[dummyObject.GetComponent<Tile>().coordX, dummyObject.GetComponent<Tile>().coordY].transform.position,
                                                        dropSpeed * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
        listObj.SetActive(false);

        TileType fillType;
        TileColor fillColor;
        int tilesFillNeeded = 0;
        // At most eight cells are filled: with 12 tiles in tileList, indices 0 to 7 fill a cell
        // and later indices only hide their moving object.
        if (tileList.Count > 8)
        {
            tilesFillNeeded = 8;
        }
        else
        {
            tilesFillNeeded = tileList.Count;
        }

        if (i < tilesFillNeeded)
        {
            // A type set on the CounterHelper overrides the list entry's own type and colour for
            // every filled cell.
            if (cHelper.GetTileType() != TileType.NIL)
            {
                fillType = cHelper.GetTileType();
                fillColor = cHelper.GetTileColor();
            }
            else
            {
                fillType = tileList[i].GetComponent<Tile>().type;
                fillColor = tileList[i].GetComponent<Tile>().color;
            }
            BoardManager.instance.tiles[dummyObject.GetComponent<Tile>().coordX, dummyObject.GetComponent<Tile>().coordY].transform.Find("Element").GetComponent<SpriteRenderer>().sprite = GetTileSprite(fillType, fillColor);
            // The Element child and the cell object at listObj's coordinates are destroyed once
            // the sprite is placed on the target cell.
            Destroy(tiles[listObj.GetComponent<Tile>().coordX, listObj.GetComponent<Tile>().coordY].transform.Find("Element").gameObject);
            Destroy(tiles[listObj.GetComponent<Tile>().coordX, listObj.GetComponent<Tile>().coordY].gameObject);
        }
        else if (i == tilesFillNeeded && tileList.Count == 8)
        {
            // Index eight with exactly eight tiles triggers a full rebuild: dummy children and
            // every cell are destroyed, remaining crystal layers are written back to the level
            // cells, and GenerateBoard lays out a new grid.
            for (int c = dummyObject.transform.childCount - 1; c >= 0; c--)
            {
                Destroy(dummyObject.transform.GetChild(c).gameObject);
            }
            for (int x = 0; x < xSize; x++)
            {
                for (int y = 0; y < ySize; y++)
                {
                    Destroy(BoardManager.instance.tiles[x, y].gameObject);
                    // Level cells stored as EMPTY_BLOCKER keep their crystal value; all others
                    // take the live tile's layer, so the rebuilt board starts from the current
                    // crystal count.
                    if (LevelManager.instance.cells[x, y].tileType != TileType.EMPTY_BLOCKER)
                    {
                        CheckCrystalPresence(x, y);
                    }
                }
            }
            BoardManager.instance.targetTile = targetTile;
            BoardManager.instance.fillStart = true;
            BoardManager.instance.GenerateBoard(xSize, ySize);
            yield return new WaitForSeconds(0.8f);
            BoardManager.instance.fillStart = false;
        }
        yield break;
    }

    // Keeps the crystal layer left on a cell for the board that is built again from the level's cells.
    private void CheckCrystalPresence(int x, int y)
    {
        LevelManager.instance.cells[x, y].crystalLayer = tiles[x, y].GetComponent<Tile>().crystalLayer;
    }

    /// <summary>
    /// Our bubbles with their weighted probability.
    /// </summary>
    /// <returns>Returns a new set of elements for the given probability</returns>
    public Sprite GetNewSprite()
    {
        // Range(int, int) excludes its upper bound, so value runs from 1 to probabilitySum - 1,
        // and each SpriteType owns the band from the running total up to the running total plus
        // its weight; with weights 30, 30 and 40 and value 45, the bands are [0,30), [30,60) and
        // [60,100), so the second sprite is returned.
        int value = UnityEngine.Random.Range(1, probabilitySum);
        Sprite sprite = null;
        float lower = 0;
        float upper = 0;
        for (int i = 0; i < spriteTypes.Length; i++)
        {
            lower = upper;
            upper += spriteTypes[i].probability;
            if (value >= lower && value < upper)
            {
                sprite = spriteTypes[i].sprite;
                break;
            }
        }
        // Null when value falls past the sum of all weights, which happens if probabilitySum is
        // larger than that sum.
        return sprite;
    }

    /// <summary>
    /// Get the tile type for the associated sprite.
    /// </summary>
    /// <param name="sprite">Input sprite</param>
    /// <returns>returns corresponding type for the sprite</returns>
    private TileType GetTileType(Sprite sprite)
    {
        // There is no break, so with duplicate sprites the last matching entry wins; a sprite not
        // in the table gives BASIC_ELEMENT.
        TileType tileType = TileType.BASIC_ELEMENT;
        for (int i = 0; i < spriteTypes.Length; i++)
        {
            if (sprite == spriteTypes[i].sprite)
            {
                tileType = spriteTypes[i].type;
            }
        }
        return tileType;
    }

    /// <summary>
    /// Maps a cleared piece's type to its match animation: line bombs, whirlpool and butterfly
    /// scale up, BUBBLE_BOMB_I and candy pull in, and every other type, BUBBLE_BOMB_II included,
    /// uses the three-match clear.
    /// </summary>
    AnimationMatchType GetAnimType(TileType type)
    {
        AnimationMatchType animMatchType = AnimationMatchType.NIL;
        switch (type)
        {          
            case TileType.BASIC_ELEMENT:
                animMatchType = AnimationMatchType.MATCH_THREE_CLEAR;
                break;
            case TileType.H_LINE_BOMB:
                animMatchType = AnimationMatchType.MATCH_SCALE_UP;
                break;
            case TileType.V_LINE_BOMB:
                animMatchType = AnimationMatchType.MATCH_SCALE_UP;
                break;
            case TileType.BUBBLE_BOMB_I:
                animMatchType = AnimationMatchType.MATCH_PULL_IN;
                break;
            case TileType.WHIRLPOOL:
                animMatchType = AnimationMatchType.MATCH_SCALE_UP;
                break;
            case TileType.CANDY:
                animMatchType = AnimationMatchType.MATCH_PULL_IN;
                break;
            case TileType.BUTTERFLY:
                animMatchType = AnimationMatchType.MATCH_SCALE_UP;
                break;
            default:
                animMatchType = AnimationMatchType.MATCH_THREE_CLEAR;
                break;
        }
        return animMatchType;
    }

    /// <summary>
    /// Treats the Element sprite as the truth: the first spriteTypes entry with the same sprite
    /// sets type and colour and sets the cell's animation; with no match the Tile keeps its type
    /// and colour and no animation is set.
    /// </summary>
    public void SetTileData(GameObject tile)
    {
        Tile tileInfo = tile.GetComponent<Tile>();

        for (int i = 0; i < spriteTypes.Length; i++)
        {
            if (tile.transform.Find("Element").GetComponent<SpriteRenderer>().sprite == spriteTypes[i].sprite)
            {
                tileInfo.type = spriteTypes[i].type;
                tileInfo.color = spriteTypes[i].color;
                AnimationHandler.instance.SetTileAnimation(tile, tileDropping);
                break;
            }
        }
    }

    /// <summary>
    /// Returns the first sprite whose type and colour both match, or null; colourless pieces such
    /// as the whirlpool are looked up with TileColor.NIL.
    /// </summary>
    public Sprite GetTileSprite(TileType tType, TileColor tColor)
    {
        Sprite tileSprite = null;
        for (int i = 0; i < spriteTypes.Length; i++)
        {
            if (tType == spriteTypes[i].type && tColor == spriteTypes[i].color)
            {
                tileSprite = spriteTypes[i].sprite;
                break;
            }
        }
        return tileSprite;
    }

    /// <summary>
    /// Main method that finds matches
    /// </summary>
    /// <returns><see cref="IEnumerator"/></returns>
    public IEnumerator FindMatches(GameObject clickedTile, GameObject swappedTile, SwapCombinations sCombo)
    {
        //SwapHandler.SwapType's names: a normal swap matches (or swaps back) and spends its move, a combination fires its
        //handler and ends its turn there
        if (sCombo == SwapCombinations.NORMAL)
        {
            // A normal swap runs StartTypeOfSwap to completion, then goes on to the shared
            // end-of-turn steps below.
            yield return StartCoroutine(StartTypeOfSwap(clickedTile, swappedTile));
        }
        else if (sCombo < SwapCombinations.BUBBLE_VS_BUBBLE)
        {
            // Depends on enum order: any value declared before BUBBLE_VS_BUBBLE goes to
            // CheckComboMatches, and this coroutine exits right after, so EndTurnMethods and the
            // hint restart here are skipped.
            yield return StartCoroutine(CheckComboMatches(sCombo, clickedTile, swappedTile));
            yield break;
        }
        // From here the call counts as running until the decrement at the end; comboScore starts
        // at zero and some handlers raise it before they score.
        coroutineCounter++;
        comboScore = 0;
        if (sCombo == SwapCombinations.BUBBLE_VS_BUBBLE)
        {
            BubbleVsBubble(clickedTile, swappedTile);
        }
        else if (sCombo == SwapCombinations.BUBBLE_VS_H_LINE)
        {
            BubbleVLineH(clickedTile, swappedTile);
        }
        else if (sCombo == SwapCombinations.BUBBLE_VS_V_LINE)
        {
            BubbleVLineV(clickedTile, swappedTile);
        }
        else if (sCombo == SwapCombinations.BUBBLE_VS_WHIRLPOOL)
        {
            yield return StartCoroutine(BubbleVsWhirlpool(clickedTile, swappedTile));
        }
        else if (sCombo == SwapCombinations.H_LINE_VS_H_LINE || sCombo == SwapCombinations.H_LINE_VS_V_LINE ||
            sCombo == SwapCombinations.V_LINE_VS_H_LINE || sCombo == SwapCombinations.V_LINE_VS_V_LINE)
        {
            // Line pairs score with comboScore 1, which is set here and again inside LineVLine.
            comboScore = 1;
            LineVLine(clickedTile, swappedTile);
        }
        else if (sCombo == SwapCombinations.H_LINE_VS_CANDY || sCombo == SwapCombinations.V_LINE_VS_CANDY)
        {
            yield return StartCoroutine(CandyVsLine(clickedTile, swappedTile));
        }
        else if (sCombo == SwapCombinations.H_LINE_VS_WHIRLPOOL || sCombo == SwapCombinations.V_LINE_VS_WHIRLPOOL)
        {
            yield return StartCoroutine(LineVsWhirlpool(clickedTile, swappedTile));
        }
        else if (sCombo == SwapCombinations.CANDY_VS_BUBBLE)
        {
            yield return StartCoroutine(CandyVsBubble(clickedTile, swappedTile));
        }
        else if (sCombo == SwapCombinations.CANDY_VS_CANDY)
        {
            yield return StartCoroutine(CandyVsCandy(clickedTile, swappedTile));
        }
        else if (sCombo == SwapCombinations.CANDY_VS_WHIRLPOOL)
        {
            // CANDY_VS_WHIRLPOOL is routed to the CandyVsCandy routine.
            yield return StartCoroutine(CandyVsCandy(clickedTile, swappedTile));
        }
        else if (sCombo == SwapCombinations.WHIRLPOOL_VS_WHIRLPOOL)
        {
            yield return StartCoroutine(WhirlpoolVsWhirlpool(clickedTile, swappedTile));
        }
        // Every path that reaches here finishes with EndTurnMethods and then a new HintHandler,
        // whose coroutine replaces the stored hintCoroutine.
        yield return StartCoroutine(EndTurnMethods());
        hintCoroutine = StartCoroutine(HintManager.instance.HintHandler());
        coroutineCounter--;
    }

    /// <summary>
    /// Waits out any falling clocks, then applies hidden gems, the bomb count and ice updates in
    /// that order, runs EndTurnScore and starts the hint handler.
    /// </summary>
    public IEnumerator EndTurnMethods()
    {
        if (IsTileClockCascadeFalling())
        {
            // Yields one frame, then waits until no clock has an empty cell at y - 1.
            yield return null;
            yield return new WaitUntil(() => IsTileClockCascadeFalling() == false);
        }
        if (LevelManager.instance.hasHiddenGems && crystalTiles.Count > 0)
        {
            PlaceHiddenGems();
            Match3GemHandler.instance.InsertGemWithType();
        }
        if (LevelManager.instance.hasBomb && !LevelManager.instance.bombMatch)
        {
            CheckBombCount();
        }
        if (TileColorIce.Instance.IceTileInsertReady)
        {
            TileColorIce.Instance.InsertIce();
        }
        if (TileColorIce.Instance.iceGeneratorActive)
        {
            TileColorIce.Instance.CheckNeedOfIceTileUpdate();
        }
        yield return StartCoroutine(EndTurnScore());
        hintCoroutine = StartCoroutine(HintManager.instance.HintHandler());
        yield return null;
    }

    public IEnumerator WhirlpoolVsWhirlpool(GameObject clickedTile, GameObject swappedTile)
    {
        // Flashes the screen, clears the whole board through PowerUpHandler with false, then runs
        // TileBooster.RandomTileUp; yield return 0 waits one more frame.
        ScreenFxHandler.instance.Flash(1f);

        yield return StartCoroutine(PowerUpHandler.instance.ClearWhole(false));
        yield return StartCoroutine(TileBooster.instance.RandomTileUp());
        yield return 0;
    }

    public IEnumerator LineVsWhirlpool(GameObject clickedTile, GameObject swappedTile)
    {
        yield return StartCoroutine(ScreenFxHandler.instance.HPWaveLeftRight());
        yield return StartCoroutine(PowerUpHandler.instance.ClearWhole(true));
        // Both swapped pieces are reset to BASIC_ELEMENT only after the board clear finishes and
        // before RandomTileUp runs.
        clickedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        swappedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        yield return StartCoroutine(TileBooster.instance.RandomTileUp());
        yield return 0;
    }

    public IEnumerator BubbleVsWhirlpool(GameObject clickedTile, GameObject swappedTile)
    {
        // Checks the pair again in either order; any other pairing only waits a frame.
        if (clickedTile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I && swappedTile.GetComponent<Tile>().type == TileType.WHIRLPOOL ||
                swappedTile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I && clickedTile.GetComponent<Tile>().type == TileType.WHIRLPOOL)
        {
            yield return StartCoroutine(PowerUpHandler.instance.BubbleWhirlpoolMatch());
        }
        yield return 0;
    }

    /// <summary>
    /// Bubble plus horizontal line: scores the two swapped pieces, then turns the bubble's cell and
    /// its neighbours at y - 1 and y + 1 into H_LINE_BOMB and sends each one to CheckMatchedTiles.
    /// </summary>
    public void BubbleVLineH(GameObject clickedTile, GameObject swappedTile)
    {
        coroutineCounter++;
        List <GameObject> movedVHBombTiles = new List<GameObject>();

        int xBubble = 0;
        int yBubble = 0;

        comboScore = 1;
        // Finds the bubble's cell; if neither tile is BUBBLE_BOMB_I, the coordinates stay at (0,
        // 0).
        if (clickedTile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I)
        {
            xBubble = clickedTile.GetComponent<Tile>().coordX;
            yBubble = clickedTile.GetComponent<Tile>().coordY;
        }
        else if (swappedTile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I)
        {
            xBubble = swappedTile.GetComponent<Tile>().coordX;
            yBubble = swappedTile.GetComponent<Tile>().coordY;
        }

        // Only one LIGHTNING_STAR child is removed: the clicked tile's if it has one, otherwise
        // the swapped tile's.
        if (clickedTile.transform.Find("LIGHTNING_STAR(Clone)") != null)
        {
            Destroy(clickedTile.transform.Find("LIGHTNING_STAR(Clone)").gameObject);
        }
        else if (swappedTile.transform.Find("LIGHTNING_STAR(Clone)") != null)
        {
            Destroy(swappedTile.transform.Find("LIGHTNING_STAR(Clone)").gameObject);
        }
        // Each swapped piece counts once toward noOfMatches and noOfElementsRemoved before
        // ScoreCalculator runs with comboScore 1, and the counters are zeroed straight after.
        noOfMatches++;
        noOfElementsRemoved++;
        noOfMatches++;
        noOfElementsRemoved++;
        clickedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        swappedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        CheckLayers(clickedTile);
        CheckLayers(swappedTile);
        CheckAdjacentStones(clickedTile);
        CheckAdjacentStones(swappedTile);
        // update score
        GUIManager.instance.Score += ScoreCalculator();
        noOfMatches = 0;
        comboScore = 0;
        specialSprite = null;

        // Transform 3 other tiles to have H_LINE
        if (yBubble - 1 >= 0)
        {
            // Edge cells are skipped by the bounds checks: with yBubble = 0, only (x, 0) and (x,
            // 1) become line bombs.
            tiles[xBubble, yBubble - 1].GetComponent<Tile>().type = TileType.H_LINE_BOMB;
            movedVHBombTiles.Add(tiles[xBubble, yBubble - 1]);
        }

        tiles[xBubble, yBubble].GetComponent<Tile>().type = TileType.H_LINE_BOMB;
        movedVHBombTiles.Add(tiles[xBubble, yBubble]);

        if (yBubble + 1 < ySize)
        {
            tiles[xBubble, yBubble + 1].GetComponent<Tile>().type = TileType.H_LINE_BOMB;
            movedVHBombTiles.Add(tiles[xBubble, yBubble + 1]);
        }

        for (int i = 0; i < movedVHBombTiles.Count; i++)
        {
            CheckMatchedTiles(movedVHBombTiles[i], AnimationMatchType.MATCH_THREE_CLEAR);

        }
        coroutineCounter--;
    }

    /// <summary>
    /// Same steps as BubbleVLineH, turned across the row: the bubble's cell and its neighbours at x
    /// - 1 and x + 1 become V_LINE_BOMB, with the same scoring and the same (0, 0) default.
    /// </summary>
    public void BubbleVLineV(GameObject clickedTile, GameObject swappedTile)
    {
        coroutineCounter++;
        List<GameObject> movedVHBombTiles = new List<GameObject>();

        int xBubble = 0;
        int yBubble = 0;

        comboScore = 1;
        if (clickedTile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I)
        {
            xBubble = clickedTile.GetComponent<Tile>().coordX;
            yBubble = clickedTile.GetComponent<Tile>().coordY;
        }
        else if (swappedTile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I)
        {
            xBubble = swappedTile.GetComponent<Tile>().coordX;
            yBubble = swappedTile.GetComponent<Tile>().coordY;
        }
        
        if (clickedTile.transform.Find("LIGHTNING_STAR(Clone)") != null)
        {
            Destroy(clickedTile.transform.Find("LIGHTNING_STAR(Clone)").gameObject);
        }
        else if (swappedTile.transform.Find("LIGHTNING_STAR(Clone)") != null)
        {
            Destroy(swappedTile.transform.Find("LIGHTNING_STAR(Clone)").gameObject);
        }

        noOfMatches++;
        noOfElementsRemoved++;
        noOfMatches++;
        noOfElementsRemoved++;
        clickedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        swappedTile.GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
        CheckLayers(clickedTile);
        CheckLayers(swappedTile);
        CheckAdjacentStones(clickedTile);
        CheckAdjacentStones(swappedTile);

        GUIManager.instance.Score += ScoreCalculator();
        noOfMatches = 0;
        comboScore = 0;
        specialSprite = null;

        // Transform 3 other tiles to have V_LINE
        if (xBubble - 1 >= 0)
        {
            tiles[xBubble - 1, yBubble].GetComponent<Tile>().type = TileType.V_LINE_BOMB;
            movedVHBombTiles.Add(tiles[xBubble - 1, yBubble]);
        }

        tiles[xBubble, yBubble].GetComponent<Tile>().type = TileType.V_LINE_BOMB;
        movedVHBombTiles.Add(tiles[xBubble, yBubble]);

        // With xBubble = xSize - 1, only (x - 1, y) and (x, y) become line bombs.
        if (xBubble + 1 < xSize)
        {
            tiles[xBubble + 1, yBubble].GetComponent<Tile>().type = TileType.V_LINE_BOMB;
            movedVHBombTiles.Add(tiles[xBubble + 1, yBubble]);
        }

        for (int i = 0; i < movedVHBombTiles.Count; i++)
        {
            CheckMatchedTiles(movedVHBombTiles[i], AnimationMatchType.MATCH_THREE_CLEAR);
        }
        coroutineCounter--;
    }

    /// <summary>
    /// Two line bombs: if both point the same way the swapped one is flipped, then both are scored
    /// and each is fired through CheckMatchedTiles.
    /// </summary>
    private void LineVLine(GameObject clickedTile, GameObject swappedTile)
    {
        coroutineCounter++;
        comboScore = 1;
        List<GameObject> movedVHBombTiles = new List<GameObject>();

        // Two H_LINE_BOMBs leave the clicked one horizontal and make the swapped one vertical; two
        // V_LINE_BOMBs end up the other way round.
        if (clickedTile.GetComponent<Tile>().type == swappedTile.GetComponent<Tile>().type)
        {
            if (swappedTile.GetComponent<Tile>().type == TileType.H_LINE_BOMB)
            {
                swappedTile.GetComponent<Tile>().type = TileType.V_LINE_BOMB;
            }
            else
            {
                swappedTile.GetComponent<Tile>().type = TileType.H_LINE_BOMB;
            }
        }
        noOfMatches++;
        noOfElementsRemoved++;
        noOfMatches++;
        noOfElementsRemoved++;

        movedVHBombTiles.Add(clickedTile);
        movedVHBombTiles.Add(swappedTile);

        CheckAdjacentStones(clickedTile);
        CheckAdjacentStones(swappedTile);
        specialSprite = null;
        GUIManager.instance.Score += ScoreCalculator();
        noOfMatches = 0;
        comboScore = 0;

        for (int i = 0; i < movedVHBombTiles.Count; i++)
        {
            CheckMatchedTiles(movedVHBombTiles[i], AnimationMatchType.MATCH_THREE_CLEAR);
        }
        coroutineCounter--;
    }

    /// <summary>
    /// Two bubble bombs: upgrades a BUBBLE_BOMB_I at either swapped position to BUBBLE_BOMB_II,
    /// clears a BUBBLE_BOMB_II found there, and queues every other in-bounds cell of a window
    /// around the clicked tile for CheckMatchedTiles.
    /// </summary>
    private void BubbleVsBubble(GameObject clickedTile, GameObject swappedTile)
    {
        coroutineCounter++;
        int xBubble1 = clickedTile.GetComponent<Tile>().coordX; ;
        int yBubble1 = clickedTile.GetComponent<Tile>().coordY; ;
        int xBubble2 = swappedTile.GetComponent<Tile>().coordX;
        int yBubble2 = swappedTile.GetComponent<Tile>().coordY; ;
        doubleBubble1 = clickedTile;
        doubleBubble2 = swappedTile;

        int startX = 0;
        int endX = 0;
        int startY = 0;
        int endY = 0;

        List<GameObject> tilesToCheck = new List<GameObject>();
        
        // comboScore 2 is the value in effect when ScoreCalculator runs after the window has been
        // counted.
        comboScore = 2;

        // Here end X and Y deliberately chooses 3 because to Offset odd number of tiles.
        if (SwapHandler.instance.swapDirection == SwapDirection.LEFT || SwapHandler.instance.swapDirection == SwapDirection.RIGHT)
        {
            // A left or right swap covers x offsets -2 to 3 and y offsets -2 to 2, a 6 by 5 window
            // of 30 cells around the clicked tile, and an up or down swap gives 5 by 6; any other
            // direction leaves every bound at 0, so only the clicked cell is visited.
            startX = -2;
            endX = 3;
            startY = -2;
            endY = 2;
        }
        else if (SwapHandler.instance.swapDirection == SwapDirection.UP || SwapHandler.instance.swapDirection == SwapDirection.DOWN)
        {
            startX = -2;
            endX = 2;
            startY = -2;
            endY = 3;
        }

        for (int x = startX; x <= endX; x++)
        {
            for (int y = startY; y <= endY; y++)
            {
                // Offsets that fall off the grid are skipped, so a bubble near an edge covers
                // fewer cells: at (0, 0) with a horizontal swap only x 0 to 3 and y 0 to 2 remain,
                // 12 cells.
                if (xBubble1 + x >= 0 && xBubble1 + x < xSize
                    && yBubble1 + y >= 0 && yBubble1 + y < ySize)
                {
                    // Both upgraded positions take the clicked tile's colour; the swapped bubble
                    // is reached only when it lies inside the window, which holds when it is next
                    // to the clicked tile.
                    if (xBubble1 + x == xBubble1 && yBubble1 + y == yBubble1 && tiles[xBubble1 + x, yBubble1 + y].GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I ||
                        xBubble1 + x == xBubble2 && yBubble1 + y == yBubble2 && tiles[xBubble1 + x, yBubble1 + y].GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I)
                    {
                        specialSprite = GetTileSprite(TileType.BUBBLE_BOMB_II, tiles[xBubble1, yBubble1].GetComponent<Tile>().color);
                        tiles[xBubble1 + x, yBubble1 + y].transform.Find("Element").GetComponent<SpriteRenderer>().sprite = specialSprite;
                        noOfMatches++;
                        noOfElementsRemoved++;
                        CheckLayers(tiles[xBubble1 + x, yBubble1 + y]);
                        tiles[xBubble1 + x, yBubble1 + y].GetComponent<Tile>().type = TileType.BUBBLE_BOMB_II;
                        SetTileData(tiles[xBubble1 + x, yBubble1 + y]);
                    }
                    else if (xBubble1 + x == xBubble1 && yBubble1 + y == yBubble1 && tiles[xBubble1 + x, yBubble1 + y].GetComponent<Tile>().type == TileType.BUBBLE_BOMB_II ||
                        xBubble1 + x == xBubble2 && yBubble1 + y == yBubble2 && tiles[xBubble1 + x, yBubble1 + y].GetComponent<Tile>().type == TileType.BUBBLE_BOMB_II)
                    {
                        // Clear the bubble2's.
                        specialSprite = null;
                        tiles[xBubble1 + x, yBubble1 + y].transform.Find("Element").GetComponent<SpriteRenderer>().sprite = specialSprite;
                        noOfMatches++;
                        noOfElementsRemoved++;
                        // Change the type of the element.
                        tiles[xBubble1 + x, yBubble1 + y].GetComponent<Tile>().type = TileType.BASIC_ELEMENT;
                        CheckLayers(tiles[xBubble1 + x, yBubble1 + y]);

                    }
                    else if (tiles[xBubble1 + x, yBubble1 + y].GetComponent<Tile>().type != TileType.BUBBLE_BOMB_II)
                    {
                        // BUBBLE_BOMB_II cells elsewhere in the window are left alone; every other
                        // cell, including empty ones, is counted and queued.
                        tilesToCheck.Add(tiles[xBubble1 + x, yBubble1 + y]);
                        noOfMatches++;
                        noOfElementsRemoved++;
                    }
                }
                else
                {
                    continue;
                }
            }
        }

        CheckLayers(clickedTile);
        CheckLayers(swappedTile);
        CheckAdjacentStones(clickedTile);
        CheckAdjacentStones(swappedTile);
        GUIManager.instance.Score += ScoreCalculator();
        noOfMatches = 0;
        comboScore = 0;
        specialSprite = null;

        // Queued cells go to CheckMatchedTiles only after the score has been added and the
        // counters reset.
        for (int i = 0; i < tilesToCheck.Count; i++)
        {
            CheckMatchedTiles(tilesToCheck[i], AnimationMatchType.MATCH_THREE_CLEAR);
        }
        coroutineCounter--;
    }

    /// <summary>
    /// Runs PowerUpHandler.LineButterfly only when one tile is a BUTTERFLY and the other a
    /// horizontal or vertical line bomb, in either order.
    /// </summary>
    private IEnumerator ButterflyVsLine(GameObject clickedTile, GameObject swappedTile)
    {
        if ((clickedTile.GetComponent<Tile>().type == TileType.BUTTERFLY &&
            swappedTile.GetComponent<Tile>().type == TileType.H_LINE_BOMB ||
            clickedTile.GetComponent<Tile>().type == TileType.BUTTERFLY &&
            swappedTile.GetComponent<Tile>().type == TileType.V_LINE_BOMB ||
            swappedTile.GetComponent<Tile>().type == TileType.BUTTERFLY &&
            clickedTile.GetComponent<Tile>().type == TileType.H_LINE_BOMB ||
            swappedTile.GetComponent<Tile>().type == TileType.BUTTERFLY &&
            clickedTile.GetComponent<Tile>().type == TileType.V_LINE_BOMB)
            )
        {
            yield return StartCoroutine(PowerUpHandler.instance.LineButterfly());
        }
        yield return 0;
    }

    /// <summary>
    /// Same check for a butterfly paired with a BUBBLE_BOMB_I, passing the work to
    /// ButterflyBubbleMatch.
    /// </summary>
    private IEnumerator ButterflyVsBubble(GameObject clickedTile, GameObject swappedTile)
    {
        if (clickedTile.GetComponent<Tile>().type == TileType.BUTTERFLY &&
            swappedTile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I ||
            swappedTile.GetComponent<Tile>().type == TileType.BUTTERFLY &&
            clickedTile.GetComponent<Tile>().type == TileType.BUBBLE_BOMB_I)
        {
            yield return StartCoroutine(PowerUpHandler.instance.ButterflyBubbleMatch());
        }
        yield return 0;
    }

    /// <summary>
    /// Makes no type check and clears the whole board via ClearWhole(true), the same call that
    /// LineVsWhirlpool makes.
    /// </summary>
    private IEnumerator ButterflyVsButterfly(GameObject clickedTile, GameObject swappedTile)
    {
        yield return StartCoroutine(PowerUpHandler.instance.ClearWhole(true));
    }
}
