using System;
using System.Collections.Generic;
using UnityEngine;

public class BackButtonHandler : MonoBehaviour {

	public static BackButtonHandler instance;

	// names of the open popups, the last opened at the end
	public List<string> previousScenes = new List<string> ();

	public static event Action OnBackButtonPressInLevel;
	public static event Action<string> OnBackButtonOnPopup;

	void Awake () {
		instance = this;
	}

	// the device back button closes the last opened popup, else asks to quit the level
	void Update () {
		if (Input.GetKeyDown (KeyCode.Escape)) {
			if (previousScenes.Count > 0) {
				string popup = previousScenes [previousScenes.Count - 1];
				previousScenes.RemoveAt (previousScenes.Count - 1);
				if (OnBackButtonOnPopup != null) {
					OnBackButtonOnPopup (popup);
				}
			} else if (OnBackButtonPressInLevel != null) {
				OnBackButtonPressInLevel ();
			}
		}
	}
}
