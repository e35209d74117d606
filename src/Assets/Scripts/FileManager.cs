using System.Collections.Generic;
using System.IO;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

public class FileManager : MonoBehaviour {

	// reads the cached level data into LevelManager's level list
	public void readLevelDataFromSDCard(){
		string path = Path.Combine (Application.persistentDataPath, GameConstants.LEVEL_DATA_CONFIG_FILE);
		if (File.Exists (path)) {
			LevelManager.instance.levelDataList = JsonReader.Deserialize<List<LevelData>> (File.ReadAllText (path));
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
