// J2 lobby, J3 level map, J4 level info popup, J12 inventory, J13 settings, J14 popups and navigation, J15 posters:
// MainScene as the example builds it, driven by button presses and keys.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreensTests
{
	// Three levels; level 2 has two goals (red elements, ice), the others a score goal.
	static string ThreeLevels()
	{
		LevelData two = Levels.Level(2, Levels.NoMatchRows(), 25, Levels.Goal(ObjectiveType.COLLECT_ELEMENTS, 10, TileType.BASIC_ELEMENT, TileColor.RED), Levels.Goal(ObjectiveType.CLEAR_ICE, 5));
		return Levels.Json(Levels.Level(1, Levels.NoMatchRows()), two, Levels.Level(3, Levels.NoMatchRows()));
	}

	// A new world (a restart of the game with keepData), without the last world's event handlers.
	static void Fresh(bool keepData = false)
	{
		World.Fresh(keepData);
	}

	// Loads MainScene and waits for the level list.
	static void Start(int levels = 3)
	{
		World.Run("load MainScene");
		Assert.True(Engine.RunUntil(() => LevelManager.instance.levelDataList.Count == levels, 10f));
	}

	static void ToMap()
	{
		World.Run("press FSMManager/LobbyScreenState/PlayAsGuest");
		World.Run("wait 0.5");
	}

	static string State() => GameObject.Find("FSMManager").GetComponent<FSM>().CurrentState.name;

	static GameObject Find(string path) => GameObject.Find(path);

	/// <summary>
	/// GameObject.Find returns only active objects, so an object that exists but is inactive counts
	/// as not active here.
	/// </summary>
	static bool Active(string path) => GameObject.Find(path) != null;

	/// <summary>
	/// Takes the AudioSource at the index of Clip.Button among SFXManager's sources; the tests
	/// compare its playCount before and after a press to count button sounds.
	/// </summary>
	static AudioSource ButtonSound() => GameObject.Find("SFXManager").GetComponents<AudioSource>()[(int)Clip.Button];

	[Fact]
	public void LobbyButtonsOpenTheLevelMapWithTheButtonSound()
	{
		// Both lobby buttons get the same checks, each in a new world with its own server; the
		// using declaration disposes that server at the end of each pass.
		foreach (string button in new[] { "PlayAsGuest", "PlayWithFacebook" })
		{
			Fresh();
			using var server = new Server(ThreeLevels());
			Start();
			int sounds = ButtonSound().playCount;
			World.Run("press FSMManager/LobbyScreenState/" + button);
			Assert.Equal("LevelMapScreenState", State());
			Assert.Equal(sounds + 1, ButtonSound().playCount);
			World.Run("wait 0.5");
			// After the 0.5 s wait the lobby canvas and its camera must both be gone, not just
			// hidden behind the map.
			Assert.False(Active("LobbyCanvas") || Active("LobbyMainCamera"));
			Assert.Empty(World.Errors());
		}
	}

	[Fact]
	public void MapUnlocksPlayedAndNextLevelsMarksTheCurrentOneAndShowsStars()
	{
		Fresh();
		using var server = new Server(ThreeLevels());
		Start();
		Assert.Equal(3, UserProfileData.Instance.userPlayedLevelData.Count);
		// With 2 stars on level 1 and maxLevelCompleted 1, the expected map is: levels 1 and 2
		// playable, level 3 locked, the user marker on level 2, and level 1 filling Star1 and
		// Star2 but not Star3.
		UserProfileData.Instance.userPlayedLevelData[0].starsEarned = 2;
		UserProfileData.Instance.userPlayedLevelData[0].wasPlayed = true;
		UserProfileData.Instance.maxLevelCompleted = 1;
		ToMap();
		Button[] buttons = Enumerable.Range(1, 3).Select(n => Find("Levels/" + n + "/Button").GetComponent<Button>()).ToArray();
		Assert.Equal(new[] { true, true, false }, buttons.Select(b => b.interactable));
		Assert.False(Active("Levels/1/UserImage") || Active("Levels/3/UserImage"));
		Assert.True(Active("Levels/2/UserImage"));
		Assert.Equal(new[] { true, true, false }, Enumerable.Range(1, 3).Select(i => Active("Levels/1/Stars/Star" + i + "/Fill")));
		// Level 2 has not been played, so its star row stays hidden.
		Assert.False(Active("Levels/2/Stars"));
		Assert.Empty(World.Errors());
	}

	[Fact]
	public void TappingALevelSelectsItAndOpensItsInfoPopup()
	{
		Fresh();
		using var server = new Server(ThreeLevels());
		Start();
		UserProfileData.Instance.maxLevelCompleted = 1;
		UserProfileData.Instance.userPlayedLevelData[0].starsEarned = 2;
		ToMap();
		// Level 3 is locked, so pressing it must open no popup.
		World.Run("press Levels/3/Button");
		Assert.False(Active("LevelInfoPopUp"));
		World.Run("press Levels/2/Button");
		Assert.Equal(2, LevelData.Instance.levelNo);
		Assert.Equal("Level 2", Find("LevelInfoPopUp/LevelNo").GetComponent<Text>().text);
		// Level 2 has two goals, so the score target row is hidden and one icon per goal is shown,
		// in goal order: red elements, then ice.
		Assert.False(Active("LevelInfoPopUp/TargetScore"));
		Image[] goals = Find("LevelInfoPopUp/Goals").GetComponentsInChildren<Image>();
		Assert.Equal(new[] { "RED", "ICE" }, goals.Select(g => g.transform.parent.name));
		Assert.Equal(new[] { "UIIcons/RED_1", "UIIcons/ICE_1" }.Select(p => Resources.Load<Sprite>(p)), goals.Select(g => g.sprite));
		World.Run("press LevelInfoPopUp/Close");
		World.Run("press Levels/1/Button");
		Assert.Equal("Level 1", Find("LevelInfoPopUp/LevelNo").GetComponent<Text>().text);
		// Level 1 has only a score goal, so the target row shows instead; these are the values the
		// popup is expected to show for it.
		Assert.Equal("100", Find("LevelInfoPopUp/TargetScore/Target").GetComponent<Text>().text);
		Assert.Equal("in 20 Moves", Find("LevelInfoPopUp/TargetScore/Moves").GetComponent<Text>().text);
		// The 2 stars earned on level 1 fill the first two of the popup's three stars.
		Assert.Equal(new[] { true, true, false }, Enumerable.Range(1, 3).Select(i => Active("LevelInfoPopUp/Stars/Star" + i + "/Fill")));
		Assert.Empty(World.Errors());
	}

	static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;

	[Fact]
	public void InventoryIsShownWrittenOnFirstStartReadOnTheNextAndPricesReset()
	{
		Fresh();
		using var server = new Server(ThreeLevels());
		Start();
		ToMap();
		// On a first start the top bar shows 100 gold, 500 gems and 5 lives, and the inventory
		// file is written into the data folder.
		Assert.Equal(new[] { "100", "500", "5" }, new[] { "Gold", "Gems", "Lives" }.Select(t => Text("TopBar/" + t)));
		Assert.True(File.Exists(Path.Combine(World.DataPath, GameConstants.INVENTORY_DATA_FILE)));
		InventoryManager.instance.Gold = 250;
		InventoryManager.instance.Lives = 3;
		Assert.Equal("250", Text("TopBar/Gold"));
		Engine.Pause(true);

		// The restart keeps the data folder, so the 250 gold and 3 lives set before it must come
		// back, while the gems stay at 500.
		Fresh(keepData: true);
		Start();
		ToMap();
		Assert.Equal(new[] { "250", "500", "3" }, new[] { "Gold", "Gems", "Lives" }.Select(t => Text("TopBar/" + t)));
		InventoryData data = InventoryData.Instance;
		// The current shovel price reads 0 after loading; ResetPowerUpPrices must set every
		// current price to its base price.
		Assert.Equal(0, data.currentShovelPrice);
		InventoryManager.instance.ResetPowerUpPrices();
		Assert.Equal(new[] { data.coconutPrice, data.shovelPrice, data.magicSwapPrice, data.whirlpoolPrice, data.lightningPrice, data.extraLivesprice },
			new[] { data.currentCoconutPrice, data.currentShovelPrice, data.currentMagicSwapPrice, data.currentWhirlpoolPrice, data.currentLightningPrice, data.currentExtraLivesprice });
		Assert.Empty(World.Errors());
	}

	/// <summary>
	/// The settings button only appears once the toggle has opened the panel, so the 0.3 s wait
	/// must come before pressing it.
	/// </summary>
	static void OpenSettings()
	{
		World.Run("press SettingsToggle");
		World.Run("wait 0.3");
		World.Run("press SettingsButton");
		World.Run("wait 0.1");
		Assert.True(Active("SettingsPopUp"));
	}

	[Fact]
	public void SoundAndMusicTogglesAreKeptAndObeyedTutorialAndPanelWorkQuitEndsTheRun()
	{
		Fresh();
		using var server = new Server(ThreeLevels());
		Start();
		ToMap();
		AudioSource music = GameObject.Find("BGMusicManager").GetComponent<AudioSource>();
		Assert.True(music.isPlaying);
		OpenSettings();
		// On the map the popup offers the Facebook connection and no Quit; inside a level, further
		// down, it is the other way round.
		Assert.True(Active("SettingsPopUp/FacebookConnect") && !Active("SettingsPopUp/Quit"));
		World.Run("press SettingsPopUp/Sound");
		World.Run("press SettingsPopUp/Music");
		Assert.True(Active("SettingsPopUp/Sound/SoundOff") && Active("SettingsPopUp/Music/MusicOff"));
		Assert.False(music.isPlaying);

		// Sound and music were switched off before this restart, so both must still be off: no
		// music plays and the lobby press makes no button sound.
		Fresh(keepData: true);
		Start();
		music = GameObject.Find("BGMusicManager").GetComponent<AudioSource>();
		Assert.False(music.isPlaying);
		ToMap();
		Assert.Equal(0, ButtonSound().playCount);
		OpenSettings();
		Assert.True(Active("SettingsPopUp/Sound/SoundOff") && Active("SettingsPopUp/Music/MusicOff"));
		World.Run("press SettingsPopUp/Sound");
		World.Run("press SettingsPopUp/Music");
		Assert.False(Active("SettingsPopUp/Sound/SoundOff") || Active("SettingsPopUp/Music/MusicOff"));
		Assert.True(music.isPlaying);
		// Once sound is back on, exactly one button sound has been counted.
		Assert.Equal(1, ButtonSound().playCount);

		World.Run("press SettingsPopUp/HowToPlay");
		Assert.False(Active("SettingsPopUp"));
		Assert.True(Active("TutorialPopUp/Page1"));
		World.Run("press TutorialPopUp/Next");
		Assert.True(Active("TutorialPopUp/Page2") && !Active("TutorialPopUp/Page1"));
		World.Run("press TutorialPopUp/Next");
		Assert.True(Active("TutorialPopUp/Page3"));
		// On the third and last tutorial page the Next button reads Play, and pressing it closes
		// the tutorial.
		Assert.Equal("Play", Text("TutorialPopUp/Next/Text"));
		World.Run("press TutorialPopUp/Next");
		Assert.False(Active("TutorialPopUp"));

		// the panel: its toggle closes it, so does a tap on the panel itself
		World.Run("press SettingsToggle");
		World.Run("wait 0.3");
		// The panel is still open from OpenSettings, so this first toggle press closes it.
		Assert.False(Active("SettingsButton") || Active("MailButton") || Active("SettingsPanel"));
		World.Run("press SettingsToggle");
		World.Run("wait 0.3");
		Assert.True(Active("SettingsButton") && Active("MailButton") && Active("SettingsPanel"));
		World.Run("press SettingsPanel");
		World.Run("wait 0.3");
		// A tap on the panel closes it and also turns its toggle off, so the next toggle press
		// opens it again.
		Assert.False(Active("SettingsButton") || Active("SettingsPanel") || GameObject.Find("SettingsToggle").GetComponent<Toggle>().isOn);

		// in a level the settings offer quit
		World.Run("press Levels/1/Button");
		World.Run("press LevelInfoPopUp/Play");
		World.Run("wait 1");
		Assert.Equal("MainGamePlayScreenState", State());
		OpenSettings();
		Assert.True(Active("SettingsPopUp/Quit") && !Active("SettingsPopUp/FacebookConnect"));
		World.Run("press SettingsPopUp/Quit");
		World.Run("wait 0.5");
		// Quit leaves the level by asking the engine to quit, not by returning to the map.
		Assert.True(Engine.quitRequested);
		Assert.Empty(World.Errors());
	}

	// A PNG header of a w x h image (the size is what the engine reads of it).
	static byte[] Png(int w, int h) => new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R',
		0, 0, 0, (byte)w, 0, 0, 0, (byte)h, 8, 6, 0, 0, 0, 0, 0, 0, 0 };

	/// <summary>
	/// The poster sprites the handler has loaded, by key.
	/// </summary>
	static Dictionary<string, Sprite> Posters() => GameObject.Find("PostersDownloadHandler").GetComponent<PostersDownloadHandler>().postersSpriteDict;

	[Fact]
	public void PostersAreDownloadedOnceIntoTheDataFolderAndStoredFilesServeWhenTheServerIsDown()
	{
		Fresh();
		// Twenty-four levels are served, and Start(24) waits until all of them are loaded.
		string levels = Levels.Json(Enumerable.Range(1, 24).Select(n => Levels.Level(n, Levels.NoMatchRows())).ToArray());
		using (var server = new Server(levels))
		{
			File.WriteAllBytes(Path.Combine(server.PostersDir, "a.png"), Png(3, 2));
			File.WriteAllBytes(Path.Combine(server.PostersDir, "b.png"), Png(4, 5));
			Start(24);
			Assert.True(Engine.RunUntil(() => Posters().Count == 2, 10f));
			// The test expects a.png (3 x 2) under key "4" and b.png (4 x 5) under key "5".
			Assert.Equal(new[] { 3f, 4f }, new[] { "4", "5" }.Select(k => Posters()[k].rect.width));
			// The downloaded poster is stored in the data folder as "Poster 5", byte for byte as
			// the server sent it.
			Assert.Equal(Png(4, 5), File.ReadAllBytes(Path.Combine(World.DataPath, "Poster 5")));

			// a second start downloads nothing: the server's newer file is not fetched
			File.WriteAllBytes(Path.Combine(server.PostersDir, "b.png"), Png(9, 9));
			// The proxy variable points at the still-running server; saving it before Fresh and
			// setting it again afterwards keeps the second start pointed there.
			string proxy = System.Environment.GetEnvironmentVariable("http_proxy");
			Fresh(keepData: true);
			System.Environment.SetEnvironmentVariable("http_proxy", proxy);
			Start(24);
			Assert.True(Engine.RunUntil(() => Posters().Count == 2, 10f));
			// The sprite keeps the stored 4-pixel width, although the server now holds a 9 x 9
			// file.
			Assert.Equal(4f, Posters()["5"].rect.width);
			Assert.Equal(Png(4, 5), File.ReadAllBytes(Path.Combine(World.DataPath, "Poster 5")));
		}
		// the server down: the levels come from the cache, the posters from the stored files
		Fresh(keepData: true);
		Start(24);
		Assert.True(Engine.RunUntil(() => Posters().ContainsKey("4"), 10f));
		Assert.Equal(2f, Posters()["4"].rect.height);
		Assert.Empty(World.Errors());
	}

	static void PlayLevel(int n)
	{
		World.Run("press Levels/" + n + "/Button");
		World.Run("press LevelInfoPopUp/Play");
		World.Run("wait 0.5");
		Assert.Equal("MainGamePlayScreenState", State());
	}

	[Fact]
	public void PopupButtonsBackButtonToastAndMailDoWhatTheySay()
	{
		Fresh();
		using var server = new Server(ThreeLevels());
		Start();
		ToMap();
		// the back button closes the open popup; in a level it asks to quit: No stays, Yes goes to the map
		World.Run("press Levels/1/Button");
		// With only the level info popup open, escape closes it.
		World.Run("key escape");
		Assert.False(Active("LevelInfoPopUp"));
		PlayLevel(1);
		// Inside a level, escape opens the quit prompt instead.
		World.Run("key escape");
		Assert.True(Active("LevelQuitPopUp"));
		World.Run("press LevelQuitPopUp/No");
		Assert.False(Active("LevelQuitPopUp"));
		World.Run("key escape");
		World.Run("press LevelQuitPopUp/Yes");
		Assert.Equal("LevelMapScreenState", State());

		// out of moves: Close leads to the level failed flow (the level's info popup again), Quit to the map
		PlayLevel(1);
		// With no moves left, GameOver opens the out-of-moves popup.
		GUIManager.instance.MoveCounter = 0;
		GUIManager.instance.GameOver();
		World.Run("press OutOfMovesPopUp/Close");
		World.Run("wait 1");
		Assert.False(Active("OutOfMovesPopUp"));
		Assert.Equal("Level 1", Text("LevelInfoPopUp/LevelNo"));
		World.Run("press LevelInfoPopUp/Play");
		World.Run("wait 0.5");
		// Replaying the failed level restores its 20 moves.
		Assert.Equal("20", Text("HUD/Moves"));
		GUIManager.instance.GameOver();
		World.Run("press OutOfMovesPopUp/Quit");
		Assert.Equal("LevelMapScreenState", State());

		// level complete: Replay plays it again, Next opens the next level's info popup on the map, Close goes to the map
		foreach (string button in new[] { "Replay", "Next", "Close" })
		{
			PlayLevel(1);
			GUIManager.instance.MoveCounter = 3;
			BoardManager.instance.winBonusClear = true;
			GUIManager.instance.StartCoroutine(GUIManager.instance.LevelComplete(1, 150, 1));
			World.Run("wait 2.1");
			// Each pass waits 2.1 s so the level complete panel is up before the button is
			// pressed.
			World.Run("press LevelCompletePanel/" + button);
			World.Run("wait 0.5");
			Assert.False(Active("LevelCompletePanel"));
			if (button == "Replay")
			{
				Assert.Equal("MainGamePlayScreenState", State());
				Assert.Equal("20", Text("HUD/Moves"));
				World.Run("key escape");
				World.Run("press LevelQuitPopUp/Yes");
			}
			Assert.Equal("LevelMapScreenState", State());
			// Only Next leaves an info popup open on the map; it is closed so the next pass starts
			// from a clean map.
			Assert.Equal(button == "Next", Active("LevelInfoPopUp"));
			if (button == "Next")
			{
				Assert.Equal("Level 2", Text("LevelInfoPopUp/LevelNo"));
				World.Run("press LevelInfoPopUp/Close");
			}
		}

		// a toast in the chosen language, cleared after 2 s
		PlayerPrefs.SetString("SLanguageL", "French");
		// The toast text is looked up by the key NoInternet in the language stored under
		// SLanguageL, which is French here.
		GameObject.Find("PopupCanvas").GetComponent<ToastMessageHandler>().SetToastMessage("NoInternet");
		Assert.Equal("Pas de connexion internet", Text("ToastPanel/Message"));
		World.Run("wait 2.1");
		// The toast panel is gone once 2 s have passed.
		Assert.False(Active("ToastPanel"));

		// the support mail opens the mail composer
		int mails = SupportMailComposer.requests;
		World.Run("press SettingsToggle");
		World.Run("wait 0.3");
		World.Run("press MailButton");
		World.Run("wait 0.5");
		Assert.Equal(mails + 1, SupportMailComposer.requests);
		Assert.Empty(World.Errors());
	}

	// UIManager's methods that buttons call and no scene button of the example reaches (the others are pressed above).
	[Fact]
	public void UIManagerButtonMethodsDoTheirWork()
	{
		Fresh();
		using var server = new Server(ThreeLevels());
		Start();
		ToMap();
		UIManager ui = UIManager.instance;
		GameObject tutorial = GameObject.Find("PopupCanvas").transform.Find("TutorialPopUp").gameObject;
		// first launch: the tutorial shows; LoadMapScene ends the first launch and enters the selected level
		ui.StartTutorial(tutorial);
		World.Run("wait 0.4");
		Assert.True(tutorial.activeSelf);
		World.Run("press TutorialPopUp/Next");
		World.Run("press TutorialPopUp/Next");
		World.Run("press TutorialPopUp/Next");
		World.Run("press Levels/1/Button");
		// Closing the popup keeps level 1 selected, so LoadMapScene enters that level.
		World.Run("press LevelInfoPopUp/Close");
		ui.LoadMapScene();
		World.Run("wait 0.4");
		Assert.False(UserProfileData.Instance.isFirstLaunch);
		Assert.Equal("MainGamePlayScreenState", State());
		ui.StartTutorial(tutorial);
		World.Run("wait 0.4");
		Assert.False(tutorial.activeSelf);

		ui.Buttonpressed(tutorial.GetComponent<Animator>());
		// Buttonpressed puts the given animator into its Pressed state.
		Assert.True(tutorial.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Pressed"));
		World.Run("key escape");
		Assert.True(Active("LevelQuitPopUp"));
		// HidePopUp is given the No button, and the whole quit prompt it sits in closes after the
		// wait.
		ui.HidePopUp(GameObject.Find("LevelQuitPopUp/No"));
		World.Run("wait 0.4");
		Assert.False(Active("LevelQuitPopUp"));

		// the editor's demo play: the power-ups are greyed and cannot be used
		World.Run("load Game");
		UIManager.instance.HandlePowerUpsinDemo();
		Assert.False(GameObject.Find("HUD/Shovel").GetComponent<Button>().interactable || GameObject.Find("HUD/MagicSwitch").GetComponent<Button>().interactable);
		// In the Game scene, HandlePowerUpsinDemo makes the shovel and magic switch buttons
		// unusable and greys the coconut count to 0.7.
		Assert.Equal(new Color(0.7f, 0.7f, 0.7f, 1), GameObject.Find("HUD/CoconutCount").GetComponent<Image>().color);
		Assert.Empty(World.Errors());
	}
}
