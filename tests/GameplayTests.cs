// J5 start a level, J6 swap and match, J9 goals and level end, J10 hints and reshuffle: MainScene as the example builds
// it, levels served by the level server stand-in, played from the map with drags and taps on the board's cells.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameplayTests
{
	const string Gui = "FSMManager/MainGamePlayScreenState/GUIManager/";

	// Loads MainScene and waits for the level list.
	static void Load(int levels)
	{
		World.Run("load MainScene");
		// Fails the test unless the level list holds exactly `levels` entries within 10 seconds,
		// so a caller must pass the number of levels its server serves.
		Assert.True(Engine.RunUntil(() => LevelManager.instance.levelDataList.Count == levels, 10f));
	}

	// Opens the map and plays the given level from its info popup (the gameplay screen opens 1/3 s later; its start popup
	// is left showing).
	static void Play(int levelNo)
	{
		// Each step must return an empty string, so a press on a missing or inactive button fails
		// the test at once; the waits let each screen open before the next press.
		foreach (string command in new[] { "press FSMManager/LobbyScreenState/PlayAsGuest", "wait 0.5", "press Levels/" + levelNo + "/Button", "wait 0.5", "press LevelInfoPopUp/Play", "wait 0.4" })
			Assert.Equal("", World.Run(command));
	}

	// Plays level 1 (of levels) past its start popup.
	static void PlayLevel1(int levels = 1)
	{
		Load(levels);
		Play(1);
		// 2.5 s outlasts the level start popup; the first test shows it gone after this long.
		World.Run("wait 2.5");
	}

	// A drag on the board, then time for the move to play out (the board takes a touch again).
	static void Drag(int x1, int y1, int x2, int y2)
	{
		Assert.Equal("", World.Run($"drag {x1} {y1} {x2} {y2}"));
		// Waiting on IsShifting rather than for a fixed time covers a cascade of any length, and
		// the 10 s limit fails the test if the board never settles.
		Assert.True(Engine.RunUntil(() => !BoardManager.instance.IsShifting, 10f));
		World.Run("wait 0.5");
	}

	/// <summary>
	/// tiles is indexed [x, y] with y counted up from the bottom, as in Levels.At, so level cells
	/// and board tiles compare directly.
	/// </summary>
	static Tile At(int x, int y) => BoardManager.instance.tiles[x, y].GetComponent<Tile>();

	static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;

	/// <summary>
	/// GameObject.Find returns active objects only, so this is false both for a hidden object and
	/// for one that does not exist.
	/// </summary>
	static bool Active(string path) => GameObject.Find(path) != null;

	static bool Shakes(GameObject tile) => tile.transform.Find("Element").GetComponent<Animator>().GetBool("bmShake");

	/// <summary>
	/// Enumerating a 2D array runs the last index fastest, so the list is x-major (index x * ySize
	/// + y), the same order as LevelData.cells.
	/// </summary>
	static List<TileColor> Colors() => BoardManager.instance.tiles.Cast<GameObject>().Select(t => t.GetComponent<Tile>().color).ToList();

	static LevelData Level(string[] rows, int moves = 20, params Objectives[] goals) => Levels.Level(1, rows, moves, goals);

	// A board with no move (Levels.NoMatchRows) whose bottom row has one: dragging (3,0) left makes a red line of 3.
	static string[] OneMoveRows()
	{
		// Levels.Level reads rows top first, so rows[8] is the bottom row, y = 0; its R R G R
		// start is what the swap turns into R R R G.
		string[] rows = Levels.NoMatchRows();
		rows[8] = "RRGRBYOPR";
		return rows;
	}

	/// <summary>
	/// Removes every spawn entry of any other colour, so refills use only the named colours; the
	/// level's starting cells are not touched.
	/// </summary>
	static void SpawnOnly(LevelData level, params TileColor[] colors) =>
		level.boardElementsFrequency.RemoveAll(p => !colors.Contains(p.collectionColor));

	[Fact]
	public void PlayOpensTheBoardBuiltFromTheLevelsCellsWithItsBackgroundHudAndStartPopup()
	{
		World.Fresh();
		// An 8-wide, 6-high board from the first six rows of the 8x8 pattern, with one collect
		// goal and one score goal, so the HUD shows both goal kinds.
		LevelData two = Levels.Level(2, Levels.NoMatchRows(8).Take(6).ToArray(), 15,
			Levels.Goal(ObjectiveType.COLLECT_ELEMENTS, 10, TileType.BASIC_ELEMENT, TileColor.RED), Levels.Goal(ObjectiveType.SCORE, 500));
		// (1,0) becomes a colourless two-layer stone blocker, and (7,5), the top right cell,
		// becomes EMPTY; ice and a two-layer crystal sit on ordinary tiles.
		CellData stone = Levels.At(two, 1, 0);
		stone.tileType = TileType.STONE;
		stone.tileColor = TileColor.NIL;
		stone.stoneLayer = 2;
		stone.isBlocker = true;
		Levels.At(two, 2, 1).hasIce = true;
		Levels.At(two, 3, 2).crystalLayer = 2;
		Levels.At(two, 7, 5).tileType = TileType.EMPTY;
		Levels.At(two, 7, 5).tileColor = TileColor.NIL;
		using var server = new Server(Levels.Json(Levels.Level(1, Levels.NoMatchRows()), two));
		Load(2);
		// Marks level 1 done before the map opens, so that level 2's button takes the press inside
		// Play.
		UserProfileData.Instance.maxLevelCompleted = 1;
		Play(2);
		Assert.Equal("MainGamePlayScreenState", GameObject.Find("FSMManager").GetComponent<FSM>().CurrentState.name);
		BoardManager bm = BoardManager.instance;
		Assert.Equal((8, 6), (bm.xSize, bm.ySize));
		for (int x = 0; x < 8; x++)
			for (int y = 0; y < 6; y++)
			{
				CellData cell = Levels.At(two, x, y);
				Tile t = At(x, y);
				Assert.Equal((cell.tileType, cell.tileColor, cell.hasIce, cell.crystalLayer, cell.stoneLayer, cell.isBlocker), (t.type, t.color, t.hasIce, t.crystalLayer, t.stoneLayer, t.isBlocker));
				// Sprites are named type_colour, such as BASIC_ELEMENT_RED, or EMPTY_NIL for the
				// empty cell; the stone's name gives its layer count instead.
				string sprite = cell.tileType == TileType.STONE ? "STONE_2" : cell.tileType + "_" + cell.tileColor;
				Assert.Equal(sprite, t.transform.Find("Element").GetComponent<SpriteRenderer>().sprite.name);
				// Tiles lie further right as x grows and higher as y grows, which confirms that y
				// = 0 is the bottom row.
				Assert.True(x == 0 || t.transform.position.x > At(x - 1, y).transform.position.x);
				Assert.True(y == 0 || t.transform.position.y > At(x, y - 1).transform.position.y);
			}
		Assert.Equal("ICE", At(2, 1).transform.Find("Ice").GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal("CRYSTAL_2", At(3, 2).transform.Find("Crystal").GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal("bg_1", GameObject.Find("MainGamePlayScreenState/Background").GetComponent<SpriteRenderer>().sprite.name);

		// A fresh level shows score 0, its 15 moves, 10 reds to collect and the 500 target, with
		// one HUD object for each goal.
		Assert.Equal("0", Text(Gui + "HUD/Score"));
		Assert.Equal("15", Text(Gui + "HUD/Moves"));
		Assert.Equal("10", Text(Gui + "HUD/Objectives/Collectible(Clone)/CounterText"));
		Assert.Equal("BASIC_ELEMENT_RED", GameObject.Find(Gui + "HUD/Objectives/Collectible(Clone)/Element").GetComponent<Image>().sprite.name);
		Assert.Equal("500", Text(Gui + "HUD/Objectives/TargetScore(Clone)/Score"));
		Assert.True(Active(Gui + "LevelStartPopUp"));
		// The start popup lists one entry per goal, two here, and closes by itself within 2.5 s.
		Assert.Equal(2, GameObject.Find(Gui + "LevelStartPopUp/Goals").transform.childCount);
		World.Run("wait 2.5");
		Assert.False(Active(Gui + "LevelStartPopUp"));
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void ALineOfThreeClearsScoresSpendsAMoveDropsRefillsFromTheSpawnListAndCascades()
	{
		World.Fresh();
		string[] rows = OneMoveRows();
		// Row y = 1 becomes B G G P...: once the reds at (0..2,0) clear and columns 0 to 2 drop
		// one row, B, G and G land beside the swapped G at (3,0), which gives G G G at x = 1..3.
		rows[7] = "BGGPRGBYO";
		LevelData level = Level(rows);
		SpawnOnly(level, TileColor.RED, TileColor.GREEN, TileColor.BLUE, TileColor.YELLOW);
		using var server = new Server(Levels.Json(level));
		PlayLevel1();
		Drag(3, 0, 2, 0);

		// reds at (0..2,0) clear, the columns drop, the greens that land beside the swapped green at (3,0) clear too
		Assert.Equal("600", Text(Gui + "HUD/Score"));
		// The cascade is part of the same move, so only one move is spent: 20 becomes 19.
		Assert.Equal("19", Text(Gui + "HUD/Moves"));
		TileColor Old(int x, int y) => Levels.At(level, x, y).tileColor;
		// Net drop per column: 1 for x = 0 (red only), 2 for x = 1 and 2 (red, then green), 1 for
		// x = 3 (green only) and 0 for x = 4. So the tile now at (x,y) started that many rows
		// higher.
		for (int y = 0; y < 4; y++)
			Assert.Equal(new[] { Old(0, y + 1), Old(1, y + 2), Old(2, y + 2), Old(3, y + 1), Old(4, y) }, Enumerable.Range(0, 5).Select(x => At(x, y).color));
		Assert.All(BoardManager.instance.tiles.Cast<GameObject>(), t => Assert.NotNull(t.transform.Find("Element").GetComponent<SpriteRenderer>().sprite));
		// The refilled cells are the top cells of each column, as many as it dropped: one in
		// columns 0 and 3, two in columns 1 and 2.
		Assert.All(new[] { At(0, 8), At(1, 8), At(1, 7), At(2, 8), At(2, 7), At(3, 8) }, t => Assert.Contains(t.color, new[] { TileColor.RED, TileColor.GREEN, TileColor.BLUE, TileColor.YELLOW }));
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void TheCellsUnderAnEmptyCellAreRefilledAndTheEmptyCellStays()
	{
		World.Fresh();
		string[] rows = OneMoveRows();
		// The top row gets an EMPTY cell at (1,8), in column 1, which the red line takes a tile
		// from.
		rows[0] = "R.BYOPRGB";
		using var server = new Server(Levels.Json(Level(rows)));
		PlayLevel1();
		Drag(3, 0, 2, 0);
		// Column 1 drops and refills below (1,8) while (1,8) itself stays EMPTY, and no other tile
		// is left without a sprite.
		Assert.Equal(TileType.EMPTY, At(1, 8).type);
		Assert.All(BoardManager.instance.tiles.Cast<GameObject>(), t => Assert.True(t.GetComponent<Tile>().type == TileType.EMPTY || t.GetComponent<Tile>().render.sprite != null));
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void SwapsOntoOrFromStoneIceEmptyRabbitAndCarrotAreRefused()
	{
		World.Fresh();
		string[] rows = OneMoveRows();
		// The top row gets G G Y G, a second move: swapping (3,8) with (2,8) makes a green line,
		// which is used at the end to show that moves still work.
		rows[0] = "GGYGOPRGB";
		LevelData level = Level(rows);
		(int x, TileType type)[] blocked = { (1, TileType.STONE), (3, TileType.BASIC_ELEMENT), (5, TileType.EMPTY), (7, TileType.RABBIT) };
		foreach (var (x, type) in blocked)
		{
			Levels.At(level, x, 0).tileType = type;
			Levels.At(level, x, 0).tileColor = type == TileType.BASIC_ELEMENT ? TileColor.RED : TileColor.NIL;
			Levels.At(level, x, 0).stoneLayer = type == TileType.STONE ? 1 : 0;
		}
		Levels.At(level, 3, 0).hasIce = true;
		Levels.At(level, 4, 1).tileType = TileType.CARROT;
		Levels.At(level, 4, 1).tileColor = TileColor.NIL;
		using var server = new Server(Levels.Json(level));
		PlayLevel1();
		string board = Host.Board();
		foreach (var (x, _) in blocked)
		{
			Drag(x - 1, 0, x, 0);
			Drag(x, 0, x - 1, 0);
		}
		Drag(4, 0, 4, 1);
		// The eight refused drags along the row and the vertical drag onto the carrot leave the
		// board unchanged and cost no move.
		Assert.Equal(board, Host.Board());
		Assert.Equal("20", Text(Gui + "HUD/Moves"));
		// The green move still swaps and costs a move, so the refusals did not lock the board.
		Drag(3, 8, 2, 8);
		Assert.Equal("19", Text(Gui + "HUD/Moves"));
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void ASwapWithoutAMatchSwapsBackWithoutAMoveAndAShortDragDoesNothing()
	{
		World.Fresh();
		using var server = new Server(Levels.Json(Level(OneMoveRows())));
		PlayLevel1();
		string board = Host.Board();
		// B at (4,0) and Y at (5,0) make no line in either order, so the swap is undone.
		Drag(4, 0, 5, 0);
		Assert.Equal(board, Host.Board());
		Assert.Equal("20", Text(Gui + "HUD/Moves"));

		// dragLength is 50 pixels; a cell is 100
		Vector3 from = Camera.main.WorldToScreenPoint(At(3, 0).transform.position);
		// A hand-made drag of three frames (press, a 45-pixel move left, release) stays under the
		// drag length, so no swap starts even though it points at a valid move.
		Engine.mousePosition = from;
		Engine.mouseHeld = true;
		Engine.Frame();
		Engine.mousePosition = from + new Vector3(-45, 0, 0);
		Engine.Frame();
		Engine.mouseHeld = false;
		Engine.Frame();
		World.Run("wait 2");
		Assert.Equal(board, Host.Board());
		Assert.Equal("20", Text(Gui + "HUD/Moves"));

		Drag(3, 0, 2, 0);
		Assert.Equal("19", Text(Gui + "HUD/Moves"));
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void FourInALineMakesALineBombAndAnLShapeABubbleBomb()
	{
		World.Fresh();
		// Rows are written top first: y = 0 is R R G R with an R at (2,1) above its G, and the top
		// rows hold R at (4,8), (5,8), (6,7) and (6,6), with R then G at (6,8) and (7,8).
		string[] rows = Levels.NoMatchRows();
		rows[0] = "RGBYRRGRB";
		rows[1] = "BYOPOGRYO";
		rows[2] = "OPRGBYRPR";
		rows[3] = "RGBYOPBGB";
		rows[7] = "BYRPRGBYO";
		rows[8] = "RRGRBYOPR";
		LevelData level = Level(rows);
		// No red or green can spawn, so refills cannot join the red lines these moves build.
		SpawnOnly(level, TileColor.BLUE, TileColor.YELLOW, TileColor.ORANGE, TileColor.PURPLE);
		using var server = new Server(Levels.Json(level));
		PlayLevel1();
		// Moving the R at (2,1) down gives R R R R at x = 0..3 of the bottom row, four in a line.
		Drag(2, 1, 2, 0);
		Assert.Equal((TileType.V_LINE_BOMB, TileColor.RED), (At(2, 0).type, At(2, 0).color));
		// The swap puts R at (4..6,8) and down column 6 at (6,8), (6,7) and (6,6), five reds in an
		// L shape.
		Drag(7, 8, 6, 8);
		Assert.Equal((TileType.BUBBLE_BOMB_I, TileColor.RED), (At(6, 6).type, At(6, 6).color));
		Assert.Equal("18", Text(Gui + "HUD/Moves"));
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void MeetingTheGoalsRunsTheWinBonusShowsScoreAndStarsAndUnlocksTheNextLevel()
	{
		World.Fresh();
		string[] rows = OneMoveRows();
		// The top row's green move is played first; with red kept out of the spawn list, the red
		// goal stays at 3.
		rows[0] = "GGYGOPRGB";
		LevelData level = Level(rows, 8, Levels.Goal(ObjectiveType.COLLECT_ELEMENTS, 3, TileType.BASIC_ELEMENT, TileColor.RED));
		SpawnOnly(level, TileColor.GREEN, TileColor.BLUE, TileColor.YELLOW, TileColor.ORANGE, TileColor.PURPLE);
		// Two stars need 601, one more than the 600 the first move scores, so the second star
		// shows only if the winning move and the bonus add points; 100000 keeps the third star out
		// of reach.
		level.twoStarScore = 601;
		level.threeStarScore = 100000;
		using var server = new Server(Levels.Json(level, Levels.Level(2, Levels.NoMatchRows())));
		PlayLevel1(2);
		Drag(3, 8, 2, 8);
		Assert.Equal("600", Text(Gui + "HUD/Score"));
		Assert.Equal("3", Text(Gui + "HUD/Objectives/Collectible(Clone)/CounterText"));
		// The red line meets the goal; the complete popup may take up to 40 s to appear.
		Assert.Equal("", World.Run("drag 3 0 2 0"));
		Assert.True(Engine.RunUntil(() => Active(Gui + "LevelCompletePopUp"), 40f));
		Assert.Equal("0", Text(Gui + "HUD/Objectives/Collectible(Clone)/CounterText"));
		// the win bonus turns the 6 moves left into points
		Assert.True(BoardManager.instance.winBonusClear);
		// 8 moves minus the 2 played leaves 6; the bonus runs the counter down to 0 and raises the
		// score past 600.
		Assert.Equal("0", Text(Gui + "HUD/Moves"));
		Assert.True(GUIManager.instance.Score > 600);
		// The popup gives way to the panel within 5 s; a score over 600 fills two stars, and one
		// under 100000 leaves the third empty.
		Assert.True(Engine.RunUntil(() => Active(Gui + "LevelCompletePanel"), 5f));
		Assert.False(Active(Gui + "LevelCompletePopUp"));
		Assert.Equal("Score : " + GUIManager.instance.Score, Text(Gui + "LevelCompletePanel/FinalScore"));
		Assert.Equal("1", Text(Gui + "LevelCompletePanel/LevelNo"));
		Assert.Equal(new[] { true, true, false }, Enumerable.Range(1, 3).Select(i => Active(Gui + "LevelCompletePanel/Stars/Star" + i + "/Fill")));
		// After 2.5 s the profile's first entry holds the result: played, the final score and two
		// stars.
		World.Run("wait 2.5");
		Assert.True(UserProfileData.Instance.userPlayedLevelData[0].wasPlayed);
		Assert.Equal((GUIManager.instance.Score, 2), (UserProfileData.Instance.userPlayedLevelData[0].score, UserProfileData.Instance.userPlayedLevelData[0].starsEarned));
		World.Run("press " + Gui + "LevelCompletePanel/Close");
		World.Run("wait 0.5");
		Assert.True(GameObject.Find("Levels/2/Button").GetComponent<Button>().interactable);
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void TheWinningMatchScoresAndCountsForTheStars()
	{
		World.Fresh();
		// With one move, the only move both ends the level and meets the goal. Levels.Level's
		// default star scores are 100, 200 and 300, so any score of 600 or more fills the third
		// star.
		using var server = new Server(Levels.Json(Level(OneMoveRows(), 1, Levels.Goal(ObjectiveType.COLLECT_ELEMENTS, 3, TileType.BASIC_ELEMENT, TileColor.RED))));
		PlayLevel1();
		Assert.Equal("", World.Run("drag 3 0 2 0"));
		Assert.True(Engine.RunUntil(() => Active(Gui + "LevelCompletePanel"), 15f));
		Assert.True(GUIManager.instance.Score >= 600);
		Assert.Equal("Score : " + GUIManager.instance.Score, Text(Gui + "LevelCompletePanel/FinalScore"));
		Assert.True(Active(Gui + "LevelCompletePanel/Stars/Star3/Fill"));
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void OutOfMovesWithGoalsLeftShowsTheOutOfMovesPanelThenTheLevelFailedFlow()
	{
		World.Fresh();
		// One move and 30 reds to collect, with no red spawning: the line collects 3 and leaves
		// 27, with 0 moves left.
		LevelData level = Level(OneMoveRows(), 1, Levels.Goal(ObjectiveType.COLLECT_ELEMENTS, 30, TileType.BASIC_ELEMENT, TileColor.RED));
		SpawnOnly(level, TileColor.GREEN, TileColor.BLUE, TileColor.YELLOW, TileColor.ORANGE, TileColor.PURPLE);
		using var server = new Server(Levels.Json(level));
		PlayLevel1();
		Drag(3, 0, 2, 0);
		Assert.Equal("0", Text(Gui + "HUD/Moves"));
		Assert.Equal("27", Text(Gui + "HUD/Objectives/Collectible(Clone)/CounterText"));
		Assert.True(Active(Gui + "OutOfMovesPopUp"));
		Assert.False(Active(Gui + "LevelCompletePopUp"));
		// Closing the popup returns to level 1's info popup without recording the level as played.
		World.Run("press " + Gui + "OutOfMovesPopUp/Close");
		World.Run("wait 1");
		Assert.False(Active(Gui + "OutOfMovesPopUp"));
		Assert.True(Active("PopupCanvas/LevelInfoPopUp"));
		Assert.Equal(1, LevelData.Instance.levelNo);
		Assert.False(UserProfileData.Instance.userPlayedLevelData[0].wasPlayed);
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void TheOutOfMovesPopupShowsTheGoalsOfTheLevelPlayedOnly()
	{
		World.Fresh();
		using var server = new Server(Levels.Json(Level(OneMoveRows(), 1, Levels.Goal(ObjectiveType.COLLECT_ELEMENTS, 30, TileType.BASIC_ELEMENT, TileColor.RED))));
		PlayLevel1();
		Drag(3, 0, 2, 0);
		// The first try fails; closing it and pressing Play replays level 1. The second failure's
		// popup must list a single goal reading 30, not the goals of both tries.
		foreach (string command in new[] { "press " + Gui + "OutOfMovesPopUp/Close", "wait 1", "press LevelInfoPopUp/Play", "wait 3" })
			Assert.Equal("", World.Run(command));
		Drag(3, 0, 2, 0);
		Assert.Equal(new[] { "30" }, GameObject.Find(Gui + "OutOfMovesPopUp/Goals").GetComponentsInChildren<Text>().Select(t => t.text));
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void AfterTheIdleTimeAPossibleMatchShakesUntilTheNextTouch()
	{
		World.Fresh();
		using var server = new Server(Levels.Json(Level(OneMoveRows())));
		PlayLevel1();
		// No hint 2 s after PlayLevel1 but one 3 s later, so the idle time falls between the two.
		World.Run("wait 2");
		Assert.Empty(BoardManager.instance.hintTiles);
		World.Run("wait 3");
		List<GameObject> hint = BoardManager.instance.hintTiles.ToList();
		// the pair whose swap makes the red line of 3
		Assert.Equal(new[] { (2, 0), (3, 0) }, hint.Select(t => (t.GetComponent<Tile>().coordX, t.GetComponent<Tile>().coordY)));
		Assert.All(hint, t => Assert.True(Shakes(t)));
		// Any tap, here on (5,5), stops the shake and clears the hints; this board has a move, so
		// no shuffle is logged.
		World.Run("tap 5 5");
		Assert.All(hint, t => Assert.False(Shakes(t)));
		Assert.Empty(BoardManager.instance.hintTiles);
		Assert.False(World.Logged("shuffled"));
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void ABoardWithNoPossibleMoveIsReshuffledIntoOneWithAMove()
	{
		World.Fresh();
		using var server = new Server(Levels.Json(Level(Levels.NoMatchRows())));
		PlayLevel1();
		List<TileColor> colors = Colors();
		World.Run("wait 5");
		Assert.True(World.Logged("shuffled"));
		// The colours change place but not in number (the sorted lists stay equal), and the new
		// board has a shaking hint pair.
		Assert.NotEqual(colors, Colors());
		Assert.Equal(colors.OrderBy(c => c), Colors().OrderBy(c => c));
		Assert.Equal(2, BoardManager.instance.hintTiles.Count);
		Assert.All(BoardManager.instance.hintTiles, t => Assert.True(Shakes(t)));
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void ABoardThatNoReshuffleGivesAMoveGoesOnReshufflingWithoutAnError()
	{
		World.Fresh();
		// A 3x2 board of six different colours: no arrangement holds three alike, so no reshuffle
		// can make a move, and the board keeps its colours, shows no hint and logs no error.
		using var server = new Server(Levels.Json(Level(new[] { "RGB", "YOP" })));
		PlayLevel1();
		List<TileColor> colors = Colors();
		World.Run("wait 6");
		Assert.True(World.Logged("shuffled"));
		Assert.Equal(colors.OrderBy(c => c), Colors().OrderBy(c => c));
		Assert.Empty(BoardManager.instance.hintTiles);
		Assert.Empty(World.Errors());
	}
}
