/*
 * Builds one sample level in code at start: a 9×9 grid of basic tiles with random colors and layer
 * depths, plus two objectives. It then round-trips the level through JSON and passes the result to
 * LevelManager.
 */
using UnityEngine;
public class LevelGenerator : MonoBehaviour {
	// Use this for initialization
	void Start () {
		ToJSON ();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void ToJSON()
	{
		LevelData levelData = new LevelData ();
		levelData.levelNo = 1;
		levelData.noOfMoves = 25;
		levelData.xSize = 9;
		levelData.ySize = 9;
		levelData.oneStarScore = 1000;
		levelData.twoStarScore = 2000;
		levelData.threeStarScore = 3000;

		for (int i = 0; i < levelData.xSize * levelData.ySize; i++) {
			CellData newCell = new CellData();
			newCell.tileType = TileType.BASIC_ELEMENT;
			// Integer Random.Range excludes its upper bound, so colors come from values 1–6,
			// crystal layers from 0–3 and stone layers from 0–5.
			newCell.tileColor = (TileColor)Random.Range (1,7);
			newCell.crystalLayer = Random.Range (0,4);
			newCell.stoneLayer = Random.Range (0,6);
			newCell.hasIce = false;
			newCell.isRabbitPath = false;
			newCell.isCollector = false;

			levelData.cells.Add (newCell);
		}
		levelData.objectiveList.Add(new Objectives { objType = ObjectiveType.COLLECT_ELEMENTS, targetCounter = 20, 
													clearType = ClearType.NIL, collectionColor = TileColor.RED,
													collectionType = TileType.BASIC_ELEMENT});
		levelData.objectiveList.Add(new Objectives { objType = ObjectiveType.CLEAR_CRYSTALS, targetCounter = 20,
													clearType = ClearType.CRYSTAL, collectionColor = TileColor.BLUE,
													collectionType = TileType.BASIC_ELEMENT });

		string json = JsonUtility.ToJson (levelData);
		Debug.Log (json);
		// LevelManager receives a new object rebuilt from the JSON text, not levelData itself.
		LevelManager.instance.SetLevelData (JsonUtility.FromJson<LevelData>(json));
	}
}
