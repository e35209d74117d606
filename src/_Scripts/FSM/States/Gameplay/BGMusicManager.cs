using UnityEngine;

public class BGMusicManager : MonoBehaviour {

	public static BGMusicManager instance;
	AudioSource music;

	void Awake () {
		instance = this;
		music = GetComponent<AudioSource> ();
	}

	void Start () {
		PlayMusic ();
	}

	// plays the music unless it is turned off in the settings
	public void PlayMusic(){
		if (string.IsNullOrEmpty (PlayerPrefs.GetString ("isMusicON")) || PlayerPrefs.GetString ("isMusicON").Equals ("true")) {
			music.Play ();
		} else {
			music.Stop ();
		}
	}
}
