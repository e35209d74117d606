using UnityEngine;

[System.Serializable]
public class Objectives {
	public ObjectiveType objType;
	public int targetCounter;
	public TileType collectionType;
	public TileColor collectionColor;
	public ClearType clearType;
	// The HUD's glow and checkmark of this goal, set when the HUD is built; not level data.
	[System.NonSerialized] public GameObject colorGlow;
	[System.NonSerialized] public GameObject colorCheckmark;
}
