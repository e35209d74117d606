// Level data for tests, written with the game's own LevelData classes and JsonFx, as the level server keeps it.
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

public static class Levels
{
	static readonly Dictionary<char, TileColor> colors = new Dictionary<char, TileColor>
	{
		['R'] = TileColor.RED, ['G'] = TileColor.GREEN, ['B'] = TileColor.BLUE,
		['Y'] = TileColor.YELLOW, ['O'] = TileColor.ORANGE, ['P'] = TileColor.PURPLE,
	};

	// rows: top row first, one letter a cell: R G B Y O P a basic element of that colour, '.' an EMPTY cell.
	// Goals default to a score goal; the spawn probabilities give the six colours alike.
	public static LevelData Level(int levelNo, string[] rows, int moves = 20, params Objectives[] goals)
	{
		// Every row must be as long as rows[0], which sets xSize.
		LevelData level = new LevelData
		{
			levelNo = levelNo, levelName = "Level - " + levelNo, cityName = "Jungle", noOfMoves = moves,
			xSize = rows[0].Length, ySize = rows.Length, oneStarScore = 100, twoStarScore = 200, threeStarScore = 300,
			objectiveType = (goals.Length > 0 ? goals[0].objType : ObjectiveType.SCORE).ToString(),
		};
		for (int x = 0; x < level.xSize; x++)
			for (int y = 0; y < level.ySize; y++)
			{
				// Rows run top first, so board row y comes from rows[ySize - 1 - y]. The x-outer
				// loop adds cells x-major, the order At reads them back in (index x * ySize + y).
				char c = rows[level.ySize - 1 - y][x];
				level.cells.Add(new CellData
				{
					tileType = c == '.' ? TileType.EMPTY : TileType.BASIC_ELEMENT,
					tileColor = colors.TryGetValue(c, out TileColor color) ? color : TileColor.NIL,
				});
			}
		level.objectiveList.AddRange(goals.Length > 0 ? goals : new[] { Goal(ObjectiveType.SCORE, 100) });
		foreach (TileColor color in colors.Values)
			level.boardElementsFrequency.Add(new ElementsProbability { collectionType = TileType.BASIC_ELEMENT, collectionColor = color, probability = 10 });
		return level;
	}

	public static Objectives Goal(ObjectiveType type, int count, TileType tileType = TileType.BASIC_ELEMENT, TileColor color = TileColor.NIL)
		=> new Objectives { objType = type, targetCounter = count, collectionType = tileType, collectionColor = color };

	// The cell of column x, row y (row 0 at the bottom).
	public static CellData At(LevelData level, int x, int y) => level.cells[x * level.ySize + y];

	public static string Json(params LevelData[] levels) => JsonWriter.Serialize(new List<LevelData>(levels));

	// A 9x9 board with no match on it (colours in a repeating pattern).
	public static string[] NoMatchRows(int size = 9)
	{
		string pattern = "RGBYOP";
		string[] rows = new string[size];
		for (int r = 0; r < size; r++)
		{
			char[] row = new char[size];
			for (int c = 0; c < size; c++)
				row[c] = pattern[(c + 2 * r) % 6];
			rows[r] = new string(row);
		}
		return rows;
	}
}
