/*
 * Builds a sorted list of level entries under a container UI object, one instantiated prefab per
 * level number, with objective icons picked from each level's objective type.
 * handleCityWiseLevelList gathers level numbers from the level manager's list or the editor's
 * production-server data, depending on the editor's staging flag. It then hands them to
 * inflateDropDownList, which clears the container and refills it. GetLevelObjectiveSprite reads
 * the same flag-chosen source, so both steps see the same levels.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamicLevelListGeneration : MonoBehaviour {

	public 	GameObject 		levelPrefab;
	public 	GameObject 		container;	
	public 	GameObject 		parent;
	public 	GameObject 		scrollBar;
	private LevelEditor 	levelEditor;
	private LevelManager	levelManager;
	private GameObject[] 	newItem;
	private RectTransform 	containerTransform;

	/// <summary>
	/// Icon sprites set in the inspector; the single-objective types use only slot 1, and just the
	/// three combined types fill slot 2.
	/// </summary>
	public 	Sprite 	targetScore;
	public 	Sprite 	crystal;
	public 	Sprite 	ice;
	public 	Sprite 	rabbit;
	public 	Sprite 	hiddenObj;
	public 	Sprite 	ingredients;
	public 	Sprite 	fruit;

	void Awake() {
		// Needs a main camera carrying LevelEditor and a scene object named "LevelManager"; every
		// other method reads these two references.
		levelEditor 	= Camera.main.GetComponent<LevelEditor>();
		levelManager 	= GameObject.Find ("LevelManager").GetComponent<LevelManager>();
	}

	public void handleCityWiseLevelList(string city){
		List<int> levelNumbers 	= new List<int>();
		// Enum.Parse throws on a name that is not a Cities member; any city other than Jungle
		// skips the switch, so an empty list is inflated under the previously selected city name.
		Cities newcity 			= (Cities) System.Enum.Parse(typeof(Cities), city);
		switch(newcity){
		case Cities.Jungle:
			LevelEditor.citySelected = Cities.Jungle.ToString();

			if (levelEditor.isStagingServer) {
				foreach (LevelData item in levelManager.levelDataList) {
					levelNumbers.Add (item.levelNo);
				}
			} else {
				foreach (LevelData item in levelEditor.productionServerLevelData) {
					levelNumbers.Add (item.levelNo);
				}
			}
			break;
		}
		inflateDropDownList (levelNumbers, LevelEditor.citySelected);

	}

	public void inflateDropDownList(List<int> levelNumbers, string cityName){
		fnDestroyExistingChildren ();

		// Sorts the caller's list in place, so [5, 2, 9] yields entries showing "2", "5", "9"
		// whose objects are named "0", "1", "2".
		levelNumbers.Sort();
		RectTransform levelPrefabRectTransform = levelPrefab.GetComponent<RectTransform>();
		newItem 			= new GameObject[levelNumbers.Count];
		// When the container is inactive, old children are still destroyed but no entries are
		// created, leaving every newItem slot null.
		if(container.activeSelf){
			for (int i = 0; i < levelNumbers.Count; i++) {
				newItem[i] = Instantiate(levelPrefab);
				newItem[i].GetComponentInChildren<UnityEngine.UI.Text>().text = levelNumbers[i].ToString();
				//objective icon inflate
				foreach (Transform item in newItem[i].transform) {
					if(item.gameObject.name.Equals("Objective 1")){
						Sprite 	selectedSprite = GetLevelObjectiveSprite (levelNumbers [i], 1);
						if (selectedSprite != null) {
							item.gameObject.GetComponent<UnityEngine.UI.Image> ().sprite = selectedSprite;
						}
					} else if(item.gameObject.name.Equals("Objective 2")){
						Sprite 	selectedSprite = GetLevelObjectiveSprite (levelNumbers [i], 2);
						if (selectedSprite != null) {
							item.gameObject.GetComponent<UnityEngine.UI.Image> ().sprite = selectedSprite;
						}
					}
				}

				newItem[i].name 				= i.ToString();
				newItem[i].transform.parent 	= container.transform;
			}
		}

	}

	//function to delete existing childs of container gameobject, this is usefull in case
	//of level list generation dynamically
	private void fnDestroyExistingChildren(){
		// The result includes the container itself and all its descendants, hence the check below;
		// Destroy takes effect at the end of the frame.
		Transform[] arrTransform = container.GetComponentsInChildren<Transform> ();
		foreach (Transform transform in arrTransform) {
			if (transform.gameObject != container) {
				Destroy (transform.gameObject);
			}
		}
	}

	Sprite GetLevelObjectiveSprite(int levelNum, int numOfObjective){
		// Takes the first entry whose levelNo matches and compares its objectiveType string with
		// the enum names. For CLEAR_CRYSTAL_AND_ELEMENTS, objective 1 gives crystal and objective
		// 2 gives fruit. Asking a single-objective level for objective 2 returns nothing here, so
		// the loop keeps scanning for a later entry with the same number.
		foreach (LevelData item in (levelEditor.isStagingServer ? levelManager.levelDataList : levelEditor.productionServerLevelData)) {
			if (item.levelNo == levelNum) {
				if (item.objectiveType.Equals (ObjectiveType.TARGET_SCORE.ToString ())) {
					if (numOfObjective == 1) {
						return targetScore;
					}
				} else if (item.objectiveType.Equals (ObjectiveType.CLEAR_CRYSTALS.ToString ())) {
					if (numOfObjective == 1) {
						return crystal;
					}
				} else if (item.objectiveType.Equals (ObjectiveType.CLEAR_ICE.ToString ())) {
					if (numOfObjective == 1) {
						return ice;
					}
				} else if (item.objectiveType.Equals (ObjectiveType.COLLECT_ELEMENTS.ToString ())) {
					if (numOfObjective == 1) {
						return fruit;
					}
				} else if (item.objectiveType.Equals (ObjectiveType.COLLECT_INGREDIENTS.ToString ())) {
					if (numOfObjective == 1) {
						return ingredients;
					}
				} else if (item.objectiveType.Equals (ObjectiveType.RABBIT_CARROT.ToString ())) {
					if (numOfObjective == 1) {
						return rabbit;
					}
				} else if (item.objectiveType.Equals (ObjectiveType.HIDDEN_OBJECTS.ToString ())) {
					if (numOfObjective == 1) {
						return hiddenObj;
					}
				} else if (item.objectiveType.Equals (ObjectiveType.CLEAR_CRYSTAL_AND_ELEMENTS.ToString ())) {
					if (numOfObjective == 1) {
						return crystal;
					}
					if (numOfObjective == 2) {
						return fruit;
					}
				} else if (item.objectiveType.Equals (ObjectiveType.CLEAR_CRYSTAL_AND_INGREDIENTS.ToString ())) {
					if (numOfObjective == 1) {
						return crystal;
					}
					if (numOfObjective == 2) {
						return ingredients;
					}
				} else if (item.objectiveType.Equals (ObjectiveType.COLLECT_ELEMENT_AND_CLEAR_ICE.ToString ())) {
					if (numOfObjective == 1) {
						return ice;
					}
					if (numOfObjective == 2) {
						return fruit;
					}
				}
			}
		}
		return null;
	}
}
