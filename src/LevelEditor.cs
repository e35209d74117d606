/*
 * Turns left clicks on a level-editor board into edits of the clicked cell's LevelEditorTile,
 * using the inventory tile last picked through onChangeCurrTile as the brush. Update converts the
 * mouse position to world space and checks that it lies inside the table background and that
 * neither save popup is showing. It then snaps the point to the nearest grid cell with
 * fnGetNearestIndex and passes the cell to a place method chosen by the brush's layer tag; many of
 * these toggle, so applying the same item twice clears it. Awake and Start read the "Default" and
 * "Server" PlayerPrefs keys to choose between default values and a stored level, and to set the
 * server flag. OnGUI draws a tooltip that follows the cursor, and static helpers map item names to
 * enum values and fruit names to tile colors.
 */
using Pathfinding.Serialization.JsonFx;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelEditor : MonoBehaviour
{

    /// <summary>
    /// Raised by onChangeCurrTile with the picked inventory tile's GameObject name, before that
    /// tile becomes the current brush.
    /// </summary>
    public static event Action<string> OnInventoryClickedEvent;

   

    /// <summary>
    /// Start overwrites this from the "Server" PlayerPrefs key, and the inflate methods change it
    /// together with that key, so the choice carries over to the next scene load.
    /// </summary>
    public bool isStagingServer = true;

    /// <summary>
    /// Background textures for the tooltip label; fnToolTip puts the left one into the style used
    /// for tips drawn right of the cursor and the right one into the style for "Save as" tips drawn
    /// left of it.
    /// </summary>
    public Texture2D toolTipTextLeftBG, toolTipTextRightBG;

    public static string citySelected = "";

    /// <summary>
    /// Looked up by GameObject name in Start; inflateStagingLevelList reads its levelDataList.
    /// </summary>
    private LevelManager levelManager;

    private FileManager fileManager;

    private GameBoardItemsManager gameBoardItems;

    private string toolTipText = "";
    /// <summary>
    /// Brush for board clicks; Update ignores clicks on the board while this is null, that is,
    /// until an inventory tile has been picked.
    /// </summary>
    public LevelEditorTile currTileSelected;
    private Dictionary<int, List<Vector3>> gridBorderPosMapper = new Dictionary<int, List<Vector3>>();
    public GameObject saveLevelConfirmationPopup;
    public GameObject savedToServerPopup;


    GUIStyle leftGuiStyleFore;

    GUIStyle rightGuiStyleFore;

    private float dist;
    private Transform draggedItemPos;
    private bool isDragging;
    private Vector3 offset;
    private Vector3 dragOrigin;
    private Vector3 currentPos;
    private Vector3 v3;
    private GameObject selectedJewel;
    private GameObject hitJewel;
    private static Dictionary<string, int> em;

    /// <summary>
    /// Level list read by inflateProductionLevelList when the production server is chosen.
    /// </summary>
    [HideInInspector]
    public List<LevelData> productionServerLevelData = new List<LevelData>();

    [HideInInspector]
    public List<LevelData> prodJungleLevelDataList = new List<LevelData>();

    /// <summary>
    /// Writes default values for keys that are missing or empty, because PlayerPrefs.GetString
    /// returns an empty string for an absent key; without this Start would match neither branch of
    /// its checks. Awake runs before Start, so the keys are always set by the time Start reads
    /// them.
    /// </summary>
    void Awake()
    {
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("Default")))
        {
            PlayerPrefs.SetString("Default", "True");
        }
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("Server")))
        {
            PlayerPrefs.SetString("Server", "Staging");
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        

        // GameObject.Find matches by name, so these scene objects must keep exactly these names;
        // GameBoardItemsManager must sit on this same GameObject.
        levelManager = GameObject.Find("LevelManager").GetComponent<LevelManager>();
        fileManager = GameObject.Find("FileManager").GetComponent<FileManager>();
        gameBoardItems = GetComponent<GameBoardItemsManager>();

        // "True" starts a fresh level: the form gets default values and the board element
        // frequency counts are emptied.
        if (PlayerPrefs.GetString("Default").Equals("True"))
        {
            GetComponent<SubmitLevelData>().fnSetDefaultValues();
            fnSetupBoardFrequencyDict();
        }
        else if (PlayerPrefs.GetString("Default").Equals("False"))
        {

            // "False" loads an existing level: the form is filled from LevelData.Instance, and the
            // board is filled for that instance's level number.
            GetComponent<SubmitLevelData>().fnSetLevelDataValuesInForm();
            gameBoardItems.fillRequestedLevelData(LevelData.Instance.levelNo);
           
            // Concatenating with an empty string turns the int level number into the text shown in
            // the form field.
            GetComponent<SubmitLevelData>().levelNum.text = "" + LevelData.Instance.levelNo;
        }
        // Values other than "Staging" and "Production" leave isStagingServer at its inspector
        // value.
        if (PlayerPrefs.GetString("Server").Equals("Staging")) {
            isStagingServer = true;
        } else if(PlayerPrefs.GetString("Server").Equals("Production")) {
            isStagingServer = false;
        }

        // Reset after reading, so the next load of this scene starts with defaults unless
        // "Default" is set to "False" again before then.
        PlayerPrefs.SetString("Default", "True");
        // Builds the GUIStyles that OnGUI uses to draw tooltips.
        fnToolTip();


    }

    /// <summary>
    /// Hover handler; any non-empty text makes OnGUI draw a tooltip until onMouseExit clears it.
    /// </summary>
    public void onMouseEnter(string text)
    {
        toolTipText = text;
    }

    public void onMouseExit()
    {
        toolTipText = "";
    }

    /// <summary>
    /// Input.mousePosition has its origin at the bottom left and GUI rects at the top left, so the
    /// label's y is Screen.height minus the mouse y.
    /// </summary>
    void OnGUI()
    {
        if (toolTipText.Contains("Save as"))
        {
            // Tips containing "Save as" go left of the cursor: with the mouse at x = 500 the
            // 300-wide rect spans 160 to 460, ending 40 pixels before the pointer.
            GUI.Label(new Rect(Input.mousePosition.x - 340, Screen.height - Input.mousePosition.y, 300, 40), toolTipText, rightGuiStyleFore);
        }
        else if (toolTipText != "")
        {
            // Other tips start 40 pixels right of the cursor; the nine leading spaces add room
            // inside the label before the text.
            GUI.Label(new Rect(Input.mousePosition.x + 40, Screen.height - Input.mousePosition.y, 300, 40), "         " + toolTipText, leftGuiStyleFore);
        }

    }


    /*********** Tool Tip**************/
    void fnToolTip()
    {

        // The two styles differ only in their background texture: white 13-point centred text with
        // word wrap fits the fixed 300 by 40 label rect.
        leftGuiStyleFore = new GUIStyle();
        leftGuiStyleFore.normal.textColor = Color.white;
        leftGuiStyleFore.fontSize = 13;
        leftGuiStyleFore.alignment = TextAnchor.MiddleCenter;
        leftGuiStyleFore.normal.background = toolTipTextLeftBG;
        leftGuiStyleFore.wordWrap = true;

        rightGuiStyleFore = new GUIStyle();
        rightGuiStyleFore.normal.textColor = Color.white;
        rightGuiStyleFore.fontSize = 13;
        rightGuiStyleFore.alignment = TextAnchor.MiddleCenter;
        rightGuiStyleFore.normal.background = toolTipTextRightBG;
        rightGuiStyleFore.wordWrap = true;

    }


    /// <summary>
    /// Switches to production: sets the flag and the "Server" key together so Start restores the
    /// same choice on the next load.
    /// </summary>
    public void inflateProductionLevelList() {

        isStagingServer = false;

        PlayerPrefs.SetString("Server", "Production");
        
        List<int> levelNumList = new List<int>();
        foreach (LevelData level in productionServerLevelData)
        {
            levelNumList.Add(level.levelNo);
        }
    }

    /// <summary>
    /// Switches to staging, reading level numbers from levelManager rather than from the production
    /// list.
    /// </summary>
    public void inflateStagingLevelList() {

        isStagingServer = true;

        PlayerPrefs.SetString("Server", "Staging");

        List<int> levelNumList = new List<int>();
        foreach (LevelData level in levelManager.levelDataList)
        {
            levelNumList.Add(level.levelNo);
        }
    }

    /// <summary>
    /// Empties the frequency table on the shared LevelData instance; Start calls it only for a
    /// fresh level, so loaded levels keep their counts.
    /// </summary>
    void fnSetupBoardFrequencyDict()
    {
        LevelData.Instance.boardElementsFrequency.Clear();
    }


    /************ Inventory selection *******************/
    public void onChangeCurrTile(GameObject tile)
    {
        // A null event has no subscribers, so it is raised only when at least one handler is
        // attached.
        if (OnInventoryClickedEvent != null)
        {
            OnInventoryClickedEvent(tile.name);
        }
        // The picked tile must carry a LevelEditorTile; its tag, type, color and layer fields
        // drive what each board click places.
        currTileSelected = tile.GetComponent<LevelEditorTile>();
    }


    bool isSelected = false;
    GameObject selectedJ = null;
    /// <summary>
    /// Filled by the raycast in Update; only whether the ray hit something is used there.
    /// </summary>
    RaycastHit hit;

    // Update is called once per frame
    void Update()
    {

        // Edits happen once per press, on the frame the left button goes down, and never while it
        // is held.
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            // The ray has to hit some collider, otherwise the click is ignored even if it lands
            // inside the table.
            if (Physics.Raycast(ray, out hit))
            {
                // The z of 10 gives ScreenToWorldPoint a depth in front of the camera; the
                // open-popup checks keep clicks on a save dialog from also editing the board.
                if ((fnCheckLiesWithinTable(Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10)), gameBoardItems.tableRect)) && (!saveLevelConfirmationPopup.activeInHierarchy) && (!savedToServerPopup.activeInHierarchy))
                {
                    if (fnCheckLiesWithinTable(Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10)), gameBoardItems.tableRect))
                    {
                    // Snaps the click to the closest cell centre, so a click anywhere inside the
                    // table maps to some cell.
                    Coordinates gridCoordinates = fnGetNearestIndex(Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10)), "CollisionDetector");
                        // Row-major index: with a column count of 9, cell x = 2, y = 3 gives 3 + 2
                        // * 9 = 21. It must match the keys used in boardItemsPlacedDict.
                        int index = gridCoordinates.y + gridCoordinates.x * GameConstants.GAMEPLAY_MAX_TILE_COLUMN;
                        if (currTileSelected != null)
                        {
                            // An empty cell is promoted to a basic element with no sprite before
                            // any brush is applied, so every place method starts from a non-empty
                            // cell.
                            if (gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type == TileType.EMPTY)
                            {
                                              
                                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.BASIC_ELEMENT;
                                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
                            }
                            // The brush's tag picks the layer: bottom holds crystals or rabbit
                            // path, middle holds stones or elements, top holds ice.
                            if (currTileSelected.CompareTag("BottomLayer"))
                            {
                                if (currTileSelected.isRabbitPath == true)
                                {
                                    placeRabbitsPath(index, currTileSelected);
                                }
                                else
                                {
                                    placeCrystalElements(index);
                                }
                            }
                            else if (currTileSelected.CompareTag("MiddleLayer"))
                            {
                                if (currTileSelected.type == TileType.STONE)
                                {
                                    placeStones(index);
                                }
                                else
                                {
                                    placeBasicElementsNCombo(index);
                                }
                            }
                            else if (currTileSelected.CompareTag("TopLayer"))
                            {
                                // Every top-layer brush toggles ice, whatever its own type.
                                placeTopLayerElements(index);
                            }
                        }
                    }
                }
            }

        }
    }

    /// <summary>
    /// Applies a middle-layer brush other than stone. Basic elements toggle by color, while bombs
    /// and the other colored specials take the cell's current color. Whirlpool, flower, wood and
    /// honeypot toggle, and empty or empty-blocker brushes overwrite the cell. Only the branch
    /// whose type equals the brush's type runs.
    /// </summary>
    private void placeBasicElementsNCombo(int index)
    {
        if (currTileSelected.type == TileType.BASIC_ELEMENT)
        {
                // Clicking with the same color removes the fruit: the sprite and color are cleared
                // but the type stays BASIC_ELEMENT.
                if (gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color == currTileSelected.color)
                {
                    gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
                    gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color = TileColor.NIL;
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.BASIC_ELEMENT;
                    
            }
                else
                {
                // A different color, or a colorless cell, gets the brush's sprite and color.
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element").GetComponent<SpriteRenderer>().sprite = GetComponent<BoardManager>().GetTileSprite(currTileSelected.type, currTileSelected.color);
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color = currTileSelected.color;
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.BASIC_ELEMENT;
            }
        }
        // Cleared for every brush; only the EMPTY and EMPTY_BLOCKER branches below set it again,
        // from the brush.
        gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().isBlocker = false;

        // Special pieces keep the cell's existing color: a RED basic element clicked with this
        // brush becomes an H_LINE_BOMB drawn with GetTileSprite(H_LINE_BOMB, RED), and a colorless
        // cell passes NIL.
        if (currTileSelected.type == TileType.H_LINE_BOMB)
        {
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element").GetComponent<SpriteRenderer>().sprite = 
                GetComponent<BoardManager>().GetTileSprite(currTileSelected.type, gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color);
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.H_LINE_BOMB;
        }
        if (currTileSelected.type == TileType.V_LINE_BOMB)
        {
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element").GetComponent<SpriteRenderer>().sprite =
                GetComponent<BoardManager>().GetTileSprite(currTileSelected.type, gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color);
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.V_LINE_BOMB;
        }

        if (currTileSelected.type == TileType.BUBBLE_BOMB_I)
        {
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element").GetComponent<SpriteRenderer>().sprite =
                GetComponent<BoardManager>().GetTileSprite(currTileSelected.type, gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color);
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.BUBBLE_BOMB_I;
        }
        if (currTileSelected.type == TileType.CANDY)
        {
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element").GetComponent<SpriteRenderer>().sprite =
                GetComponent<BoardManager>().GetTileSprite(currTileSelected.type, gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color);
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.CANDY;
        }
        if (currTileSelected.type == TileType.BUTTERFLY)
        {
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element").GetComponent<SpriteRenderer>().sprite =
                GetComponent<BoardManager>().GetTileSprite(currTileSelected.type, gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color);
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.BUTTERFLY;
        }


        if (currTileSelected.type == TileType.PAW)
        {
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element").GetComponent<SpriteRenderer>().sprite =
                GetComponent<BoardManager>().GetTileSprite(currTileSelected.type, gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color);
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.PAW;
        }

        // Toggle: a second whirlpool click returns the cell to a colorless basic element, not to
        // EMPTY.
        if (currTileSelected.type == TileType.WHIRLPOOL)
        {
            if (gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type == TileType.WHIRLPOOL)
            {
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.BASIC_ELEMENT;
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color = TileColor.NIL;
            }
            else
            {
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element").GetComponent<SpriteRenderer>().sprite = gameBoardItems.whirlpool;
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.WHIRLPOOL;
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color = TileColor.NIL;
            }
        }
        // Flower, wood and honeypot toggle the same way but clear to EMPTY; clicking one of these
        // on a cell holding a different item replaces it.
        if (currTileSelected.type == TileType.FLOWER)
        {
            if (gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type == TileType.FLOWER)
            {
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.EMPTY;
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color = TileColor.NIL;
            }
            else
            {
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element").GetComponent<SpriteRenderer>().sprite = gameBoardItems.flower;
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.FLOWER;
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color = TileColor.NIL;
            }
        }
        if (currTileSelected.type == TileType.WOOD)
        {
            if (gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type == TileType.WOOD)
            {
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.EMPTY;
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color = TileColor.NIL;
            }
            else
            {
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element").GetComponent<SpriteRenderer>().sprite = gameBoardItems.wood;
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.WOOD;
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color = TileColor.NIL;
            }
        }
        if (currTileSelected.type == TileType.HONEYPOT)
        {
            if (gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type == TileType.HONEYPOT)
            {
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.EMPTY;
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color = TileColor.NIL;
            }
            else
            {
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element").GetComponent<SpriteRenderer>().sprite = gameBoardItems.honeypot;
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.HONEYPOT;
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color = TileColor.NIL;
            }
        }
        // Unlike the other branches, the type stays EMPTY here because Update only promotes a cell
        // before the brush is applied.
        if (currTileSelected.type == TileType.EMPTY)
        {
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.EMPTY;
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color = TileColor.NIL;
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().isBlocker = currTileSelected.isBlocker;
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element").GetComponent<SpriteRenderer>().sprite = gameBoardItems.empty;
        }
        if (currTileSelected.type == TileType.EMPTY_BLOCKER)
        {
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.EMPTY_BLOCKER;
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color = TileColor.NIL;
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().isBlocker = currTileSelected.isBlocker;
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element").GetComponent<SpriteRenderer>().sprite = gameBoardItems.emptyBlocker;
        }


        // Any non-stone middle-layer placement drops the stone count, so a stale layer value
        // cannot stay behind on a non-stone cell.
        gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().stoneLayer = 0;

    }

    /// <summary>
    /// Same stone and layer count clears the cell to EMPTY. Any other click makes it a colorless,
    /// non-blocking stone with the brush's layer count, so a 2-layer stone clicked with a 3-layer
    /// brush becomes a 3-layer stone.
    /// </summary>
    private void placeStones(int index)
    {
        if (gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().stoneLayer == currTileSelected.stoneLayer && 
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type == TileType.STONE)
        {
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().stoneLayer = 0;
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.EMPTY;
        }
        else
        {
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().stoneLayer = currTileSelected.stoneLayer;
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.STONE;
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().color = TileColor.NIL;
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().isBlocker = false;
            // Layers 1 to 5 each have a sprite; any other count leaves the cell a STONE with no
            // sprite.
            switch (currTileSelected.stoneLayer)
            {
                case 1:
                    gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element").GetComponent<SpriteRenderer>().sprite = gameBoardItems.stone1;
                    break;
                case 2:
                    gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element").GetComponent<SpriteRenderer>().sprite = gameBoardItems.stone2;
                    break;
                case 3:
                    gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element").GetComponent<SpriteRenderer>().sprite = gameBoardItems.stone3;
                    break;
                case 4:
                    gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element").GetComponent<SpriteRenderer>().sprite = gameBoardItems.stone4;
                    break;
                case 5:
                    gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element").GetComponent<SpriteRenderer>().sprite = gameBoardItems.stone5;
                    break;
                default:
                    gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Element").GetComponent<SpriteRenderer>().sprite = null;
                    break;
            }
        }
    }

    /// <summary>
    /// Crystals and rabbit path share the "Crystal" child sprite, so placing a crystal clears the
    /// rabbit path flags and placing a path resets crystalLayer to 0.
    /// </summary>
    private void placeCrystalElements(int index)
    {
        // Same layer count as the brush removes the crystal; a different count replaces it, so a
        // 1-layer crystal clicked with a 2-layer brush becomes 2.
        if (gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().crystalLayer == currTileSelected.crystalLayer)
        {
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Crystal").GetComponent<SpriteRenderer>().sprite = null;
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().crystalLayer = 0;
        }
        else
        {
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().crystalLayer = currTileSelected.crystalLayer;
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().isRabbitPath = false;
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().isRabbitPathStart = false;
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().isRabbitPathEnd = false;
            
            // Crystals sit under an element, so an empty cell becomes a basic element.
            if (gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type == TileType.EMPTY)
            {
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().type = TileType.BASIC_ELEMENT;
            }
            // Counts 0 to 3 have sprites; any other count changes crystalLayer but keeps whatever
            // sprite is shown.
            switch (currTileSelected.crystalLayer)
            {
                case 0:
                    gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Crystal").GetComponent<SpriteRenderer>().sprite = null;
                    break;
                case 1:
                    gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Crystal").GetComponent<SpriteRenderer>().sprite = gameBoardItems.crystal1;
                    break;
                case 2:
                    gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Crystal").GetComponent<SpriteRenderer>().sprite = gameBoardItems.crystal2;
                    break;
                case 3:
                    gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Crystal").GetComponent<SpriteRenderer>().sprite = gameBoardItems.crystal3;
                    break;
            }
        }
    }

    /// <summary>
    /// A cell not on the path joins it. Any path brush clicked on a cell already on the path
    /// removes it, whether that brush is start, end or plain path.
    /// </summary>
    private void placeRabbitsPath(int index, LevelEditorTile tileSelected)
    {
        if (gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().isRabbitPath == false)
        {
            // Start is checked before end, so a brush flagged as both shows the start sprite but
            // sets both flags below.
            if (tileSelected.isRabbitPathStart == true)
            {
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Crystal").GetComponent<SpriteRenderer>().sprite = gameBoardItems.grassStart;
            }
            else if (tileSelected.isRabbitPathEnd == true)
            {
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Crystal").GetComponent<SpriteRenderer>().sprite = gameBoardItems.grassEnd;
            }
            else
            {
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Crystal").GetComponent<SpriteRenderer>().sprite = gameBoardItems.grass;
            }
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().isRabbitPath = true;
            // Zeroed because the path sprite replaces any crystal drawn on the shared child.
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().crystalLayer = 0;
            if (tileSelected.isRabbitPathEnd == true)
            {
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().isRabbitPathEnd = true;
            }
            if (tileSelected.isRabbitPathStart == true)
            {
                gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().isRabbitPathStart = true;
            }
        }
        else
        {
            // Removal clears all three path flags so no start or end marker stays on a cell that
            // is off the path.
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Crystal").GetComponent<SpriteRenderer>().sprite = null;
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().isRabbitPath = false;
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().isRabbitPathStart = false;
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().isRabbitPathEnd = false;
        }
    }

    /// <summary>
    /// Ice toggles on its own "Ice" child, so it adds to whatever element or crystal the cell
    /// already holds.
    /// </summary>
    private void placeTopLayerElements(int index)
    {
        if (gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().hasIce == false)
        {
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Ice").GetComponent<SpriteRenderer>().sprite = gameBoardItems.ice;
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().hasIce = true;
        }
        else
        {
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().transform.Find("Ice").GetComponent<SpriteRenderer>().sprite = null;
            gameBoardItems.boardItemsPlacedDict[index].GetComponent<LevelEditorTile>().hasIce = false;
        }
    }

    /// <summary>
    /// Linear scan over every cell position, O(cells) per click. The result is the coordinates
    /// stored for the closest position.
    /// </summary>
    Coordinates fnGetNearestIndex(Vector3 draggedObjPos, string tag)
    {
        Coordinates nearestIndex = new Coordinates();
        // Sentinel meaning "none yet"; the first entry replaces it, so later distances are
        // compared with a real cell.
        Vector3 nearestPosition = new Vector3(-1000, -1000, -1000);
        foreach (KeyValuePair<Vector3, Coordinates> o in gameBoardItems.GetCoordsUsingPosition)
        {
            if (nearestPosition.Equals(new Vector3(-1000, -1000, -1000)))
            {
                nearestPosition = o.Key;
            }
            // Using <= means that on equal distance the entry enumerated later wins.
            if (Vector3.Distance(draggedObjPos, o.Key) <= Vector3.Distance(draggedObjPos, nearestPosition))
            {
                nearestPosition = o.Key;
            }
        }

        // Reads the coordinates back from the same map by the chosen position key.
        nearestIndex.x = gameBoardItems.GetCoordsUsingPosition[nearestPosition].x;
        nearestIndex.y = gameBoardItems.GetCoordsUsingPosition[nearestPosition].y;

        return nearestIndex;
    }

    /// <summary>
    /// Searches Items, then Obstacles, then Collectables by exact, case-sensitive member name and
    /// returns the first match's numeric value. A name found in none of them returns 0, and a null
    /// name throws on the Equals call.
    /// </summary>
    public int fnEnumValForBoardItems(string itemsName)
    {
        foreach (Items val in Enum.GetValues(typeof(Items)))
        {
            if (itemsName.Equals(val.ToString()))
            {
                return (int)val;
            }
        }

        // Reached only when no Items member matched, so a name shared by two enums resolves to the
        // Items value.
        foreach (Obstacles val in Enum.GetValues(typeof(Obstacles)))
        {
            if (itemsName.Equals(val.ToString()))
            {
                return (int)val;
            }
        }

        foreach (Collectables val in Enum.GetValues(typeof(Collectables)))
        {
            if (itemsName.Equals(val.ToString()))
            {
                return (int)val;
            }
        }
        return 0;
    }

    /// <summary>
    /// Maps the seven fruit names to colors: "Mango" gives GREEN, while "mango" or any non-fruit
    /// name gives NIL.
    /// </summary>
    public static TileColor fnEnumValForColors(string itemsName)
    {
        // The switch is reached only for names isBasicElement accepts, that is, names of the seven
        // fruit members of Items.
        if (isBasicElement(itemsName))
        {
            switch (itemsName)
            {
            case "BeetRoot":
                return TileColor.PURPLE;

            case "Pineapple":
                    return TileColor.YELLOW;

                case "StrawBerry":
                    return TileColor.RED;

                case "BlueBerry":
                    return TileColor.BLUE;

                case "Water":
                    return TileColor.LIGHTBLUE;

                case "Orange":
                    return TileColor.ORANGE;

                case "Mango":
                    return TileColor.GREEN;



            }
        }
        return TileColor.NIL;
    }

    /// <summary>
    /// True only for the exact names of the seven fruit members of Items. A null argument returns
    /// false, because each comparison calls Equals on the enum name.
    /// </summary>
    public static bool isBasicElement(string itemsName)
    {
        if ((Items.Pineapple.ToString().Equals(itemsName)) || (Items.Water.ToString().Equals(itemsName)) ||
            (Items.StrawBerry.ToString().Equals(itemsName)) || (Items.BeetRoot.ToString().Equals(itemsName)) ||
            (Items.Mango.ToString().Equals(itemsName)) || (Items.BlueBerry.ToString().Equals(itemsName)) || (Items.Orange.ToString().Equals(itemsName)))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Tests against the table background's centre plus and minus half its width and height. With
    /// centre (0, 0), width 6 and height 8, x must be strictly between -3 and 3 and y strictly
    /// between -4 and 4, so edge points are outside.
    /// </summary>
    bool fnCheckLiesWithinTable(Vector3 position, Rect tableRect)
    {

        if ((position.x > gameBoardItems.tableBG.position.x - gameBoardItems.tableWidth/2) && (position.x < gameBoardItems.tableBG.position.x + gameBoardItems.tableWidth/2)
          && (position.y > gameBoardItems.tableBG.position.y - gameBoardItems.tableHeight/2) && (position.y < gameBoardItems.tableBG.position.y + gameBoardItems.tableHeight/2))
        {
            return true;
        }

        return false;
    }
}
