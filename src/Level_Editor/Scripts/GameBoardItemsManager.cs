/*
 * Builds and edits the level editor's tile grid. It computes a centred world position for every
 * row and column, creates one background cell and one editable tile per slot, and keeps the tiles
 * in a row-major list that every other method indexes as row * column count + column. Loading a
 * level picks or deserializes LevelData.Instance, resizes the grid from it, wipes every tile, then
 * paints type, colour and the element, ice, crystal and rabbit-path sprites layer by layer from
 * the saved cells. The two generators refill basic tiles with random fruit colours drawn from the
 * fruits whose form fields hold a positive count, and reject any draw that would complete three of
 * a kind in a line. Grid size lives in the static GameConstants row and column counts, so
 * fnDefinePosForBoardItems and fnGenerateDefaultCells must run again after those change and before
 * any tile is filled.
 */
using Pathfinding.Serialization.JsonFx;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Expects LevelEditor, SubmitLevelData and BoardManager on the same GameObject and a scene object
/// named LevelManager; LevelDataSelection reaches this component through the main camera.
/// </summary>
public class GameBoardItemsManager : MonoBehaviour
{
    [HideInInspector]
    public float tableHeight;
    [HideInInspector]
    public float tableWidth;
    /// <summary>
    /// Centre of tableRect only; the tile positions themselves are centred on the world origin, not
    /// on this transform.
    /// </summary>
    public Transform tableBG;
    /// <summary>
    /// Measured in tiles rather than world units: a 9 by 9 grid gives a 9 by 9 rect whose
    /// lower-left corner is 4.5 units left of and below tableBG.
    /// </summary>
    [HideInInspector]
    public Rect tableRect;

    public GameObject cellsBG;
    /// <summary>
    /// Prefab cloned once per slot; the code expects it to carry a LevelEditorTile and child
    /// objects named Element, Crystal, Ice and Background, each with a SpriteRenderer.
    /// </summary>
    public GameObject tile;

    public Sprite ice;

    /// <summary>
    /// Chosen by crystal layer 1 to 3; any other layer leaves the Crystal sprite unchanged.
    /// </summary>
    public Sprite crystal1;
    public Sprite crystal2;
    public Sprite crystal3;

    /// <summary>
    /// Chosen by stone layer 1 to 5 and drawn on the Element child in place of any fruit.
    /// </summary>
    public Sprite stone1;
    public Sprite stone2;
    public Sprite stone3;
    public Sprite stone4;
    public Sprite stone5;

    public Sprite wood;
    public Sprite flower;

    public Sprite honeypot;

    public Sprite whirlpool;

    public Sprite empty;
    public Sprite emptyBlocker;

    /// <summary>
    /// Drawn on the Crystal child for rabbit path cells; grassStart wins over grassEnd when a cell
    /// has both flags.
    /// </summary>
    public Sprite grass;
    public Sprite grassStart;
    public Sprite grassEnd;


    // Level editor variable
    public GameObject[] boardBottomLayerElements;
    public GameObject[] boardMiddleLayerElements;
    public GameObject[] boardTopLayerElements;
    /// <summary>
    /// World distance between neighbouring slot centres.
    /// </summary>
    static float UNIT_SPACING = 0.8f;
    /// <summary>
    /// Half the grid's width, built from the column count: with 9 columns it is 8 * 0.8 / 2 = 3.2,
    /// so column 0 sits at x = -3.2 and column 8 at x = 3.2. These statics are set once when the
    /// class loads, so fnDefinePosForBoardItems recomputes both after a level changes the grid
    /// size.
    /// </summary>
    static float ROWFACTOR = (GameConstants.GAMEPLAY_MAX_TILE_COLUMN - 1) * UNIT_SPACING / 2;
    /// <summary>
    /// Half the grid's height, from the row count; row 0 sits at y = +COLUMNFACTOR and each later
    /// row steps 0.8 downwards.
    /// </summary>
    static float COLUMNFACTOR = (GameConstants.GAMEPLAY_MAX_TILE_ROW - 1) * UNIT_SPACING / 2;
    private LevelManager levelManager;
    private LevelEditor levelEditor;
    private SubmitLevelData submitLevelData;
    [HideInInspector]
    public GameObject gameBoardElementsParent;
    /// <summary>
    /// Left pointing at the last tile visited by fnRandomizeBoardFormation or
    /// fnResetBoardFormation.
    /// </summary>
    public GameObject goB;

    /// <summary>
    /// Allocated with the row and column counts in force when the component is created; indexed
    /// [row, column].
    /// </summary>
    public Vector3[,] positions = new Vector3[GameConstants.GAMEPLAY_MAX_TILE_ROW, GameConstants.GAMEPLAY_MAX_TILE_COLUMN];
    /// <summary>
    /// One tile per slot in row-major order, so slot (row, column) is at row *
    /// GAMEPLAY_MAX_TILE_COLUMN + column; every fill and generate method relies on this layout.
    /// </summary>
    public List<GameObject> boardItemsPlacedDict = new List<GameObject>();
    /// <summary>
    /// Both maps use keys with x = row and y = column, and entries are overwritten, not cleared,
    /// when positions are redefined.
    /// </summary>
    public Dictionary<Vector3, Coordinates> GetCoordsUsingPosition = new Dictionary<Vector3, Coordinates>();
    public Dictionary<Coordinates, Vector3> GetPositionUsingCoords = new Dictionary<Coordinates, Vector3>();
    public List<int> elementsSampleSpace = new List<int>();
    /// <summary>
    /// Fruit kinds the generators may draw from, rebuilt by resetSampleSpace; a random index into
    /// this list becomes a tile's colour.
    /// </summary>
    private List<Items> sampleSpace = new List<Items>();
    void Awake()
    {
        levelEditor = GetComponent<LevelEditor>();
        submitLevelData = GetComponent<SubmitLevelData>();
        levelManager = GameObject.Find("LevelManager").GetComponent<LevelManager>();
        gameBoardElementsParent = new GameObject("GameBoardElements");
        // Positions must exist before fnGenerateDefaultCells, which reads them through
        // GetPositionUsingCoords.
        fnDefinePosForBoardItems();
        fnGenerateDefaultCells();
    }

    public void fnDefinePosForBoardItems()
    {
        tableWidth = GameConstants.GAMEPLAY_MAX_TILE_COLUMN;
        tableHeight = GameConstants.GAMEPLAY_MAX_TILE_ROW;
        ROWFACTOR = (GameConstants.GAMEPLAY_MAX_TILE_COLUMN - 1) * UNIT_SPACING / 2;
        COLUMNFACTOR = (GameConstants.GAMEPLAY_MAX_TILE_ROW - 1) * UNIT_SPACING / 2;
        tableRect = new Rect(tableBG.position.x - tableWidth / 2,
            tableBG.position.y - tableHeight / 2,
            tableWidth,
            tableHeight
        );
        Coordinates tempCoord = new Coordinates();
        for (int i = 0; i < GameConstants.GAMEPLAY_MAX_TILE_ROW; i++)
        {
            for (int j = 0; j < GameConstants.GAMEPLAY_MAX_TILE_COLUMN; j++)
            {
                // populating the position dimension with the help of x and y axis dimensions
                positions[i, j] = new Vector3(-ROWFACTOR + UNIT_SPACING * j, COLUMNFACTOR - UNIT_SPACING * i, -1);
                tempCoord = new Coordinates();
                tempCoord.x = i;
                tempCoord.y = j;
                GetCoordsUsingPosition[positions[i, j]] = tempCoord;
                GetPositionUsingCoords[tempCoord] = positions[i, j];
            }
        }
    }

    public void fnGenerateDefaultCells()
    {
        // Removes the previous background parent so a rebuild after a size change leaves no old
        // cells behind; Destroy takes effect at the end of the frame, so the old objects still
        // exist until then.
        Destroy(GameObject.Find("CellsBGParent"));
        GameObject cellsBGParent = new GameObject("CellsBGParent");
        // Old tiles are destroyed and the list cleared before refilling, so the list holds exactly
        // one tile per slot of the current size.
        destroyParentsChild();
        boardItemsPlacedDict.Clear();
        Coordinates tempCOORDS = new Coordinates();

        for (int i = 0; i < GameConstants.GAMEPLAY_MAX_TILE_ROW; i++)
        {
            for (int j = 0; j < GameConstants.GAMEPLAY_MAX_TILE_COLUMN; j++)
            {
                tempCOORDS.x = i;
                tempCOORDS.y = j;
                //adding cells with bg to the parent class
                var cell = Instantiate(cellsBG, new Vector3(GetPositionUsingCoords[tempCOORDS].x, GetPositionUsingCoords[tempCOORDS].y, 1f), cellsBG.transform.rotation);
                cell.transform.parent = cellsBGParent.transform;
                //adding constant backgorund default
                var item = Instantiate(tile, new Vector3(GetPositionUsingCoords[tempCOORDS].x, GetPositionUsingCoords[tempCOORDS].y, 1f), cellsBG.transform.rotation);
                item.transform.parent = gameBoardElementsParent.transform;
                // Row and column are joined with no separator, e.g. row 2, column 5 gives "Tile -
                // 25".
                item.name = "Tile - " + i + j;
                // Adding in this nested row-then-column order is what makes the list row-major.
                boardItemsPlacedDict.Add(item);
            }
        }
    }

    void destroyParentsChild()
    {
        foreach (Transform child in gameBoardElementsParent.transform)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Picks the level with the given number from the staging or production list, makes it
    /// LevelData.Instance, resizes the grid to it and repaints. If several entries share the number
    /// the last one wins; if none match, LevelData.Instance keeps whatever it held before and that
    /// level is redrawn.
    /// </summary>
    public void fillRequestedLevelData(int levelSelected)
    {
        if (levelEditor.isStagingServer)
        {
            foreach (var level in levelManager.levelDataList)
            {
                if (level.levelNo == levelSelected)
                {
                    LevelData.Instance = level;
                }
            }
        }
        else
        {
            foreach (var level in levelEditor.productionServerLevelData)
            {
                if (level.levelNo == levelSelected)
                {
                    LevelData.Instance = level;
                }
            }
        }
        // ySize is the row count and xSize the column count; these statics drive every loop and
        // index in this class.
        GameConstants.GAMEPLAY_MAX_TILE_ROW = LevelData.Instance.ySize;
        GameConstants.GAMEPLAY_MAX_TILE_COLUMN = LevelData.Instance.xSize;
        // Order matters: positions, then fresh tiles, then form values, then a full wipe, then
        // painting, because fnFillBoardElements indexes tiles using the new sizes.
        fnDefinePosForBoardItems();
        fnGenerateDefaultCells();
        gameObject.GetComponent<SubmitLevelData>().fnSetLevelDataValuesInForm();
        fnResetBoardFormation();
        fnFillBoardElements();
    }

    /// <summary>
    /// Loads a level from JSON text without changing the grid size, so the cells are read with the
    /// current row and column counts and the JSON must hold at least rows * columns cells.
    /// </summary>
    public void fillPreviousLevelData(string previousLevel)
    {
        LevelData.Instance = JsonReader.Deserialize<LevelData>(previousLevel);
        gameObject.GetComponent<SubmitLevelData>().fnSetLevelDataValuesInForm();
        fnResetBoardFormation();
        fnFillBoardElements();
    }

    /// <summary>
    /// Paints every tile from LevelData.Instance.cells. Cells are stored column by column from the
    /// left, and within a column from the bottom row up, so loopIndex walks that order while index
    /// converts back to the row-major tile list. For a 9 by 9 board, cell 0 is column 0, row 8,
    /// tile index 72; cell 1 is row 7, index 63; cell 9 is column 1, row 8, index 73.
    /// </summary>
    void fnFillBoardElements()
    {
        int loopIndex = 0;
        Coordinates tempCOORDS = new Coordinates();
        GameObject tempGO = null;

        for (int i = 0; i < GameConstants.GAMEPLAY_MAX_TILE_COLUMN; i++)
        {
            for (int j = GameConstants.GAMEPLAY_MAX_TILE_ROW - 1; j >= 0; j--)
            {
                // Here x holds the column and y the row, the reverse of the key layout built in
                // fnDefinePosForBoardItems.
                tempCOORDS.x = i;
                tempCOORDS.y = j;

                CellData cellData = LevelData.Instance.cells[loopIndex++];
                int indexOfObject = 0;
                string assetName = "";
                int index = j * GameConstants.GAMEPLAY_MAX_TILE_COLUMN + i;
                // Rabbit flags are copied for every cell before the type switch, so a cell that is
                // not on the path has them cleared here.
                boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().isRabbitPath = cellData.isRabbitPath;
                boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().isRabbitPathStart = cellData.isRabbitPathStart;
                boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().isRabbitPathEnd = cellData.isRabbitPathEnd;
                // A NIL tile is turned into an empty basic element first, so cell types the switch
                // does not handle still end up as BASIC_ELEMENT.
                if (boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type == TileType.NIL)
                {
                    boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.BASIC_ELEMENT;
                    boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element")
                        .GetComponent<SpriteRenderer>().sprite = null;
                }

                switch (cellData.tileType)
                {
                    case TileType.STONE:
                        #region Middle Layer Item Instantiation
                        // Only stone layers 1 to 5 are drawn; any other value leaves the tile as
                        // the reset left it.
                        switch (cellData.stoneLayer)
                        {
                            case 1:
                                fnHandleMiddleLayerItemPlacement(stone1, 1, index);
                                break;
                            case 2:
                                fnHandleMiddleLayerItemPlacement(stone2, 2, index);
                                break;
                            case 3:
                                fnHandleMiddleLayerItemPlacement(stone3, 3, index);
                                break;
                            case 4:
                                fnHandleMiddleLayerItemPlacement(stone4, 4, index);
                                break;
                            case 5:
                                fnHandleMiddleLayerItemPlacement(stone5, 5, index);
                                break;
                            default:
                                break;
                        }
                        #endregion
                        break;
                    // Empty cells keep their saved colour and blocker flag as well as the type.
                    case TileType.EMPTY:
                        boardItemsPlacedDict[index].transform.GetComponent<LevelEditorTile>().type = cellData.tileType;
                        boardItemsPlacedDict[index].transform.GetComponent<LevelEditorTile>().color = cellData.tileColor;
                        boardItemsPlacedDict[index].transform.GetComponent<LevelEditorTile>().isBlocker = cellData.isBlocker;
                        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element")
                            .GetComponent<SpriteRenderer>().sprite = empty;

                        break;
                    case TileType.EMPTY_BLOCKER:
                        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = cellData.tileType;
                        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color = cellData.tileColor;
                        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().isBlocker = cellData.isBlocker;
                        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element")
                            .GetComponent<SpriteRenderer>().sprite = emptyBlocker;
                        break;
                    // Bombs and the other coloured items take their sprite from BoardManager by
                    // type and colour.
                    case TileType.V_LINE_BOMB:
                    case TileType.H_LINE_BOMB:
                    case TileType.BUBBLE_BOMB_I:
                    case TileType.CANDY:
                    case TileType.BUTTERFLY:
                    case TileType.PAW:
                        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = cellData.tileType;
                        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color = cellData.tileColor;
                        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element")
                            .GetComponent<SpriteRenderer>().sprite = GetComponent<BoardManager>().GetTileSprite(cellData.tileType, cellData.tileColor);
                        break;
                    // These items copy no colour from the cell; the tile keeps the NIL colour set
                    // by the reset that runs before every fill.
                    case TileType.WHIRLPOOL:
                        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = cellData.tileType;
                        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element")
                            .GetComponent<SpriteRenderer>().sprite = whirlpool;
                        break;
                    case TileType.HONEYPOT:
                        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = cellData.tileType;
                        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element")
                            .GetComponent<SpriteRenderer>().sprite = honeypot;
                        break;
                    case TileType.FLOWER:
                        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = cellData.tileType;
                        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element")
                            .GetComponent<SpriteRenderer>().sprite = flower;
                        break;
                    case TileType.WOOD:
                        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = cellData.tileType;
                        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element")
                            .GetComponent<SpriteRenderer>().sprite = wood;
                        break;
                    case TileType.BASIC_ELEMENT:
                        fnHandleBasicElementComboPlacement(cellData, index);
                        break;
                }

                #region Top Layer Item Instantiation
                // Ice sits on its own child, so it can be added on top of whatever the type switch
                // drew.
                if (cellData.hasIce)
                {
                    fnHandleTopLayerItemPlacement(ice, index);
                }
                // Rabbit path and crystals share the Crystal child; the crystal step runs after
                // this one, so a cell with both ends up showing the crystal and keeping its
                // crystal layer.
                if (cellData.isRabbitPath)
                {
                    fnHandleRabbitsPathPlacement(grass, 1, index, cellData);
                }
                #endregion

                #region Bottom Layer Item Instantiation

                // Crystal layers 1 to 3 pick a sprite; 0 or any other value leaves the Crystal
                // child as it is.
                switch (cellData.crystalLayer)
                {
                    case 1:
                        fnHandleBottomLayerItemPlacement(crystal1, 1, index);
                        break;
                    case 2:
                        fnHandleBottomLayerItemPlacement(crystal2, 2, index);
                        break;
                    case 3:
                        fnHandleBottomLayerItemPlacement(crystal3, 3, index);
                        break;
                    default:
                        break;
                }
                #endregion
            }
        }

    }


    /// <summary>
    /// Basic elements are drawn from BoardManager by type and colour, the same way as coloured
    /// special items.
    /// </summary>
    void fnHandleBasicElementComboPlacement(CellData cellData, int index)
    {
        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = cellData.tileType;
        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color = cellData.tileColor;
        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element")
            .GetComponent<SpriteRenderer>().sprite = GetComponent<BoardManager>().GetTileSprite(cellData.tileType, cellData.tileColor);
    }

    /// <summary>
    /// Crystals live on the Crystal child and set only crystalLayer, leaving type and colour alone.
    /// </summary>
    void fnHandleBottomLayerItemPlacement(Sprite sprite, int crystalLayer, int index)
    {
        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().crystalLayer = crystalLayer;
        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Crystal")
            .GetComponent<SpriteRenderer>().sprite = sprite;
    }

    /// <summary>
    /// Marks a path cell and draws grass on the Crystal child, zeroing crystalLayer since that
    /// child now shows grass. The start flag is checked first and returns early, so a cell flagged
    /// as both start and end shows grassStart and its end flag is not set here.
    /// </summary>
    void fnHandleRabbitsPathPlacement(Sprite sprite, int crystalLayer, int index, CellData cellData)
    {
        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().crystalLayer = 0;
        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().isRabbitPath = true;
        if (cellData.isRabbitPathStart)
        {
            boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().isRabbitPathStart = true;
            boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Crystal")
            .GetComponent<SpriteRenderer>().sprite = grassStart;
            return;
        }
        if (cellData.isRabbitPathEnd)
        {
            boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().isRabbitPathEnd = true;
            boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Crystal")
           .GetComponent<SpriteRenderer>().sprite = grassEnd;
        }
        else
        {
            boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Crystal")
           .GetComponent<SpriteRenderer>().sprite = grass;
        }


    }

    /// <summary>
    /// A stone replaces the tile's element: type becomes STONE, colour NIL, and stoneLayer records
    /// how many layers it has.
    /// </summary>
    void fnHandleMiddleLayerItemPlacement(Sprite sprite, int stoneLayer, int index)
    {
        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.STONE;
        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color = TileColor.NIL;
        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().stoneLayer = stoneLayer;
        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element")
            .GetComponent<SpriteRenderer>().sprite = sprite;
    }

    /// <summary>
    /// Sets the ice flag together with the Ice sprite so the tile's data and look stay in step.
    /// </summary>
    void fnHandleTopLayerItemPlacement(Sprite sprite, int index)
    {
        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().hasIce = true;
        boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Ice")
            .GetComponent<SpriteRenderer>().sprite = sprite;
    }

    /// <summary>
    /// Refills only the basic-element slots with random fruit colours, keeping stones, bombs, ice
    /// and other placed items. LevelData cells are cleared before the empty-sample check, so with
    /// no fruit chosen the basic slots stay blank and the cell list stays empty.
    /// </summary>
    public void fnGenerateRandomJewels()
    {
        fnRandomizeBoardFormation();
        resetSampleSpace();
        LevelData.Instance.cells.Clear();
        if (sampleSpace.Count == 0) return;
        #region with Enumerator
        int randomNumber = 0;

        int[,] generatedNumbers = new int[GameConstants.GAMEPLAY_MAX_TILE_ROW, GameConstants.GAMEPLAY_MAX_TILE_COLUMN];
        Coordinates tempCOORDS = new Coordinates();
        GameObject tempGO = null;

        for (int i = 0; i < GameConstants.GAMEPLAY_MAX_TILE_ROW; i++)
        {
            for (int j = 0; j < GameConstants.GAMEPLAY_MAX_TILE_COLUMN; j++)
            {
                while (true)
                {
                    // Reseeds from the generator's own output before every draw.
                    Random.InitState(Random.Range(0, 10000));
                    // randomNumber is an index into sampleSpace, from 0 to Count - 1.
                    randomNumber = Random.Range(0, sampleSpace.Count);

                    try
                    {
                        // Rejects a draw that matches the two slots above in this column, or (next
                        // check) the two to the left in this row, so no three in a line are
                        // generated. The checks run only with more than two fruit kinds: then at
                        // most two values are excluded and a valid draw always exists, whereas
                        // with two kinds a slot with A, A above and B, B to its left would have
                        // none.
                        if (sampleSpace.Count > 2 && i >= 2 && randomNumber == generatedNumbers[i - 1, j] && randomNumber == generatedNumbers[i - 2, j])
                        {
                            continue;
                        }

                        if (sampleSpace.Count > 2 && j >= 2 && randomNumber == generatedNumbers[i, j - 1] && randomNumber == generatedNumbers[i, j - 2])
                        {
                            continue;
                        }

                        break;
                    }
                    catch (System.Exception e)
                    {

                    }

                }

                // The drawn number is recorded even when the slot keeps a special item, so later
                // slots still avoid matching it.
                generatedNumbers[i, j] = randomNumber;
                int index = (i * GameConstants.GAMEPLAY_MAX_TILE_COLUMN) + j;
                // Only slots whose element was cleared by fnRandomizeBoardFormation, or never set,
                // receive a fruit.
                if (boardItemsPlacedDict[index].transform.Find("Element").GetComponent<SpriteRenderer>().sprite == null)
                {
                    boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.BASIC_ELEMENT;
                    var val = sampleSpace[randomNumber];
                    // The fruit's enum name is turned into the matching TileColor.
                    boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color = LevelEditor.fnEnumValForColors(val.ToString());

                    boardItemsPlacedDict[index].transform.Find("Element").GetComponent<SpriteRenderer>().sprite
                        = GetComponent<BoardManager>().GetTileSprite(boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type, boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color);
                }

                #endregion
            }

        }

    }

    /// <summary>
    /// Same generation as fnGenerateRandomJewels, but after a full reset, so every slot loses ice,
    /// stones and crystals and every slot receives a random fruit.
    /// </summary>
    public void fnGenerateResetJewels()
    {

        fnResetBoardFormation();
        resetSampleSpace();
        LevelData.Instance.cells.Clear();
        if (sampleSpace.Count == 0) return;

        #region With Enumerator
        int randomNumber = 0;

        int[,] generatedNumbers = new int[GameConstants.GAMEPLAY_MAX_TILE_ROW, GameConstants.GAMEPLAY_MAX_TILE_COLUMN];
        Coordinates tempCOORDS = new Coordinates();
        GameObject tempGO = null;

        for (int i = 0; i < GameConstants.GAMEPLAY_MAX_TILE_ROW; i++)
        {
            for (int j = 0; j < GameConstants.GAMEPLAY_MAX_TILE_COLUMN; j++)
            {
                while (true)
                {
                    Random.InitState(Random.Range(0, 10000));
                    randomNumber = Random.Range(0, sampleSpace.Count);

                    try
                    {
                        // Same three-in-a-line rejection as in fnGenerateRandomJewels, guarded by
                        // the same more-than-two-kinds condition.
                        if (sampleSpace.Count > 2 && i >= 2 && randomNumber == generatedNumbers[i - 1, j] && randomNumber == generatedNumbers[i - 2, j])
                        {
                            continue;
                        }

                        if (sampleSpace.Count > 2 && j >= 2 && randomNumber == generatedNumbers[i, j - 1] && randomNumber == generatedNumbers[i, j - 2])
                        {
                            continue;
                        }

                        break;
                    }
                    catch (System.Exception e)
                    {

                    }

                }

                generatedNumbers[i, j] = randomNumber;
                int index = (i * GameConstants.GAMEPLAY_MAX_TILE_COLUMN) + j;
                boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.BASIC_ELEMENT;
                var val = sampleSpace[randomNumber];
                boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color = LevelEditor.fnEnumValForColors(val.ToString());

                boardItemsPlacedDict[index].transform.Find("Element").GetComponent<SpriteRenderer>().sprite
                    = GetComponent<BoardManager>().GetTileSprite(boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type, boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color);
            }

            #endregion
        }
    }

    /// <summary>
    /// Rebuilds the fruit list from the form in a fixed order, so Pineapple, when present, is
    /// always index 0. A fruit is included only when its field is not empty and parses to a count
    /// above zero; text that is not a whole number in Int16 range makes Convert.ToInt16 throw out
    /// of the calling generator.
    /// </summary>
    void resetSampleSpace()
    {
        sampleSpace.Clear();
        if (!string.IsNullOrEmpty(submitLevelData.itemPineApple.text) && Convert.ToInt16(submitLevelData.itemPineApple.text) > 0) sampleSpace.Add(Items.Pineapple);
        if (!string.IsNullOrEmpty(submitLevelData.itemMango.text) && Convert.ToInt16(submitLevelData.itemMango.text) > 0) sampleSpace.Add(Items.Mango);
        if (!string.IsNullOrEmpty(submitLevelData.itemStrawBerry.text) && Convert.ToInt16(submitLevelData.itemStrawBerry.text) > 0) sampleSpace.Add(Items.StrawBerry);
        if (!string.IsNullOrEmpty(submitLevelData.itemBlueBerry.text) && Convert.ToInt16(submitLevelData.itemBlueBerry.text) > 0) sampleSpace.Add(Items.BlueBerry);
        if (!string.IsNullOrEmpty(submitLevelData.itemBeetRoot.text) && Convert.ToInt16(submitLevelData.itemBeetRoot.text) > 0) sampleSpace.Add(Items.BeetRoot);
        if (!string.IsNullOrEmpty(submitLevelData.itemOrange.text) && Convert.ToInt16(submitLevelData.itemOrange.text) > 0) sampleSpace.Add(Items.Orange);
        if (!string.IsNullOrEmpty(submitLevelData.itemWater.text) && Convert.ToInt16(submitLevelData.itemWater.text) > 0) sampleSpace.Add(Items.Water);
    }

    /// <summary>
    /// Clears the colour and element sprite of basic-element tiles only, so stones, bombs, empty
    /// slots and other placed items survive; ice and crystal sprites are not touched.
    /// </summary>
    public void fnRandomizeBoardFormation()
    {
        for (int i = 0; i < GameConstants.GAMEPLAY_MAX_TILE_ROW; i++)
        {
            for (int j = 0; j < GameConstants.GAMEPLAY_MAX_TILE_COLUMN; j++)
            {

                int index = (i * GameConstants.GAMEPLAY_MAX_TILE_COLUMN) + j;
                goB = boardItemsPlacedDict[index];
                //index position mathematical representation
                //            0                                                  1                                                2 .  .  .  .  .  .  .  .    GAMEPLAY_MAX_TILE_COLUMN
                //0 * GAMEPLAY_MAX_TILE_COLUMN  +  0        0 * GAMEPLAY_MAX_TILE_COLUMN  +  1        0 * GAMEPLAY_MAX_TILE_COLUMN  +  2               0 * GAMEPLAY_MAX_TILE_COLUMN + (GAMEPLAY_MAX_TILE_COLUMN)
                //1 * GAMEPLAY_MAX_TILE_COLUMN  +  0                                         2 * GAMEPLAY_MAX_TILE_COLUMN + 0
                //2
                //.
                //.
                //.
                //.
                //.
                //GAMEPLAY_MAX_TILE_ROW
                if (boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type == TileType.BASIC_ELEMENT)
                {
                    boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.BASIC_ELEMENT;
                    boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color = TileColor.NIL;

                    boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element")
                    .GetComponent<SpriteRenderer>().sprite = null;
                }
            }

        }

    }

    /// <summary>
    /// Returns every tile to a blank basic element with no colour, ice, stone or crystal, and
    /// clears all four child sprites. Rabbit path flags are not touched here; fnFillBoardElements
    /// sets them from the cell data.
    /// </summary>
    public void fnResetBoardFormation()
    {
        #region With Enumerator
        for (int i = 0; i < GameConstants.GAMEPLAY_MAX_TILE_ROW; i++)
        {
            for (int j = 0; j < GameConstants.GAMEPLAY_MAX_TILE_COLUMN; j++)
            {

                int index = (i * GameConstants.GAMEPLAY_MAX_TILE_COLUMN) + j;
                goB = boardItemsPlacedDict[index];
                //index position mathematical representation
                //            0                                                  1                                                2 .  .  .  .  .  .  .  .    GAMEPLAY_MAX_TILE_COLUMN
                //0 * GAMEPLAY_MAX_TILE_COLUMN  +  0        0 * GAMEPLAY_MAX_TILE_COLUMN  +  1        0 * GAMEPLAY_MAX_TILE_COLUMN  +  2               0 * GAMEPLAY_MAX_TILE_COLUMN + (GAMEPLAY_MAX_TILE_COLUMN)
                //1 * GAMEPLAY_MAX_TILE_COLUMN  +  0                                         2 * GAMEPLAY_MAX_TILE_COLUMN + 0
                //2
                //.
                //.
                //.
                //.
                //.
                //GAMEPLAY_MAX_TILE_ROW

                boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.BASIC_ELEMENT;
                boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color = TileColor.NIL;
                boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().hasIce = false;
                boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().stoneLayer = 0;
                boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().crystalLayer = 0;

                boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Background")
                .GetComponent<SpriteRenderer>().sprite = null;
                boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Crystal")
                .GetComponent<SpriteRenderer>().sprite = null;
                boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element")
                .GetComponent<SpriteRenderer>().sprite = null;
                boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Ice")
                .GetComponent<SpriteRenderer>().sprite = null;

            }
            #endregion

        }
    }
}
