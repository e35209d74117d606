/*
 * Loads the list of level definitions and sets up one level for play. Level data comes from a
 * server reply, or from a locally saved copy read through FileManager when the reply holds none.
 * When a level number is chosen, the matching entry becomes LevelData.Instance. SetLevelData then
 * resets the per-level state, copies the objectives, fills the cell grid, builds the HUD entries,
 * sets the spawn weights in BoardManager and generates the board. During play the Check methods
 * count objectives down, and objectiveCount reaching zero starts the win sequence once, so they
 * rely on SetLevelData having run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;
using System.Linq;
using Random = UnityEngine.Random;

public class LevelManager : MonoBehaviour {

	/// <summary>
	/// Raised after level data has been loaded, whether it came from the server or from the local
	/// copy.
	/// </summary>
	public static event Action OnLevelDataLoadedEvent;

	/// <summary>
	/// Backing field for the lazy Instance lookup; it is separate from the lowercase instance field
	/// set in Awake.
	/// </summary>
	private static volatile LevelManager _instance;
	/// <summary>
	/// Used only as the lock target for the double-checked lookup in Instance.
	/// </summary>
	private static object lockingObject = new UnityEngine.Object ();

	/// <summary>
	/// Finds the scene's LevelManager on first access and caches it; the second null check inside
	/// the lock stops two callers from both running the search.
	/// </summary>
	public static LevelManager Instance{
		get{
			if (_instance == null) {
				lock (lockingObject) {
					if (_instance == null) {
						_instance = FindObjectOfType<LevelManager> ();
					}
				}
			}
			return _instance;
		}
	}
	private FileManager _fileManager;
	private ServerSideManager _serverSideManager;
	/// <summary>
	/// Set to this component in Awake; the other managers are reached the same way through their
	/// own instance fields.
	/// </summary>
	public static LevelManager instance;
	
	/// <summary>
	/// The HUD sprites are passed to GUIManager when objective entries are created, and again to
	/// DecrementObjectiveCounter to pick the entry to update.
	/// </summary>
	public Sprite crystalHUD;
	public Sprite iceHUD;
	public Sprite carrotHUD;
	public Sprite gemHUD;

	/// <summary>
	/// Indexed [x, y] and rebuilt with the level's size by SetLevelData.
	/// </summary>
	public CellData[,] cells;
	public List<Objectives> objectiveList;
	/// <summary>
	/// StarCalculator reads its thresholds from levelData, not from these three fields.
	/// </summary>
	public int oneStarScore;
	public int twoStarScore;
	public int threeStarScore;

	public int hiddenGemCount;
	
	[HideInInspector]
	public int objectiveCount;
	public bool hasHiddenGems;
	public bool hasWaterShower;
	public int maxWaterCount;
	public int waterMultiplier;
	public bool hasElementObjective = false;
	public bool hasIngredientsObjective = false;
	public bool isCrystalObjective;
	public int noOfMoves = 0;
	[HideInInspector] public string levelDataJson;
	[HideInInspector] public LevelData levelDataJSON;
	[HideInInspector] public LevelData levelData;
	/// <summary>
	/// Filled from the server JSON; setLevelDataClassForLevelNum searches it by levelNo.
	/// </summary>
	[HideInInspector] public List<LevelData> levelDataList = new List<LevelData> ();
	[HideInInspector] public List<LevelData> JungleLevelDataList = new List<LevelData> ();
	
	public int levelNo;
	public List<TileColor> tileColorList;

	[HideInInspector] public LevelState curState = LevelState.REGULAR_PLAY;
	[HideInInspector] public LevelType specialLevel = LevelType.ONE;
	// set once the level is won or lost
	[HideInInspector] public bool levelOutcomeHandled;
	[HideInInspector] public bool hasBomb;
	[HideInInspector] public bool bombMatch;
	[HideInInspector] public bool targetElementMet;
	// special tiles the level's goals collect
	[HideInInspector] public List<TileType> pickUpList = new List<TileType>();
	// running effect coroutines, so the settings layer can reach them
	[HideInInspector] public List<IEnumerator> coroutineList = new List<IEnumerator>();
	// per objective: met, and its HUD entry
	[HideInInspector] public bool[] objectiveIsMet = new bool[0];
	[HideInInspector] public List<GameObject> objectiveGlows = new List<GameObject>();

	// Use this for initialization
	void Awake () {
		Application.targetFrameRate = 50;
		Input.multiTouchEnabled = false;
		instance = GetComponent<LevelManager> ();
	}

	void Start () {
		// Both managers are found by exact GameObject name. The server request only starts the
		// fetch; its result arrives through the events subscribed in OnEnable.
		_fileManager = GameObject.Find ("FileManager").GetComponent<FileManager>();
		_serverSideManager = GameObject.Find ("ServerSideManager").GetComponent<ServerSideManager> ();
		_serverSideManager.getLevelDataFromServer ();
	}

	void OnEnable(){
		// OnEnable runs before Start, so these handlers are attached before the request in Start
		// is sent.
		ServerSideManager.onLevelDataConfigFetchedEvent += LevelDataConfigFetchedFromServer;
		ServerSideManager.onNoLevelDataConfigFetchedEvent += HandleonNoLevelDataConfigFetchedEvent;
		UIManager.OnLevelNumSelectedEvent += setLevelDataClassForLevelNum;
		isCrystalObjective = false;
	}

	/// <summary>
	/// Detaches from the static events so a disabled manager no longer receives level data or level
	/// selections.
	/// </summary>
	void OnDisable(){
		ServerSideManager.onLevelDataConfigFetchedEvent -= LevelDataConfigFetchedFromServer;
		ServerSideManager.onNoLevelDataConfigFetchedEvent -= HandleonNoLevelDataConfigFetchedEvent;
		UIManager.OnLevelNumSelectedEvent -= setLevelDataClassForLevelNum;
	}

	/// <summary>
	/// Fallback path: loads the locally saved level data and still raises the loaded event so
	/// listeners proceed.
	/// </summary>
	void HandleonNoLevelDataConfigFetchedEvent ()
	{
		_fileManager.readLevelDataFromSDCard ();
		if (OnLevelDataLoadedEvent != null) {
			OnLevelDataLoadedEvent ();
		}
	}

	void LevelDataConfigFetchedFromServer (string levelData)
	{
		// The fetch time is stored on every server reply, including replies that turn out to hold
		// no level data.
		PlayerPrefs.SetString ("timestamp_lvl_data", DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss"));
		// A reply without the text "levelNo" is treated as holding no level definitions and falls
		// back to the local copy.
		if (levelData.Contains ("levelNo")) {
			levelDataList = JsonReader.Deserialize<List<LevelData>>(levelData);
			// The raw reply is saved and then read straight back, so the local copy and the loaded
			// data match.
			_fileManager.saveLevelDataToSDCard (levelData);
			_fileManager.readLevelDataFromSDCard ();

			if (OnLevelDataLoadedEvent != null) {
				OnLevelDataLoadedEvent ();
			}
		} else {
			HandleonNoLevelDataConfigFetchedEvent ();
		}
	}
		
	/// <summary>
	/// Linear search in which the last entry with a matching levelNo wins. If none matches, index
	/// stays 0 and the first entry is used; an empty list makes the indexing throw.
	/// </summary>
	public void setLevelDataClassForLevelNum(int level){
		int index = 0;
		for (int i = 0; i < levelDataList.Count; i++) {
			if(level == levelDataList[i].levelNo){
				index = i;
			}
		}

		LevelData.Instance = levelDataList [index];
	}

	public void SetLevelData(LevelData data)
	{
		// Every per-level flag and counter is reset first, so nothing from the previous level
		// carries over.
		hasElementObjective = false;
		hasHiddenGems = false;
		hasIngredientsObjective = false;
		hasWaterShower = false;
		isCrystalObjective = false;
		maxWaterCount = 0;
		waterMultiplier = 0;
		hiddenGemCount = 0;
		curState = LevelState.REGULAR_PLAY;
		specialLevel = LevelType.ONE;
		levelOutcomeHandled = false;
		targetElementMet = false;
		pickUpList = new List<TileType>();

		levelData = data;
		levelNo = levelData.levelNo;
		// Each objective is copied into a new Objectives, so counting targetCounter down during
		// play leaves the level definition's values untouched.
		objectiveList = new List<Objectives>();
		for (int i = 0; i < levelData.objectiveList.Count; i++){
			objectiveList.Add(new Objectives());
			objectiveList[i].objType = levelData.objectiveList[i].objType;
			objectiveList[i].targetCounter = levelData.objectiveList[i].targetCounter;
			objectiveList[i].collectionType = levelData.objectiveList[i].collectionType;
			objectiveList[i].collectionColor = levelData.objectiveList[i].collectionColor;
			objectiveList[i].clearType = levelData.objectiveList[i].clearType;
		}
		
		cells = new CellData[levelData.xSize, levelData.ySize];
		objectiveCount = objectiveList.Count;
		// One slot per objective, all starting false.
		objectiveIsMet = new bool[objectiveList.Count];
		objectiveGlows = new List<GameObject>();

		isCrystalObjective = false;
		int j = 0;
		waterMultiplier = levelData.avusWaterShowerMultiplier;
		maxWaterCount = levelData.avusWaterShowerMeter;
		noOfMoves = levelData.noOfMoves;
		// The five extra moves from the power-up apply once; clearing the flag keeps the next
		// level from getting them too.
		if(PowerUpHandler.instance != null){
			if(PowerUpHandler.instance.extraMovesAdded){
				noOfMoves +=5;
				PowerUpHandler.instance.extraMovesAdded = false;
			}
		}
		GUIManager.instance.MoveCounter = noOfMoves;
		// Since j is 0 here, this only checks that the flat cell list is non-empty. Cells are
		// taken with x outer and y inner, so cells[x, y] is element x * ySize + y; with ySize 3,
		// cells[1, 0] gets element 3.
		if (j < levelData.cells.Count) {
			for (var i = 0; i < levelData.xSize; i++) {
				for (var k = 0; k < levelData.ySize; k++) {
					cells [i, k] = levelData.cells [j];
					j++;
				}
			}
		}

		for(int i=0; i<objectiveList.Count; i++){
			// The child count is taken before the entry is instantiated, so GetChild(hudCount)
			// below is the entry added in this pass.
			int hudCount = GUIManager.instance.objectivePanel.transform.childCount;
			if(objectiveList[i].objType == ObjectiveType.SCORE){
				GUIManager.instance.InstantiateTargetScore(objectiveList[i].targetCounter);
			}
			else if(objectiveList[i].objType == ObjectiveType.CLEAR_CRYSTALS){
				GUIManager.instance.InstantiateCollectible(objectiveList[i].targetCounter, crystalHUD);
				isCrystalObjective = true;
			}
			else if(objectiveList[i].objType == ObjectiveType.CLEAR_ICE){
				GUIManager.instance.InstantiateCollectible(objectiveList[i].targetCounter, iceHUD);
			}
			else if(objectiveList[i].objType == ObjectiveType.COLLECT_ELEMENTS){
				GUIManager.instance.InstantiateCollectible(objectiveList[i].targetCounter, BoardManager.instance.GetTileSprite(objectiveList[i].collectionType, objectiveList[i].collectionColor));
				hasElementObjective = true;
				objectiveList[i].colorGlow = GUIManager.instance.objectivePanel.transform.GetChild(hudCount).Find("CounterText").gameObject;
				objectiveList[i].colorCheckmark = GUIManager.instance.objectivePanel.transform.GetChild(hudCount).Find("Checkmark").gameObject;
				// Only special tile types are added to pickUpList; basic elements are counted
				// through CheckElementCounter directly.
				if(objectiveList[i].collectionType != TileType.BASIC_ELEMENT){
					pickUpList.Add(objectiveList[i].collectionType);
				}
			}
			else if(levelData.objectiveList[i].objType == ObjectiveType.COLLECT_INGREDIENTS){
				GUIManager.instance.InstantiateCollectible(objectiveList[i].targetCounter, BoardManager.instance.GetTileSprite(objectiveList[i].collectionType, objectiveList[i].collectionColor));
				hasIngredientsObjective = true;
			}
			else if(levelData.objectiveList[i].objType == ObjectiveType.HIDDEN_OBJECTS){
				GUIManager.instance.InstantiateCollectible(objectiveList[i].targetCounter, gemHUD);
				hasHiddenGems = true;
				hiddenGemCount = levelData.numOfHiddenGems;
			}
			else if(levelData.objectiveList[i].objType == ObjectiveType.RABBIT_CARROT){
				GUIManager.instance.InstantiateCarrot(carrotHUD);
				// A rabbit objective switches the level to LevelType.TWO and uses a carrot HUD
				// entry instead of a counter.
				specialLevel = LevelType.TWO;
			}
			// Keeps objectiveGlows aligned by index with objectiveList, storing null when an
			// objective created no HUD entry.
			objectiveGlows.Add(GUIManager.instance.objectivePanel.transform.childCount > hudCount ? GUIManager.instance.objectivePanel.transform.GetChild(hudCount).gameObject : null);
		}
		StartCoroutine(GUIManager.instance.LevelStartPopup());

		// This must run before the water check, because it rebuilds tileColorList.
		SetSpawnProbability(levelData.boardElementsFrequency);

		// The water meter is active only when light blue tiles can spawn and an element collection
		// objective exists.
		if(tileColorList.Contains(TileColor.LIGHTBLUE) && hasElementObjective){
			hasWaterShower = true;
			GUIManager.instance.ActivateWaterMeter(maxWaterCount);
		}
		// The board is generated last, after the spawn weights are in place.
		BoardManager.instance.GenerateBoard (levelData.xSize, levelData.ySize);

	}

	/// <summary>
	/// Sets BoardManager's per-sprite spawn weights from the level's frequency list in two passes.
	/// probabilitySum totals every entry's probability, special tiles included. Sprite types the
	/// list does not name keep whatever probability they already had.
	/// </summary>
	public void SetSpawnProbability(List<ElementsProbability> list){
		BoardManager.instance.probabilitySum = 0;
		tileColorList = new List<TileColor>();
		for(int i=0; i < list.Count; i++){
			BoardManager.instance.probabilitySum += list[i].probability;

			if(list[i].collectionType == TileType.BASIC_ELEMENT){
				for(int j=0; j < BoardManager.instance.spriteTypes.Length; j++){
					// Only the first sprite matching the type and color is updated, and colors
					// with zero probability stay out of tileColorList, so they never receive
					// colored specials.
					if(BoardManager.instance.spriteTypes[j].type == list[i].collectionType && BoardManager.instance.spriteTypes[j].color == list[i].collectionColor && list[i].probability != 0){
						BoardManager.instance.spriteTypes[j].probability = list[i].probability;
						tileColorList.Add(list[i].collectionColor);
						break;
					}
				}
			}
		}

		// The second pass needs the full tileColorList from the first pass, because colored
		// specials divide by its count.
		for(int i=0; i < list.Count; i++){
			// Single-variant types such as this one give their whole probability to the first
			// sprite of that type.
			if(list[i].collectionType == TileType.WHIRLPOOL){
				for(int j=0; j < BoardManager.instance.spriteTypes.Length; j++){
					if(BoardManager.instance.spriteTypes[j].type == list[i].collectionType){
						BoardManager.instance.spriteTypes[j].probability = list[i].probability;
						break;
					}
				}
			}

			if(list[i].collectionType == TileType.WOOD){
				for(int j=0; j < BoardManager.instance.spriteTypes.Length; j++){
					if(BoardManager.instance.spriteTypes[j].type == list[i].collectionType){
						BoardManager.instance.spriteTypes[j].probability = list[i].probability;
						break;
					}
				}
			}

			if(list[i].collectionType == TileType.HONEYPOT){
				for(int j=0; j < BoardManager.instance.spriteTypes.Length; j++){
					if(BoardManager.instance.spriteTypes[j].type == list[i].collectionType){
						BoardManager.instance.spriteTypes[j].probability = list[i].probability;
						break;
					}
				}
			}

			if(list[i].collectionType == TileType.FLOWER){
				for(int j=0; j < BoardManager.instance.spriteTypes.Length; j++){
					if(BoardManager.instance.spriteTypes[j].type == list[i].collectionType){
						BoardManager.instance.spriteTypes[j].probability = list[i].probability;
						break;
					}
				}
			}

			// Colored specials split their probability evenly across the spawning colors. For
			// example, 6 shared by 3 colors gives each matching variant 2. With no colors, the
			// Contains check matches nothing, so no variant is assigned.
			if(list[i].collectionType == TileType.H_LINE_BOMB){
				float tempTileColourDivision = tileColorList.Count;
				float baseTileColourDivision = list[i].probability / tempTileColourDivision;
				for(int j=0; j < BoardManager.instance.spriteTypes.Length; j++){
					if(BoardManager.instance.spriteTypes[j].type == list[i].collectionType && tileColorList.Contains(BoardManager.instance.spriteTypes[j].color)){
						BoardManager.instance.spriteTypes[j].probability = baseTileColourDivision;
					}
				}
			}

			if(list[i].collectionType == TileType.V_LINE_BOMB){
				float tempTileColourDivision = tileColorList.Count;
				float baseTileColourDivision = list[i].probability / tempTileColourDivision;
				for(int j=0; j < BoardManager.instance.spriteTypes.Length; j++){
					if(BoardManager.instance.spriteTypes[j].type == list[i].collectionType && tileColorList.Contains(BoardManager.instance.spriteTypes[j].color)){
						BoardManager.instance.spriteTypes[j].probability = baseTileColourDivision;
					}
				}
			}

			if(list[i].collectionType == TileType.BUBBLE_BOMB_I){
				float tempTileColourDivision = tileColorList.Count;
				float baseTileColourDivision = list[i].probability / tempTileColourDivision;
				for(int j=0; j < BoardManager.instance.spriteTypes.Length; j++){
					if(BoardManager.instance.spriteTypes[j].type == list[i].collectionType && tileColorList.Contains(BoardManager.instance.spriteTypes[j].color)){
						BoardManager.instance.spriteTypes[j].probability = baseTileColourDivision;
					}
				}
			}

			if(list[i].collectionType == TileType.BUTTERFLY){
				float tempTileColourDivision = tileColorList.Count;
				float baseTileColourDivision = list[i].probability / tempTileColourDivision;
				for(int j=0; j < BoardManager.instance.spriteTypes.Length; j++){
					if(BoardManager.instance.spriteTypes[j].type == list[i].collectionType && tileColorList.Contains(BoardManager.instance.spriteTypes[j].color)){
						BoardManager.instance.spriteTypes[j].probability = baseTileColourDivision;
					}
				}
			}

			if(list[i].collectionType == TileType.CANDY){
				float tempTileColourDivision = tileColorList.Count;
				float baseTileColourDivision = list[i].probability / tempTileColourDivision;
				for(int j=0; j < BoardManager.instance.spriteTypes.Length; j++){
					if(BoardManager.instance.spriteTypes[j].type == list[i].collectionType && tileColorList.Contains(BoardManager.instance.spriteTypes[j].color)){
						BoardManager.instance.spriteTypes[j].probability = baseTileColourDivision;
					}
				}
			}

			if(list[i].collectionType == TileType.PAW){
				float tempTileColourDivision = tileColorList.Count;
				float baseTileColourDivision = list[i].probability / tempTileColourDivision;
				for(int j=0; j < BoardManager.instance.spriteTypes.Length; j++){
					if(BoardManager.instance.spriteTypes[j].type == list[i].collectionType && tileColorList.Contains(BoardManager.instance.spriteTypes[j].color)){
						BoardManager.instance.spriteTypes[j].probability = baseTileColourDivision;
					}
				}
			}
		}
	}



	/// <summary>
	/// Counts down the matching element objective by decrement, clamped at zero; for example, a
	/// target of 3 with a decrement of 5 becomes 0. Once a target is 0 it is skipped, so each
	/// objective lowers objectiveCount only once.
	/// </summary>
	public void CheckElementCounter(TileType type, TileColor color, int decrement){
		for (int i = 0; i < objectiveList.Count; i++) {
			if (objectiveList[i].objType == ObjectiveType.COLLECT_ELEMENTS) {
				if(objectiveList[i].collectionType == type && objectiveList[i].collectionColor == color){
					if(objectiveList[i].targetCounter > 0)
					{
						objectiveList[i].targetCounter -= decrement;
						if(objectiveList[i].targetCounter < 0)
						{
							objectiveList[i].targetCounter = 0;
						}
						GUIManager.instance.DecrementObjectiveCounter(BoardManager.instance.GetTileSprite(objectiveList[i].collectionType, objectiveList[i].collectionColor), objectiveList[i].targetCounter);

						if(objectiveList[i].targetCounter == 0)
						{
							if(objectiveCount > 0){
								objectiveCount--;
							}
							CheckObjectiveCount();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Same as CheckElementCounter, but each call removes exactly one ingredient.
	/// </summary>
	public void CheckIngredientCounter(TileType type, TileColor color){
		for (int i = 0; i < objectiveList.Count; i++) {
			if (objectiveList[i].objType == ObjectiveType.COLLECT_INGREDIENTS) {
				if(objectiveList[i].collectionType == type && objectiveList[i].collectionColor == color){
					if(objectiveList[i].targetCounter > 0)
					{
						objectiveList[i].targetCounter--;
						GUIManager.instance.DecrementObjectiveCounter(BoardManager.instance.GetTileSprite(objectiveList[i].collectionType, objectiveList[i].collectionColor), objectiveList[i].targetCounter);

						if(objectiveList[i].targetCounter == 0)
						{
							if(objectiveCount > 0){
								objectiveCount--;
							}
							CheckObjectiveCount();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The rabbit goal has no counter of its own, so each call counts one goal as done.
	/// </summary>
	public void CheckRabbitCounter(){
		if(objectiveCount > 0){
			objectiveCount--;
		}
		CheckObjectiveCount();
	}

	/// <summary>
	/// Already-finished crystal objectives are skipped by the continue, so they neither update the
	/// HUD nor count again.
	/// </summary>
	public void CheckCrystalCounter(){
		for (int i = 0; i < objectiveList.Count; i++) {
			if (objectiveList[i].objType == ObjectiveType.CLEAR_CRYSTALS) {
				if(objectiveList[i].targetCounter > 0)
				{
					objectiveList[i].targetCounter -= 1;
				}
				else
				{
					continue;
				}
				GUIManager.instance.DecrementObjectiveCounter(crystalHUD, objectiveList[i].targetCounter);

				if(objectiveList[i].targetCounter == 0)
				{
					if(objectiveCount > 0){
						objectiveCount--;
					}
					CheckObjectiveCount();
				}
			}
		}
	}

	public void CheckHiddenGemCounter(){
		for (int i = 0; i < objectiveList.Count; i++) {
			if (objectiveList[i].objType == ObjectiveType.HIDDEN_OBJECTS) {
				if(objectiveList[i].targetCounter > 0)
				{
					objectiveList[i].targetCounter -= 1;
				}
				else
				{
					continue;
				}
				GUIManager.instance.DecrementObjectiveCounter(gemHUD, objectiveList[i].targetCounter);

				if(objectiveList[i].targetCounter == 0)
				{
					if(objectiveCount > 0){
						objectiveCount--;
					}
					CheckObjectiveCount();
				}
			}
		}
	}

	public void CheckIceCounter(){
		for (int i = 0; i < objectiveList.Count; i++) {
			if (objectiveList[i].objType == ObjectiveType.CLEAR_ICE) {
				if(objectiveList[i].targetCounter > 0)
				{
					objectiveList[i].targetCounter -= 1;
				}
				else
				{
					continue;
				}
				GUIManager.instance.DecrementObjectiveCounter(iceHUD, objectiveList[i].targetCounter);

				if(objectiveList[i].targetCounter == 0)
				{
					if(objectiveCount > 0){
						objectiveCount--;
					}
					CheckObjectiveCount();
				}
			}
		}
	}

	/// <summary>
	/// A score objective counts as done only once the moves have run out and the score reaches its
	/// target.
	/// </summary>
	public void CheckScore(int score){
		for (int i = 0; i < objectiveList.Count; i++) {
			if (objectiveList[i].objType == ObjectiveType.SCORE) {
				if(score >= objectiveList[i].targetCounter && GUIManager.instance.MoveCounter <= 0)
				{
					if(objectiveCount > 0){
						objectiveCount--;
					}
					CheckObjectiveCount();
				}
			}
		}
	}

	public void CheckObjectiveCount(){
		// The state check lets the win bonus and the completion popup start only once per level.
		if(objectiveCount == 0 && curState != LevelState.LEVEL_COMPLETE_SEQUENCE){
			curState = LevelState.LEVEL_COMPLETE_SEQUENCE;
			StartCoroutine(BoardManager.instance.WinBonus());
			// The star count is computed from the score at the moment the win sequence starts.
			StartCoroutine (GUIManager.instance.LevelComplete (levelData.levelNo, GUIManager.instance.Score, StarCalculator (GUIManager.instance.Score)));
		}
	}

	// a picked up special tile counts for the goal collecting its type
	public void CheckPickUpCounter(GameObject tile, bool alreadyCounted, TileType type){
		// Tiles flagged as already counted are ignored, so one pickup is never counted twice.
		if(!alreadyCounted){
			CheckElementCounter(type, tile.GetComponent<Tile>().color, 1);
		}
	}

	// the score of a match, shown on the HUD score and its stars
	public void AddScore(int score){
		GUIManager.instance.Score += score;
	}

	/// <summary>
	/// Score objectives compare the current score with the target, and the others need their target
	/// at zero or below. A true entry in objectiveIsMet also counts as met, and an empty objective
	/// list returns true.
	/// </summary>
	public bool ObjectivesMet(){
		for (int i = 0; i < objectiveList.Count; i++) {
			bool met = objectiveList[i].objType == ObjectiveType.SCORE ? GUIManager.instance.Score >= objectiveList[i].targetCounter : objectiveList[i].targetCounter <= 0;
			if(!objectiveIsMet[i] && !met){
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Maps a score to 0 to 3 stars using levelData's thresholds. With 1000, 2000 and 3000, a score
	/// of 2500 gives 2 stars and a score of 900 gives 0.
	/// </summary>
	public int StarCalculator(int score){
		if (score >= levelData.oneStarScore && score < levelData.twoStarScore) {
			return 1;
		} else if (score >= levelData.twoStarScore && score < levelData.threeStarScore){
			return 2;
		} else if (score >= levelData.threeStarScore) {
			return 3;
		} else {
			return 0;
		}
	}
}
