using System.Collections.Generic;

// The player's progress: one LevelCompletionData per level, indexed by level number - 1.
[System.Serializable]
public class UserProfileData {
	public List<LevelCompletionData> userPlayedLevelData = new List<LevelCompletionData>();
	public int maxLevelCompleted;
	public bool isFirstLaunch = true;
	public int lastPlayedLevel;

	static UserProfileData instance;
	public static UserProfileData Instance {
		get {
			if (instance == null)
				instance = new UserProfileData();
			return instance;
		}
		set{ instance = value; }
	}
}
