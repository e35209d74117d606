/// <summary>
/// Saved result of one level: its number, score, stars and played flag.
/// </summary>
[System.Serializable]
public class LevelCompletionData {
	public int levelNum;
	public int score;
	public int starsEarned;
	public bool wasPlayed;
}
