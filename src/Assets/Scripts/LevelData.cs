/*
 * Describes one level: settings, board cells, goals and element frequencies, plus a shared current
 * level.
 */
using System.Collections.Generic;

// One level as the level server and the level editor keep it.
[System.Serializable]
public class LevelData {
	public int levelNo;
	public string levelName;
	public string cityName;
	public int noOfMoves;
	public int xSize;
	public int ySize;
	public int oneStarScore;
	public int twoStarScore;
	public int threeStarScore;
	public string objectiveType;
	public bool isRandomised;
	public int numOfHiddenGems;
	public int avusWaterShowerMeter;
	public int avusWaterShowerMultiplier;
	/// <summary>
	/// Nested lists and rewards start empty, never null, for a new level.
	/// </summary>
	public Rewards rewards = new Rewards();
	public List<CellData> cells = new List<CellData>();
	public List<Objectives> objectiveList = new List<Objectives>();
	public List<ElementsProbability> boardElementsFrequency = new List<ElementsProbability>();

	static LevelData instance;
	public static LevelData Instance {
		get {
			// With nothing set, the first read creates an empty level; setting null makes the next
			// read create another.
			if (instance == null)
				instance = new LevelData();
			return instance;
		}
		set{ instance = value; }
	}
}
