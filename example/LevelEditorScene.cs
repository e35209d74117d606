// The scene "LevelEditor": the camera "UICamera" carrying the editor's components, the grid table, the form,
// the tools, the item inventory, the level lists and the editor's popups.
using System;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Builds the editor scene as roots of Build.roots, which Host.Register clears before calling this.
/// Host.Board prints the editor grid rather than a board only when Camera.main carries a
/// GameBoardItemsManager, so the editor's components must sit on this camera.
/// </summary>
public static class LevelEditorScene
{
	public static void Build()
	{
		GameObject cam = Obj("UICamera");
		// The camera sits at z = -10, in front of the sprites at z = 0. This is the same placement
		// MainScene.Camera uses.
		cam.transform.position = new Vector3(0, 0, -10);
		// Camera.main returns the enabled camera tagged "MainCamera", so this tag makes
		// Camera.main resolve to this object.
		cam.tag = "MainCamera";
		cam.Add<Camera>();
		// BoardFields hangs its "Tiles", "Effects" and "Dummies" children under UICamera here,
		// since the BoardManager lives on the camera in this scene.
		MainScene.BoardFields(cam.Add<BoardManager>());
		GameBoardItemsManager items = cam.Add<GameBoardItemsManager>();
		LevelEditor editor = cam.Add<LevelEditor>();
		SubmitLevelData form = cam.Add<SubmitLevelData>();
		LevelEditorServerSideManager server = cam.Add<LevelEditorServerSideManager>();

		// Each manager gets its own root object, so Host can find it by name through
		// GameObject.Find.
		Obj("LevelManager").Add<LevelManager>();
		Obj("FileManager").Add<FileManager>();
		Obj("ServerSideManager").Add<ServerSideManager>();
		Obj("GameManager").Add<GameManager>();
		Sfx();

		items.tableBG = Obj("TableBG").transform;
		items.tableBG.gameObject.Add<SpriteRenderer>().sprite = Spr("Table");
		// The cell prefab and tile prefab come from Build.Prefab's cache. They are made on the
		// first scene build and reused on every later load of this scene.
		items.cellsBG = CellPrefab();
		items.tile = EditorTilePrefab();
		// Spr caches by name, so these are the same Sprite objects the board tile and
		// BoardManager.spriteTypes use. For example, "WOOD_NIL" is the TileSprites entry for WOOD
		// with colour NIL.
		items.ice = Spr("ICE");
		items.crystal1 = Spr("CRYSTAL_1");
		items.crystal2 = Spr("CRYSTAL_2");
		items.crystal3 = Spr("CRYSTAL_3");
		items.stone1 = Spr("STONE_1");
		items.stone2 = Spr("STONE_2");
		items.stone3 = Spr("STONE_3");
		items.stone4 = Spr("STONE_4");
		items.stone5 = Spr("STONE_5");
		items.wood = Spr("WOOD_NIL");
		items.flower = Spr("FLOWER_NIL");
		items.honeypot = Spr("HONEYPOT_NIL");
		items.whirlpool = Spr("WHIRLPOOL_NIL");
		items.empty = Spr("EMPTY_NIL");
		items.emptyBlocker = Spr("EMPTY_BLOCKER_NIL");
		items.grass = Spr("GRASS");
		items.grassStart = Spr("GRASS_START");
		items.grassEnd = Spr("GRASS_END");
		// 1×1 blank textures for the tooltip backgrounds.
		editor.toolTipTextLeftBG = new Texture2D(1, 1);
		editor.toolTipTextRightBG = new Texture2D(1, 1);

		GameObject canvas = Obj("EditorCanvas");
		// Several groups below reuse child names, such as "PineApple" under both Probabilities and
		// Counts. The parent keeps their paths apart for Host's press and type commands, for
		// example "EditorCanvas/Counts/PineApple".
		GameObject f = Obj("Form", canvas);
		form.levelNum = Txt("LevelNum", f);
		form.cityName = Txt("CityName", f);
		form.levelName = Field("LevelName", f);
		form.numOfMoves = Field("Moves", f);
		form.isRandomised = Tgl("Randomised", f, false);
		// The listener ignores the new value and calls setIsRandomised. Host's press flips isOn,
		// which raises onValueChanged and so reaches this call.
		form.isRandomised.onValueChanged.AddListener(on => form.setIsRandomised());
		// The objective text starts as "TARGET_SCORE".
		form.levelObjectiveText = Txt("Objective", f, "TARGET_SCORE");
		GameObject p = Obj("Probabilities", canvas);
		form.itemPineApple = Field("PineApple", p);
		form.itemStrawBerry = Field("StrawBerry", p);
		form.itemOrange = Field("Orange", p);
		form.itemBlueBerry = Field("BlueBerry", p);
		form.itemWater = Field("Water", p);
		form.itemMango = Field("Mango", p);
		form.itemBeetRoot = Field("BeetRoot", p);
		form.itemWhirlPool = Field("WhirlPool", p);
		form.itemCandy = Field("Candy", p);
		form.itemHLine = Field("HLine", p);
		form.itemVLine = Field("VLine", p);
		form.itemButterFly = Field("ButterFly", p);
		form.itemBubble = Field("Bubble", p);
		form.itemPaw = Field("Paw", p);
		form.itemHoneyPot = Field("HoneyPot", p);
		form.itemFlower = Field("Flower", p);
		form.itemWood = Field("Wood", p);
		GameObject w = Obj("WaterShower", canvas);
		form.waterMeter = Field("Meter", w);
		form.multiplier = Field("Multiplier", w);
		GameObject c = Obj("Counts", canvas);
		form.pineAppleCount = Field("PineApple", c);
		form.strawBerryCount = Field("StrawBerry", c);
		form.blueBerryCount = Field("BlueBerry", c);
		form.waterCount = Field("Water", c);
		form.mangoCount = Field("Mango", c);
		form.beetRootCount = Field("BeetRoot", c);
		form.orangeCount = Field("Orange", c);
		form.honeyPotCount = Field("HoneyPot", c);
		form.flowerCount = Field("Flower", c);
		form.woodCount = Field("Wood", c);
		form.hiddenGemsField = Field("HiddenGems", c);
		GameObject r = Obj("Rewards", canvas);
		form.numOfGold = Field("Gold", r);
		form.numOfGems = Field("Gems", r);
		GameObject s = Obj("Scores", canvas);
		form.targetScorePoints = Field("Target", s);
		form.silverMasteryFactorPoints = Field("Silver", s);
		form.goldMasteryFactorPoints = Field("Gold", s);

		// popups
		GameObject save = editor.saveLevelConfirmationPopup = Obj("saveLevelConfirmationPopup", canvas, false);
		// All popups start inactive, so Host reports them as inactive until a button's listener
		// activates them.
		GameObject saved = editor.savedToServerPopup = Obj("savedToServerPopup", canvas, false);
		GameObject delete = Obj("deleteLevelConfirmationPopup", canvas, false);
		GameObject create = form.createNewLevelPopup = Obj("createNewLevelPopup", canvas, false);
		GameObject saveAs = Obj("saveAsNewLevelPopup", canvas, false);
		GameObject prob = form.probabilityPopup = Obj("probabilityPopup", canvas, false);
		Txt("ServerTypeSelectedText", save);
		// Listeners run in the order they were added. This one hides the confirmation, shows the
		// result popup and disables its OK button before the server call runs. Until OK is made
		// interactable again, Host's press on it returns "not interactable".
		Btn("Yes", save, () => save.SetActive(false), () => saved.SetActive(true), () => server.okBtn.interactable = false, server.fnSaveLevelDataToServer);
		Btn("No", save, () => save.SetActive(false));
		Txt("savedToServerText", saved, "...");
		// okBtn is assigned only here, after the lambdas that use it. This works because those
		// lambdas read server.okBtn when clicked, not when built.
		server.okBtn = Btn("OK", saved, form.fnResetStatusText, () => saved.SetActive(false));
		Txt("deletefromServerTxt", delete);
		Btn("Yes", delete, () => delete.SetActive(false), () => saved.SetActive(true), () => server.okBtn.interactable = false, server.fnDeleteLevelDataFromServer);
		Btn("No", delete, () => delete.SetActive(false));
		Txt("LevelNameText", create);
		Field("NewLevelName", create);
		// The new-level form starts with a default size of 9 rows by 9 columns.
		Field("Rows", create, "9");
		Field("Columns", create, "9");
		Btn("Create", create, form.fnCreateNewLevel);
		Btn("Cancel", create, () => create.SetActive(false));
		Btn("Yes", saveAs, form.fnSaveAsNewLevel);
		Btn("No", saveAs, () => saveAs.SetActive(false));
		Txt("InfoText", prob);
		Btn("OK", prob, () => prob.SetActive(false));

		GameObject t = Obj("Tools", canvas);
		Btn("Play", t, form.playLevel);
		// Submit and Export show the result popup first, then run the form's action.
		Btn("Submit", t, () => saved.SetActive(true), form.fnSubmitLevelData);
		Btn("Save", t, () => save.SetActive(true), server.fnSaveLevelDataConfirmation);
		Btn("Delete", t, () => delete.SetActive(true), form.fnDeleteLevelDataConfirmation);
		Btn("Export", t, () => saved.SetActive(true), form.fnExportLevelJSONToLocal);
		Btn("NewLevel", t, form.ShowNewLevelPopup);
		Btn("SaveAsNew", t, () => saveAs.SetActive(true));
		Btn("RandomJewels", t, items.fnGenerateRandomJewels);
		Btn("ResetJewels", t, items.fnGenerateResetJewels);
		Btn("RandomizeFormation", t, items.fnRandomizeBoardFormation);
		Btn("ResetFormation", t, items.fnResetBoardFormation);

		// staging/production choice: each button's UIManager is handed the button's name
		GameObject sv = Obj("Server", canvas);
		// A C# foreach variable is fresh on each pass, so each lambda keeps its own name: the
		// Staging button passes "Staging" and the Production button passes "Production".
		foreach (string name in new[] { "Staging", "Production" })
		{
			Button b = Btn(name, sv);
			// Each server button gets its own UIManager component, separate from any scene-wide
			// one.
			UIManager ui = b.gameObject.Add<UIManager>();
			b.onClick.AddListener(() => ui.fnSetServerType(name));
		}

		GameObject list = Obj("LevelList", canvas);
		DynamicLevelListGeneration lists = list.Add<DynamicLevelListGeneration>();
		lists.container = Obj("Content", list);
		lists.parent = list;
		lists.scrollBar = Obj("ScrollBar", list);
		lists.targetScore = Spr("OBJ_TARGET_SCORE");
		lists.crystal = Spr("OBJ_CRYSTAL");
		lists.ice = Spr("OBJ_ICE");
		lists.rabbit = Spr("OBJ_RABBIT");
		lists.hiddenObj = Spr("OBJ_HIDDEN");
		lists.ingredients = Spr("OBJ_INGREDIENTS");
		lists.fruit = Spr("OBJ_FRUIT");
		// The LevelItem prefab is made once and cached, so this lambda, including its click
		// listener, runs only on the first build of this scene.
		lists.levelPrefab = Prefab("LevelItem", item =>
		{
			Txt("Text", item);
			Img("Objective 1", item);
			Img("Objective 2", item);
			item.Add<Image>();
			LevelDataSelection sel = item.Add<LevelDataSelection>();
			item.Add<Button>().onClick.AddListener(sel.setLevelDataFromButton);
		});
		// The Jungle city button fills the level list with that city's levels.
		Btn("Jungle", Obj("Cities", canvas), () => lists.handleCityWiseLevelList("Jungle"));

		// the items to place: basic elements, specials and obstacles (middle layer), crystals and rabbit path (bottom), ice (top)
		GameObject inv = Obj("Inventory", canvas);
		// Each Items value becomes a basic element in the middle layer. Its colour comes from
		// fnEnumValForColors applied to the value's name.
		foreach (Items it in Enum.GetValues(typeof(Items)))
			Item(inv, editor, it.ToString(), "MiddleLayer", TileType.BASIC_ELEMENT, LevelEditor.fnEnumValForColors(it.ToString()));
		foreach (TileType tt in new[] { TileType.H_LINE_BOMB, TileType.V_LINE_BOMB, TileType.BUBBLE_BOMB_I, TileType.CANDY, TileType.BUTTERFLY, TileType.PAW, TileType.WHIRLPOOL, TileType.FLOWER, TileType.WOOD, TileType.HONEYPOT, TileType.EMPTY })
			Item(inv, editor, tt.ToString(), "MiddleLayer", tt, TileColor.NIL);
		// Each inventory item is a TileType plus flags set on the returned LevelEditorTile.
		// Examples are a blocker, stone layers 1 to 5, crystal layers 1 to 3, and rabbit-path
		// flags.
		Item(inv, editor, "Blocker", "MiddleLayer", TileType.EMPTY_BLOCKER, TileColor.NIL).isBlocker = true;
		for (int i = 1; i <= 5; i++)
			Item(inv, editor, "Stone" + i, "MiddleLayer", TileType.STONE, TileColor.NIL).stoneLayer = i;
		for (int i = 1; i <= 3; i++)
			Item(inv, editor, "Crystal" + i, "BottomLayer", TileType.BASIC_ELEMENT, TileColor.NIL).crystalLayer = i;
		Item(inv, editor, "RabbitPath", "BottomLayer", TileType.BASIC_ELEMENT, TileColor.NIL).isRabbitPath = true;
		LevelEditorTile start = Item(inv, editor, "RabbitPathStart", "BottomLayer", TileType.BASIC_ELEMENT, TileColor.NIL);
		// The chained assignment sets isRabbitPathStart and isRabbitPath to true together. The end
		// item does the same on the next lines.
		start.isRabbitPath = start.isRabbitPathStart = true;
		LevelEditorTile end = Item(inv, editor, "RabbitPathEnd", "BottomLayer", TileType.BASIC_ELEMENT, TileColor.NIL);
		end.isRabbitPath = end.isRabbitPathEnd = true;
		Item(inv, editor, "Ice", "TopLayer", TileType.BASIC_ELEMENT, TileColor.NIL).hasIce = true;
		// The three layer arrays are gathered after every item exists. Each array follows child
		// order, so the buttons in each one keep the order they were created above.
		items.boardMiddleLayerElements = Layer(inv, "MiddleLayer");
		items.boardBottomLayerElements = Layer(inv, "BottomLayer");
		items.boardTopLayerElements = Layer(inv, "TopLayer");
	}

	// An inventory item: a button that selects its LevelEditorTile as the item to place; its tag names its layer.
	static LevelEditorTile Item(GameObject inv, LevelEditor editor, string name, string layer, TileType type, TileColor color)
	{
		// The layer is stored as the button's tag, which Layer filters on later.
		Button b = Btn(name, inv);
		b.gameObject.tag = layer;
		// The lambda captures this call's own button, so each item passes its own object to
		// onChangeCurrTile.
		b.onClick.AddListener(() => editor.onChangeCurrTile(b.gameObject));
		LevelEditorTile t = b.gameObject.Add<LevelEditorTile>();
		t.type = type;
		t.color = color;
		return t;
	}

	/// <summary>
	/// Layer looks only at inv's direct children, where Btn places every item, and keeps those
	/// tagged with layer.
	/// </summary>
	static GameObject[] Layer(GameObject inv, string layer)
	{
		var list = new System.Collections.Generic.List<GameObject>();
		foreach (Transform item in inv.transform)
			if (item.CompareTag(layer))
				list.Add(item.gameObject);
		return list.ToArray();
	}
}
