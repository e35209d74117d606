/*
 * Drives the game's menu and popup screens: it updates the gem, gold and life counters, plays
 * staggered show and hide animations, and moves between the lobby, level map, gameplay and level
 * editor through the FSM object and scene loads. Most button handlers start a coroutine that waits
 * about a third of a second before acting. Level choice is broadcast through static events, so
 * listeners elsewhere get the chosen level number without referencing this object. The
 * level-failed chain stays inside this class: closing an out-of-moves popup raises
 * OnLevelFailedEvent, whose handler here re-raises the level number as a popup selection.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;


public class UIManager : MonoBehaviour
{

    public  GameObject[] settingsPanelElements;
    public  GameObject settingsPanel=null;
    public GameObject savePopUp, downLoadPopUp;
    /// <summary>
    /// Set by the first UIManager to run Awake; later instances leave it unchanged.
    /// </summary>
    public static UIManager instance;

    public Text gemsText, goldText, lifeText;

    public GameObject addExtraLives, addWhirlpool, addLightning;
    public Text extraLivesCount, whirlPoolCount, lightningCount;
    public Text extraLivesPrice, whirlpoolPrice, lightningPrice;
    public GameObject extraLivesTick; 

    public static event System.Action<int> OnLevelNumSelectedEvent;
    public static event System.Action<int> OnLevelPopupSelectionEvent;
    public static event System.Action<int> OnIAPpurchasePowerUpsEvent;
    public static event System.Action OnLevelFailedEvent;
    public static event System.Action<int> OnStateChangeEvent;

    /// <summary>
    /// Every element is cast to Transform by the foreach in HandlePowerUpsinDemo, so anything else
    /// added here throws an InvalidCastException there.
    /// </summary>
    public ArrayList powerUpObjects = new ArrayList();
    public ArrayList powerUpGlowObjects = new ArrayList();

    bool clickSettings = true;

    private bool extraLivesClicked = false;

    void Awake()
    {

        if (instance == null)
        {
            instance = this;
        }
    }

    #region EVENTS_SUBSCRIPTION

    /// <summary>
    /// The handler is attached only while this component is enabled, so a failed level raised while
    /// it is disabled opens no popup.
    /// </summary>
    void OnEnable()
    {
       
        OnLevelFailedEvent += HandleOnLevelFailedEvent;
    }

    void OnDisable()
    {
      
        OnLevelFailedEvent -= HandleOnLevelFailedEvent;
    }


	#endregion

    #region EVENTS_HANDLING
    /// <summary>
    /// Convert.ToInt16 throws OverflowException for a level number outside the Int16 range, for
    /// example 40000.
    /// </summary>
    void HandleOnLevelFailedEvent()
    {
        if(OnLevelPopupSelectionEvent!=null){
            OnLevelPopupSelectionEvent(Convert.ToInt16(LevelData.Instance.levelNo));
        }
    }
	#endregion


    public void HandlePowerUpsinDemo()
    {

        foreach (Transform tf in powerUpObjects)
        {
            // Objects whose name contains "Count" only get a grey tint; every other object has its
            // Button made non-interactive.
            if (tf.name.Contains("Count"))
                tf.gameObject.GetComponent<Image>().color = new Color(0.7f, 0.7f, 0.7f, 1);
            else
                tf.gameObject.GetComponent<Button>().interactable = false;
        }
    }

    public void StartTutorial(GameObject tutorial)
    {

        // LoadMapScene clears this flag, so after the map has been opened once the tutorial is no
        // longer shown.
        if (UserProfileData.Instance.isFirstLaunch)
        { 
            StartCoroutine(Tutorial(tutorial));
        }
    }

    IEnumerator Tutorial(GameObject tutorial)
    {

        yield return new WaitForSeconds(0.333f);
        tutorial.SetActive(true);
    }

    public void fnSetServerType(string serverType)
    {
        // Strings other than the two cases change neither the LevelEditor flag nor the stored
        // preference.
        switch (serverType)
        {
            case "Staging":
                GameObject.Find("UICamera").GetComponent<LevelEditor>().isStagingServer = true;
                PlayerPrefs.SetString("Server", "Staging");
                break;
            case "Production":
                GameObject.Find("UICamera").GetComponent<LevelEditor>().isStagingServer = false;
                PlayerPrefs.SetString("Server", "Production");
                break;
        }
    }
    public void backToLevelEditor()
    {
        PlayerPrefs.SetString("Default", "False");

        PlayerPrefs.SetInt("LevelNo", LevelData.Instance.levelNo);

        Application.LoadLevel("LevelEditor");
    }

    public void StartLevelMapScene()
    {
        // Started by name, so StopCoroutine with the same string can cancel it.
        StartCoroutine("StartCoroutineLevelMapScene");
    }
    IEnumerator StartCoroutineLevelMapScene()
    {
        yield return new WaitForSeconds(0.3f);
        // GameObject.Find only returns active objects, so if either object is already inactive
        // this line throws a NullReferenceException.
        GameObject.Find("LobbyCanvas").SetActive(false);
        GameObject.Find("LobbyMainCamera").SetActive(false);
        Destroy(GameObject.Find("BGGamePlay"));
        Destroy(GameObject.Find("New Game Object"));
    }

    public void LoadMapScene()
    {
        UnityEngine.Debug.LogError("Inside LoadMapscene");

        if (UserProfileData.Instance.isFirstLaunch)
        {
            UserProfileData.Instance.isFirstLaunch = false;
        }

        StartCoroutine(OpenLevelMapScene());
    }

    IEnumerator OpenLevelMapScene()
    {
        UnityEngine.Debug.LogError("Inside OpenLevelMapScene");

        yield return new WaitForSeconds(0.333f);

        Destroy(GameObject.Find("BGGamePlay"));
        Destroy(GameObject.Find("New Game Object"));
        GameObject.Find("FSMManager").GetComponent<FSM>().ChangeState(FiniteStateList.MainGamePlayScreenState);
    }
    public void SetLevelDataInstance(GameObject gob)
    {
        // Only levels whose button is interactable respond; clicks on other levels play no sound
        // and raise no event.
        if (gob.GetComponentInChildren<Button>().interactable)
        {
            SFXManager.instance.PlaySFX(Clip.Button);

            int levelNum = gob.GetComponent<LevelButtonInfo>().LevelNo;

            // notifies all the classes that listen to change in level number

            if (OnLevelNumSelectedEvent != null)
                OnLevelNumSelectedEvent(levelNum);


            // notifies all the classes that listen to button click of any level in level map screen

            if (OnLevelPopupSelectionEvent != null)
                OnLevelPopupSelectionEvent(levelNum);
        }
    }

    public void StartGameplay()
    {
        // Stored right away, while the PlayerPrefs writes and the state change wait for the delay
        // in GameplayStart.
        UserProfileData.Instance.lastPlayedLevel = Convert.ToInt16(LevelData.Instance.levelNo);
        SFXManager.instance.PlaySFX(Clip.Button);
        StartCoroutine(GameplayStart());
    }

    IEnumerator GameplayStart()
    {
        yield return new WaitForSeconds(0.333f);

        PlayerPrefs.SetString("PreviousScene", "LevelMap");
        PlayerPrefs.SetInt("LevelNo", Convert.ToInt16(LevelData.Instance.levelNo));
        


        GameObject.Find("FSMManager").GetComponent<FSM>().ChangeState(FiniteStateList.MainGamePlayScreenState);
    }

    public void ReplayLevel()
    {
        StartCoroutine(LevelReplay());
    }

    IEnumerator LevelReplay()
    {
        yield return new WaitForSeconds(0.333f);
        

        PlayerPrefs.SetString("PreviousScene", "LevelMap");
        PlayerPrefs.SetInt("LevelNo", Convert.ToInt16(LevelData.Instance.levelNo));
        GameObject.Find("FSMManager").GetComponent<FSM>().ChangeState(FiniteStateList.MainGamePlayScreenState);
    }

    public void PlayNextLevel()
    {
        StartCoroutine(NextLevelPlay());
    }

    IEnumerator NextLevelPlay()
    {
        yield return new WaitForSeconds(0.333f);

        
        // levelNum is read after this call, so both events carry whatever number LevelData holds
        // once the LevelManager has handled the next level.
        GameObject.Find("LevelManager").GetComponent<LevelManager>().setLevelDataClassForLevelNum(Convert.ToInt16(LevelData.Instance.levelNo) + 1);
        int levelNum = LevelData.Instance.levelNo;

        // notifies all the classes that listen to change in level number

        if (OnLevelNumSelectedEvent != null)
            OnLevelNumSelectedEvent(levelNum);


        // notifies all the classes that listen to button click of any level in level map screen

        if (OnLevelPopupSelectionEvent != null)
            OnLevelPopupSelectionEvent(levelNum);
      
    }


    public void OnLevelFailedPopup()
    {
        if (OnLevelFailedEvent != null)
            OnLevelFailedEvent();
    } 

    public void SetIAPpurchasePowerups(int itemType)
    {
        if (OnIAPpurchasePowerUpsEvent != null)
            OnIAPpurchasePowerUpsEvent(itemType);
    }
    /// <summary>
    /// Switching the toggle off first makes SettingsPanel take its closing branch, so this only
    /// ever closes an open settings panel.
    /// </summary>
    public void checkForSettingsEnable(GameObject settings)
    {
        if (settings.GetComponent<Toggle>().isOn)
        {
            settings.GetComponent<Toggle>().isOn = false;
            SettingsPanel(settings);
        }
    }

    public void SettingsPanel(GameObject button)
    {
        // The panel button and the toggle stay locked until the matching coroutine finishes, which
        // keeps a second click from starting an overlapping animation.
        if (settingsPanel != null) { settingsPanel.GetComponent<Button>().interactable = false; }
        button.GetComponent<Toggle>().interactable = false;
        if (button.GetComponent<Toggle>().isOn)
        {
            StartCoroutine(EnableSettingsPanel(button));
        }
        else
        {
            StartCoroutine(DisableSettingsPanel(button));
        }

    }

    IEnumerator EnableSettingsPanel(GameObject btn)
    {
        if (settingsPanel != null)
            settingsPanel.SetActive(true);

        yield return new WaitForSeconds(0.0f);
        // Elements open in array order, 0.07 seconds apart; with five elements the last starts
        // about 0.35 seconds after the first.
        for (int i = 0; i < settingsPanelElements.Length; i++)
        {

            settingsPanelElements[i].SetActive(true);
            settingsPanelElements[i].GetComponent<Animator>().SetTrigger("Pressed");
            yield return new WaitForSeconds(0.07f);

        }
        btn.GetComponent<Toggle>().interactable = true;
        if (settingsPanel != null) { settingsPanel.GetComponent<Button>().interactable = true; }



    }

    IEnumerator DisableSettingsPanel(GameObject button)
    {
        int i;
        yield return new WaitForSeconds(0.0f);
        // Closing walks the array backwards, mirroring the opening order, and skips elements that
        // are already inactive, so each active one gets its animation trigger and 0.07 seconds
        // before it is hidden.
        for (i = settingsPanelElements.Length - 1; i >= 0; i--)
        {

            if (settingsPanelElements[i].activeSelf)
            {
                settingsPanelElements[i].GetComponent<Animator>().SetTrigger("Pressed");
                yield return new WaitForSeconds(0.07f);
                settingsPanelElements[i].SetActive(false);
            }
        }
        button.GetComponent<Toggle>().interactable = true;
        // The panel itself is hidden only after every element has closed.
        if (settingsPanel != null) { settingsPanel.GetComponent<Button>().interactable = true; settingsPanel.SetActive(false); }
    }

    public void ApplicationQuit()
    {
        UnityEngine.Debug.LogError("Inside ApplicationQuit");
        StartCoroutine(QuitApplication());
    }

    IEnumerator QuitApplication()
    {
        yield return new WaitForSeconds(0.3f);
        UnityEngine.Debug.LogError("Calling Application Quit");
        Application.Quit();
    }

    public void Buttonpressed(Animator anim)
    {
        anim.SetTrigger("Pressed");

    }


    public void HidePopUp(GameObject popup)
    {

        StartCoroutine(Hide(popup));
    }

    IEnumerator Hide(GameObject pop)
    {

        yield return new WaitForSeconds(0.33f);
        // The parent of the given object is deactivated, not the object itself.
        pop.transform.parent.gameObject.SetActive(false);

    }

    public void SendMail()
    {
        StartCoroutine("OpenMailAppChooser");
    }

    IEnumerator OpenMailAppChooser()
    {

        yield return new WaitForSeconds(0.333f);
        SupportMailComposer.sendSupportMail();

    }


    public void ClosePopup(GameObject popup)
    {
        StartCoroutine(ClosePopupAfterDelay(popup));
    }

    IEnumerator ClosePopupAfterDelay(GameObject popup)
    {
        yield return new WaitForSeconds(0.333f);

        // A popup whose first Animator is already in the hide state is left alone, so a repeated
        // close does not restart the hide or raise the failed event twice.
        if (!popup.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("PopUpHideAnim"))
        {
            popup.GetComponentInChildren<Animator>().SetTrigger("Hide");


            yield return new WaitForSeconds(0.333f);
            // Deactivation comes 0.666 seconds after the call: one delay before the Hide trigger
            // and one for the animation.
            popup.SetActive(false);


            // Closing an out-of-moves popup leads, after a further 0.05 seconds, through
            // OnLevelFailedEvent to HandleOnLevelFailedEvent and so to a popup selection for the
            // current level.
            if (popup.name.Contains("OutOfMoves"))
            {
                //	Get Level Failed
                yield return new WaitForSeconds(0.05f);
                OnLevelFailedPopup();
            }
        }

    }

    public void OpenAnotherPopup(GameObject popup)
    {
        StartCoroutine(OpenAnotherPopupAfterDelay(popup));
    }
    IEnumerator OpenAnotherPopupAfterDelay(GameObject popup)
    {
        SFXManager.instance.PlaySFX(Clip.Button);
        yield return new WaitForSeconds(0.05f);

        // These three popups wait 0.383 seconds in total before opening; all others wait 0.05
        // seconds.
        if (popup.name.Equals("Download_PopUp") || popup.name.Equals("SaveLevel_PopUp") || popup.name.Equals("LanguageSelectionPopup"))
            yield return new WaitForSeconds(0.333f);

        // An already active popup is not shown again, so its Show animation is not restarted.
        if (!popup.activeSelf)
        {
            popup.SetActive(true);
            popup.GetComponentInChildren<Animator>().SetTrigger("Show");
        }
    }

    public void DisplayLifeCount(int lifeCount)
    {
        lifeText.text = lifeCount.ToString();

    }
    public void DisplayGemCount(int gemCount)
    {
        gemsText.text = gemCount.ToString();
    }
    public void DisplayGoldCount(int goldCount)
    {
        goldText.text = goldCount.ToString();

    }

    public void ExtraLivesClicked()
    {
        // With a count of zero or less the click does nothing.
        if (InventoryManager.instance.ExtraLivesCount > 0)
        {
            PowerUpHandler.instance.ExtraMovesClicked();
            return;
        }
        
    }
    public void WhirlpoolClicked()
    {
        if (InventoryManager.instance.WhirlpoolCount > 0)
        {
            PowerUpHandler.instance.WhirlpoolClicked();
        }
    }
    public void LightningClicked()
    {
        if (InventoryManager.instance.LightningCount > 0)
        {
            // The lightning button is routed to the handler's line-bubble method.
            PowerUpHandler.instance.LineBubbleClicked();
        }
    }

}
