/*
 * On every enable, sets up the level map buttons from LevelManager's level list and the user's
 * profile. It marks which levels are unlocked and which one is current, and it gives each button
 * its star rating and level number. Buttons are looked up by levelNo - 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelMapHandler : MonoBehaviour {
	public bool unlockLevels = false;
	private void OnEnable () {
		CreateLevels();

	}

	private void CreateLevels(){
		List<GameObject> buttonList = transform.GetComponent<PopulateButtons> ().buttonList;
		for (int i = 0; i < LevelManager.instance.levelDataList.Count; i++) {
			// A level is unlocked if it is level 1, was played, is the next after
			// maxLevelCompleted, or if unlockLevels is set. Buttons are only ever activated here,
			// never deactivated.
			if (LevelManager.instance.levelDataList [i].levelNo == 1 || UserProfileData.Instance.userPlayedLevelData[LevelManager.instance.levelDataList [i].levelNo - 1].wasPlayed || UserProfileData.Instance.maxLevelCompleted + 1 == LevelManager.instance.levelDataList[i].levelNo || unlockLevels) {
				buttonList [LevelManager.instance.levelDataList [i].levelNo - 1].GetComponent<LevelButtonInfo> ().Activate = true;
			}
			// Only the level right after maxLevelCompleted is current. For example, a value of 4
			// makes level 5 current and clears IsCurrent on the others.
			if (UserProfileData.Instance.maxLevelCompleted + 1 == LevelManager.instance.levelDataList[i].levelNo) {
				buttonList [LevelManager.instance.levelDataList [i].levelNo - 1].GetComponent<LevelButtonInfo> ().IsCurrent = true;
			} else {
				buttonList [LevelManager.instance.levelDataList [i].levelNo - 1].GetComponent<LevelButtonInfo> ().IsCurrent = false;
			}
				buttonList [LevelManager.instance.levelDataList [i].levelNo-1].GetComponent<LevelButtonInfo> ().StarRating = UserProfileData.Instance.userPlayedLevelData[LevelManager.instance.levelDataList [i].levelNo-1].starsEarned;

			buttonList [LevelManager.instance.levelDataList [i].levelNo - 1].GetComponent<LevelButtonInfo> ().LevelNo = LevelManager.instance.levelDataList [i].levelNo;

		}

	}
}
