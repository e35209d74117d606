/*
 * Handles a button in the level list: reads the level number from the button's label and asks the
 * board manager, found on the main camera alongside LevelEditor, to load and redraw that level
 * from the staging or production list.
 */
using Pathfinding.Serialization.JsonFx;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Shows available level data for quick fixing of levels
/// </summary>
public class LevelDataSelection : MonoBehaviour
{
    LevelEditor levelEditor;
    LevelManager levelManager;
    GameBoardItemsManager gameBoardItems;
    void Awake()
    {
        levelEditor = Camera.main.GetComponent<LevelEditor>();
        gameBoardItems = Camera.main.GetComponent<GameBoardItemsManager>();
        levelManager = GameObject.Find("LevelManager").GetComponent<LevelManager>();
    }
    public void setLevelDataFromButton()
    {
        // The label must be a number in Int16 range or Convert.ToInt16 throws; if no level
        // matches, 0 is passed on.
        string selectedLevel = gameObject.GetComponentInChildren<Text>().text;
            int levelNo = 0;
        if (levelEditor.isStagingServer)
        {
            foreach (var level in levelManager.levelDataList)
            {
                if (level.levelNo.Equals(System.Convert.ToInt16(selectedLevel)))
                {
                    levelNo = level.levelNo;
                }
            }
        }
        else
        {
            foreach (var level in levelEditor.productionServerLevelData)
            {
                if (level.levelNo.Equals(System.Convert.ToInt16(selectedLevel)))
                {
                    levelNo = level.levelNo;
                }
            }
        }
        gameBoardItems.fillRequestedLevelData(levelNo);
    }
}
