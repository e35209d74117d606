// A grid cell of the editor's board; a struct, so equal cells are equal dictionary keys.
[System.Serializable]
public struct Coordinates
{
	public int x;
	public int y;
}
