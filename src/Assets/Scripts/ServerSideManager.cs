/*
 * Posts a request to the staging or production level URL and reports the outcome through one of
 * two static events: the response text on success, otherwise a no-data signal.
 */
using System;
using System.Collections;
using UnityEngine;

public class ServerSideManager : MonoBehaviour {

	public static event Action<string> onLevelDataConfigFetchedEvent;
	public static event Action onNoLevelDataConfigFetchedEvent;

	public void getLevelDataFromServer(){
		StartCoroutine (FetchLevelData ());
	}

	IEnumerator FetchLevelData(){
		// Any stored Server value other than exactly Staging, including none, picks production.
		string url = PlayerPrefs.GetString ("Server").Equals ("Staging") ? GameConstants.SERVER_FETCH_LEVEL_DATA_URL_STAGING : GameConstants.SERVER_FETCH_LEVEL_DATA_URL_PRODUCTION;
		WWWForm form = new WWWForm ();
		form.AddField ("timestamp", "");
		WWW www = new WWW (url, form);

		yield return www;

		if (string.IsNullOrEmpty (www.error) && !string.IsNullOrEmpty (www.text)) {
			if (onLevelDataConfigFetchedEvent != null) {
				onLevelDataConfigFetchedEvent (www.text);
			}
		} else {
			if (onNoLevelDataConfigFetchedEvent != null) {
				onNoLevelDataConfigFetchedEvent ();
			}
		}
	}
}
