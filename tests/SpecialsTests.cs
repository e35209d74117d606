// J7 special tiles and their combinations, J8 obstacles and layers: MainScene as the example builds it, levels served by
// the level server stand-in that place each item, played with drags on the board's cells. The levels' new tiles have no
// colour (their spawn list gives colourless elements only), so nothing cascades and a turn clears just what it fires.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SpecialsTests
{
	/// <summary>
	/// These are short names for the colours the levels and checks use most.
	/// </summary>
	const TileColor R = TileColor.RED, B = TileColor.BLUE, N = TileColor.NIL;

	// Levels.NoMatchRows with the given bottom row; new tiles come without a colour.
	static LevelData Level(string bottom, params Objectives[] goals)
	{
		string[] rows = Levels.NoMatchRows();
		// Row 8 of the text rows is the board's bottom row, y 0. A null bottom keeps the
		// NoMatchRows row.
		rows[8] = bottom ?? rows[8];
		LevelData level = Levels.Level(1, rows, 20, goals);
		// This is the only spawn entry, so every refill is a colourless basic element.
		level.boardElementsFrequency = new List<ElementsProbability> { new ElementsProbability { collectionType = TileType.BASIC_ELEMENT, collectionColor = N, probability = 10 } };
		return level;
	}

	static CellData Put(LevelData level, int x, int y, TileType type, TileColor color)
	{
		// The level's own cell is changed, so every Put must come before Levels.Json.
		CellData cell = Levels.At(level, x, y);
		(cell.tileType, cell.tileColor) = (type, color);
		return cell;
	}

	// Loads MainScene and plays level 1 from the map, past its start popup.
	static void Play()
	{
		World.Run("load MainScene");
		// Waits for the served levels file to arrive, with its single level.
		Assert.True(Engine.RunUntil(() => LevelManager.instance.levelDataList.Count == 1, 10f));
		// Each command answers with an empty string on success, so any text is a failure.
		foreach (string command in new[] { "press FSMManager/LobbyScreenState/PlayAsGuest", "wait 0.5", "press Levels/1/Button", "wait 0.5", "press LevelInfoPopUp/Play", "wait 3" })
			Assert.Equal("", World.Run(command));
	}

	// Drags a tile onto its neighbour and plays the turn out; returns the cells whose tile was cleared meanwhile (a clear
	// animation started there). The board is full again after the turn. The turn's random picks (targets, splashes) are
	// seeded, so a failure replays.
	static bool[,] Turn(int x1, int y1, int x2, int y2)
	{
		UnityEngine.Random.InitState(1);
		Assert.Equal("", World.Run($"drag {x1} {y1} {x2} {y2}"));
		BoardManager bm = BoardManager.instance;
		// The dragged tile's dummy is marked seen from the start. Only dummies that appear later
		// mean a clear.
		var seen = new HashSet<GameObject> { AnimationHandler.instance.clickedDummy };
		var cleared = new bool[bm.xSize, bm.ySize];
		// Each new dummy marks the tile within 0.5 of it, once, in the frame it appears. The 30 s
		// limit ends a turn that never settles.
		for (float end = Time.time + 30; bm.IsShifting && Time.time < end; Engine.Frame())
			foreach (Transform d in bm.dummyParent)
				if (seen.Add(d.gameObject) && d.gameObject != AnimationHandler.instance.swappedDummy)
					foreach (Tile t in bm.tiles.Cast<GameObject>().Select(g => g.GetComponent<Tile>()))
						cleared[t.coordX, t.coordY] |= Vector3.Distance(t.transform.position, d.position) < 0.5f;
		// Reseeds the generator so that later code does not keep running on seed 1.
		UnityEngine.Random.InitState(Environment.TickCount);
		// The loop may stop on time alone, so this checks that the board settled.
		Assert.False(bm.IsShifting);
		// Stones are the only tiles that may lack a sprite once the board is full.
		Assert.All(bm.tiles.Cast<GameObject>(), t => Assert.True(t.GetComponent<Tile>().type == TileType.STONE || t.GetComponent<Tile>().render.sprite != null));
		return cleared;
	}

	/// <summary>
	/// Cells come out x first and then y. Checks that compare whole sequences depend on this order.
	/// </summary>
	static IEnumerable<(int x, int y)> Cells(bool[,] cleared) =>
		from x in Enumerable.Range(0, 9) from y in Enumerable.Range(0, 9) where cleared[x, y] select (x, y);

	static Tile At(int x, int y) => BoardManager.instance.tiles[x, y].GetComponent<Tile>();

	static string Text(string path) => GameObject.Find("FSMManager/MainGamePlayScreenState/GUIManager/HUD/" + path).GetComponent<Text>().text;

	/// <summary>
	/// These are the remaining targets, in the level's objective order.
	/// </summary>
	static int[] Goals() => LevelManager.instance.objectiveList.Select(o => o.targetCounter).ToArray();

	[Fact]
	public void ALineBombInAMatchClearsItsRowAndTheTurnScoresAndCountsWhatItCleared()
	{
		World.Fresh();
		LevelData level = Level("RRGRBYOPR", Levels.Goal(ObjectiveType.COLLECT_ELEMENTS, 10, TileType.BASIC_ELEMENT, R));
		Put(level, 0, 0, TileType.H_LINE_BOMB, R);
		using var server = new Server(Levels.Json(level));
		Play();
		bool[,] cleared = Turn(3, 0, 2, 0);

		// the reds at (0..2,0) match, the bomb among them fires along the bottom row: its 4 reds count for the goal
		Assert.Equal(Enumerable.Range(0, 9).Select(x => (x, 0)), Cells(cleared));
		// The goal of 10 minus the 4 reds leaves 6.
		Assert.Equal("6", Text("Objectives/Collectible(Clone)/CounterText"));
		// One of the 20 moves is used.
		Assert.Equal("19", Text("Moves"));
		Assert.True(GUIManager.instance.Score >= 900);
		Assert.Equal(GUIManager.instance.Score.ToString(), Text("Score"));
		// The top row is refilled from the colourless spawn list.
		Assert.All(Enumerable.Range(0, 9), x => Assert.Equal((TileType.BASIC_ELEMENT, N), (At(x, 8).type, At(x, 8).color)));
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void MatchedSpecialTilesClearTheirRowColumnSurroundingsColourOrTarget()
	{
		// the bottom row's reds at (0..2,0) match (after (3,0) and (2,0) swap); the special tile at (0,0) is one of them
		LevelData board = Level("RRGRBYOPR");
		// These are the colours after the swap: (2,0) holds red and (3,0) green.
		TileColor Color(int x, int y) => x == 2 && y == 0 ? R : x == 3 && y == 0 ? TileColor.GREEN : Levels.At(board, x, y).tileColor;
		bool Match(int x, int y) => y == 0 && x < 3;
		var cases = new (TileType special, Func<bool[,], bool> clears)[]
		{
			(TileType.H_LINE_BOMB, c => Cells(c).All(p => p.y == 0) && Cells(c).Count() == 9),
			(TileType.V_LINE_BOMB, c => Cells(c).All(p => p.x == 0 || Match(p.x, p.y)) && Cells(c).Count() == 11),
			(TileType.BUBBLE_BOMB_I, c => Cells(c).All(p => p.x < 2 && p.y < 2 || Match(p.x, p.y)) && Cells(c).Count() == 5),
			(TileType.CANDY, c => Cells(c).SequenceEqual(Cells(Grid((x, y) => Color(x, y) == R)))),
			// the butterfly flies off its cell to one target
			(TileType.BUTTERFLY, c => Cells(c).Count(p => !Match(p.x, p.y)) == 1 && Cells(c).Count() == 4),
			// the column bomb hits a whirlpool, which pulls in every tile of one colour
			(TileType.WHIRLPOOL, c =>
			{
				// These are the cells cleared outside column 0 and the match, which are the ones
				// the whirlpool pulled.
				var pulled = Cells(c).Where(p => p.x > 0 && !Match(p.x, p.y)).ToList();
				var colors = pulled.Select(p => Color(p.x, p.y)).Distinct().ToList();
				return colors.Count == 1 && pulled.SequenceEqual(Cells(Grid((x, y) => x > 0 && !Match(x, y) && Color(x, y) == colors[0]))) &&
					Enumerable.Range(0, 9).All(y => c[0, y]);
			}),
		};
		// `using var` disposes each case's server at the end of its iteration, so no two servers
		// overlap.
		foreach (var (special, clears) in cases)
		{
			World.Fresh();
			LevelData level = Level("RRGRBYOPR");
			// For the whirlpool case, a column bomb at (0,0) reaches the whirlpool placed at (0,5)
			// in the same column.
			Put(level, 0, 0, special == TileType.WHIRLPOOL ? TileType.V_LINE_BOMB : special, R);
			if (special == TileType.WHIRLPOOL)
				Put(level, 0, 5, TileType.WHIRLPOOL, N);
			using var server = new Server(Levels.Json(level));
			Play();
			bool[,] cleared = Turn(3, 0, 2, 0);
			Assert.True(clears(cleared), special + " cleared " + string.Join(" ", Cells(cleared)));
			Assert.Empty(World.Errors());
		}
	}

	[Fact]
	public void ABombInACascadeMatchFiresBeforeTheBoardRefills()
	{
		World.Fresh();
		// after the bottom row's reds clear, the red at (1,2) and the column bomb at (2,2) fall beside the red at (3,1)
		LevelData level = Level("RRGRBYOPR");
		// The yellow at (0,2) and the green at (4,1) stop the cascade's red line at three.
		Put(level, 0, 2, TileType.BASIC_ELEMENT, TileColor.YELLOW);
		Put(level, 1, 2, TileType.BASIC_ELEMENT, R);
		Put(level, 2, 2, TileType.V_LINE_BOMB, R);
		Put(level, 3, 1, TileType.BASIC_ELEMENT, R);
		Put(level, 4, 1, TileType.BASIC_ELEMENT, TileColor.GREEN);
		using var server = new Server(Levels.Json(level));
		Play();
		bool[,] cleared = Turn(3, 0, 2, 0);
		// The bottom three and the cascade's (1,1) and (3,1) clear, and all of column 2 goes when
		// the bomb fires at (2,1).
		Assert.Equal(Cells(Grid((x, y) => y == 0 && x < 3 || y == 1 && (x == 1 || x == 3) || x == 2)), Cells(cleared));
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void AButterflySwappedWithAnElementFliesToItAndClearsItsColourTheBombsOfItFiringBeforeTheRefill()
	{
		World.Fresh();
		LevelData level = Level(null);
		Put(level, 4, 4, TileType.BUTTERFLY, R);
		Put(level, 5, 4, TileType.BASIC_ELEMENT, B);
		// The blue line bomb is one of the butterfly's colour, so row 1 clears too.
		Put(level, 0, 1, TileType.H_LINE_BOMB, B);
		using var server = new Server(Levels.Json(level));
		Play();
		bool[,] cleared = Turn(4, 4, 5, 4);
		Assert.Equal(Cells(Grid((x, y) => Levels.At(level, x, y).tileColor == B || y == 1 || x == 4 && y == 4)), Cells(cleared));
		Assert.Empty(World.Errors());
	}

	static bool[,] Grid(Func<int, int, bool> cell)
	{
		var grid = new bool[9, 9];
		for (int x = 0; x < 9; x++)
			for (int y = 0; y < 9; y++)
				grid[x, y] = cell(x, y);
		return grid;
	}

	[Fact]
	public void EachSwapCombinationRunsItsHandlerAndClearsWhatItCovers()
	{
		// the first tile at (4,4) is dragged onto the second at (5,4); the cells (but the pair) that must clear, and what
		// else holds after the turn
		LevelData board = Level(null);
		TileColor Color(int x, int y) => Levels.At(board, x, y).tileColor;
		bool Pair(int x, int y) => y == 4 && (x == 4 || x == 5);
		// These predicates read the level before the pair is placed. The pair's own cells are left
		// out at the check.
		Func<int, int, bool> all = (x, y) => true, none = (x, y) => false, redOrBlue = (x, y) => Color(x, y) == R || Color(x, y) == B,
			blue = (x, y) => Color(x, y) == B, firstLines = (x, y) => x == 0 || y == 0;
		// the cells around a set of bubble bombs (a bomb itself stays as a double bubble)
		Func<Func<int, int, bool>, Func<int, int, bool>> around = bombs => (x, y) => !bombs(x, y) &&
			Enumerable.Range(x - 1, 3).Any(i => Enumerable.Range(y - 1, 3).Any(j => i >= 0 && i < 9 && j >= 0 && j < 9 && bombs(i, j)));
		// noBlue looks at the board after the turn, not at what cleared.
		Func<bool[,], bool> noBlue = c => BoardManager.instance.tiles.Cast<GameObject>().All(t => t.GetComponent<Tile>().color != B), any = c => true;
		var combos = new (TileType a, TileColor ca, TileType b, TileColor cb, Func<int, int, bool> must, Func<bool[,], bool> holds)[]
		{
			// CANDY_ELEMENT, CANDY_PAW: the other colour takes the candy's
			(TileType.CANDY, R, TileType.BASIC_ELEMENT, B, none, noBlue),
			(TileType.CANDY, R, TileType.PAW, B, none, noBlue),
			// CANDY_CANDY, CANDY_WHIRLPOOL: the whole board takes one colour and clears as it matches, first row and column first
			(TileType.CANDY, R, TileType.CANDY, B, firstLines, any),
			(TileType.CANDY, R, TileType.WHIRLPOOL, N, firstLines, any),
			// CANDY_LINE: both colours turn into line bombs; CANDY_BUBBLE into bubble bombs; CANDY_BUTTERFLY into butterflies
			(TileType.CANDY, R, TileType.H_LINE_BOMB, B, redOrBlue, c => Cells(c).Count() > 60),
			(TileType.CANDY, R, TileType.BUBBLE_BOMB_I, B, around(redOrBlue), any),
			(TileType.CANDY, R, TileType.BUTTERFLY, B, redOrBlue, any),
			// WHIRLPOOL_ELEMENT, WHIRLPOOL_PAW: the whole board; WHIRLPOOL_BUBBLE: the other colour turns into bubble bombs
			(TileType.WHIRLPOOL, N, TileType.BASIC_ELEMENT, B, all, any),
			(TileType.WHIRLPOOL, N, TileType.PAW, B, all, any),
			(TileType.WHIRLPOOL, N, TileType.BUBBLE_BOMB_I, B, around(blue), any),
			// WHIRLPOOL_LINE, WHIRLPOOL_WHIRLPOOL: the whole board; WHIRLPOOL_BUTTERFLY: the other colour turns into butterflies
			(TileType.WHIRLPOOL, N, TileType.V_LINE_BOMB, B, all, any),
			(TileType.WHIRLPOOL, N, TileType.WHIRLPOOL, N, all, any),
			(TileType.WHIRLPOOL, N, TileType.BUTTERFLY, B, blue, any),
			// BUBBLE_V_LINE, BUBBLE_H_LINE: three columns, three rows through the bubble
			(TileType.BUBBLE_BOMB_I, R, TileType.V_LINE_BOMB, B, (x, y) => x >= 3 && x <= 5, any),
			(TileType.BUBBLE_BOMB_I, R, TileType.H_LINE_BOMB, B, (x, y) => y >= 3 && y <= 5, any),
			// LINE_LINE: a row and a column, also from two bombs of one direction
			(TileType.H_LINE_BOMB, R, TileType.V_LINE_BOMB, B, (x, y) => y == 4 || x == 5, any),
			(TileType.H_LINE_BOMB, R, TileType.H_LINE_BOMB, B, (x, y) => y == 4 || x == 5, any),
			// BUBBLE_BUBBLE: the square around the first, the two turned into double bubbles
			(TileType.BUBBLE_BOMB_I, R, TileType.BUBBLE_BOMB_I, B, (x, y) => x >= 2 && x <= 7 && y >= 2 && y <= 6, any),
			// BUBBLE_BUTTERFLY, LINE_BUTTERFLY: three butterflies fly to three new bombs that fire, so does the swapped bomb
			(TileType.BUBBLE_BOMB_I, R, TileType.BUTTERFLY, B, none, c => Cells(c).Count() >= 12),
			(TileType.H_LINE_BOMB, R, TileType.BUTTERFLY, B, none, c => Cells(c).Count() >= 12),
			// BUTTERFLY_BUTTERFLY: the whole board
			(TileType.BUTTERFLY, R, TileType.BUTTERFLY, B, all, any),
		};
		// `using var` disposes each combination's server at the end of its iteration.
		foreach (var (a, ca, b, cb, must, holds) in combos)
		{
			World.Fresh();
			LevelData level = Level(null);
			Put(level, 4, 4, a, ca);
			Put(level, 5, 4, b, cb);
			using var server = new Server(Levels.Json(level));
			Play();
			bool[,] cleared = Turn(4, 4, 5, 4);
			string combo = a + "+" + b;
			// The must-clear cells are only a lower bound; more may clear.
			Assert.True(Cells(Grid((x, y) => must(x, y) && !Pair(x, y))).All(p => cleared[p.x, p.y]), combo + " cleared " + string.Join(" ", Cells(cleared)));
			Assert.True(holds(cleared), combo);
			// Each combination costs exactly one of the 20 moves.
			Assert.Equal(19, GUIManager.instance.MoveCounter);
			Assert.Empty(World.Errors());
		}
	}

	[Fact]
	public void AWhirlpoolDraggedOntoALineBombTakesTheBombsCellTillTheBoardClears()
	{
		World.Fresh();
		LevelData level = Level(null);
		Put(level, 4, 4, TileType.WHIRLPOOL, N);
		Put(level, 5, 4, TileType.V_LINE_BOMB, B);
		using var server = new Server(Levels.Json(level));
		Play();
		Assert.Equal("", World.Run("drag 4 4 5 4"));
		// The bomb moves to the whirlpool's cell, and each keeps the other's cell while the board
		// clears.
		Assert.True(Engine.RunUntil(() => At(4, 4).type == TileType.V_LINE_BOMB, 5f));
		Assert.Equal(TileType.WHIRLPOOL, At(5, 4).type);
		Assert.True(Engine.RunUntil(() => !BoardManager.instance.IsShifting, 30f));
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void AWhirlpoolTappedAgainAndAgainKeepsItsTurningSpeed()
	{
		World.Fresh();
		LevelData level = Level(null);
		Put(level, 4, 4, TileType.WHIRLPOOL, N);
		using var server = new Server(Levels.Json(level));
		Play();
		for (int i = 0; i < 3; i++)
		{
			Assert.Equal("", World.Run("tap 4 4"));
			Assert.True(Engine.RunUntil(() => !BoardManager.instance.IsShifting, 5f));
		}
		// the rotation starts 0.5 s after the tap's end
		World.Run("wait 1");
		Transform element = At(4, 4).transform.Find("Element");
		float z = element.eulerAngles.z;
		Engine.Frame();
		// Adding 360 and taking the remainder handles a wrap. For example, 359 to 1 gives (1 - 359
		// + 360) % 360 = 2.
		Assert.Equal(AnimationHandler.instance.whirlpoolRotateSpeed * Time.deltaTime, (element.eulerAngles.z - z + 360) % 360, 2);
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void TheWinBonusTurnsTheMovesLeftIntoDoubleBubblesOrButterfliesThatFireScoreAndLeaveTheBoardFull()
	{
		// 2 moves left after the winning match: bonus bubbles; 7 left: butterflies clearing and leaving bubbles; the bubbles fire
		foreach (int moves in new[] { 3, 8 })
		{
			World.Fresh();
			LevelData level = Level("RRGRBYOPR", Levels.Goal(ObjectiveType.COLLECT_ELEMENTS, 3, TileType.BASIC_ELEMENT, R));
			// One move wins, leaving moves minus one for the bonus.
			level.noOfMoves = moves;
			using var server = new Server(Levels.Json(level));
			Play();
			Turn(3, 0, 2, 0);
			int score = GUIManager.instance.Score;
			// The bonus may run a long time, so the wait allows up to 40 s.
			Assert.True(Engine.RunUntil(() => BoardManager.instance.winBonusClear, 40f));
			Assert.True(GUIManager.instance.Score > score);
			// The board staying the same for 3 s means the bonus left nothing moving.
			string board = Host.Board();
			World.Run("wait 3");
			Assert.Equal(board, Host.Board());
			Tile[] tiles = BoardManager.instance.tiles.Cast<GameObject>().Select(t => t.GetComponent<Tile>()).ToArray();
			Assert.DoesNotContain(tiles, t => t.type == TileType.BUBBLE_BOMB_II);
			// Every sprite matches its tile's type and colour.
			Assert.All(tiles, t => Assert.Equal(BoardManager.instance.GetTileSprite(t.type, t.color), t.render.sprite));
			Assert.Equal("0", Text("Moves"));
			Assert.Empty(World.Errors());
		}
	}

	[Fact]
	public void TheWinBonusCoconutsFellTheTilesBesideThemAndPastColumnsBusyFallingToTheBoardsEdges()
	{
		World.Fresh();
		// the coconut at (5,2) fells (4,2) and (6,2); the one at (5,3) finds those columns busy and fells row 3 past them
		LevelData level = Level("RRGRBYOPR", Levels.Goal(ObjectiveType.COLLECT_ELEMENTS, 3, TileType.BASIC_ELEMENT, R));
		level.noOfMoves = 3;
		Put(level, 5, 2, TileType.COCONUT, N);
		Put(level, 5, 3, TileType.COCONUT, N);
		using var server = new Server(Levels.Json(level));
		Play();
		Turn(3, 0, 2, 0);
		Assert.True(Engine.RunUntil(() => At(0, 3).render.sprite == null, 10f));
		// These are listed row by row, unlike Cells. Row 3 skips the coconut's own column and the
		// busy columns 4 and 6.
		Assert.Equal(new[] { (4, 2), (6, 2), (0, 3), (1, 3), (2, 3), (3, 3), (7, 3), (8, 3) },
			Enumerable.Range(2, 2).SelectMany(y => Enumerable.Range(0, 9).Where(x => At(x, y).render.sprite == null).Select(x => (x, y))));
		Assert.True(Engine.RunUntil(() => BoardManager.instance.winBonusClear, 40f));
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void AMatchTakesTheIceAndACrystalLayerOffItsCellsAndALayerOffTheStonesBesideIt()
	{
		World.Fresh();
		// (3,1) dragged onto (2,1) makes the red line (0..2,1); the bottom row's (0,0) and (1,0) are stones
		LevelData level = Level(null, Levels.Goal(ObjectiveType.CLEAR_ICE, 2), Levels.Goal(ObjectiveType.CLEAR_CRYSTALS, 3));
		// Row 1 takes the colours RRGRBYOPR, so the swap makes reds at (0..2,1).
		for (int x = 0; x < 9; x++)
			Levels.At(level, x, 1).tileColor = Levels.At(Level("RRGRBYOPR"), x, 0).tileColor;
		Put(level, 0, 0, TileType.STONE, N).stoneLayer = 2;
		Put(level, 1, 0, TileType.STONE, N).stoneLayer = 1;
		Levels.At(level, 0, 1).hasIce = true;
		Levels.At(level, 1, 1).crystalLayer = 2;
		// The ice at (6,6) stays out of every match, as a control.
		Levels.At(level, 6, 6).hasIce = true;
		using var server = new Server(Levels.Json(level));
		Play();
		string board = Host.Board();
		// This drag makes no match, and the board comes back unchanged.
		Assert.Equal("", World.Run("drag 6 6 7 6"));
		World.Run("wait 2");
		Assert.Equal(board, Host.Board());
		bool[,] cleared = Turn(3, 1, 2, 1);

		// The stones lose layers without a clear at their cells.
		Assert.Equal(new[] { (0, 1), (1, 1), (2, 1) }, Cells(cleared));
		Assert.False(At(0, 1).hasIce);
		Assert.Null(At(0, 1).transform.Find("Ice").GetComponent<SpriteRenderer>().sprite);
		Assert.True(At(6, 6).hasIce);
		Assert.Equal((1, "CRYSTAL_1"), (At(1, 1).crystalLayer, At(1, 1).transform.Find("Crystal").GetComponent<SpriteRenderer>().sprite.name));
		Assert.Equal((TileType.STONE, 1, "STONE_1"), (At(0, 0).type, At(0, 0).stoneLayer, At(0, 0).render.sprite.name));
		// the broken stone's cell takes the tile falling into it
		Assert.Equal((TileType.BASIC_ELEMENT, 0), (At(1, 0).type, At(1, 0).stoneLayer));
		// The ice goal goes from 2 to 1, and the crystal goal from 3 to 2 for one layer.
		Assert.Equal(new[] { 1, 2 }, Goals());
		Assert.Equal(new[] { "1", "2" }, GUIManager.instance.objectivePanel.GetComponentsInChildren<Text>().Select(t => t.text));
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void AButterflyFiredWhileAnIngredientLiesOnTheBottomRowDoesNotAimUnderItAndTheIngredientIsCollected()
	{
		World.Fresh();
		LevelData level = Level("RRGRBYOPR", Levels.Goal(ObjectiveType.COLLECT_INGREDIENTS, 2, TileType.HONEYPOT));
		Put(level, 0, 0, TileType.BUTTERFLY, R);
		Put(level, 8, 0, TileType.HONEYPOT, N);
		using var server = new Server(Levels.Json(level));
		Play();
		// the butterfly among the matched reds fires; the honeypot has no tile under it to aim at, and is collected
		Turn(3, 0, 2, 0);
		// The goal of 2 honeypots minus one collected leaves 1.
		Assert.Equal(new[] { 1 }, Goals());
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void AButterflyHittingTheRabbitMovesItAStepAlongItsPath()
	{
		World.Fresh();
		// the butterfly pickup goal (no colour) makes the colourless rabbit and carrot the butterfly's only targets
		LevelData level = Level("RRGRBYOPR", Levels.Goal(ObjectiveType.RABBIT_CARROT, 1), Levels.Goal(ObjectiveType.COLLECT_ELEMENTS, 1, TileType.BUTTERFLY));
		Put(level, 0, 0, TileType.BUTTERFLY, R);
		// The rabbit's path runs along the top row from (6,8) to (8,8).
		for (int x = 6; x < 9; x++)
			(Levels.At(level, x, 8).isRabbitPath, Levels.At(level, x, 8).isRabbitPathStart, Levels.At(level, x, 8).isRabbitPathEnd) = (true, x == 6, x == 8);
		using var server = new Server(Levels.Json(level));
		Play();
		bool[,] cleared = Turn(3, 0, 2, 0);
		// the butterfly hit the rabbit at (6,8): the rabbit and the green beside it change places
		Assert.True(cleared[6, 8]);
		Assert.Equal((TileType.BASIC_ELEMENT, TileColor.GREEN, TileType.RABBIT), (At(6, 8).type, At(6, 8).color, At(7, 8).type));
		Assert.Equal(BoardManager.instance.GetTileSprite(TileType.RABBIT, N), At(7, 8).render.sprite);
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void IceCrystalsAndGemsBeyondTheirGoalsCountNoOtherGoalAsMet()
	{
		World.Fresh();
		// two ices in the bottom row's red match, two crystals with a gem each in row 4's: one of each is the goal
		LevelData level = Level("RRGRBYOPR", Levels.Goal(ObjectiveType.COLLECT_ELEMENTS, 30, TileType.BASIC_ELEMENT, R),
			Levels.Goal(ObjectiveType.CLEAR_ICE, 1), Levels.Goal(ObjectiveType.CLEAR_CRYSTALS, 1), Levels.Goal(ObjectiveType.HIDDEN_OBJECTS, 1));
		level.numOfHiddenGems = 2;
		for (int x = 5; x < 8; x++)
			Levels.At(level, x, 4).tileColor = new[] { R, TileColor.GREEN, R }[x - 5];
		Levels.At(level, 0, 0).hasIce = Levels.At(level, 1, 0).hasIce = true;
		Levels.At(level, 4, 4).crystalLayer = Levels.At(level, 5, 4).crystalLayer = 1;
		using var server = new Server(Levels.Json(level));
		Play();
		Turn(3, 0, 2, 0);
		// Together the two turns count six reds (30 to 24) and meet the ice, crystal and gem
		// goals.
		Turn(7, 4, 6, 4);

		Assert.Equal(new[] { 24, 0, 0, 0 }, Goals());
		Assert.Equal((1, LevelState.REGULAR_PLAY), (LevelManager.instance.objectiveCount, LevelManager.instance.curState));
		// Two of the 20 moves are used.
		Assert.Equal("18", Text("Moves"));
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void IngredientsReachingTheBottomAreCollectedPawsMoveTheRabbitToTheCarrotAndACrystalUncoversItsGem()
	{
		World.Fresh();
		// the bottom row's (0..2,0) match: two paws among them; the honeypot, wood and flower above fall to the bottom
		LevelData level = Level("RRGRBYOPR", Levels.Goal(ObjectiveType.COLLECT_INGREDIENTS, 1, TileType.HONEYPOT),
			Levels.Goal(ObjectiveType.COLLECT_INGREDIENTS, 2, TileType.WOOD), Levels.Goal(ObjectiveType.COLLECT_INGREDIENTS, 1, TileType.FLOWER),
			Levels.Goal(ObjectiveType.RABBIT_CARROT, 1), Levels.Goal(ObjectiveType.HIDDEN_OBJECTS, 1));
		level.numOfHiddenGems = 1;
		Put(level, 0, 0, TileType.PAW, R);
		Put(level, 1, 0, TileType.PAW, R);
		Put(level, 0, 1, TileType.HONEYPOT, N);
		Put(level, 1, 1, TileType.WOOD, N);
		Put(level, 2, 1, TileType.FLOWER, N);
		Put(level, 1, 2, TileType.MOVING_CLOCK, N);
		Put(level, 4, 4, TileType.ANGRY_CLOUD, N);
		Put(level, 5, 5, TileType.MYSTERY_PRESENT, N);
		Levels.At(level, 2, 0).crystalLayer = 1;
		// the rabbit's path: (6,8), (7,8), the carrot at (8,8)
		for (int x = 6; x < 9; x++)
			(Levels.At(level, x, 8).isRabbitPath, Levels.At(level, x, 8).isRabbitPathStart, Levels.At(level, x, 8).isRabbitPathEnd) = (true, x == 6, x == 8);
		using var server = new Server(Levels.Json(level));
		Play();
		Assert.Equal((TileType.RABBIT, TileType.CARROT), (At(6, 8).type, At(8, 8).type));
		Assert.Equal("GEM_SMALL", At(2, 0).transform.Find("HiddenGem").GetComponent<SpriteRenderer>().sprite.name);
		bool[,] cleared = Turn(3, 0, 2, 0);

		Assert.Equal(new[] { (0, 0), (1, 0), (2, 0) }, Cells(cleared));
		Assert.Equal(new[] { 0, 1, 0, 1, 0 }, Goals());
		Assert.Equal(1, LevelManager.instance.objectiveCount);
		Assert.Equal((TileType.BASIC_ELEMENT, TileType.RABBIT), (At(6, 8).type, At(8, 8).type));
		Assert.Equal(TileType.MOVING_CLOCK, At(1, 0).type);
		Assert.Equal((TileType.ANGRY_CLOUD, TileType.MYSTERY_PRESENT), (At(4, 4).type, At(5, 5).type));
		// The honeypot and flower reached the bottom and were collected, so none remain.
		Assert.DoesNotContain(BoardManager.instance.tiles.Cast<GameObject>(), t => t.GetComponent<Tile>().type == TileType.HONEYPOT || t.GetComponent<Tile>().type == TileType.FLOWER);
		Assert.Empty(World.Errors());
	}
}
