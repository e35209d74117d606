/*
 * Shows the level info popup for the selected level, with its star rating and its goals. It
 * listens to UIManager's level popup event while enabled. When the previous scene stored in
 * PlayerPrefs was GamePlay, it reopens the popup after one second and then clears those prefs.
 * Goal icons are cloned from the goalObject template into its parent, and clones left from an
 * earlier opening are removed first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelInfoLoader : MonoBehaviour {
	/// <summary>
	/// Only the first instance to wake is stored, and a later one leaves it unchanged.
	/// </summary>
	public static LevelInfoLoader instance = null;
	public 	GameObject levelPopup;
	public GameObject tutorialArrow;
	public Text LevelNoText;
	public Text targetScoreText;
	public Text movesText;

	public Text popup1ClassValue;
	public Text popup1ClassType;

	public Text popup2ClassTypeNValue;
	public GameObject goalObject;
	public GameObject tutorialPanel;
	public GameObject languageSelectionPanel;

	public GameObject stars;

	public Sprite[] posters;
	public Dictionary<string, Sprite> postersDict = new Dictionary<string, Sprite>();

	// Use this for initialization
	void Awake () {
		if (instance == null) {
			instance = this;
		}
		
	}
	
	void OnEnable () {
		if(!string.IsNullOrEmpty(PlayerPrefs.GetString("PreviousScene"))){
			if(PlayerPrefs.GetString("PreviousScene").Equals("GamePlay")){
				StartCoroutine(OpenLevelInfoPopup(PlayerPrefs.GetInt("LevelNo")));
				// The prefs are cleared so the popup is not reopened on the next enable.
				PlayerPrefs.SetString("PreviousScene","");
				PlayerPrefs.SetInt("LevelNo",0);
			}
		}
			
		// This subscription is balanced by the unsubscribe in OnDisable, so re-enabling the object
		// does not add duplicate handlers.
		UIManager.OnLevelPopupSelectionEvent += HandleOnLevelPopupSelectionEvent;
	}



	IEnumerator OpenLevelInfoPopup(int levelNo){
		yield return new WaitForSeconds (1);
		HandleOnLevelPopupSelectionEvent (levelNo);
	}

	private void OnDisable () {
		UIManager.OnLevelPopupSelectionEvent -= HandleOnLevelPopupSelectionEvent;
	}

	void HandleOnTutorialModeEvent(){
		languageSelectionPanel.SetActive (true);
		languageSelectionPanel.GetComponentInChildren<Animator> ().SetTrigger ("Show");
	}

	/// <summary>
	/// Each star child's first child is switched on when its index is below the rating. For
	/// example, a rating of 2 with three stars lights stars 0 and 1.
	/// </summary>
	private void SetStars(int starRating){
		for(int i=0;i<stars.transform.childCount;i++){
			if (i < starRating) {
				stars.transform.GetChild (i).GetChild(0).gameObject.SetActive (true);
			} else {
				stars.transform.GetChild (i).GetChild(0).gameObject.SetActive (false);
			}
		}
	}

	private void HandleOnLevelPopupSelectionEvent (int levelNo) {
		// A selection made while the popup is already open is ignored.
		if (levelPopup.activeSelf) {
			return;
		}
		levelPopup.SetActive (true);
		// The level number shown is read from LevelData.Instance, not from the levelNo argument.
		LevelNoText.text = "Level " + LevelData.Instance.levelNo;

		// The children are copied to an array first, because destroying them while looping over
		// the live child list would shift the indices.
		GameObject[] goalObjList = new GameObject[((goalObject.transform.parent).transform.childCount)];
		for (int i = 0; i < goalObjList.Length; i++) {
			goalObjList [i] = (((goalObject.transform.parent).transform.GetChild (i)).gameObject);
		}

		foreach(GameObject goalObj in goalObjList){
			// Clones from a previous opening are removed, while the template and the Goal_Score
			// entry are kept.
			if (goalObj.activeInHierarchy && !goalObj.name.Equals (goalObject.name) && !goalObj.name.Equals("Goal_Score")) {
				Object.DestroyImmediate (goalObj);
			}
		}
		int listSize = LevelData.Instance.objectiveList.Count;
		// Played-level data is indexed from zero, so level 1 reads entry 0.
		SetStars (UserProfileData.Instance.userPlayedLevelData [LevelData.Instance.levelNo-1].starsEarned);
		if (listSize == 1) {
			targetScoreText.text = LevelData.Instance.oneStarScore.ToString ();
			movesText.text = "in " + LevelData.Instance.noOfMoves + " Moves";
			(targetScoreText.transform.parent).gameObject.SetActive (true);
		}  
		else {
			(targetScoreText.transform.parent).gameObject.SetActive (false);
			// The template is switched on so that its clones are created active, and it is
			// switched off again once the loop ends.
			goalObject.SetActive (true);
			for (int i = 0; i < listSize; i++) {
				// Score objectives get no icon and are left out of the cloning.
				if (LevelData.Instance.objectiveList [i].objType != ObjectiveType.REACH_TARGET_SCORE) {
					GameObject newGoalObject = Instantiate (goalObject, goalObject.transform.parent);
					TileType type = LevelData.Instance.objectiveList [i].collectionType;
					// The base icon is "UIIcons/<color>_1" for basic elements, otherwise
					// "UIIcons/<type>_1". The checks below replace it for ice, carrot,
					// hidden-object and crystal objectives.
					if (type == TileType.BASIC_ELEMENT) {
						newGoalObject.GetComponentInChildren<Image> ().sprite = Resources.Load<Sprite> ("UIIcons/" +  LevelData.Instance.objectiveList [i].collectionColor.ToString() + "_1");
						newGoalObject.name = LevelData.Instance.objectiveList [i].collectionColor.ToString() ;
					} else {
						newGoalObject.GetComponentInChildren<Image> ().sprite = Resources.Load<Sprite> ("UIIcons/" + LevelData.Instance.objectiveList [i].collectionType.ToString() + "_1");
						newGoalObject.name = LevelData.Instance.objectiveList [i].collectionType.ToString() ;
					}
					if (LevelData.Instance.objectiveList [i].objType == ObjectiveType.CLEAR_ICE) {
						newGoalObject.GetComponentInChildren<Image> ().sprite = Resources.Load<Sprite> ("UIIcons/ICE_1");
						newGoalObject.name = "ICE";
					}
					if (LevelData.Instance.objectiveList [i].objType == ObjectiveType.RABBIT_CARROT) {
						newGoalObject.GetComponentInChildren<Image> ().sprite = Resources.Load<Sprite> ("UIIcons/CARROT_1");
						newGoalObject.name = "CARROT";
					}
					if (LevelData.Instance.objectiveList [i].objType == ObjectiveType.HIDDEN_OBJECTS) {
						newGoalObject.GetComponentInChildren<Image> ().sprite = Resources.Load<Sprite> ("UIIcons/HIDDEN_1");
						newGoalObject.name = "HIDDEN_OBJECT";
					}
					if (LevelData.Instance.objectiveList [i].objType == ObjectiveType.CLEAR_CRYSTALS) {
						newGoalObject.GetComponentInChildren<Image> ().sprite = Resources.Load<Sprite> ("UIIcons/CRYSTAL_1");
						newGoalObject.name = "CRYSTAL";
				}
				}
			}
			goalObject.SetActive (false);
		}

	}

	IEnumerator ShowArrowPlay(){
		yield return new WaitForSeconds (0.33f);
		tutorialArrow.SetActive (true);
	}
}
