/*
 * Attached to a popup object, this component writes the popup's name into BackButtonHandler's
 * previousScenes list while the popup is enabled. It also listens to the back-button event during
 * that time, so the device back button can hide the popup. Its public methods are button handlers.
 * Every one except QuitGamePlay hides the popup and removes its name from previousScenes. Some
 * then switch the FSM to LevelMapScreenState or call into UIManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopUpHandler : MonoBehaviour {

	// Use this for initialization

	private void OnEnable () {
		// Subscribing here and unsubscribing in OnDisable keeps this handler bound to the
		// back-button event only while the popup is visible.
		BackButtonHandler.OnBackButtonOnPopup += ClosePopUp;
		BackButtonHandler.instance.previousScenes.Add (this.name);
	}

	private void OnDisable () {
		BackButtonHandler.OnBackButtonOnPopup -= ClosePopUp;
		BackButtonHandler.instance.previousScenes.Remove (this.name);

	}

	public void CloseButtonAction(){
		// Deactivating the object runs OnDisable, which also unsubscribes from the back-button
		// event.
		this.gameObject.SetActive (false);
		BackButtonHandler.instance.previousScenes.Remove (this.name);
	}

	public void CloseOutOfMovesPopUp(){
		this.gameObject.SetActive (false);
		BackButtonHandler.instance.previousScenes.Remove (this.name);
		GameObject.Find ("FSMManager").GetComponent<FSM> ().ChangeState (FiniteStateList.LevelMapScreenState);
	}

	public void CloseLevelCompletedPopup(){
		this.gameObject.SetActive (false);
		BackButtonHandler.instance.previousScenes.Remove (this.name);
		GameObject.Find ("FSMManager").GetComponent<FSM> ().ChangeState (FiniteStateList.LevelMapScreenState);
	}

	public void PlayNextLevel(){
		this.gameObject.SetActive (false);
		BackButtonHandler.instance.previousScenes.Remove (this.name);
		// The FSM is switched to the level map state before UIManager.PlayNextLevel is called.
		GameObject.Find ("FSMManager").GetComponent<FSM> ().ChangeState (FiniteStateList.LevelMapScreenState);
		UIManager.instance.PlayNextLevel ();
	}

	//function which will be triggered when the device back button is pressed
	void ClosePopUp(string popupName){
		// The event carries a popup name, and only the popup whose object name matches hides
		// itself; its name then leaves previousScenes through OnDisable.
		if (this.name == popupName) {
			this.gameObject.SetActive (false);
		}
	}

	public void PlayButtonAction(){
		this.gameObject.SetActive (false);
		BackButtonHandler.instance.previousScenes.Remove (this.name);
		UIManager.instance.StartGameplay ();
	}

	public void ReplayLevel(){
		this.gameObject.SetActive (false);
		BackButtonHandler.instance.previousScenes.Remove (this.name);
		UIManager.instance.ReplayLevel ();
	}

	public void QuitGamePlay(){
		// Unlike the other handlers, this one leaves the popup active and only changes the FSM
		// state.
		GameObject.Find ("FSMManager").GetComponent<FSM> ().ChangeState (FiniteStateList.LevelMapScreenState);
	}
}
