/*
 * Runs a level editor form. It copies values between UI fields and the shared LevelData.Instance
 * singleton, checks the basic jewel weights, and turns the placed editor tiles into cell and
 * objective data. Submit, local export, save confirmation and play all call
 * fnSetDefaultValuesForNullData and then fnFillLevelDataClass, in that order, so the fields have
 * text before they are parsed. The filled singleton is serialized to JSON with JsonFx, and the
 * JSON is logged, appended to a local file, or handed to the game scene. New levels read grid size
 * and number from a popup and are checked against LevelManager's list. GameConstants carries the
 * grid size and the last played level's JSON across scene loads.
 */
using System;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.IO;

/// <summary>
/// Form state lives in the UI components below. LevelData.Instance is updated from them only when
/// fnFillLevelDataClass runs, and they are refreshed from it only by fnSetLevelDataValuesInForm or
/// fnSetDefaultValues.
/// </summary>
public class SubmitLevelData : MonoBehaviour
{
    public Text levelNum;
    public Text cityName;
    public Toggle isRandomised;
    public InputField levelName;
    public InputField numOfMoves;
    /// <summary>
    /// Holds an objective type name as plain text. fnSetCollectablesValue compares it with
    /// ObjectiveType.ToString() values to decide which objectives to build, so it must match an
    /// enum name exactly.
    /// </summary>
    public Text levelObjectiveText;

    /// <summary>
    /// Spawn weights for board items. AddBoardElementsFrequency turns each one into one
    /// ElementsProbability entry. The first seven, pineapple through beetroot, are the colored
    /// basic elements and are the only ones that isProbabilitiesValid and fnSubmitLevelData
    /// inspect.
    /// </summary>
    public InputField itemPineApple;
    public InputField itemStrawBerry;
    public InputField itemOrange;
    public InputField itemBlueBerry;
    public InputField itemWater;
    public InputField itemMango;
    public InputField itemBeetRoot;
    public InputField itemWhirlPool;
    public InputField itemCandy;
    public InputField itemHLine;
    public InputField itemVLine;
    public InputField itemButterFly;
    public InputField itemBubble;
    public InputField itemPaw;
    public InputField itemHoneyPot;
    public InputField itemFlower;
    public InputField itemWood;

    /// <summary>
    /// Copied into avusWaterShowerMeter and avusWaterShowerMultiplier as whole numbers.
    /// </summary>
    public InputField waterMeter;
    public InputField multiplier;

    /// <summary>
    /// Collection targets per item. A value becomes an objective only when it is above zero and the
    /// selected objective type asks for elements (the seven colors) or ingredients (honey pot,
    /// flower, wood).
    /// </summary>
    public InputField pineAppleCount;
    public InputField strawBerryCount;
    public InputField blueBerryCount;
    public InputField waterCount;
    public InputField mangoCount;
    public InputField beetRootCount;
    public InputField orangeCount;
    public InputField honeyPotCount;
    public InputField flowerCount;
    public InputField woodCount;
    /// <summary>
    /// Feeds both numOfHiddenGems and the counter of a HIDDEN_OBJECTS objective.
    /// </summary>
    public InputField hiddenGemsField;

    public InputField numOfGold;
    public InputField numOfGems;

    /// <summary>
    /// Become the one-, two- and three-star scores in that order. targetScorePoints is also the
    /// counter of a TARGET_SCORE objective.
    /// </summary>
    public InputField targetScorePoints;
    public InputField silverMasteryFactorPoints;
    public InputField goldMasteryFactorPoints;

    /// <summary>
    /// Every validation and duplicate-level message reuses this popup through openPopup, which
    /// writes into its child named "InfoText".
    /// </summary>
    public GameObject probabilityPopup;
    public GameObject createNewLevelPopup;

    /// <summary>
    /// Set in Start. Three come from components on this GameObject; LevelManager and FileManager
    /// come from scene objects with those exact names.
    /// </summary>
    LevelManager levelManager;
    private LevelEditor levelEditor;
    private FileManager fileManager;
    private GameBoardItemsManager gameBoardItem;
    private LevelEditorServerSideManager levelEditorServerSideManager;

    public int rows = 9;
    public int columns = 9;

    private Dictionary<int, int> randomSwapMapping = new Dictionary<int, int>();

    private int iceCount = 0;

    void Start()
    {
        // GetComponent searches only this GameObject, so LevelEditor, LevelEditorServerSideManager
        // and GameBoardItemsManager must be attached next to this script.
        levelEditor = GetComponent<LevelEditor>();
        levelEditorServerSideManager = GetComponent<LevelEditorServerSideManager>();
        gameBoardItem = GetComponent<GameBoardItemsManager>();
        // GameObject.Find returns only active objects with that exact name. If none exists, the
        // GetComponent call on the null result throws a NullReferenceException.
        levelManager = GameObject.Find("LevelManager").GetComponent<LevelManager>();
        fileManager = GameObject.Find("FileManager").GetComponent<FileManager>();

		// From here on, leaving any of the seven basic weight fields reruns the weight check and
		// may show the popup.
		AddInputFieldFocusListener();

        //Initialize random swap mapping
        foreach (Items item in Enum.GetValues(typeof(Items)))
        {
            randomSwapMapping.Add((int)item, (int)item);
        }

        // The toggle starts from the singleton's flag. setIsRandomised writes the toggle back to
        // the singleton when it changes.
        if (LevelData.Instance.isRandomised)
        {
            isRandomised.isOn = true;
        }
        else
        {
            isRandomised.isOn = false;
        }

        // playLevel stores the level's JSON here before it switches scenes. On returning to the
        // editor, the board is rebuilt from that JSON instead of from a blank state.
        if (!string.IsNullOrEmpty(GameConstants.PREVIOUS_LEVEL_DATA))
        {
            gameBoardItem.fillPreviousLevelData(GameConstants.PREVIOUS_LEVEL_DATA);
        }        
    }

	/// <summary>
	/// Only the seven basic weight fields get listeners. Each delegate ignores the edited text and
	/// the returned bool, so the visible effect is the popup raised by a failing check.
	/// </summary>
	private void AddInputFieldFocusListener()
	{
		itemPineApple.onEndEdit.AddListener(delegate {                 
			isProbabilitiesValid();
		});
		itemMango.onEndEdit.AddListener(delegate {                  
			isProbabilitiesValid();
		});
		itemStrawBerry.onEndEdit.AddListener(delegate {                  
			isProbabilitiesValid();
		});itemBeetRoot.onEndEdit.AddListener(delegate {                  
			isProbabilitiesValid();
		});
		itemBlueBerry.onEndEdit.AddListener(delegate {                 
			isProbabilitiesValid();
		});
		itemOrange.onEndEdit.AddListener(delegate {                 
			isProbabilitiesValid();
		});
		itemWater.onEndEdit.AddListener(delegate {                 
			isProbabilitiesValid();
		});
	}

    /// <summary>
    /// Accepts a weight set only when all seven basic fields have text and 3 to 6 of them are
    /// nonzero. The defaults 20,20,10,0,20,20,10 leave six nonzero and pass. Seven nonzero values
    /// fail, and so does a set where only pineapple and mango are nonzero (count 2). Text that is
    /// not a number, or is outside the Int16 range, makes Convert.ToInt16 throw.
    /// </summary>
    private bool isProbabilitiesValid()
    {
		// The empty-text test comes first so that the conversions below never receive an empty
		// string.
		if ((string.IsNullOrEmpty(itemPineApple.text)) ||
		   (string.IsNullOrEmpty(itemBlueBerry.text)) ||
		   (string.IsNullOrEmpty(itemOrange.text)) ||
		   (string.IsNullOrEmpty(itemMango.text)) ||
		   (string.IsNullOrEmpty(itemBeetRoot.text)) ||
		   (string.IsNullOrEmpty(itemStrawBerry.text)) ||
		   (string.IsNullOrEmpty(itemWater.text)) )
		{
			openPopup("Probability field cannot be left empty.");
			return false;
		}
		else 
		{
			// The count starts at all seven basic elements and drops by one for each zero weight.
			int count = 7;
			if (Convert.ToInt16(itemPineApple.text) == 0)
				count--;
			if (Convert.ToInt16(itemBlueBerry.text) == 0)
				count--;
			if (Convert.ToInt16(itemOrange.text) == 0)
				count--;
			if (Convert.ToInt16(itemMango.text) == 0)
				count--;
			if (Convert.ToInt16(itemBeetRoot.text) == 0)
				count--;
			if (Convert.ToInt16(itemStrawBerry.text) == 0)
				count--;
			if (Convert.ToInt16(itemWater.text) == 0)
				count--;

			// The two limits cannot both apply, so the order only affects which message shows. A
			// count of exactly 7 means no zero weight at all.
			if (count == 7)
			{
				openPopup("Can only use max of 6 elements per level.");
				return false;			
			}
			if (count < 3)
			{
				openPopup("Need atleast 3 elements per level.");
				return false;
			}
			return true;
		}
    }

    public bool isValidSumOfProbabilities()
    {
        return true;
    }

    /// <summary>
    /// Activates the popup and replaces its InfoText text, so a newer message overwrites the
    /// previous one.
    /// </summary>
    private void openPopup(string text)
	{
        probabilityPopup.SetActive(true);
        probabilityPopup.transform.Find("InfoText").GetComponent<Text>().text = text;
    }

    /// <summary>
    /// Changes only the singleton. fnFillLevelDataClass separately reads isRandomised.isOn when the
    /// form is submitted.
    /// </summary>
    public void setIsRandomised()
    {
        LevelData.Instance.isRandomised = isRandomised.isOn;
    }

    /// <summary>
    /// Does the reverse of fnFillLevelDataClass by filling the form from LevelData.Instance. The
    /// level name field is rebuilt as "Level - " plus levelNo, not copied from LevelData.levelName.
    /// Weight fields with no matching frequency entry keep their current text.
    /// </summary>
    public void fnSetLevelDataValuesInForm()
    {
        levelNum.text = "" + LevelData.Instance.levelNo;
        cityName.text = "" + LevelData.Instance.cityName;
        levelName.text = "Level - " + LevelData.Instance.levelNo;
        numOfMoves.text = "" + LevelData.Instance.noOfMoves;
        isRandomised.isOn = LevelData.Instance.isRandomised;

        // Board Elements Frequency
        foreach (ElementsProbability probability in LevelData.Instance.boardElementsFrequency)
        {
            switch (probability.collectionType)
            {
                case TileType.BASIC_ELEMENT:
                    switch (probability.collectionColor)
                    {
                        case TileColor.YELLOW:
                            itemPineApple.text = "" + probability.probability;
                            break;
                        case TileColor.RED:
                            itemStrawBerry.text = "" + probability.probability;
                            break;
                        case TileColor.ORANGE:
                            itemOrange.text = "" + probability.probability;
                            break;
                        case TileColor.BLUE:
                            itemBlueBerry.text = "" + probability.probability;
                            break;
                        case TileColor.PURPLE:
                            itemBeetRoot.text = "" + probability.probability;
                            break;
                        case TileColor.GREEN:
                            itemMango.text = "" + probability.probability;
                            break;
                        case TileColor.LIGHTBLUE:
                            itemWater.text = "" + probability.probability;
                            break;
                    }
                    break;
                case TileType.HONEYPOT:
                    itemHoneyPot.text = "" + probability.probability;
                    break;
                case TileType.WOOD:
                    itemWood.text = "" + probability.probability;
                    break;
                case TileType.FLOWER:
                    itemFlower.text = "" + probability.probability;
                    break;
                case TileType.WHIRLPOOL:
                    itemWhirlPool.text = "" + probability.probability;
                    break;
                case TileType.CANDY:
                    itemCandy.text = "" + probability.probability;
                    break;
                case TileType.V_LINE_BOMB:
                    itemVLine.text = "" + probability.probability;
                    break;
                case TileType.H_LINE_BOMB:
                    itemHLine.text = "" + probability.probability;
                    break;
                case TileType.BUBBLE_BOMB_I:
                    itemBubble.text = "" + probability.probability;
                    break;
                case TileType.BUTTERFLY:
                    itemButterFly.text = "" + probability.probability;
                    break;
                case TileType.PAW:
                    itemPaw.text = "" + probability.probability;
                    break;
            }
        }

        // Targets are zeroed first so a count from a previously shown level does not remain when
        // this level has no objective for that item.
        pineAppleCount.text = "0";
        blueBerryCount.text = "0";
        waterCount.text = "0";
        strawBerryCount.text = "0";
        beetRootCount.text = "0";
        mangoCount.text = "0";
        orangeCount.text = "0";
        honeyPotCount.text = "0";
        flowerCount.text = "0";
        woodCount.text = "0";

        foreach (Objectives item in LevelData.Instance.objectiveList)
        {
            // fnSetCollectablesValue stores element and ingredient targets with objType
            // COLLECT_ELEMENTS or COLLECT_INGREDIENTS even for combined objectives, so such
            // entries pass this test. The other two types cover lists whose entries carry the
            // combined crystal types.
            if (item.objType == ObjectiveType.COLLECT_ELEMENTS || item.objType == ObjectiveType.COLLECT_INGREDIENTS || item.objType == ObjectiveType.CLEAR_CRYSTAL_AND_ELEMENTS || item.objType == ObjectiveType.CLEAR_CRYSTAL_AND_INGREDIENTS)
            {
                if (item.collectionType == TileType.BASIC_ELEMENT)
                {
                    switch (item.collectionColor)
                    {
                        case TileColor.YELLOW:
                            pineAppleCount.text = "" + item.targetCounter;
                            break;
                        case TileColor.RED:
                            strawBerryCount.text = "" + item.targetCounter;
                            break;
                        case TileColor.ORANGE:
                            orangeCount.text = "" + item.targetCounter;
                            break;
                        case TileColor.BLUE:
                            blueBerryCount.text = "" + item.targetCounter;
                            break;
                        case TileColor.PURPLE:
                            beetRootCount.text = "" + item.targetCounter;
                            break;
                        case TileColor.GREEN:
                            mangoCount.text = "" + item.targetCounter;
                            break;
                        case TileColor.LIGHTBLUE:
                            waterCount.text = "" + item.targetCounter;
                            break;
                    }
                }

                // Ingredient targets are matched by tile type alone, because they are stored with
                // TileColor.NIL.
                if (item.collectionType == TileType.HONEYPOT)
                {
                    honeyPotCount.text = "" + item.targetCounter;
                }
                if (item.collectionType == TileType.WOOD)
                {
                    woodCount.text = "" + item.targetCounter;
                }
                if (item.collectionType == TileType.FLOWER)
                {
                    flowerCount.text = "" + item.targetCounter;
                }
            }
        }

        targetScorePoints.text = "" + LevelData.Instance.oneStarScore;
        silverMasteryFactorPoints.text = "" + LevelData.Instance.twoStarScore;
        goldMasteryFactorPoints.text = "" + LevelData.Instance.threeStarScore;

        // Restores the objective text exactly as stored, so the name comparisons in
        // fnSetCollectablesValue match again on the next submit.
        levelObjectiveText.text = "" + LevelData.Instance.objectiveType;

        numOfGold.text = "" + LevelData.Instance.rewards.gold;
        numOfGems.text = "" + LevelData.Instance.rewards.gems;

        hiddenGemsField.text = "" + LevelData.Instance.numOfHiddenGems;
        multiplier.text = "" + LevelData.Instance.avusWaterShowerMultiplier;
        waterMeter.text = "" + LevelData.Instance.avusWaterShowerMeter;
    }

    /// <summary>
    /// Submits the form. If all seven basic weights are zero it shows a message and stops;
    /// otherwise it fills defaults, copies the form into LevelData and loads the game scene. These
    /// seven fields are parsed before fnSetDefaultValuesForNullData runs, so they must already hold
    /// numbers at this point.
    /// </summary>
    public void fnSubmitLevelData()
    {
        if (Convert.ToInt16(itemPineApple.text) == 0 && Convert.ToInt16(itemStrawBerry.text) == 0 && Convert.ToInt16(itemBlueBerry.text) == 0 && Convert.ToInt16(itemWater.text) == 0 && Convert.ToInt16(itemMango.text) == 0 && Convert.ToInt16(itemBeetRoot.text) == 0 && Convert.ToInt16(itemOrange.text) == 0)
        {
            levelEditor.savedToServerPopup.SetActive(true);
            // The popup was activated on the line above, which lets GameObject.Find, limited to
            // active objects, locate its "savedToServerText" child.
            GameObject.Find("savedToServerText").GetComponent<Text>().text = "Add probability to at least one of the jewels.";
        }
        else
        {
            // Hides any earlier "add probability" message before the level is processed.
            levelEditor.savedToServerPopup.SetActive(false);
            // The order matters: defaults make every field parseable before fnFillLevelDataClass
            // converts them, and the JSON step serializes what fnFillLevelDataClass wrote.
            fnSetDefaultValuesForNullData();
            fnFillLevelDataClass();
            fnGenerateJsonForLevelData();
        }
    }

    /// <summary>
    /// Fills only empty fields, using the same values fnSetDefaultValues writes unconditionally. A
    /// field that already holds text, even text that is not a number, is left as it is.
    /// </summary>
    void fnSetDefaultValuesForNullData()
    {
        //Check for Nul
        if (String.IsNullOrEmpty(levelNum.text))
        {
            levelNum.text = "1";
        }

        if (String.IsNullOrEmpty(cityName.text))
        {
            cityName.text = "Jungle";
        }

        if (String.IsNullOrEmpty(levelName.text))
        {
            levelName.text = "Level - 1";
        }

        if (String.IsNullOrEmpty(numOfMoves.text))
        {
            numOfMoves.text = "20";
        }

        // The default basic weights are 20,20,10,0,20,20,10. They sum to 100 and leave six
        // elements active, within the 3 to 6 range isProbabilitiesValid accepts.
        if (String.IsNullOrEmpty(itemPineApple.text))
        {
            itemPineApple.text = "20";
        }

        if (String.IsNullOrEmpty(itemStrawBerry.text))
        {
            itemStrawBerry.text = "20";
        }

        if (String.IsNullOrEmpty(itemBlueBerry.text))
        {
            itemBlueBerry.text = "10";
        }

        if (String.IsNullOrEmpty(itemWater.text))
        {
            itemWater.text = "0";
        }

        if (String.IsNullOrEmpty(itemMango.text))
        {
            itemMango.text = "20";
        }

        if (String.IsNullOrEmpty(itemBeetRoot.text))
        {
            itemBeetRoot.text = "20";
        }

        if (String.IsNullOrEmpty(itemOrange.text))
        {
            itemOrange.text = "10";
        }

        if (String.IsNullOrEmpty(itemWhirlPool.text))
        {
            itemWhirlPool.text = "0";
        }

        if (String.IsNullOrEmpty(itemCandy.text))
        {
            itemCandy.text = "0";
        }

        if (String.IsNullOrEmpty(itemVLine.text))
        {
            itemVLine.text = "0";
        }

        if (String.IsNullOrEmpty(itemHLine.text))
        {
            itemHLine.text = "0";
        }

        if (String.IsNullOrEmpty(itemButterFly.text))
        {
            itemButterFly.text = "0";
        }

        if (String.IsNullOrEmpty(itemBubble.text))
        {
            itemBubble.text = "0";
        }

        if (String.IsNullOrEmpty(itemPaw.text))
        {
            itemPaw.text = "0";
        }

        if (String.IsNullOrEmpty(itemHoneyPot.text))
        {
            itemHoneyPot.text = "0";
        }

        if (String.IsNullOrEmpty(itemFlower.text))
        {
            itemFlower.text = "0";
        }

        if (String.IsNullOrEmpty(itemWood.text))
        {
            itemWood.text = "0";
        }

        if (String.IsNullOrEmpty(pineAppleCount.text))
        {
            pineAppleCount.text = "0";
        }

        if (String.IsNullOrEmpty(blueBerryCount.text))
        {
            blueBerryCount.text = "0";
        }

        if (String.IsNullOrEmpty(strawBerryCount.text))
        {
            strawBerryCount.text = "0";
        }

        if (String.IsNullOrEmpty(mangoCount.text))
        {
            mangoCount.text = "0";
        }

        if (String.IsNullOrEmpty(waterCount.text))
        {
            waterCount.text = "0";
        }

        if (String.IsNullOrEmpty(beetRootCount.text))
        {
            beetRootCount.text = "0";
        }

        if (String.IsNullOrEmpty(orangeCount.text))
        {
            orangeCount.text = "0";
        }

        if (String.IsNullOrEmpty(honeyPotCount.text))
        {
            honeyPotCount.text = "0";
        }

        if (String.IsNullOrEmpty(woodCount.text))
        {
            woodCount.text = "0";
        }

        if (String.IsNullOrEmpty(flowerCount.text))
        {
            flowerCount.text = "0";
        }

        if (String.IsNullOrEmpty(targetScorePoints.text))
        {
            targetScorePoints.text = "0";
        }

        if (String.IsNullOrEmpty(silverMasteryFactorPoints.text))
        {
            silverMasteryFactorPoints.text = "0";
        }

        if (String.IsNullOrEmpty(goldMasteryFactorPoints.text))
        {
            goldMasteryFactorPoints.text = "0";
        }

        if (String.IsNullOrEmpty(numOfGold.text))
        {
            numOfGold.text = "0";
        }

        if (String.IsNullOrEmpty(numOfGems.text))
        {
            numOfGems.text = "0";
        }

        if (String.IsNullOrEmpty(hiddenGemsField.text))
        {
            hiddenGemsField.text = "0";
        }

        if (String.IsNullOrEmpty(waterMeter.text))
        {
            waterMeter.text = "0";
        }

        if (String.IsNullOrEmpty(multiplier.text))
        {
            multiplier.text = "0";
        }
    }

    /// <summary>
    /// Copies the whole form into LevelData.Instance: identity and moves, grid size, cells, spawn
    /// weights, star scores, objectives, rewards and water-shower values. Any field that is not a
    /// number throws during conversion, which stops the copy partway through.
    /// </summary>
    void fnFillLevelDataClass()
    {
        LevelData.Instance.levelNo = Convert.ToInt32(levelNum.text);
        LevelData.Instance.cityName = cityName.text;
        // The stored name comes from the number field, so it always matches levelNo whatever the
        // level name field shows.
        LevelData.Instance.levelName = "Level - " + levelNum.text;
        LevelData.Instance.noOfMoves = Convert.ToInt16(numOfMoves.text);

        // ySize takes the row count and xSize the column count, both from GameConstants rather
        // than from this class's rows and columns fields.
        LevelData.Instance.ySize = GameConstants.GAMEPLAY_MAX_TILE_ROW;
        LevelData.Instance.xSize = GameConstants.GAMEPLAY_MAX_TILE_COLUMN;

        LevelData.Instance.objectiveType = levelObjectiveText.text;

        if (isRandomised.isOn)
        {
            fnRandomiseItems();
        }

        // Cells are rebuilt before the objectives, but the ice and crystal targets later read the
        // editor tiles directly, not these cells.
        DecodeBoardElementsIntoCodeForJSONExport();

        // Board Elements Frequency
        AddBoardElementsFrequency();

        // Star thresholds must be whole numbers within Int32 range.
        LevelData.Instance.oneStarScore = Convert.ToInt32(targetScorePoints.text);
        LevelData.Instance.twoStarScore = Convert.ToInt32(silverMasteryFactorPoints.text);
        LevelData.Instance.threeStarScore = Convert.ToInt32(goldMasteryFactorPoints.text);

        fnSetCollectablesValue();

        LevelData.Instance.rewards.gems = Convert.ToInt32(numOfGems.text);
        LevelData.Instance.rewards.gold = Convert.ToInt32(numOfGold.text);

        LevelData.Instance.numOfHiddenGems = Convert.ToInt32(hiddenGemsField.text);

        LevelData.Instance.avusWaterShowerMeter = Convert.ToInt32(waterMeter.text);
        LevelData.Instance.avusWaterShowerMultiplier = Convert.ToInt32(multiplier.text);
    }

    /// <summary>
    /// Rebuilds LevelData.cells from the editor tiles in two passes. The first pass reads every
    /// tile into a row-by-column grid; the second emits that grid column by column, starting from
    /// the highest row index in each column.
    /// </summary>
    void DecodeBoardElementsIntoCodeForJSONExport()
    {
        LevelData.Instance.cells.Clear();

        // The temporary grid lets the read order (row-major) differ from the export order
        // (column-major, reversed rows).
        CellData[,] tempData = new CellData[GameConstants.GAMEPLAY_MAX_TILE_ROW, GameConstants.GAMEPLAY_MAX_TILE_COLUMN];

        // Reset so the count reflects only the board decoded in this call.
        iceCount = 0;

        for (int r = 0; r < GameConstants.GAMEPLAY_MAX_TILE_ROW; r++)
        {
            for (int c = 0; c < GameConstants.GAMEPLAY_MAX_TILE_COLUMN; c++)
            {
                CellData newCell = new CellData();

                // Row-major index into the placed-item dictionary. With 9 columns, r = 2 and c = 3
                // give 3 + 2 × 9 = 21.
                int listIndex = c + (r * GameConstants.GAMEPLAY_MAX_TILE_COLUMN);

                // Every index from 0 to rows × columns − 1 must be present in boardItemsPlacedDict
                // and carry a LevelEditorTile, or the lookup throws.
                newCell.tileType = gameBoardItem.boardItemsPlacedDict[listIndex].GetComponent<LevelEditorTile>().type;
                newCell.tileColor = gameBoardItem.boardItemsPlacedDict[listIndex].GetComponent<LevelEditorTile>().color;
                newCell.crystalLayer = gameBoardItem.boardItemsPlacedDict[listIndex].GetComponent<LevelEditorTile>().crystalLayer;
                newCell.stoneLayer = gameBoardItem.boardItemsPlacedDict[listIndex].GetComponent<LevelEditorTile>().stoneLayer;
                newCell.hasIce = gameBoardItem.boardItemsPlacedDict[listIndex].GetComponent<LevelEditorTile>().hasIce;
                if(newCell.hasIce)
                {
                    iceCount++;
                }

                newCell.isRabbitPath = gameBoardItem.boardItemsPlacedDict[listIndex].GetComponent<LevelEditorTile>().isRabbitPath;
                newCell.isRabbitPathStart = gameBoardItem.boardItemsPlacedDict[listIndex].GetComponent<LevelEditorTile>().isRabbitPathStart;
                newCell.isRabbitPathEnd = gameBoardItem.boardItemsPlacedDict[listIndex].GetComponent<LevelEditorTile>().isRabbitPathEnd;

                newCell.isBlocker = gameBoardItem.boardItemsPlacedDict[listIndex].GetComponent<LevelEditorTile>().isBlocker;

                tempData[r, c] = newCell;
            }
        }

        // On a 9×9 board, cells[0] is tempData[8,0], cells[8] is tempData[0,0] and cells[9] is
        // tempData[8,1]. Whatever reads cells must use the same order.
        for (int c = 0; c < GameConstants.GAMEPLAY_MAX_TILE_COLUMN; c++)
        {
            for (int r = GameConstants.GAMEPLAY_MAX_TILE_ROW - 1; r >= 0; r--)
            {
                LevelData.Instance.cells.Add(tempData[r, c]);
                if(LevelData.Instance.cells[LevelData.Instance.cells.Count-1].hasIce)
                {
                    
                }
            }
        }
    }

    /// <summary>
    /// Adds a single RABBIT_CARROT objective when any tile is marked as part of the rabbit path.
    /// The existing-objective check keeps it to one entry even if the method runs again on the same
    /// list.
    /// </summary>
    void AddRabbitsObjective()
    {
        bool rabbitPathPresent = false;
        for (int r = 0; r < GameConstants.GAMEPLAY_MAX_TILE_ROW; r++)
        {
            for (int c = 0; c < GameConstants.GAMEPLAY_MAX_TILE_COLUMN; c++)
            {                
                // Same row-major indexing as in DecodeBoardElementsIntoCodeForJSONExport. The scan
                // keeps going after the first match, but the result only depends on whether any
                // tile matched.
                int listIndex = c + (r * GameConstants.GAMEPLAY_MAX_TILE_COLUMN);

                if(gameBoardItem.boardItemsPlacedDict[listIndex].GetComponent<LevelEditorTile>().isRabbitPath)
                {
                    rabbitPathPresent = true;
                }
            }
        }

        if(rabbitPathPresent)
        {
            bool alreadyHasObjective = false;
            //Check to see if objective exists already
            foreach(Objectives obj in LevelData.Instance.objectiveList)
            {
                if(obj.objType == ObjectiveType.RABBIT_CARROT)
                {
                    alreadyHasObjective = true;
                }
            }

            if(!alreadyHasObjective)
            {
                Objectives newObjective = new Objectives();
                newObjective.objType = ObjectiveType.RABBIT_CARROT;
                newObjective.collectionType = TileType.EMPTY;
                newObjective.collectionColor = TileColor.NIL;
                LevelData.Instance.objectiveList.Add(newObjective);
            }
        }
    }

    /// <summary>
    /// Clears the list and adds 17 entries in a fixed order: the seven colored basic elements, then
    /// ten special types with TileColor.NIL. Zero weights are still written, so the list always has
    /// 17 entries.
    /// </summary>
    void AddBoardElementsFrequency()
    {
        LevelData.Instance.boardElementsFrequency.Clear();
        LevelData.Instance.boardElementsFrequency.Add(inflateProbabilityData(Convert.ToInt32(itemPineApple.text), TileType.BASIC_ELEMENT, TileColor.YELLOW));
        LevelData.Instance.boardElementsFrequency.Add(inflateProbabilityData(Convert.ToInt32(itemStrawBerry.text), TileType.BASIC_ELEMENT, TileColor.RED));
        LevelData.Instance.boardElementsFrequency.Add(inflateProbabilityData(Convert.ToInt32(itemBeetRoot.text), TileType.BASIC_ELEMENT, TileColor.PURPLE));
        LevelData.Instance.boardElementsFrequency.Add(inflateProbabilityData(Convert.ToInt32(itemMango.text), TileType.BASIC_ELEMENT, TileColor.GREEN));
        LevelData.Instance.boardElementsFrequency.Add(inflateProbabilityData(Convert.ToInt32(itemOrange.text), TileType.BASIC_ELEMENT, TileColor.ORANGE));
        LevelData.Instance.boardElementsFrequency.Add(inflateProbabilityData(Convert.ToInt32(itemBlueBerry.text), TileType.BASIC_ELEMENT, TileColor.BLUE));
        LevelData.Instance.boardElementsFrequency.Add(inflateProbabilityData(Convert.ToInt32(itemWater.text), TileType.BASIC_ELEMENT, TileColor.LIGHTBLUE));

        LevelData.Instance.boardElementsFrequency.Add(inflateProbabilityData(Convert.ToInt32(itemHoneyPot.text), TileType.HONEYPOT, TileColor.NIL));
        LevelData.Instance.boardElementsFrequency.Add(inflateProbabilityData(Convert.ToInt32(itemWood.text), TileType.WOOD, TileColor.NIL));
        LevelData.Instance.boardElementsFrequency.Add(inflateProbabilityData(Convert.ToInt32(itemFlower.text), TileType.FLOWER, TileColor.NIL));
        LevelData.Instance.boardElementsFrequency.Add(inflateProbabilityData(Convert.ToInt32(itemWhirlPool.text), TileType.WHIRLPOOL, TileColor.NIL));
        LevelData.Instance.boardElementsFrequency.Add(inflateProbabilityData(Convert.ToInt32(itemCandy.text), TileType.CANDY, TileColor.NIL));
        LevelData.Instance.boardElementsFrequency.Add(inflateProbabilityData(Convert.ToInt32(itemHLine.text), TileType.H_LINE_BOMB, TileColor.NIL));
        LevelData.Instance.boardElementsFrequency.Add(inflateProbabilityData(Convert.ToInt32(itemVLine.text), TileType.V_LINE_BOMB, TileColor.NIL));
        LevelData.Instance.boardElementsFrequency.Add(inflateProbabilityData(Convert.ToInt32(itemButterFly.text), TileType.BUTTERFLY, TileColor.NIL));
        LevelData.Instance.boardElementsFrequency.Add(inflateProbabilityData(Convert.ToInt32(itemBubble.text), TileType.BUBBLE_BOMB_I, TileColor.NIL));
        LevelData.Instance.boardElementsFrequency.Add(inflateProbabilityData(Convert.ToInt32(itemPaw.text), TileType.PAW, TileColor.NIL));
    }

    /// <summary>
    /// Packs one weight with its tile type and color. The weight is stored as entered, with no
    /// scaling.
    /// </summary>
    ElementsProbability inflateProbabilityData(int counter, TileType tileType, TileColor color)
    {
        return new ElementsProbability { collectionColor = color, collectionType = tileType, probability = counter };
    }

    /// <summary>
    /// Rebuilds objectiveList from scratch using the objective text. More than one block below can
    /// match the same text. COLLECT_ELEMENT_AND_CLEAR_ICE yields COLLECT_ELEMENTS entries per color
    /// plus one CLEAR_ICE entry. CLEAR_CRYSTAL_AND_INGREDIENTS yields COLLECT_INGREDIENTS entries
    /// plus one CLEAR_CRYSTALS entry. Objectives added by other code do not survive a submit.
    /// </summary>
    private void fnSetCollectablesValue()
    {
        if (LevelData.Instance.objectiveList.Count > 0)
        {
            LevelData.Instance.objectiveList.Clear();
        }

        // A score objective's target equals the one-star threshold.
        if (levelObjectiveText.text.Equals(ObjectiveType.TARGET_SCORE.ToString()))
        {
            Objectives objective = new Objectives();
            objective.objType = ObjectiveType.TARGET_SCORE;
            objective.collectionType = TileType.EMPTY;
            objective.collectionColor = TileColor.NIL;
            objective.targetCounter = Convert.ToInt32(targetScorePoints.text);
            LevelData.Instance.objectiveList.Add(objective);
        }

        // Combined objective types are stored as plain COLLECT_ELEMENTS entries here; the ice or
        // crystal part is added by its own block further down.
        if (levelObjectiveText.text.Equals(ObjectiveType.COLLECT_ELEMENTS.ToString()) || levelObjectiveText.text.Equals(ObjectiveType.CLEAR_CRYSTAL_AND_ELEMENTS.ToString()) || levelObjectiveText.text.Equals(ObjectiveType.COLLECT_ELEMENT_AND_CLEAR_ICE.ToString()))
        {
            // Only positive counts create entries. For example, a pineapple count of 15 with all
            // other counts at 0 yields one YELLOW entry with target 15.
            if (Convert.ToInt32(pineAppleCount.text) > 0)
            {
                Objectives objective = new Objectives();
                objective.objType = ObjectiveType.COLLECT_ELEMENTS;
                objective.collectionType = TileType.BASIC_ELEMENT;
                objective.collectionColor = TileColor.YELLOW;
                objective.targetCounter = Convert.ToInt32(pineAppleCount.text);
                LevelData.Instance.objectiveList.Add(objective);
            }

            if (Convert.ToInt32(strawBerryCount.text) > 0)
            {
                Objectives objective = new Objectives();
                objective.objType = ObjectiveType.COLLECT_ELEMENTS;
                objective.collectionType = TileType.BASIC_ELEMENT;
                objective.collectionColor = TileColor.RED;
                objective.targetCounter = Convert.ToInt32(strawBerryCount.text);
                LevelData.Instance.objectiveList.Add(objective);
            }

            if (Convert.ToInt32(orangeCount.text) > 0)
            {
                Objectives objective = new Objectives();
                objective.objType = ObjectiveType.COLLECT_ELEMENTS;
                objective.collectionType = TileType.BASIC_ELEMENT;
                objective.collectionColor = TileColor.ORANGE;
                objective.targetCounter = Convert.ToInt32(orangeCount.text);
                LevelData.Instance.objectiveList.Add(objective);
            }

            if (Convert.ToInt32(beetRootCount.text) > 0)
            {
                Objectives objective = new Objectives();
                objective.objType = ObjectiveType.COLLECT_ELEMENTS;
                objective.collectionType = TileType.BASIC_ELEMENT;
                objective.collectionColor = TileColor.PURPLE;
                objective.targetCounter = Convert.ToInt32(beetRootCount.text);
                LevelData.Instance.objectiveList.Add(objective);
            }

            if (Convert.ToInt32(mangoCount.text) > 0)
            {
                Objectives objective = new Objectives();
                objective.objType = ObjectiveType.COLLECT_ELEMENTS;
                objective.collectionType = TileType.BASIC_ELEMENT;
                objective.collectionColor = TileColor.GREEN;
                objective.targetCounter = Convert.ToInt32(mangoCount.text);
                LevelData.Instance.objectiveList.Add(objective);
            }

            if (Convert.ToInt32(waterCount.text) > 0)
            {
                Objectives objective = new Objectives();
                objective.objType = ObjectiveType.COLLECT_ELEMENTS;
                objective.collectionType = TileType.BASIC_ELEMENT;
                objective.collectionColor = TileColor.LIGHTBLUE;
                objective.targetCounter = Convert.ToInt32(waterCount.text);
                LevelData.Instance.objectiveList.Add(objective);
            }

            if (Convert.ToInt32(blueBerryCount.text) > 0)
            {
                Objectives objective = new Objectives();
                objective.objType = ObjectiveType.COLLECT_ELEMENTS;
                objective.collectionType = TileType.BASIC_ELEMENT;
                objective.collectionColor = TileColor.BLUE;
                objective.targetCounter = Convert.ToInt32(blueBerryCount.text);
                LevelData.Instance.objectiveList.Add(objective);
            }
        }

        // Ingredient entries are stored as COLLECT_INGREDIENTS with TileColor.NIL, whichever of
        // the two ingredient objective types was chosen.
        if (levelObjectiveText.text.Equals(ObjectiveType.COLLECT_INGREDIENTS.ToString()) || levelObjectiveText.text.Equals(ObjectiveType.CLEAR_CRYSTAL_AND_INGREDIENTS.ToString()))
        {
            if (Convert.ToInt32(woodCount.text) > 0)
            {
                Objectives objective = new Objectives();
                objective.objType = ObjectiveType.COLLECT_INGREDIENTS;
                objective.collectionType = TileType.WOOD;
                objective.collectionColor = TileColor.NIL;
                objective.targetCounter = Convert.ToInt32(woodCount.text);
                LevelData.Instance.objectiveList.Add(objective);
            }

            if (Convert.ToInt32(honeyPotCount.text) > 0)
            {
                Objectives objective = new Objectives();
                objective.objType = ObjectiveType.COLLECT_INGREDIENTS;
                objective.collectionType = TileType.HONEYPOT;
                objective.collectionColor = TileColor.NIL;
                objective.targetCounter = Convert.ToInt32(honeyPotCount.text);
                LevelData.Instance.objectiveList.Add(objective);
            }

            if (Convert.ToInt32(flowerCount.text) > 0)
            {
                Objectives objective = new Objectives();
                objective.objType = ObjectiveType.COLLECT_INGREDIENTS;
                objective.collectionType = TileType.FLOWER;
                objective.collectionColor = TileColor.NIL;
                objective.targetCounter = Convert.ToInt32(flowerCount.text);
                LevelData.Instance.objectiveList.Add(objective);
            }
        }

        // The ice target comes from the board, not the form: it is the number of tiles currently
        // marked with ice.
        if(levelObjectiveText.text.Equals(ObjectiveType.CLEAR_ICE.ToString()) || 
            levelObjectiveText.text.Equals(ObjectiveType.COLLECT_ELEMENT_AND_CLEAR_ICE.ToString()))
        {            
            Objectives objective = new Objectives();
            objective.objType = ObjectiveType.CLEAR_ICE;
            objective.collectionType = TileType.EMPTY;
            objective.collectionColor = TileColor.NIL;
            objective.targetCounter = calculateTotalNumberOfIce();
            LevelData.Instance.objectiveList.Add(objective);
        }

        // The crystal target is the total of crystal layers on the board, so a tile with several
        // layers counts more than once.
        if (levelObjectiveText.text.Equals(ObjectiveType.CLEAR_CRYSTALS.ToString()) ||
            levelObjectiveText.text.Equals(ObjectiveType.CLEAR_CRYSTAL_AND_ELEMENTS.ToString())
            || levelObjectiveText.text.Equals(ObjectiveType.CLEAR_CRYSTAL_AND_INGREDIENTS.ToString()))
        {
            Objectives objective = new Objectives();
            objective.objType = ObjectiveType.CLEAR_CRYSTALS;
            objective.collectionType = TileType.EMPTY;
            objective.collectionColor = TileColor.NIL;
            objective.targetCounter = calculateTotalNumberOfCrystals();
            LevelData.Instance.objectiveList.Add(objective);
        }

        // With a hidden count of 0, no HIDDEN_OBJECTS entry is added even when that objective type
        // is selected.
        if (levelObjectiveText.text.Equals(ObjectiveType.HIDDEN_OBJECTS.ToString()) && Convert.ToInt32(hiddenGemsField.text) > 0)
        {
            Objectives objective = new Objectives();
            objective.objType = ObjectiveType.HIDDEN_OBJECTS;
            objective.collectionType = TileType.EMPTY;
            objective.collectionColor = TileColor.NIL;
            objective.targetCounter = Convert.ToInt32(hiddenGemsField.text);
            LevelData.Instance.objectiveList.Add(objective);
        }

        // Runs after the list was cleared, so the rabbit objective depends only on the current
        // board.
        AddRabbitsObjective();
    }

    /// <summary>
    /// Adds up crystal layers across the board. Two tiles with 2 and 1 layers give 3, and tiles
    /// with zero or negative layers add nothing.
    /// </summary>
    int calculateTotalNumberOfCrystals()
    {
        int countCrystals = 0;

        for (int r = 0; r < GameConstants.GAMEPLAY_MAX_TILE_ROW; r++)
        {
            for (int c = 0; c < GameConstants.GAMEPLAY_MAX_TILE_COLUMN; c++)
            {
                int listIndex = c + (r * GameConstants.GAMEPLAY_MAX_TILE_COLUMN);
                if (gameBoardItem.boardItemsPlacedDict[listIndex].GetComponent<LevelEditorTile>().crystalLayer > 0)
                {
                    countCrystals += gameBoardItem.boardItemsPlacedDict[listIndex].GetComponent<LevelEditorTile>().crystalLayer;
                }
            }
        }

        return countCrystals;
    }

    /// <summary>
    /// Counts tiles, not layers: each tile with hasIce adds exactly one.
    /// </summary>
    int calculateTotalNumberOfIce()
    {
        int countOfIce = 0;

        for (int r = 0; r < GameConstants.GAMEPLAY_MAX_TILE_ROW; r++)
        {
            for (int c = 0; c < GameConstants.GAMEPLAY_MAX_TILE_COLUMN; c++)
            {
                int listIndex = c + (r * GameConstants.GAMEPLAY_MAX_TILE_COLUMN);
                if (gameBoardItem.boardItemsPlacedDict[listIndex].GetComponent<LevelEditorTile>().hasIce)
                {
                    countOfIce ++;
                }
            }
        }

        return countOfIce;
    }

    void fnRandomiseItems()
    {
        List<int> shuffledArray = new List<int>();
        for (int index = 0; index < randomSwapMapping.Count; index++)
        {
            shuffledArray.Add(index + 1);
            Debug.Log(shuffledArray[index]);
        }

        for (int index = 0; index < randomSwapMapping.Count; index++)
        {
            int randomIndex = UnityEngine.Random.Range(0, shuffledArray.Count);
            randomSwapMapping[index + 1] = shuffledArray[randomIndex];
            shuffledArray.RemoveAt(randomIndex);
        }
    }

    /// <summary>
    /// The JSON is built only for the log. The level reaches the game scene through
    /// LevelData.Instance itself.
    /// </summary>
    void fnGenerateJsonForLevelData()
    {

        Debug.Log("Output JSON in Play Mode: " + JsonWriter.Serialize(LevelData.Instance));
        Application.LoadLevel(GameConstants.GAME_SCENE);
    }

    /// <summary>
    /// Depends on an active object named "savedToServerText", so the status popup must be open when
    /// this is called.
    /// </summary>
    public void fnResetStatusText()
    {
        GameObject.Find("savedToServerText").GetComponent<Text>().text = "...";
    }

    /// <summary>
    /// Starts a new level from the creation popup. The duplicate check runs first, so nothing
    /// changes when the number already exists. Grid size is then set in GameConstants, which the
    /// board loops in this class read for their bounds.
    /// </summary>
    public void fnCreateNewLevel()
    {
        if (CheckIfLevelAlreadyPresent())
        {
            return;
        }
        //Read row and column count from the input fields
        GameConstants.GAMEPLAY_MAX_TILE_ROW = Convert.ToInt16(GameObject.Find("Rows").GetComponent<InputField>().text);
        // Both sizes are parsed as Int16, so empty or non-numeric Rows and Columns fields throw
        // here, after the duplicate check has already passed.
        GameConstants.GAMEPLAY_MAX_TILE_COLUMN = Convert.ToInt16(GameObject.Find("Columns").GetComponent<InputField>().text);

        gameBoardItem.fnDefinePosForBoardItems();

        gameBoardItem.fnGenerateDefaultCells();

        // Setting default values 
        fnSetDefaultValues();

        //Destroy previously created board
        gameBoardItem.fnResetBoardFormation();
        // Clears the old level's cells. The next decode rebuilds them from the editor tiles.
        LevelData.Instance.cells.Clear();       

        // GameObject.Find only sees active objects, so this read has to happen before the popup is
        // hidden at the end of the method.
        LevelData.Instance.levelNo = Convert.ToInt16(GameObject.Find("createNewLevelPopup").transform.Find("NewLevelName").GetComponent<InputField>().text);
        levelNum.text = "" + LevelData.Instance.levelNo;
        levelName.text = "Level - " + LevelData.Instance.levelNo;

        // Generate random items
        gameBoardItem.fnGenerateRandomJewels();

        // The popup is hidden last because the lookups above depend on it being active.
        GameObject.Find("createNewLevelPopup").SetActive(false);
    }

    /// <summary>
    /// Parses the same popup field as fnCreateNewLevel and compares it against
    /// levelManager.levelDataList. On a match it closes the creation popup and shows the error
    /// through openPopup.
    /// </summary>
    bool CheckIfLevelAlreadyPresent()
    {
        int value = Convert.ToInt16(GameObject.Find("createNewLevelPopup").transform.Find("NewLevelName").GetComponent<InputField>().text);
        foreach (LevelData level in levelManager.levelDataList)
        {
            if (level.levelNo == value)
            {
                GameObject.Find("createNewLevelPopup").SetActive(false);
                openPopup("Oops! Cannot create a new level.\nLevel Already present.");
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Suggests the list count plus one as the next level. With levels 1 to 5 present this shows
    /// "Level - 6"; it matches the lowest free number only when the existing numbers run without
    /// gaps from 1.
    /// </summary>
    public void ShowNewLevelPopup()
    {
        createNewLevelPopup.SetActive(true);
        createNewLevelPopup.transform.Find("LevelNameText").GetComponent<Text>().text = "Level - " + (levelManager.levelDataList.Count + 1).ToString();
    }

    /// <summary>
    /// Resets every form field unconditionally, using the same values fnSetDefaultValuesForNullData
    /// uses for empty fields.
    /// </summary>
    public void fnSetDefaultValues()
    {
        levelNum.text = "1";
        cityName.text = "Jungle";
        levelName.text = "Level - 1";
        numOfMoves.text = "20";

        itemPineApple.text = "20";
        itemStrawBerry.text = "20";
        itemBlueBerry.text = "10";
        itemWater.text = "0";
        itemMango.text = "20";
        itemBeetRoot.text = "20";
        itemOrange.text = "10";
        itemWhirlPool.text = "0";
        itemCandy.text = "0";
        itemHLine.text = "0";
        itemVLine.text = "0";
        itemBubble.text = "0";
        itemButterFly.text = "0";
        itemPaw.text = "0";
        itemHoneyPot.text = "0";
        itemFlower.text = "0";
        itemWood.text = "0";

        targetScorePoints.text = "0";
        silverMasteryFactorPoints.text = "0";
        goldMasteryFactorPoints.text = "0";

        pineAppleCount.text = "0";
        mangoCount.text = "0";
        strawBerryCount.text = "0";
        waterCount.text = "0";
        beetRootCount.text = "0";
        blueBerryCount.text = "0";
        orangeCount.text = "0";
        woodCount.text = "0";
        honeyPotCount.text = "0";
        flowerCount.text = "0";

        numOfGold.text = "0";
        numOfGems.text = "0";

        hiddenGemsField.text = "0";
        multiplier.text = "0";
        waterMeter.text = "0";
    }

    /// <summary>
    /// fnGenerateNewLevelNum writes the chosen number into levelNum; only levelNo is then copied
    /// into LevelData, and the rest of the level data is left unchanged.
    /// </summary>
    public void fnSaveAsNewLevel()
    {
        fnGenerateNewLevelNum();
        LevelData.Instance.levelNo = Convert.ToInt16(levelNum.text);

        GameObject.Find("saveAsNewLevelPopup").SetActive(false);
    }

    /// <summary>
    /// Chooses the smallest positive number that no level uses, on the staging or production list
    /// depending on the flag. For sorted [1,2,4] it returns 3, because 4 is greater than correctNum
    /// 3 at that point. For [1,2,3] it returns 4, and for [2] it returns 1.
    /// </summary>
    void fnGenerateNewLevelNum()
    {
        if (levelEditor.isStagingServer)
        {
            List<int> numOfLevels = new List<int>();
            foreach (var level in levelManager.levelDataList)
            {
                numOfLevels.Add(level.levelNo);
            }

            // The gap search below relies on ascending order.
            numOfLevels.Sort();

            int correctNum = 1;

            // With an empty list the loop below does not run, so these are the only assignments.
            if (numOfLevels.Count == 0)
            {
                levelNum.text = "1";
                levelName.text = "Level - 1";
            }

            foreach (int num in numOfLevels)
            {
                // A number larger than the expected one means correctNum is missing from the list,
                // so it is the result.
                if (num > correctNum)
                {
                    levelNum.text = "" + correctNum;
                    levelName.text = "Level - " + correctNum;
                    break;
                }
                else
                {
                    correctNum++;
                    // Once correctNum exceeds the list length with no gap found, the list holds 1
                    // to n and the result is n + 1.
                    if (correctNum > numOfLevels.Count)
                    {
                        levelNum.text = "" + correctNum;
                        levelName.text = "Level - " + correctNum;
                        break;
                    }
                }
            }
        }
        else
        {
            // Same search as the staging branch, over levelEditor.productionServerLevelData
            // instead of levelManager.levelDataList.
            List<int> numOfLevels = new List<int>();
            foreach (var level in levelEditor.productionServerLevelData)
            {
                numOfLevels.Add(level.levelNo);
            }

            numOfLevels.Sort();

            if (numOfLevels.Count == 0)
            {
                levelNum.text = "1";
                levelName.text = "Level - 1";
            }

            int correctNum = 1;
            foreach (int num in numOfLevels)
            {
                if (num > correctNum)
                {
                    levelNum.text = "" + correctNum;
                    levelName.text = "Level - " + correctNum;
                    break;
                }
                else
                {
                    correctNum++;
                    if (correctNum > numOfLevels.Count)
                    {
                        levelNum.text = "" + correctNum;
                        levelName.text = "Level - " + correctNum;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Opens the same confirmation popup in both cases; only the server named in the text changes
    /// with isStagingServer.
    /// </summary>
    public void fnDeleteLevelDataConfirmation()
    {
        if (levelEditor.isStagingServer)
        {
            // The popup is activated first so that GameObject.Find, limited to active objects, can
            // reach its "deletefromServerTxt" child on the next line.
            GameObject.Find("deleteLevelConfirmationPopup").SetActive(true);
            GameObject.Find("deletefromServerTxt").GetComponent<Text>().text = "Delete \"" + levelName.text + "\" from Staging Server.";
        }
        else
        {
            GameObject.Find("deleteLevelConfirmationPopup").SetActive(true);
            GameObject.Find("deletefromServerTxt").GetComponent<Text>().text = "Delete \"" + levelName.text + "\" from Production Server.";
        }
    }

    /// <summary>
    /// Shared by fnSaveLevelDataConfirmation and playLevel. Besides returning the JSON, it
    /// overwrites LevelData.Instance with the current form contents.
    /// </summary>
    public string fetchLevelDataString()
    {
        fnSetDefaultValuesForNullData();
        fnFillLevelDataClass();

        var level = JsonWriter.Serialize(LevelData.Instance);
        Debug.Log(level);

        return level;
    }

    /// <summary>
    /// Fills LevelData.Instance from the form and appends its JSON as one line to a file relative
    /// to the working directory. The second StreamWriter argument, true, appends, so repeated
    /// exports add lines to the same file.
    /// </summary>
    public void fnExportLevelJSONToLocal()
    {
        string level = "";

        fnSetDefaultValuesForNullData();
        fnFillLevelDataClass();

        level = JsonWriter.Serialize(LevelData.Instance);

        Debug.Log("Export : " + level);

        StreamWriter sw = null;

        if (levelEditor.isStagingServer)
        {
            // The file is chosen by the staging flag; the status text is set in the same branch.
            sw = new StreamWriter("StagingLvlData.json", true);
            levelEditor.savedToServerPopup.SetActive(true);
            GameObject.Find("savedToServerText").GetComponent<Text>().text = "Saved as StagingLvlData_" + LevelData.Instance.levelName + ".json";
        }
        else
        {
            sw = new StreamWriter("ProductionLvlData.json", true);
            levelEditor.savedToServerPopup.SetActive(true);
            GameObject.Find("savedToServerText").GetComponent<Text>().text = "Saved as ProductionLvlData_" + LevelData.Instance.levelName + ".json";
        }

        sw.WriteLine(level);
        // Close flushes the buffered line to disk and releases the file.
        sw.Close();
    }

    /// <summary>
    /// Called for its side effect of filling LevelData.Instance; the returned JSON is not used
    /// here.
    /// </summary>
    public void fnSaveLevelDataConfirmation()
    {
        fetchLevelDataString();
        // Shows the server name stored in PlayerPrefs under the key "Server".
        GameObject.Find("ServerTypeSelectedText").GetComponent<Text>().text = PlayerPrefs.GetString("Server");
    }
	
	/// <summary>
	/// Serializes the form and deserializes it into a new LevelData, so the game scene receives
	/// exactly what the JSON holds. The same string is kept in PREVIOUS_LEVEL_DATA for Start to
	/// restore the board afterwards.
	/// </summary>
	public void playLevel()
    {
        if (!isValidSumOfProbabilities()) return;
        var level = fetchLevelDataString();
        GameConstants.PREVIOUS_LEVEL_DATA = level;
        LevelData.Instance = JsonReader.Deserialize<LevelData>(level);
        // Setting the scene name so that main game can reset the board and restart the level
        GameConstants.PREVIOUS_LOADED_SCENE = "LevelEditor";
        GameManager.instance.LoadScene("Game");
    }
}
