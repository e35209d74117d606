/*
 * Runs the in-level HUD of a Unity match game. It shows the score and move counter, and lights
 * star icons when the score crosses thresholds read from LevelData. It builds objective and goal
 * entries under three parent panels and runs the start, complete, fail and quit popups. It also
 * writes level results into UserProfileData. Awake publishes the static instance, and OnEnable
 * hides the stars and subscribes to the back button. OnDisable unsubscribes and destroys the
 * spawned entries. The LevelComplete and WaitForShifting coroutines wait on BoardManager flags
 * before acting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUIManager : MonoBehaviour
{

    #region variable declartion    
    /// <summary>
    /// Set in Awake to this component, so other scripts reach the HUD through GUIManager.instance
    /// rather than a scene lookup.
    /// </summary>
    public static GUIManager instance;

    //Panels
    public GameObject gameOverPanel;
    public GameObject objectivePanel;
    public GameObject targetObjective;
    public GameObject collectibleObjective;
    public GameObject levelCompletePopUp;
    public GameObject levelCompletePanel;
    public GameObject levelStartPopUp;
    public GameObject levelQuitPopUp;
    public GameObject stars;
    public GameObject goalCollectible;
    public GameObject goalScore;
    public GameObject goalsParent;
    public GameObject outOfMovesGoal;
    public GameObject waterMeter;

    /// <summary>
    /// Indexed 0 to 2 for the one-, two- and three-star icons. If left empty in the inspector,
    /// OnEnable fills it from scene objects named Star1, Star2 and Star3.
    /// </summary>
    [SerializeField]
    GameObject[] gameStars;

    //Text
    public Text finalScore;
    public Text yourScoreTxt;
    public Text popUpLevelNo;
    public Text scoreTxt;
    public Text moveCounterTxt;
    public Text currentDropCount;
    public Text maxDropCount;

    private int score;
    private int moveCounter;

    //tiles being pulled into the board
    [HideInInspector]
    public int PullingCount = 0;

    #endregion

    #region properties

    /// <summary>
    /// Reading is plain, but every assignment re-checks all three thresholds and writes scoreTxt.
    /// </summary>
    public int Score
    {
        get { return score; }

        set
        {
            score = value;
            // Stars are only switched on here, never off, so a falling score keeps its stars until
            // OnEnable hides them again. For example, with thresholds 1000, 2000 and 3000, setting
            // 2500 lights gameStars[0] and gameStars[1] and leaves gameStars[2] as it was.
            if (score >= LevelData.Instance.threeStarScore)
            {
                if (!gameStars[2].activeSelf)
                {
                    gameStars[2].SetActive(true);
                }
            }
            if (score >= LevelData.Instance.twoStarScore)
            {
                if (!gameStars[1].activeSelf)
                {
                    gameStars[1].SetActive(true);
                }
            }
            if (score >= LevelData.Instance.oneStarScore)
            {
                if (!gameStars[0].activeSelf)
                {
                    gameStars[0].SetActive(true);
                }
            }

            scoreTxt.text = score.ToString();
        }
    }

    /// <summary>
    /// Negative values are clamped, so assigning -1 stores 0 and the label shows "0".
    /// </summary>
    public int MoveCounter
    {
        get { return moveCounter; }
        set
        {
            moveCounter = value;
            if (moveCounter <= 0)
            {
                moveCounter = 0;
            }
            moveCounterTxt.text = moveCounter.ToString();
        }
    }

    #endregion

    #region Monobehaviour callbacks
    /// <summary>
    /// The field is written directly here, so the clamping setter is bypassed for the starting
    /// count of 60.
    /// </summary>
    void Awake()
    {
        moveCounter = 60;
        moveCounterTxt.text = moveCounter.ToString();
        // This goes through the Score setter, so it already reads LevelData.Instance thresholds
        // and gameStars during Awake.
        Score = 0;
        instance = GetComponent<GUIManager>();
    }

    void OnEnable()
    {
        // Looks up LevelManager by name and hands it the current LevelData, only when such an
        // object exists in the scene.
        if (GameObject.Find("LevelManager") != null)
        {
            GameObject.Find("LevelManager").GetComponent<LevelManager>().SetLevelData(LevelData.Instance);
        }

        // Paired with the removal in OnDisable, so the static event does not keep calling a
        // disabled HUD.
        BackButtonHandler.OnBackButtonPressInLevel += LevelQuitPopUp;
        if (gameStars.Length == 0)
        {
            GameObject _gameStar1 = GameObject.Find("Star1");
            GameObject _gameStar2 = GameObject.Find("Star2");
            GameObject _gameStar3 = GameObject.Find("Star3");
            gameStars = new GameObject[3];
            gameStars[0] = _gameStar1;
            gameStars[1] = _gameStar2;
            gameStars[2] = _gameStar3;
        }

        // Hides all three stars at the start of each enable, so the Score setter can light them
        // again as thresholds are reached.
        for (int _i = 0; _i < 3; _i++)
        {
            gameStars[_i].SetActive(false);
        }

    }

    void OnDisable()
    {
        BackButtonHandler.OnBackButtonPressInLevel -= LevelQuitPopUp;

        // Unity's Destroy is deferred to the end of the frame, so childCount does not shrink
        // mid-loop and each child is visited.
        for (int _i = 0; _i < goalsParent.transform.childCount; _i++)
        {
            Destroy(goalsParent.transform.GetChild(_i).gameObject);
        }

        for (int _i = 0; _i < objectivePanel.transform.childCount; _i++)
        {
            Destroy(objectivePanel.transform.GetChild(_i).gameObject);
        }

        for (int _i = 0; _i < outOfMovesGoal.transform.childCount; _i++)
        {
            Destroy(outOfMovesGoal.transform.GetChild(_i).gameObject);
        }

        // Resets the score text, but any stars already lit stay on until the next OnEnable hides
        // them.
        Score = 0;
    }
    #endregion

    #region Callbacks methods

    public void GameOver()
    {
        // The outcome flag and the fail state are set before the panel shows, so LevelManager
        // treats the level as finished.
        LevelManager.instance.levelOutcomeHandled = true;
        LevelManager.instance.curState = LevelState.LEVEL_FAIL_SEQUENCE;
        gameOverPanel.SetActive(true);
    }

    /// <summary>
    /// Must be started with StartCoroutine. It waits until the board stops shifting, then 0.25
    /// seconds more, before showing game over.
    /// </summary>
    public IEnumerator WaitForShifting()
    {
        yield return new WaitUntil(() => BoardManager.instance.IsShifting == false);
        yield return new WaitForSeconds(.25f);

        GameOver();
    }

    /// <summary>
    /// Creates one objective entry and two goal entries, each showing the target score and the
    /// current move count. localScale is reset after SetParent because reparenting keeps world
    /// scale by default.
    /// </summary>
    public void InstantiateTargetScore(int targetScore)
    {
        GameObject _objectiveText = Instantiate(targetObjective);
        _objectiveText.transform.SetParent(objectivePanel.transform);
        _objectiveText.transform.localScale = Vector3.one;

        _objectiveText.transform.Find("Score").GetComponent<Text>().text = targetScore.ToString();

        GameObject _goalText = Instantiate(goalScore);
        _goalText.transform.SetParent(goalsParent.transform);
        _goalText.transform.localScale = Vector3.one;

        _goalText.transform.Find("Target").GetComponent<Text>().text = targetScore.ToString();
        _goalText.transform.Find("Moves").GetComponent<Text>().text = MoveCounter.ToString();

        // The copy is always created, but it is parented and filled only when outOfMovesGoal is
        // assigned.
        GameObject _goalScore = Instantiate(goalScore);
        if (outOfMovesGoal != null)
        {
            _goalScore.transform.SetParent(outOfMovesGoal.transform);
            _goalScore.transform.localScale = Vector3.one;

            _goalScore.transform.Find("Target").GetComponent<Text>().text = targetScore.ToString();
            _goalScore.transform.Find("Moves").GetComponent<Text>().text = MoveCounter.ToString();
        }
    }

    /// <summary>
    /// Same three-entry layout as the score target. The objective prefab uses children
    /// "CounterText" and "Element", while the goal prefab uses "CountText" and "Image".
    /// </summary>
    public void InstantiateCollectible(int targetCounter, Sprite collectibleSprite)
    {
        GameObject _objectiveCollectible = Instantiate(collectibleObjective);
        _objectiveCollectible.transform.SetParent(objectivePanel.transform);
        _objectiveCollectible.transform.localScale = Vector3.one;

        _objectiveCollectible.transform.Find("CounterText").GetComponent<Text>().text = targetCounter.ToString();
        _objectiveCollectible.transform.Find("Element").GetComponent<Image>().sprite = collectibleSprite;

        GameObject _goalCollectible = Instantiate(goalCollectible);
        _goalCollectible.transform.SetParent(goalsParent.transform);
        _goalCollectible.transform.localScale = Vector3.one;

        _goalCollectible.transform.Find("CountText").GetComponent<Text>().text = targetCounter.ToString();
        _goalCollectible.transform.Find("Image").GetComponent<Image>().sprite = collectibleSprite;

        GameObject _goalCollectibleOther = Instantiate(goalCollectible);
        _goalCollectibleOther.transform.SetParent(outOfMovesGoal.transform);
        _goalCollectibleOther.transform.localScale = Vector3.one;

        _goalCollectibleOther.transform.Find("CountText").GetComponent<Text>().text = targetCounter.ToString();
        _goalCollectibleOther.transform.Find("Image").GetComponent<Image>().sprite = collectibleSprite;
    }

    /// <summary>
    /// Like InstantiateCollectible but with blank counters, and it adds only the objective and
    /// goalsParent entries, not an out-of-moves entry.
    /// </summary>
    public void InstantiateCarrot(Sprite collectibleSprite)
    {
        GameObject _objectiveCollectible = Instantiate(collectibleObjective);
        _objectiveCollectible.transform.SetParent(objectivePanel.transform);
        _objectiveCollectible.transform.localScale = Vector3.one;

        _objectiveCollectible.transform.Find("CounterText").GetComponent<Text>().text = "";
        _objectiveCollectible.transform.Find("Element").GetComponent<Image>().sprite = collectibleSprite;

        GameObject _goalCollectible = Instantiate(goalCollectible);
        _goalCollectible.transform.SetParent(goalsParent.transform);
        _goalCollectible.transform.localScale = Vector3.one;

        _goalCollectible.transform.Find("CountText").GetComponent<Text>().text = "";
        _goalCollectible.transform.Find("Image").GetComponent<Image>().sprite = collectibleSprite;
    }

    public void DecrementObjectiveCounter(Sprite sprite, int counterValue)
    {
        // An entry matches when its name is "Collectible(Clone)", the name Instantiate gives a
        // copy of a prefab called Collectible, and its sprite equals the one passed. Every match
        // is updated, and entries under goalsParent are not touched.
        for (int _i = 0; _i < objectivePanel.transform.childCount; _i++)
        {
            if (objectivePanel.transform.GetChild(_i).name == "Collectible(Clone)" && objectivePanel.transform.GetChild(_i).transform.Find("Element").GetComponent<Image>().sprite == sprite)
            {
                objectivePanel.transform.GetChild(_i).transform.Find("CounterText").GetComponent<Text>().text = counterValue.ToString();
            }
        }
    }

    /// <summary>
    /// The score and starCount arguments are overwritten after the wait with the live Score and
    /// LevelManager.StarCalculator(Score). The sequence is wait for winBonusClear, show the popup
    /// for 2 seconds, show the panel, wait 2 seconds, then save.
    /// </summary>
    public IEnumerator LevelComplete(int levelNo, int score, int starCount)
    {
        yield return new WaitUntil(() => BoardManager.instance.winBonusClear == true);
        score = Score;
        starCount = LevelManager.instance.StarCalculator(Score);
        levelCompletePopUp.SetActive(true);
        yield return new WaitForSeconds(2.0f);
        levelCompletePopUp.SetActive(false);
        levelCompletePanel.SetActive(true);

        finalScore.text = "Score : " + score.ToString();
        popUpLevelNo.text = levelNo.ToString();
        DisplayStars(starCount);

        yield return new WaitForSeconds(2.0f);

        // Records are indexed by levelNo - 1. An append lands at index Count, so with Count 2 and
        // levelNo 3 the new record sits at index 2.
        if (UserProfileData.Instance.userPlayedLevelData.Count < levelNo)
        {
            LevelCompletionData _userData = new LevelCompletionData();
            _userData.levelNum = levelNo;
            _userData.score = score;
            _userData.starsEarned = starCount;
            _userData.wasPlayed = true;
            UserProfileData.Instance.userPlayedLevelData.Add(_userData);
        }
        else if (UserProfileData.Instance.userPlayedLevelData.Count >= levelNo && UserProfileData.Instance.userPlayedLevelData[levelNo - 1] != null)
        {
            // The existing record is replaced with this run's values, even when the new score or
            // star count is lower.
            UserProfileData.Instance.userPlayedLevelData[levelNo - 1].levelNum = levelNo;
            UserProfileData.Instance.userPlayedLevelData[levelNo - 1].score = score;
            UserProfileData.Instance.userPlayedLevelData[levelNo - 1].starsEarned = starCount;
            UserProfileData.Instance.userPlayedLevelData[levelNo - 1].wasPlayed = true;
        }

        // The check reads LevelData.Instance.levelNo, while the stored value is the levelNo
        // argument.
        if (LevelData.Instance.levelNo > UserProfileData.Instance.maxLevelCompleted)
        {
            UserProfileData.Instance.maxLevelCompleted = levelNo;
        }
    }

    private void DisplayStars(int starCount)
    {
        // Turns on the first child of each of the first starCount children of stars, so a count of
        // 2 fills the first two slots.
        for (int _i = 0; _i < starCount; _i++)
        {
            stars.transform.GetChild(_i).transform.GetChild(0).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Must be started as a coroutine. The popup stays visible for 2 seconds.
    /// </summary>
    public IEnumerator LevelStartPopup()
    {
        levelStartPopUp.SetActive(true);
        yield return new WaitForSeconds(2.0f);
        levelStartPopUp.SetActive(false);
    }

    public void LevelQuitPopUp()
    {
        levelQuitPopUp.SetActive(true);
    }

    public void QuitGamePlayScene()
    {

        // Finds the FSM on the object named FSMManager and switches it to the level map state.
        GameObject.Find("FSMManager").GetComponent<FSM>().ChangeState(FiniteStateList.LevelMapScreenState);
    }

    public void ActivateWaterMeter(int count)
    {
        // Shows the meter with the maximum drop count and resets the current count label to "0".
        waterMeter.SetActive(true);
        maxDropCount.text = count.ToString();
        currentDropCount.text = "0";
    }

    public void SetCurrentDropCount(int count)
    {
        currentDropCount.text = count.ToString();
    }

    //a met element goal shows its checkmark in place of its counter
    public void SwapCheckmark(GameObject colorGlow, GameObject colorCheckmark, TileColor color)
    {
        colorGlow.SetActive(false);
        colorCheckmark.SetActive(true);
    }

    //shows the count left of an element goal on its HUD entry
    public void UpdateElementCounts(GameObject glow, int count)
    {
        // The given object must have a child named "CounterText", or Find returns null and
        // GetComponent throws.
        glow.transform.Find("CounterText").GetComponent<Text>().text = count.ToString();
    }
    #endregion
}
