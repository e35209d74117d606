/*
 * Shows a localized toast for two seconds, using the language stored under "SLanguageL", and then
 * clears and hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToastMessageHandler : MonoBehaviour {
	public GameObject toastPanel;
	public Text toastMessage;
	// Use this for initialization
	void Start () {
		
	}
	
	void OnGUI()
	{ 

	}

	public void SetToastMessage(string message){
		toastMessage.text = LocalizationManager.instance.GetWord (PlayerPrefs.GetString ("SLanguageL"),message);
		toastPanel.SetActive (true);
		// Any pending hide is cancelled first, so a new message always gets its full two seconds.
		CancelInvoke ("ResetToastMessage");
		Invoke ("ResetToastMessage", 2);
	}

	void ResetToastMessage(){
		toastMessage.text = "";
		toastPanel.SetActive (false);
	}
}
