/// <summary>
/// A level's gold and gem reward, stored with the level data.
/// </summary>
[System.Serializable]
public class Rewards {
	public int gold;
	public int gems;
}
