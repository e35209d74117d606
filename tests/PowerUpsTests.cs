// J11 power-ups: shovel, coconut and magic switch pressed in the HUD and used with taps on the board's cells, and the
// boosters picked in the level info popup (extra moves, line+bubble, whirlpool): MainScene as the example builds it,
// levels served by the level server stand-in.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PowerUpsTests
{
	const string Hud = "FSMManager/MainGamePlayScreenState/GUIManager/HUD/";

	static void Run(params string[] commands)
	{
		// Any text World.Run returns fails the test at that command.
		foreach (string command in commands)
			Assert.Equal("", World.Run(command));
	}

	// Loads MainScene and opens level 1's info popup from the map.
	static void OpenLevel1()
	{
		World.Run("load MainScene");
		Assert.True(Engine.RunUntil(() => LevelManager.instance.levelDataList.Count == 1, 10f));
		Run("press FSMManager/LobbyScreenState/PlayAsGuest", "wait 0.5", "press Levels/1/Button", "wait 0.5");
	}

	// Presses the popup's booster buttons, then Play, and waits past the level start popup.
	static void Play(params string[] boosters)
	{
		Run(boosters.Select(b => "press LevelInfoPopUp/" + b).ToArray());
		Run("press LevelInfoPopUp/Play", "wait 3");
	}

	// A tap on a cell, then the board plays out the turn it started, till the power-up is spent.
	static void Tap(int x, int y)
	{
		Run($"tap {x} {y}");
		// Waits up to 20 s for the board to settle with no power-up left selected; otherwise the
		// test fails here.
		Assert.True(Engine.RunUntil(() => !BoardManager.instance.IsShifting && PowerUpHandler.instance.powerUpUsed == PowerUpType.NIL, 20f));
	}

	static Tile At(int x, int y) => BoardManager.instance.tiles[x, y].GetComponent<Tile>();

	static string Sprite(int x, int y) => At(x, y).render.sprite?.name;

	static string Moves() => GameObject.Find(Hud + "Moves").GetComponent<Text>().text;

	static TileColor[] Column(int x) => Enumerable.Range(0, 9).Select(y => At(x, y).color).ToArray();

	// the board's colours, x-major (index x * 9 + y)
	static TileColor[] Colors() => BoardManager.instance.tiles.Cast<GameObject>().Select(t => t.GetComponent<Tile>().color).ToArray();

	static int Count(params TileType[] types) => BoardManager.instance.tiles.Cast<GameObject>().Count(t => types.Contains(t.GetComponent<Tile>().type));

	static void Set(LevelData level, int x, int y, TileType type)
	{
		// The cell loses its colour, and only a stone gets a layer (1).
		CellData cell = Levels.At(level, x, y);
		(cell.tileType, cell.tileColor, cell.stoneLayer) = (type, TileColor.NIL, type == TileType.STONE ? 1 : 0);
	}

	// A 9x9 board without a match whose bottom row has one move: (2,0) and (3,0) swapped make a red line of 3.
	static LevelData OneMoveLevel()
	{
		string[] rows = Levels.NoMatchRows();
		// rows[8] is the bottom row. Swapping the G at (2,0) with the R at (3,0) gives RRRGBYOPR.
		rows[8] = "RRGRBYOPR";
		return Levels.Level(1, rows);
	}

	[Fact]
	public void ShovelCoconutAndMagicSwitchClearFellAndSwapTilesWithoutAMoveAndBoostersSetUpTheNextBoard()
	{
		World.Fresh();
		using var server = new Server(Levels.Json(OneMoveLevel()));
		OpenLevel1();
		Play();
		// shovel: the tile clears, the column above falls a row and its top refills; the shovel is used up
		TileColor[] column4 = Column(4), column6 = Column(6), column8 = Column(8), column0 = Column(0);
		Run("press " + Hud + "Shovel");
		Tap(4, 4);
		// Shovel at (4,4): rows 0-3 stay and rows 5-8 move down to 4-7. The refilled top's colour
		// is random, so only its sprite is checked.
		Assert.Equal(column4.Take(4).Concat(column4.Skip(5)), Column(4).Take(8));
		Assert.NotNull(Sprite(4, 8));
		Assert.Equal(PowerUpType.NIL, PowerUpHandler.instance.powerUpUsed);
		// coconut on the bottom row: the tiles beside it fall (their columns drop a row), the tile itself stays
		Run("press " + Hud + "Coconut");
		Tap(7, 0);
		Assert.Equal(column6.Skip(1), Column(6).Take(8));
		Assert.Equal(column8.Skip(1), Column(8).Take(8));
		// (7,0) is the P of the bottom row.
		Assert.Equal(TileColor.PURPLE, At(7, 0).color);
		// magic switch: (3,0) then its glowing neighbour (2,0): they swap, the red line of 3 clears and column 0 drops
		Run("press " + Hud + "MagicSwitch");
		Tap(3, 0);
		Assert.Equal("BASIC_ELEMENT_GREEN_GLOW", Sprite(2, 0));
		Tap(2, 0);
		// The red line covers columns 0-2; column 0 is checked with its bottom tile gone.
		Assert.Equal(column0.Skip(1), Column(0).Take(8));
		Assert.Equal((TileColor.GREEN, "BASIC_ELEMENT_GREEN"), (At(3, 0).color, Sprite(3, 0)));
		// None of the three power-ups costs a move.
		Assert.Equal("20", Moves());
		Assert.Empty(World.Errors());

		// boosters picked before the level: 5 more moves, a line bomb, a bubble bomb and a whirlpool on the board
		Run("key escape", "press LevelQuitPopUp/Yes", "press Levels/1/Button", "wait 0.5");
		Play("ExtraMoves", "LineBubble", "Whirlpool");
		// 20 moves plus the 5 of ExtraMoves.
		Assert.Equal("25", Moves());
		Assert.Equal((1, 1, 1), (Count(TileType.H_LINE_BOMB, TileType.V_LINE_BOMB), Count(TileType.BUBBLE_BOMB_I), Count(TileType.WHIRLPOOL)));
		Assert.Empty(World.Errors());
	}

	// A power-up's turn takes no tap: the magic switch picked and a tile tapped while the coconut's column falls
	// wait for the turn's end, and then the switch swaps as before.
	[Fact]
	public void ATapDuringACoconutsTurnIsIgnoredAndTheMagicSwitchWorksAfterIt()
	{
		World.Fresh();
		using var server = new Server(Levels.Json(OneMoveLevel()));
		OpenLevel1();
		Play();
		// All four commands run without waiting, so the switch press and tap 3 0 land during the
		// coconut's turn.
		Run("press " + Hud + "Coconut", "tap 8 0", "press " + Hud + "MagicSwitch", "tap 3 0");
		// The switch must still be selected once the board settles, so the tap made during the
		// turn picked nothing.
		Assert.True(Engine.RunUntil(() => !BoardManager.instance.IsShifting && PowerUpHandler.instance.powerUpUsed == PowerUpType.MAGIC_SWITCH, 20f));
		TileColor[] column0 = Column(0);
		Tap(3, 0);
		Assert.Equal("BASIC_ELEMENT_GREEN_GLOW", Sprite(2, 0));
		Tap(2, 0);
		Assert.Equal(column0.Skip(1), Column(0).Take(8));
		Assert.Equal("20", Moves());
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void TheShovelRefusesFlowerWoodHoneypotRabbitAndCarrotAndTheCoconutTakesOnlyTheBottomRow()
	{
		World.Fresh();
		LevelData level = OneMoveLevel();
		TileType[] refused = { TileType.FLOWER, TileType.WOOD, TileType.HONEYPOT, TileType.RABBIT, TileType.CARROT };
		for (int i = 0; i < refused.Length; i++)
			Set(level, 2 * i, 4, refused[i]);
		using var server = new Server(Levels.Json(level));
		OpenLevel1();
		Play();
		string board = Host.Board();
		Run("press " + Hud + "Shovel");
		for (int i = 0; i < refused.Length; i++)
			Run($"tap {2 * i} 4");
		// After five refused taps the shovel is still selected.
		Assert.Equal(PowerUpType.SHOVEL, PowerUpHandler.instance.powerUpUsed);
		// (1,1) and (5,8) are off the bottom row.
		Run("press " + Hud + "Coconut", "tap 1 1", "tap 5 8");
		Assert.Equal(PowerUpType.COCONUT, PowerUpHandler.instance.powerUpUsed);
		Assert.Equal(board, Host.Board());
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void TheMagicSwitchSwapsOnlyWithAGlowingFreeNeighbourAndNeedsNoMatch()
	{
		World.Fresh();
		LevelData level = OneMoveLevel();
		// The stone is left of (4,4), so it must not glow.
		Set(level, 3, 4, TileType.STONE);
		using var server = new Server(Levels.Json(level));
		OpenLevel1();
		Play();
		TileColor[] colors = Colors();
		(TileColor a, TileColor b) = (At(4, 4).color, At(4, 5).color);
		(colors[40], colors[41]) = (b, a);
		Run("press " + Hud + "MagicSwitch");
		Tap(4, 4);
		// [^4..] takes the last four letters of the sprite name.
		Assert.Equal(new[] { "STONE_1", "GLOW", "GLOW", "GLOW" }, new[] { Sprite(3, 4), Sprite(5, 4)[^4..], Sprite(4, 3)[^4..], Sprite(4, 5)[^4..] });
		// a tile that does not glow takes no tap: the stone beside it, one across the corner
		Tap(3, 4);
		Tap(5, 5);
		Assert.Equal("GLOW", Sprite(4, 5)[^4..]);
		Tap(4, 5);
		Assert.Equal(colors, Colors());
		Assert.Equal(("BASIC_ELEMENT_" + b, "BASIC_ELEMENT_" + a, "BASIC_ELEMENT_" + At(5, 4).color), (Sprite(4, 4), Sprite(4, 5), Sprite(5, 4)));
		Assert.Equal("20", Moves());
		Assert.Empty(World.Errors());
	}

	// Two butterflies switched: both count for the butterfly goal and fly off, leaving their reds (new tiles come colourless;
	// a butterfly may pick its own cell or the other's, so only the two are sure to go).
	[Fact]
	public void TheMagicSwitchSwappingTwoButterfliesSendsBothOff()
	{
		World.Fresh();
		LevelData level = Levels.Level(1, Levels.NoMatchRows(), 20, Levels.Goal(ObjectiveType.COLLECT_ELEMENTS, 3, TileType.BUTTERFLY, TileColor.RED));
		// New tiles come colourless, so the red count can only fall.
		level.boardElementsFrequency = new List<ElementsProbability> { new ElementsProbability { collectionType = TileType.BASIC_ELEMENT, collectionColor = TileColor.NIL, probability = 10 } };
		foreach (int x in new[] { 4, 5 })
			(Levels.At(level, x, 4).tileType, Levels.At(level, x, 4).tileColor) = (TileType.BUTTERFLY, TileColor.RED);
		using var server = new Server(Levels.Json(level));
		OpenLevel1();
		Play();
		int reds = Colors().Count(c => c == TileColor.RED);
		Run("press " + Hud + "MagicSwitch");
		Tap(4, 4);
		Tap(5, 4);
		// A goal of 3 less the two butterflies leaves 1.
		Assert.Equal(1, LevelManager.instance.objectiveList[0].targetCounter);
		Assert.True(Colors().Count(c => c == TileColor.RED) <= reds - 2);
		Assert.DoesNotContain(BoardManager.instance.tiles.Cast<GameObject>(), t => t.GetComponent<Tile>().render.sprite?.name.StartsWith("BUTTERFLY") == true);
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void ABoosterPressedAgainIsTakenBackAndOneWithNoneInTheInventoryIsRefused()
	{
		World.Fresh();
		using var server = new Server(Levels.Json(OneMoveLevel()));
		OpenLevel1();
		// With no extra lives and no whirlpools in the inventory, ExtraMoves and Whirlpool are
		// refused. LineBubble pressed twice is taken back.
		InventoryData.Instance.extraLivesCount = 0;
		InventoryData.Instance.whirlpoolCount = 0;
		Play("ExtraMoves", "Whirlpool", "LineBubble", "LineBubble");
		Assert.Equal("20", Moves());
		// All 81 cells of the 9x9 board stay basic, so no booster reached the board.
		Assert.Equal(81, Count(TileType.BASIC_ELEMENT));
		Assert.Empty(World.Errors());
	}
}
