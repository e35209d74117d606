/*
 * Drives the settings popup. It shows the Facebook connect or the quit button depending on the
 * FSM's current state. It also toggles music and sound, keeping each flag in PlayerPrefs as the
 * lowercase strings "true" and "false".
 */
using UnityEngine;
using UnityEngine.UI;
public class SettingsHandler : MonoBehaviour {

	// Use this for initialization
    public GameObject musicOff;
    public GameObject soundOff;
    bool musicOn;
    bool soundOn;

    public GameObject tutorialPopUp;
    public GameObject fbConnect;
    public GameObject quit;

	private void OnEnable () {
        // Lobby and level map show the connect button, and gameplay shows quit. Any other state
        // leaves both buttons as they were.
        if (GameObject.Find("FSMManager").GetComponent<FSM>().CurrentState.name == FiniteStateList.LobbyScreenState.ToString() ||
            GameObject.Find("FSMManager").GetComponent<FSM>().CurrentState.name == FiniteStateList.LevelMapScreenState.ToString())
        {
            fbConnect.SetActive(true);
            quit.SetActive(false);
        }
        else if(GameObject.Find("FSMManager").GetComponent<FSM>().CurrentState.name == FiniteStateList.MainGamePlayScreenState.ToString())
        {
            fbConnect.SetActive(false);
            quit.SetActive(true);
        }
        // A missing pref counts as on. Any stored value other than "true" counts as off.
        if (string.IsNullOrEmpty (PlayerPrefs.GetString ("isMusicON")) || PlayerPrefs.GetString ("isMusicON").Equals ("true"))
            musicOn = true;
		else 
			musicOn = false;
		if (string.IsNullOrEmpty (PlayerPrefs.GetString ("isSoundON"))|| PlayerPrefs.GetString ("isSoundON").Equals ("true"))
			soundOn = true;
		else
			soundOn = false;
		DefaultSettings ();
	}

    private void DefaultSettings()
    {
        // The "off" indicator objects are shown when the matching flag is false.
        musicOff.SetActive(!musicOn);
        soundOff.SetActive(!soundOn);
    }

    public void SoundButtonAction()
    {
        SFXManager.instance.PlaySFX(Clip.Button);
        soundOn = !soundOn;
        DefaultSettings();
        // Lowercasing gives "true"/"false", which matches the string compared in OnEnable.
        PlayerPrefs.SetString("isSoundON", soundOn.ToString().ToLower());

    }

    public void MusicButtonAction()
    {
        SFXManager.instance.PlaySFX(Clip.Button);
        musicOn = !musicOn;
        DefaultSettings();
        PlayerPrefs.SetString("isMusicON", musicOn.ToString().ToLower());
        // PlayMusic is called after the pref is saved.
        BGMusicManager.instance.PlayMusic();
    }

    public void HowtoPlayButtonAction()
    {
        // This popup is closed through its PopUpHandler before the tutorial popup is opened.
        this.GetComponent<PopUpHandler>().CloseButtonAction();
        tutorialPopUp.SetActive(true);
    }
}
