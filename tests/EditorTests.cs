// J17..J23: the LevelEditor scene as a level designer runs it (grid clicks through Input, Camera and Raycast to
// LevelEditor.Update, buttons by path), against the level server stand-in; J22 and J23 reach the Game scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Every test begins with a fresh world, through Start or World.Fresh directly, and holds its
/// Server in a using so that it is disposed when the test ends; the helpers below read the live
/// scene at each call.
/// </summary>
public class EditorTests
{
	// A new run of the editor (its grid size is a static of the game's, reset by a restart) with the server's levels fetched.
	static Server Start(params LevelData[] levels)
	{
		World.Fresh();
		// Both constants are set after World.Fresh and before the scene load, so the editor builds
		// the 9 by 9 grid that Cell, Click and the tests' literal 9s and index 40 rely on.
		GameConstants.GAMEPLAY_MAX_TILE_ROW = GameConstants.GAMEPLAY_MAX_TILE_COLUMN = 9;
		Server server = new Server(Levels.Json(levels));
		World.Run("load " + GameConstants.LEVEL_EDITOR_SCENE);
		// Start returns only once the production list and the jungle list each hold as many levels
		// as were served; if RunUntil reports failure within its 10f limit, the test fails here.
		Assert.True(Engine.RunUntil(() => Editor.productionServerLevelData.Count == levels.Length && LevelManager.instance.JungleLevelDataList.Count == levels.Length, 10f));
		// Returned so that the caller's using disposes the server when the test ends.
		return server;
	}

	/// <summary>
	/// Looked up through Camera.main at each use, so Editor and Grid follow the scene after a
	/// reload such as the return from play.
	/// </summary>
	static LevelEditor Editor => Camera.main.GetComponent<LevelEditor>();
	static List<GameObject> Grid => Camera.main.GetComponent<GameBoardItemsManager>().boardItemsPlacedDict;

	// The editor's cell at row i (0 at the top), column j.
	static LevelEditorTile Cell(int i, int j) => Grid[i * GameConstants.GAMEPLAY_MAX_TILE_COLUMN + j].GetComponent<LevelEditorTile>();

	/// <summary>
	/// Gives null when the renderer has no sprite, which is how the tests see a cleared element or
	/// an absent crystal.
	/// </summary>
	static string Sprite(LevelEditorTile t, string child) => t.transform.Find(child).GetComponent<SpriteRenderer>().sprite?.name;

	// The screen point of the editor's cell at row i, column j (cells 0.8 units apart, centred on the screen).
	static void Click(int i, int j) => Assert.Equal("", World.Run("click " + (540 - 40 * (GameConstants.GAMEPLAY_MAX_TILE_COLUMN - 1) + 80 * j) + " " + (960 + 40 * (GameConstants.GAMEPLAY_MAX_TILE_ROW - 1) - 80 * i)));

	/// <summary>
	/// Each command must reply with an empty string, so the first command that reports anything
	/// fails the test and the rest are not run.
	/// </summary>
	static void Do(params string[] commands)
	{
		foreach (string c in commands)
			Assert.Equal("", World.Run(c));
	}

	static string Text(string path)
	{
		GameObject go = GameObject.Find(path);
		// An InputField's text is read first, and any other path must carry a Text; a path that
		// finds no object throws a NullReferenceException rather than failing an assertion.
		return go.GetComponent<InputField>() != null ? go.GetComponent<InputField>().text : go.GetComponent<Text>().text;
	}

	// type, colour, ice and a stone's layers of each cell
	static string Cells() => string.Join(" ", Grid.Select(g => g.GetComponent<LevelEditorTile>()).Select(t => Cell(t.type, t.color, t.stoneLayer, t.hasIce)));

	/// <summary>
	/// A stone's layers count only on a STONE cell, so layers left on another type do not change
	/// the string; a red basic element without ice reads BASIC_ELEMENT:RED:0:False, and a
	/// three-layer stone reads STONE:NIL:3:False.
	/// </summary>
	static string Cell(TileType type, TileColor color, int stone, bool ice) => type + ":" + color + ":" + (type == TileType.STONE ? stone : 0) + ":" + ice;

	static LevelData Level(int no, string objective, int moves)
	{
		LevelData level = Levels.Level(no, Levels.NoMatchRows(), moves);
		// Set after the level is built, so the served level carries the given objective whatever
		// Levels.Level put there.
		level.objectiveType = objective;
		return level;
	}

	[Fact]
	public void J17_StartFillsDefaultsTheServerChoiceIsKeptAndBackFromPlayFillsThePlayedLevel()
	{
		using Server s = Start(Level(1, "TARGET_SCORE", 20), Level(2, "CLEAR_ICE", 15));
		Assert.Equal(new[] { "1", "Jungle", "Level - 1", "20", "20", "10", "0" }, new[] { "Form/LevelNum", "Form/CityName", "Form/LevelName", "Form/Moves", "Probabilities/PineApple", "Probabilities/BlueBerry", "Probabilities/Water" }.Select(Text));
		Assert.All(Grid, g => Assert.Equal(TileColor.NIL, g.GetComponent<LevelEditorTile>().color));

		Do("press Server/Production");
		Assert.Equal("Production", PlayerPrefs.GetString("Server"));
		Assert.False(Editor.isStagingServer);
		// Content/1 is the list's second entry, here level 2, as the form check below shows.
		Do("press Cities/Jungle", "press LevelList/Content/1", "press Tools/Play", "press HUD/BackToEditor");
		Assert.Equal(GameConstants.LEVEL_EDITOR_SCENE, Engine.activeSceneName);
		Assert.Equal(new[] { "2", "Level - 2", "15", "CLEAR_ICE" }, new[] { "Form/LevelNum", "Form/LevelName", "Form/Moves", "Form/Objective" }.Select(Text));
		// Returning from play keeps the Production choice.
		Assert.False(Editor.isStagingServer);
		Assert.Equal("True", PlayerPrefs.GetString("Default"));
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void J17_TheSavedServerChoiceIsUsedOnANewStart()
	{
		// The using block ends here, so this server is disposed before the restart below.
		using (Server s = Start(Level(1, "TARGET_SCORE", 20)))
			Do("press Server/Production");
		// keepData: true keeps the stored choice, and the editor loads without Start, so the grid
		// constants are not set again; the popup naming the Production server shows that the saved
		// choice was read.
		World.Fresh(keepData: true);
		Do("load " + GameConstants.LEVEL_EDITOR_SCENE, "press Tools/Delete");
		Assert.Equal("Delete \"Level - 1\" from Production Server.", Text("deleteLevelConfirmationPopup/deletefromServerTxt"));
	}

	[Fact]
	public void J18_ClicksOnTheGridPlaceAndToggleTheSelectedItem()
	{
		using Server s = Start(Level(1, "TARGET_SCORE", 20));
		Do("press Inventory/StrawBerry");
		// On the 9 by 9 grid, Click(0, 0) sends the point x = 540 - 40 · 8 + 80 · 0 = 220, y = 960
		// + 40 · 8 - 80 · 0 = 1280; row 0 has the highest y, and row 4, column 4 lands on (540,
		// 960).
		Click(0, 0);
		Assert.Equal((TileType.BASIC_ELEMENT, TileColor.RED, "BASIC_ELEMENT_RED"), (Cell(0, 0).type, Cell(0, 0).color, Sprite(Cell(0, 0), "Element")));
		// A second click with the same item clears the cell, putting the colour back to NIL and
		// removing the element sprite.
		Click(0, 0);
		Assert.Equal((TileColor.NIL, null), (Cell(0, 0).color, Sprite(Cell(0, 0), "Element")));
		Click(0, 1);
		Do("press Inventory/H_LINE_BOMB");
		// The earlier click left cell (0, 1) red, and the bomb placed over it keeps that red,
		// giving H_LINE_BOMB_RED.
		Click(0, 1);
		Assert.Equal((TileType.H_LINE_BOMB, TileColor.RED, "H_LINE_BOMB_RED"), (Cell(0, 1).type, Cell(0, 1).color, Sprite(Cell(0, 1), "Element")));
		Do("press Inventory/Stone2");
		Click(0, 2);
		Assert.Equal((TileType.STONE, 2, "STONE_2"), (Cell(0, 2).type, Cell(0, 2).stoneLayer, Sprite(Cell(0, 2), "Element")));
		Do("press Inventory/Crystal3");
		Click(0, 3);
		Assert.Equal((3, "CRYSTAL_3"), (Cell(0, 3).crystalLayer, Sprite(Cell(0, 3), "Crystal")));
		Do("press Inventory/RabbitPathStart");
		Click(1, 0);
		Do("press Inventory/RabbitPath");
		Click(1, 1);
		Do("press Inventory/RabbitPathEnd");
		Click(1, 2);
		Assert.Equal(new[] { "GRASS_START", "GRASS", "GRASS_END" }, new[] { 0, 1, 2 }.Select(j => Sprite(Cell(1, j), "Crystal")));
		// Each path item sets only its own flag, so the middle cell is a path but not a start.
		Assert.True(Cell(1, 0).isRabbitPathStart && Cell(1, 1).isRabbitPath && Cell(1, 2).isRabbitPathEnd && !Cell(1, 1).isRabbitPathStart);
		Do("press Inventory/Ice");
		Click(1, 3);
		Assert.Equal((true, "ICE"), (Cell(1, 3).hasIce, Sprite(Cell(1, 3), "Ice")));
		Do("press Inventory/Blocker");
		Click(1, 4);
		Assert.Equal((TileType.EMPTY_BLOCKER, true, "EMPTY_BLOCKER_NIL"), (Cell(1, 4).type, Cell(1, 4).isBlocker, Sprite(Cell(1, 4), "Element")));
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void J19_BoardToolsNewLevelAndSaveAsNew()
	{
		using Server s = Start(Level(1, "TARGET_SCORE", 20), Level(2, "TARGET_SCORE", 20));
		Do("press Inventory/Stone1");
		// Cell (4, 4) is list index 4 · 9 + 4 = 40, the index skipped in the colour check below.
		Click(4, 4);
		Do("press Tools/RandomJewels");
		// the jewels come from the colours given a probability (water has none), never three alike in a row or column
		var colors = Grid.Select(g => g.GetComponent<LevelEditorTile>().color).ToArray();
		Assert.Equal(TileType.STONE, Cell(4, 4).type);
		Assert.All(colors.Where((c, k) => k != 40), c => Assert.Contains(c, new[] { TileColor.YELLOW, TileColor.RED, TileColor.BLUE, TileColor.GREEN, TileColor.PURPLE, TileColor.ORANGE }));
		// The first check covers row i, columns j - 2 to j; the second covers column i, rows j - 2
		// to j, at index j · 9 + i. For example, i = 0, j = 2 checks indexes 0, 1, 2 and 0, 9, 18.
		for (int i = 0; i < 9; i++)
			for (int j = 2; j < 9; j++)
			{
				Assert.False(colors[i * 9 + j] == colors[i * 9 + j - 1] && colors[i * 9 + j] == colors[i * 9 + j - 2]);
				Assert.False(colors[j * 9 + i] == colors[(j - 1) * 9 + i] && colors[j * 9 + i] == colors[(j - 2) * 9 + i]);
			}
		Do("press Tools/RandomizeFormation");
		Assert.Equal(TileType.STONE, Cell(4, 4).type);
		// colors supplies only indexes here; each cell is read again, and RandomizeFormation must
		// have cleared every colour while keeping the stone.
		Assert.All(colors.Select((c, k) => Grid[k].GetComponent<LevelEditorTile>().color), c => Assert.Equal(TileColor.NIL, c));
		Do("press Tools/ResetJewels");
		Assert.Equal(TileType.BASIC_ELEMENT, Cell(4, 4).type);
		Assert.NotEqual(TileColor.NIL, Cell(4, 4).color);
		Do("press Tools/ResetFormation");
		Assert.All(Grid, g => Assert.Equal((TileType.BASIC_ELEMENT, TileColor.NIL, (string)null), (g.GetComponent<LevelEditorTile>().type, g.GetComponent<LevelEditorTile>().color, Sprite(g.GetComponent<LevelEditorTile>(), "Element"))));

		Do("press Tools/NewLevel", "type createNewLevelPopup/NewLevelName 2", "press createNewLevelPopup/Create");
		// Level 2 is already served, so creating it is refused, and the create popup is closed
		// anyway.
		Assert.Equal("Oops! Cannot create a new level.\nLevel Already present.", Text("probabilityPopup/InfoText"));
		Assert.Null(GameObject.Find("createNewLevelPopup"));
		Do("press probabilityPopup/OK", "press Tools/NewLevel", "type createNewLevelPopup/NewLevelName 5", "type createNewLevelPopup/Rows 7", "type createNewLevelPopup/Columns 6", "press createNewLevelPopup/Create");
		// A 7 by 6 level gives 7 · 6 = 42 cells, both in the grid list and under CellsBGParent.
		Assert.Equal(("5", "Level - 5", 42), (Text("Form/LevelNum"), Text("Form/LevelName"), Grid.Count));
		Assert.Equal(42, GameObject.Find("CellsBGParent").transform.childCount);
		Assert.Null(GameObject.Find("createNewLevelPopup"));

		Do("press Tools/SaveAsNew", "press saveAsNewLevelPopup/Yes");
		// With levels 1 and 2 on the server, the copy saved from level 5 is numbered 3, in the
		// form and in LevelData.Instance.
		Assert.Equal(("3", 3), (Text("Form/LevelNum"), LevelData.Instance.levelNo));
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void J19_RandomJewelsEndWithANewBoardOfEveryFruitGivenWithSixOrThreeFruits()
	{
		using Server s = Start(Level(1, "TARGET_SCORE", 20));
		// The popup is filled but not confirmed: the k = 0 press below is its Create, and the
		// twelve presses after it are RandomJewels.
		Do("press Tools/NewLevel", "type createNewLevelPopup/NewLevelName 5", "type createNewLevelPopup/Rows 7", "type createNewLevelPopup/Columns 6");
		var boards = new HashSet<string>();
		for (int k = 0; k < 13; k++)
		{
			// Zeroing three of the six default fruits leaves three, so boards 0 to 6 must use six
			// colours and boards 7 to 12 three.
			if (k == 7)
				Do("type Probabilities/BlueBerry 0", "type Probabilities/Mango 0", "type Probabilities/BeetRoot 0");
			// the press ends: the stand-in's former seeding looped for ever from many starts
			Assert.True(System.Threading.Tasks.Task.Run(() => Do(k == 0 ? "press createNewLevelPopup/Create" : "press Tools/RandomJewels")).Wait(10000));
			// HashSet.Add returns false for a board seen before, so all 13 boards must differ.
			Assert.True(boards.Add(Cells()));
			Assert.Equal(k < 7 ? 6 : 3, Grid.Select(g => g.GetComponent<LevelEditorTile>().color).Distinct().Count());
		}
	}

	[Fact]
	public void J19_RandomAndResetJewelsEndWithTwoOneOrNoFruitGiven()
	{
		using Server s = Start(Level(1, "TARGET_SCORE", 20));
		// Four zeros leave strawberry and mango, RED and GREEN in given; the OK closes the warning
		// shown when fewer than three fruits are left.
		Do("type Probabilities/PineApple 0", "type Probabilities/BlueBerry 0", "type Probabilities/Orange 0", "type Probabilities/BeetRoot 0", "press probabilityPopup/OK");
		var given = new List<TileColor> { TileColor.RED, TileColor.GREEN };
		foreach (string fruit in new[] { null, "Mango", "StrawBerry" })
		{
			if (fruit != null)
			{
				Do("type Probabilities/" + fruit + " 0", "press probabilityPopup/OK");
				// Mango is zeroed first, so GREEN, the last entry, goes with it, and RED goes with
				// strawberry; after the third round given is empty.
				given.RemoveAt(given.Count - 1);
			}
			// with fewer than three fruits a row or column of three alike cannot always be avoided: the presses end all the same
			foreach (string tool in Enumerable.Repeat("RandomJewels", 6).Concat(new[] { "ResetJewels", "ResetJewels" }))
			{
				Assert.True(System.Threading.Tasks.Task.Run(() => Do("press Tools/" + tool)).Wait(10000));
				// Distinct colours are sorted by their index in given, and NIL, not in given, gets
				// -1 and sorts first. With RED and GREEN given, the board must hold exactly those
				// two and no uncoloured cell; with none given, every cell must be NIL.
				Assert.Equal(given.Count > 0 ? given : new List<TileColor> { TileColor.NIL }, Grid.Select(g => g.GetComponent<LevelEditorTile>().color).Distinct().OrderBy(c => given.IndexOf(c)));
			}
		}
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void J20_BothListsAreFetchedTheCityListShowsObjectivesAndPickingOneLoadsIt()
	{
		LevelData one = Level(1, "CLEAR_ICE", 20), two = Level(2, "CLEAR_CRYSTAL_AND_ELEMENTS", 17);
		// Levels.At takes (x, y) with y = 0 at the bottom, so the crystal at (3, 8) and the stone
		// at (0, 0) appear as the grid's Cell(0, 3) and Cell(8, 0), which are checked at the end.
		Levels.At(two, 3, 8).crystalLayer = 2;
		Levels.At(two, 0, 0).tileType = TileType.STONE;
		Levels.At(two, 0, 0).stoneLayer = 4;
		Levels.At(two, 0, 0).tileColor = TileColor.NIL;
		using Server s = Start(two, one);
		// The production list keeps the served order, two then one.
		Assert.Equal(new[] { 2, 1 }, Editor.productionServerLevelData.Select(l => l.levelNo));
		Do("press Cities/Jungle");
		Transform content = GameObject.Find("LevelList/Content").transform;
		// The city list shows the levels sorted by number, whatever the served order.
		Assert.Equal(new[] { "1", "2" }, content.Cast<Transform>().Select(t => t.GetComponentInChildren<Text>().text));
		// Each entry has two objective slots, read in list order: level 1's CLEAR_ICE fills only
		// the first, with OBJ_ICE, and level 2's objective fills both.
		Assert.Equal(new[] { "OBJ_ICE", null, "OBJ_CRYSTAL", "OBJ_FRUIT" }, content.Cast<Transform>().SelectMany(t => new[] { "Objective 1", "Objective 2" }.Select(o => t.Find(o).GetComponent<Image>().sprite?.name)));
		Do("press LevelList/Content/1");
		Assert.Equal(new[] { "2", "17", "CLEAR_CRYSTAL_AND_ELEMENTS" }, new[] { "Form/LevelNum", "Form/Moves", "Form/Objective" }.Select(Text));
		// the level's cell (x, y), y = 0 at the bottom, is the grid's row 8 - y, column x
		for (int x = 0; x < 9; x++)
			for (int y = 0; y < 9; y++)
				Assert.Equal((Levels.At(two, x, y).tileType, Levels.At(two, x, y).tileColor, Levels.At(two, x, y).crystalLayer), (Cell(8 - y, x).type, Cell(8 - y, x).color, Cell(8 - y, x).crystalLayer));
		Assert.Equal(("STONE_4", "CRYSTAL_2"), (Sprite(Cell(8, 0), "Element"), Sprite(Cell(0, 3), "Crystal")));
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void J20_TheProductionListShowsTheProductionLevels()
	{
		using Server s = Start(Level(3, "CLEAR_ICE", 20), Level(7, "CLEAR_ICE", 20));
		// Saving the form's level 1 to Production adds it to the two served levels, hence the
		// count of 3 awaited next.
		Do("press Server/Production", "press Tools/Save", "press saveLevelConfirmationPopup/Yes");
		Assert.True(Engine.RunUntil(() => Editor.productionServerLevelData.Count == 3, 10f));
		Do("press savedToServerPopup/OK", "press Cities/Jungle");
		Transform content = GameObject.Find("LevelList/Content").transform;
		Assert.Equal(new[] { "1", "3", "7" }, content.Cast<Transform>().Select(t => t.GetComponentInChildren<Text>().text));
		Assert.Equal("OBJ_TARGET_SCORE", content.GetChild(0).Find("Objective 1").GetComponent<Image>().sprite?.name);
	}

	[Fact]
	public void J21_ProbabilitiesAreCheckedTheLevelIsSavedDeletedAndExported()
	{
		// the form's level 1 is on the server: saving replaces it
		using Server s = Start(Level(1, "TARGET_SCORE", 20), Level(2, "TARGET_SCORE", 20));
		Do("type Probabilities/PineApple ");
		Assert.Equal("Probability field cannot be left empty.", Text("probabilityPopup/InfoText"));
		// Zeroing four of the six fruits leaves mango and beetroot, two, under the minimum of
		// three.
		Do("press probabilityPopup/OK", "type Probabilities/PineApple 0", "type Probabilities/StrawBerry 0", "type Probabilities/Orange 0", "type Probabilities/BlueBerry 0");
		Assert.Equal("Need atleast 3 elements per level.", Text("probabilityPopup/InfoText"));
		// Restoring the four gives six again; water at 5 makes seven, over the maximum, and
		// resetting it to 0 below returns to six.
		Do("press probabilityPopup/OK", "type Probabilities/PineApple 20", "type Probabilities/StrawBerry 20", "type Probabilities/Orange 10", "type Probabilities/BlueBerry 10", "type Probabilities/Water 5");
		Assert.Equal("Can only use max of 6 elements per level.", Text("probabilityPopup/InfoText"));
		Do("press probabilityPopup/OK", "type Probabilities/Water 0");

		// crystals (layers summed), ice, a rabbit path and wood to collect
		Do("press Tools/RandomJewels", "press Inventory/Crystal2");
		// Crystal layers 2 at (0, 0) and 3 at (0, 1) sum to the CLEAR_CRYSTALS 5 checked below;
		// the two ice cells give the CLEAR_ICE target of 2 exported at the end.
		Click(0, 0);
		Do("press Inventory/Crystal3");
		Click(0, 1);
		Do("press Inventory/Ice");
		Click(1, 0);
		Click(1, 1);
		Do("press Inventory/RabbitPath");
		Click(2, 0);
		Do("type Form/Objective CLEAR_CRYSTAL_AND_INGREDIENTS", "type Counts/Wood 4", "press Tools/Save");
		// No server was chosen in this fresh world, so the save goes to Staging.
		Assert.Equal("Staging", Text("saveLevelConfirmationPopup/ServerTypeSelectedText"));
		Do("press saveLevelConfirmationPopup/Yes");
		Assert.True(Engine.RunUntil(() => Text("savedToServerPopup/savedToServerText") == "Successfully saved to the Server...", 10f));
		List<LevelData> onServer = JsonReader.Deserialize<List<LevelData>>(File.ReadAllText(s.LevelsFile));
		// Level 1 is replaced, not added, so the file still lists 1 and 2.
		Assert.Equal(new[] { 1, 2 }, onServer.Select(l => l.levelNo));
		LevelData saved = onServer[0];
		// Sorted, so the comparison does not depend on the order of objectiveList.
		Assert.Equal(new[] { "CLEAR_CRYSTALS 5 EMPTY", "COLLECT_INGREDIENTS 4 WOOD", "RABBIT_CARROT 0 EMPTY" }, saved.objectiveList.Select(o => o.objType + " " + o.targetCounter + " " + o.collectionType).OrderBy(o => o));
		// Grid row i is the level's y = 8 - i in the same column: Cell(0, 0) is (0, 8), Cell(1, 0)
		// is (0, 7) and Cell(2, 0) is (0, 6).
		Assert.True(Levels.At(saved, 0, 8).crystalLayer == 2 && Levels.At(saved, 0, 7).hasIce && Levels.At(saved, 0, 6).isRabbitPath);
		Assert.True(Engine.RunUntil(() => LevelManager.instance.levelDataList.Any(l => l.levelNo == 1 && l.objectiveType == "CLEAR_CRYSTAL_AND_INGREDIENTS"), 10f));

		Do("press savedToServerPopup/OK", "press Tools/Delete");
		Assert.Equal("Delete \"Level - 1\" from Staging Server.", Text("deleteLevelConfirmationPopup/deletefromServerTxt"));
		Do("press deleteLevelConfirmationPopup/Yes");
		Assert.True(Engine.RunUntil(() => Text("savedToServerPopup/savedToServerText") == "Deleted successfully", 10f));
		Assert.Equal(new[] { 2 }, JsonReader.Deserialize<List<LevelData>>(File.ReadAllText(s.LevelsFile)).Select(l => l.levelNo));
		Do("press savedToServerPopup/OK", "press Tools/Delete", "press deleteLevelConfirmationPopup/Yes");
		Assert.True(Engine.RunUntil(() => Text("savedToServerPopup/savedToServerText") == "Level not present on server.", 10f));

		// Deleting first means the file read below holds only this export's line; Single throws on
		// zero lines or on several.
		File.Delete("StagingLvlData.json");
		Do("press savedToServerPopup/OK", "type Form/Objective CLEAR_ICE", "press Tools/Export");
		Assert.Equal("Saved as StagingLvlData_Level - 1.json", Text("savedToServerPopup/savedToServerText"));
		LevelData exported = JsonReader.Deserialize<LevelData>(File.ReadAllLines("StagingLvlData.json").Single());
		File.Delete("StagingLvlData.json");
		Assert.Contains(exported.objectiveList, o => o.objType == ObjectiveType.CLEAR_ICE && o.targetCounter == 2);
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void J21_TheOKButtonClosesTheRefusalOfASaveWithoutProbabilities()
	{
		using Server s = Start(Level(1, "TARGET_SCORE", 20));
		// Each OK closes the warning raised as the fruits with a probability drop below three: two
		// are left after the first four zeros, then one, then none.
		Do("type Probabilities/PineApple 0", "type Probabilities/StrawBerry 0", "type Probabilities/Orange 0", "type Probabilities/BlueBerry 0", "press probabilityPopup/OK",
			"type Probabilities/Mango 0", "press probabilityPopup/OK", "type Probabilities/BeetRoot 0", "press probabilityPopup/OK", "press Tools/Save", "press saveLevelConfirmationPopup/Yes");
		Assert.Equal("Add probability to at least one of the elements.", Text("savedToServerPopup/savedToServerText"));
		Do("press savedToServerPopup/OK", "press Inventory/StrawBerry");
		// The OK must close the refusal so that the next click reaches the grid.
		Assert.Null(GameObject.Find("savedToServerPopup"));
		Click(0, 0);
		Assert.Equal(TileColor.RED, Cell(0, 0).color);
	}

	[Fact]
	public void J22_PlayOpensTheGameWithTheEditedLevelAndBackReturnsWithIt()
	{
		using Server s = Start(Level(1, "TARGET_SCORE", 20));
		Do("press Tools/NewLevel", "type createNewLevelPopup/NewLevelName 4", "type createNewLevelPopup/Rows 7", "type createNewLevelPopup/Columns 6", "press createNewLevelPopup/Create", "press Inventory/Stone3");
		Click(0, 0);
		Do("press Inventory/Ice");
		// On the 7 by 6 grid, Cell(6, 5) is index 6 · 6 + 5 = 41, the last of the 42 cells.
		Click(6, 5);
		string edited = Cells();
		Assert.True(edited.Contains("STONE:NIL:3:False") && edited.Contains(":True"));
		Do("press Tools/Play");
		Assert.Equal(GameConstants.GAME_SCENE, Engine.activeSceneName);
		// The game board, read through Played in the editor's order, must match the edited grid
		// cell for cell.
		Assert.Equal(edited, Played());
		Assert.Equal("20", GameObject.Find("HUD/Moves").GetComponent<Text>().text);
		Do("press HUD/BackToEditor");
		Assert.Equal(GameConstants.LEVEL_EDITOR_SCENE, Engine.activeSceneName);
		// Back in the editor, the grid still holds the edited level 4.
		Assert.Equal(edited, Cells());
		Assert.Equal(("4", "20"), (Text("Form/LevelNum"), Text("Form/Moves")));
		// Submit plays it as well
		Do("press Tools/Submit");
		Assert.Equal(GameConstants.GAME_SCENE, Engine.activeSceneName);
		Assert.Equal(edited, Played());
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void J22_WinningALevelNewToThePlayersProgressAdvancesTheMaxLevelCompleted()
	{
		// the served level 1 played as level 4: the bottom row's red match clears both ices, the goal
		string[] rows = Levels.NoMatchRows();
		// rows[8] is the bottom row, y = 0. Dragging from (3, 0) to (2, 0) swaps the red at x = 3
		// with the green at x = 2, which lines up reds at x = 0, 1 and 2, over the ice at (0, 0)
		// and (1, 0).
		rows[8] = "RRGRBYOPR";
		LevelData level = Levels.Level(1, rows, 5, Levels.Goal(ObjectiveType.CLEAR_ICE, 2));
		Levels.At(level, 0, 0).hasIce = Levels.At(level, 1, 0).hasIce = true;
		using Server s = Start(level);
		// Typing 4 after loading makes the served level 1 play as level 4.
		Do("press Cities/Jungle", "press LevelList/Content/0", "type Form/LevelNum 4", "press Tools/Play", "wait 3", "drag 3 0 2 0");
		Assert.True(Engine.RunUntil(() => UserProfileData.Instance.userPlayedLevelData.Exists(d => d.levelNum == 4 && d.wasPlayed), 60f));
		Assert.Equal(4, UserProfileData.Instance.maxLevelCompleted);
		Assert.Empty(World.Errors());
	}

	// The game's board in the editor's order: tile (x, y), y = 0 at the bottom, is the editor's row ySize - 1 - y, column x.
	static string Played()
	{
		BoardManager bm = BoardManager.instance;
		// With xSize 6 and ySize 7, k = 0 gives tile (0, 6), top left, and k = 41 gives x = 41 % 6
		// = 5, y = 6 - 41 / 6 = 0, bottom right, which matches the editor's Cell(6, 5).
		return string.Join(" ", Enumerable.Range(0, bm.xSize * bm.ySize).Select(k => bm.tiles[k % bm.xSize, bm.ySize - 1 - k / bm.xSize].GetComponent<Tile>()).Select(t => Cell(t.type, t.color, t.stoneLayer, t.hasIce)));
	}

	[Fact]
	public void J23_LevelGeneratorHandsItsSampleToLevelManagerWhichSetsTheBoardUp()
	{
		// No Start here: the server is made directly, the grid constants are left as World.Fresh
		// leaves them, and the LevelGenerator scene is loaded instead of the editor.
		World.Fresh();
		using Server s = new Server(Levels.Json(Level(1, "TARGET_SCORE", 20)));
		Do("load LevelGenerator");
		Do("wait 0.1");
		// The sample is the last log message that starts with "{", parsed as LevelData JSON.
		LevelData sample = JsonUtility.FromJson<LevelData>(Engine.logs.Last(l => l.message.StartsWith("{")).message);
		Assert.Equal((1, 25, 9, 9, 81, 2), (sample.levelNo, sample.noOfMoves, sample.xSize, sample.ySize, sample.cells.Count, sample.objectiveList.Count));
		Assert.Equal((1, 25, 9, 9), (LevelManager.instance.levelNo, LevelManager.instance.noOfMoves, BoardManager.instance.xSize, BoardManager.instance.ySize));
		// Board tiles are indexed [x, y] like the level's cells, so no row flip is needed here,
		// unlike with the editor's grid.
		for (int x = 0; x < 9; x++)
			for (int y = 0; y < 9; y++)
				Assert.Equal((Levels.At(sample, x, y).tileColor, Levels.At(sample, x, y).crystalLayer), (BoardManager.instance.tiles[x, y].GetComponent<Tile>().color, BoardManager.instance.tiles[x, y].GetComponent<Tile>().crystalLayer));
		Assert.Empty(World.Errors());
	}
}
