// The game's scene "MainScene": managers, the FSM with its lobby, level map and gameplay states, and the popups.
using System;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Besides MainScene's own build, this class's Camera, Managers, Gameplay, BoardFields and Popups
/// are reused by the Game scene, and BoardFields by the level editor.
/// </summary>
public static class MainScene
{
	/// <summary>
	/// The number of level buttons built on the map. With 120, the loop below runs 120 times.
	/// </summary>
	public const int LevelButtons = 120;

	public static void Build()
	{
		Camera();
		PowerUpHandler pu = Managers();
		// The ping address comes from the JUNGLE_PING_ADDRESS environment variable. When that is
		// unset, it falls back to loopback, 127.0.0.1.
		Obj("CheckforNetworkConnection").Add<CheckforNetworkConnection>().pingAddress = Environment.GetEnvironmentVariable("JUNGLE_PING_ADDRESS") ?? "127.0.0.1";
		Obj("PostersDownloadHandler").Add<PostersDownloadHandler>();
		Obj("InventoryManager").Add<InventoryManager>();
		UIManager ui = Obj("UIManager").Add<UIManager>();

		GameObject fsm = Obj("FSMManager");
		fsm.Add<FSM>();
		GameObject lobby = Obj("LobbyScreenState", fsm);
		LobbyScreenPanel lp = lobby.Add<LobbyScreenPanel>();
		// Each lobby button first runs the lobby action, then opens the level map.
		Btn("PlayWithFacebook", lobby, lp.PlayWithFBAccnt, ui.StartLevelMapScene);
		Btn("PlayAsGuest", lobby, lp.PlayAsGuest, ui.StartLevelMapScene);
		// the lobby's own canvas and camera, put away once the map opens (UIManager.StartLevelMapScene)
		Obj("LobbyCanvas").Add<Image>();
		Obj("LobbyMainCamera").Add<Camera>();
		// The level map is deactivated at the end of LevelMap, and gameplay is built inactive.
		// That leaves the lobby as the only active FSM state after building.
		LevelMap(Obj("LevelMapScreenState", fsm), ui);
		Gameplay(Obj("MainGamePlayScreenState", fsm, false), ui, pu, false);
		// Popups gets levelInfo true here, so this scene also gets the level info popup, which the
		// Game scene leaves out.
		Popups(ui, pu, true);
	}

	public static void Camera()
	{
		// Camera.main finds this tagged camera, and Host.Cell uses it to turn a tile's world
		// position into a screen point.
		GameObject cam = Obj("Main Camera");
		cam.transform.position = new Vector3(0, 0, -10);
		cam.tag = "MainCamera";
		cam.Add<Camera>();
	}

	// The managers both game scenes have; the power-ups live on their own object, as the boosters are picked before play.
	public static PowerUpHandler Managers()
	{
		Obj("FileManager").Add<FileManager>();
		LevelManager lm = Obj("LevelManager").Add<LevelManager>();
		lm.crystalHUD = Spr("HUD_CRYSTAL");
		lm.iceHUD = Spr("HUD_ICE");
		lm.carrotHUD = Spr("HUD_CARROT");
		lm.gemHUD = Spr("HUD_GEM");
		Obj("ServerSideManager").Add<ServerSideManager>();
		Obj("GameManager").Add<GameManager>();
		Sfx();
		GameObject music = Obj("BGMusicManager");
		music.Add<AudioSource>();
		music.Add<BGMusicManager>();
		Obj("BackButtonHandler").Add<BackButtonHandler>();
		Obj("LocalizationManager").Add<LocalizationManager>();
		// The PowerUpHandler is returned so Gameplay and Popups can wire the power-up buttons to
		// it.
		return Obj("PowerUpHandler").Add<PowerUpHandler>();
	}

	static void LevelMap(GameObject map, UIManager ui)
	{
		GameObject bar = Obj("TopBar", map);
		// The top bar's texts are handed to UIManager for gems, gold and lives.
		ui.gemsText = Txt("Gems", bar);
		ui.goldText = Txt("Gold", bar);
		ui.lifeText = Txt("Lives", bar);

		// The LevelButton prefab is cached across scene loads, so its make lambda runs only once.
		// It takes nothing from this scene's UIManager.
		GameObject button = Prefab("LevelButton", p =>
		{
			LevelButtonInfo info = p.Add<LevelButtonInfo>();
			info.button = Btn("Button", p).gameObject;
			info.stars = Stars("Stars", p);
			// The stars and user image start hidden on every level button.
			info.stars.SetActive(false);
			Obj("UserImage", p, false).Add<Image>().sprite = Spr("UserImage");
			info.enabled = Spr("LevelEnabled");
			info.disabled = Spr("LevelDisabled");
		});

		PopulateButtons pb = map.Add<PopulateButtons>();
		pb.button = button;
		pb.buttonParent = Obj("Levels", map).transform;
		// made in the editor with the map shown, so each button's label is found
		for (int i = 0; i < LevelButtons; i++)
		{
			pb.InstantiateButtons();
			GameObject b = pb.buttonList[i];
			// The prefab root has no Button, so GetComponentInChildren finds the one on the
			// "Button" child. Because b is declared inside the loop, each listener hands UIManager
			// its own level button.
			b.GetComponentInChildren<Button>().onClick.AddListener(() => ui.SetLevelDataInstance(b));
		}
		map.Add<LevelMapHandler>();
		// The map is deactivated only after its buttons and listeners exist.
		map.SetActive(false);
	}

	// The gameplay screen: background, board (with the singletons that live on it), HUD and the level's popups.
	// editorPlay: the Game scene, where the level editor plays a level and the way out is back to the editor.
	public static void Gameplay(GameObject state, UIManager ui, PowerUpHandler pu, bool editorPlay)
	{
		GameObject bg = Obj("Background", state);
		bg.Add<SpriteRenderer>();
		// The background handler is pointed at its own object.
		bg.Add<LevelBackroundHandler>().background = bg;

		GameObject board = Obj("BoardManager", state);
		BoardFields(board.Add<BoardManager>());
		board.Add<InputManager>();
		board.Add<SwapHandler>();
		AnimationHandler ah = board.Add<AnimationHandler>();
		// Glow sprites are named "TYPE_COLOR_GLOW", one per entry of TileSprites.
		ah.glowSprites = GlowSprites();
		ah.spiralObject = SpritePrefab("Spiral");
		ah.scorePopup = Prefab("ScorePopup", p =>
		{
			p.Add<Animator>();
			Txt("Text", p);
		});
		board.Add<ApplyGravity>();
		board.Add<FillNew>();
		board.Add<HintManager>();
		// The particle-hit sound plays from an AudioSource on its own child of the board.
		board.Add<SoundHandler>().particleHitContainer = Obj("ParticleHit", board).Add<AudioSource>();
		board.Add<SoundManager>();
		Obj("Match", board).Add<AudioSource>();
		Obj("NoMatch", board).Add<AudioSource>();
		board.Add<Match3GemHandler>();
		board.Add<TileBooster>();
		ScreenFxHandler fx = board.Add<ScreenFxHandler>();
		// The flash and wave overlays start inactive under the state.
		fx.flashImage = Obj("Flash", state, false).Add<Image>();
		fx.waveEffect = Obj("Wave", state, false);
		fx.waveEffect.Add<SpriteRenderer>().sprite = Spr("WAVE");
		board.Add<MovingClockHandler>();
		board.Add<ButterflyAnimation>();
		board.Add<CalculatedClear>();
		Obj("Blank", state).Add<Image>();
		Obj("ButterflyVisualz", state).Add<SpriteRenderer>().sprite = Spr("BUTTERFLY_VISUAL");

		GameObject gm = Obj("GUIManager", state);
		GUIManager gui = gm.Add<GUIManager>();
		GameObject hud = Obj("HUD", gm);
		gui.scoreTxt = Txt("Score", hud, "0");
		gui.moveCounterTxt = Txt("Moves", hud, "0");
		// The three HUD stars all use the cached "Star" sprite.
		GameObject[] gameStars = { Img("Star1", hud, Spr("Star")).gameObject, Img("Star2", hud, Spr("Star")).gameObject, Img("Star3", hud, Spr("Star")).gameObject };
		// Set writes gameStars by reflection, which also works when the field isn't public.
		Set(gui, "gameStars", gameStars);
		gui.objectivePanel = Obj("Objectives", hud);
		// The water meter starts inactive, and its drop-count texts are its children.
		gui.waterMeter = Obj("WaterMeter", hud, false);
		gui.currentDropCount = Txt("CurrentDrops", gui.waterMeter);
		gui.maxDropCount = Txt("MaxDrops", gui.waterMeter);
		// The power-up buttons must exist before the loop below, because hud.transform.Find looks
		// them up by name.
		Btn("Shovel", hud, pu.ShovelClicked);
		Btn("Coconut", hud, pu.CoconutClicked);
		Btn("MagicSwitch", hud, pu.MagicSwitchClicked);
		// the power-ups and their count badges, greyed in a demo play (UIManager.HandlePowerUpsinDemo)
		foreach (string p in new[] { "Shovel", "Coconut", "MagicSwitch" })
			ui.powerUpObjects.AddRange(new[] { hud.transform.Find(p), Img(p + "Count", hud, Spr("CountBadge")).transform });
		// Only the Game scene's HUD gets a way back to the editor.
		if (editorPlay)
			Btn("BackToEditor", hud, ui.backToLevelEditor);

		ImpactTextManager impact = gm.Add<ImpactTextManager>();
		impact.impactObject = Obj("ImpactText", gm, false);
		impact.impactObject.Add<SpriteRenderer>();
		// Four impact sprites, from good to fantastic, in this order.
		impact.impactSprites = new[] { Spr("IMPACT_GOOD"), Spr("IMPACT_GREAT"), Spr("IMPACT_AWESOME"), Spr("IMPACT_FANTASTIC") };
		impact.winBonus = Obj("WinBonus", gm, false);
		impact.winBonus.Add<SpriteRenderer>().sprite = Spr("WIN_BONUS");

		gui.levelStartPopUp = Obj("LevelStartPopUp", gm, false);
		gui.goalsParent = Obj("Goals", gui.levelStartPopUp);
		gui.levelCompletePopUp = Obj("LevelCompletePopUp", gm, false);
		Txt("Text", gui.levelCompletePopUp, "Level Complete!");

		// Popup returns an inactive object that already carries a PopUpHandler. The handler is
		// fetched so buttons can call it.
		GameObject done = gui.levelCompletePanel = Popup("LevelCompletePanel", gm);
		PopUpHandler doneHandler = done.GetComponent<PopUpHandler>();
		gui.finalScore = Txt("FinalScore", done);
		gui.yourScoreTxt = Txt("YourScore", done, "Your Score");
		gui.popUpLevelNo = Txt("LevelNo", done);
		gui.stars = Stars("Stars", done);
		GameObject over = gui.gameOverPanel = Popup("OutOfMovesPopUp", gm);
		gui.outOfMovesGoal = Obj("Goals", over);
		GameObject quit = gui.levelQuitPopUp = Popup("LevelQuitPopUp", gm);
		PopUpHandler quitHandler = quit.GetComponent<PopUpHandler>();
		// "No" is added before the branch, so it is the first button on the quit popup in both
		// cases.
		Btn("No", quit, quitHandler.CloseButtonAction);
		// In the Game scene, every way out of the complete, out-of-moves and quit popups goes back
		// to the editor, and there is no "Next" button.
		if (editorPlay)
		{
			Btn("Replay", done, doneHandler.ReplayLevel);
			Btn("Close", done, ui.backToLevelEditor);
			Btn("Close", over, ui.backToLevelEditor);
			Btn("Yes", quit, ui.backToLevelEditor);
		}
		else
		{
			Btn("Next", done, doneHandler.PlayNextLevel);
			Btn("Replay", done, doneHandler.ReplayLevel);
			Btn("Close", done, doneHandler.CloseLevelCompletedPopup);
			Btn("Close", over, () => ui.ClosePopup(over));
			// The out-of-moves popup's own PopUpHandler closes it here.
			Btn("Quit", over, over.GetComponent<PopUpHandler>().CloseOutOfMovesPopUp);
			// "Yes" first closes the quit popup, then quits the gameplay scene.
			Btn("Yes", quit, quitHandler.CloseButtonAction, gui.QuitGamePlayScene);
		}

		// The objective and goal prefabs are made on the first Gameplay call and reused on later
		// scene loads.
		gui.targetObjective = Prefab("TargetScore", p => Txt("Score", p));
		gui.collectibleObjective = Prefab("Collectible", p =>
		{
			Txt("CounterText", p);
			Img("Element", p);
			Img("Checkmark", p, Spr("Checkmark")).gameObject.SetActive(false);
		});
		gui.goalScore = Prefab("GoalScore", p =>
		{
			Txt("Target", p);
			Txt("Moves", p);
		});
		gui.goalCollectible = Prefab("GoalCollectible", p =>
		{
			Txt("CountText", p);
			Img("Image", p);
		});
	}

	// BoardManager's inspector fields; its object gets the "Tiles", "Effects" and dummy-tile parents.
	public static void BoardFields(BoardManager bm)
	{
		GameObject board = bm.gameObject;
		// "Tiles" and "Effects" are made only as named children; no field here refers to them.
		Obj("Tiles", board);
		Obj("Effects", board);
		bm.dummyParent = Obj("Dummies", board).transform;
		// The tile and dummy-tile prefabs come from Build's cache, so every board shares the same
		// two assets.
		bm.targetTile = TilePrefab();
		bm.dummyTile = DummyTilePrefab();
		bm.spriteTypes = TileSprites();
		// Sprs names from 1, so this yields AVU_1 to AVU_9.
		bm.avuCounters = Sprs("AVU_", 9);
		bm.pathStartHRt = Spr("PATH_START_H_RIGHT");
		bm.pathStartHLt = Spr("PATH_START_H_LEFT");
		bm.pathStartVUp = Spr("PATH_START_V_UP");
		bm.pathStartVDown = Spr("PATH_START_V_DOWN");
		bm.pathH = Spr("PATH_H");
		bm.pathV = Spr("PATH_V");
		bm.pathUpRt = Spr("PATH_UP_RIGHT");
		bm.pathDownRt = Spr("PATH_DOWN_RIGHT");
		bm.pathUpLt = Spr("PATH_UP_LEFT");
		bm.pathDownLt = Spr("PATH_DOWN_LEFT");
		bm.smallGem = Spr("GEM_SMALL");
		// largeGem is a prefab holding one renderer, not a sprite.
		bm.largeGem = SpritePrefab("GEM_LARGE");
	}

	// The popups and overlays over every state: settings, tutorial, toast and (in the game) the level info popup.
	public static void Popups(UIManager ui, PowerUpHandler pu, bool levelInfo)
	{
		GameObject canvas = Obj("PopupCanvas");
		GameObject settings = Popup("SettingsPopUp", canvas);
		GameObject tutorial = Popup("TutorialPopUp", canvas);

		// The listener ignores the new value and passes the toggle's own object to SettingsPanel.
		Toggle toggle = Tgl("SettingsToggle", canvas, false);
		toggle.onValueChanged.AddListener(on => ui.SettingsPanel(toggle.gameObject));
		ui.settingsPanel = Obj("SettingsPanel", canvas, false);
		ui.settingsPanel.Add<Image>();
		// The settings panel is itself a button, so a press on it asks UIManager whether settings
		// should stay enabled.
		ui.settingsPanel.Add<Button>().onClick.AddListener(() => ui.checkForSettingsEnable(toggle.gameObject));
		// The settings and mail buttons each get a "Pressed" trigger animator and start inactive.
		// UIManager gets them as settingsPanelElements.
		ui.settingsPanelElements = new[] { Btn("SettingsButton", canvas, () => ui.OpenAnotherPopup(settings)).gameObject, Btn("MailButton", canvas, ui.SendMail).gameObject };
		foreach (GameObject e in ui.settingsPanelElements)
		{
			Engine.AddAnimatorParameters(e.Add<Animator>(), AnimatorControllerParameterType.Trigger, "Pressed");
			e.SetActive(false);
		}

		SettingsHandler sh = settings.Add<SettingsHandler>();
		PopUpHandler shp = settings.GetComponent<PopUpHandler>();
		// SoundOff and MusicOff are children of their buttons, and SettingsHandler gets them as
		// the "off" marks.
		sh.soundOff = Obj("SoundOff", Btn("Sound", settings, sh.SoundButtonAction).gameObject);
		sh.musicOff = Obj("MusicOff", Btn("Music", settings, sh.MusicButtonAction).gameObject);
		Btn("HowToPlay", settings, sh.HowtoPlayButtonAction);
		// The Facebook connect button has no listener here; only its object goes to
		// SettingsHandler.
		sh.fbConnect = Btn("FacebookConnect", settings).gameObject;
		sh.quit = Btn("Quit", settings, ui.ApplicationQuit).gameObject;
		Btn("Close", settings, shp.CloseButtonAction);
		sh.tutorialPopUp = tutorial;

		TutorialHandler th = tutorial.Add<TutorialHandler>();
		th.firstPanel = Obj("Page1", tutorial);
		th.secondPanel = Obj("Page2", tutorial);
		th.thirdPanel = Obj("Page3", tutorial);
		// The "true" makes the search include inactive objects. It returns the "Text" label Btn
		// adds, since the button itself carries no Text.
		th.buttonText = Btn("Next", tutorial, th.NextButtonAction).GetComponentInChildren<Text>(true);

		ToastMessageHandler toast = canvas.Add<ToastMessageHandler>();
		toast.toastPanel = Obj("ToastPanel", canvas, false);
		toast.toastMessage = Txt("Message", toast.toastPanel);
		// The Game scene stops here, so it gets no level info or language popups.
		if (!levelInfo)
			return;

		LevelInfoLoader li = canvas.Add<LevelInfoLoader>();
		GameObject popup = li.levelPopup = Popup("LevelInfoPopUp", canvas);
		PopUpHandler lip = popup.GetComponent<PopUpHandler>();
		li.LevelNoText = Txt("LevelNo", popup);
		GameObject target = Obj("TargetScore", popup);
		li.targetScoreText = Txt("Target", target);
		li.movesText = Txt("Moves", target);
		// The goal template sits under "Goals" and holds an "Icon" image.
		li.goalObject = Obj("Goal", Obj("Goals", popup));
		Img("Icon", li.goalObject);
		li.stars = Stars("Stars", popup);
		li.popup1ClassValue = Txt("ClassValue", popup);
		li.popup1ClassType = Txt("ClassType", popup);
		li.popup2ClassTypeNValue = Txt("ClassTypeNValue", popup);
		li.tutorialArrow = Obj("TutorialArrow", popup, false);
		// Each purchase button has "Count" and "Price" texts next to the "Text" label Btn gives
		// it; only extra lives also gets a "Tick". Host's state output leaves out a button's own
		// label but lists the other texts.
		ui.addExtraLives = Btn("ExtraMoves", popup, ui.ExtraLivesClicked).gameObject;
		ui.extraLivesCount = Txt("Count", ui.addExtraLives);
		ui.extraLivesPrice = Txt("Price", ui.addExtraLives);
		ui.extraLivesTick = Obj("Tick", ui.addExtraLives, false);
		ui.addLightning = Btn("LineBubble", popup, ui.LightningClicked).gameObject;
		ui.lightningCount = Txt("Count", ui.addLightning);
		ui.lightningPrice = Txt("Price", ui.addLightning);
		ui.addWhirlpool = Btn("Whirlpool", popup, ui.WhirlpoolClicked).gameObject;
		ui.whirlPoolCount = Txt("Count", ui.addWhirlpool);
		ui.whirlpoolPrice = Txt("Price", ui.addWhirlpool);
		// Play and Close on the info popup call its own PopUpHandler.
		Btn("Play", popup, lip.PlayButtonAction);
		Btn("Close", popup, lip.CloseButtonAction);
		li.tutorialPanel = tutorial;
		// The language popup is inactive and has only a close button.
		GameObject language = li.languageSelectionPanel = Popup("LanguageSelectionPopup", canvas);
		Btn("Close", language, language.GetComponent<PopUpHandler>().CloseButtonAction);
	}
}
