/*
 * Keeps the level list and the inventory as JSON files in the persistent data folder, read and
 * written with JsonFx. Loading levels also pads the player's per-level progress list up to the
 * highest level number in the file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

public class FileManager : MonoBehaviour {

	// reads the cached level data into LevelManager's level list
	public void readLevelDataFromSDCard(){
		string path = Path.Combine (Application.persistentDataPath, GameConstants.LEVEL_DATA_CONFIG_FILE);
		// A missing file leaves the current level list as it was.
		if (File.Exists (path)) {
			LevelManager.instance.levelDataList = JsonReader.Deserialize<List<LevelData>> (File.ReadAllText (path));
			// the player's progress holds one entry per level, indexed by level number - 1
			for (int i = UserProfileData.Instance.userPlayedLevelData.Count; i < LevelManager.instance.levelDataList.Max (l => l.levelNo); i++) {
				// Example: 3 entries and a highest levelNo of 5 add levelNum 4 and 5; a longer
				// list gains none.
				UserProfileData.Instance.userPlayedLevelData.Add (new LevelCompletionData { levelNum = i + 1 });
			}
		}
	}

	public void saveLevelDataToSDCard(string json){
		File.WriteAllText (Path.Combine (Application.persistentDataPath, GameConstants.LEVEL_DATA_CONFIG_FILE), json);
	}

	// false when no inventory was saved yet
	public bool readInventoryDataFromSDCard(){
		string path = Path.Combine (Application.persistentDataPath, GameConstants.INVENTORY_DATA_FILE);
		if (!File.Exists (path)) {
			return false;
		}
		InventoryData.Instance = JsonReader.Deserialize<InventoryData> (File.ReadAllText (path));
		return true;
	}

	public void saveInventoryDataToSDCard(){
		File.WriteAllText (Path.Combine (Application.persistentDataPath, GameConstants.INVENTORY_DATA_FILE), JsonWriter.Serialize (InventoryData.Instance));
	}
}
