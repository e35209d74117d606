/*
 * Downloads level-map poster images, caches them under the app's persistent data path and turns
 * them into sprites kept in postersSpriteDict. Start asks a server for the poster list, then waits
 * until LevelManager's levelDataList has capacity. Each poster is handed to LevelImages-style
 * loading: LoadImages first runs DownloadSpriteForLevelMap, which writes the file only if it is
 * not cached yet, and then reads the file back from disk. If the list request fails, only posters
 * that are already cached get loaded.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class PostersDownloadHandler : MonoBehaviour {
    public Dictionary<string, Sprite> postersSpriteDict = new Dictionary<string, Sprite>();

	void Awake () {
		// The object survives scene loads, so the poster dictionary filled here stays available
		// across scenes.
		DontDestroyOnLoad (this.gameObject);
	}
	
	void Start () {
		
		GetPostersURLFromServer ();
	}


	public void GetPostersURLFromServer(){
		StartCoroutine (ConnectServerForPostersURL ());
	}

	IEnumerator ConnectServerForPostersURL(){
		WWWForm form = new WWWForm();
		form.AddField("timestamp","");
		Dictionary<string, string> headers = form.headers;
		byte[] rawData = form.data;

		headers ["Authorization"] = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("USERNAME:PASSWORD"));
		WWW www = new WWW ("http://posters.example/get_object_list/6/32/38",rawData,headers);
		yield return www;
		// Processing of the reply waits, a frame at a time, until the level list has been given
		// capacity.
		while(GameObject.Find ("LevelManager").GetComponent<LevelManager>().levelDataList.Capacity == 0){
            yield return null;
		}
		if (string.IsNullOrEmpty (www.text) || www.error != null) {
			print ("getting url from server failed");
			// Poster numbers start at 4, and there is one per six levels, rounded up. For example,
			// 30 levels give Ceil(5) = 5, so posters 4 and 5 are tried. The empty URL means only
			// files already on disk will load.
			for (int i = 4; i <= Mathf.Ceil(GameObject.Find ("LevelManager").GetComponent<LevelManager>().levelDataList.Count/6f); i++) {
				StartCoroutine(LoadImages("","/Poster "+i));
			}
		} else {
			List<Dictionary<string,string>> postersList = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<List<Dictionary<string,string>>> (www.text);
			// Server posters are numbered from 4 in list order, and each one is saved as "/Poster
			// N".
			int start = 4;
			foreach(Dictionary<string,string> poster in postersList){
				StartCoroutine(LoadImages("http://posters.example/"+poster["poster_image_fn"],"/Poster "+start));
				start++;

			}
		}

	}

    IEnumerator LoadImages(string URL,string fileName){
        yield return StartCoroutine(DownloadSpriteForLevelMap(URL, fileName));
        // The file is read back whether it was just downloaded or already cached. If the download
        // failed and nothing was cached, no sprite is made.
        if (File.Exists(Application.persistentDataPath + fileName)) {
            Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            WWW www = new WWW("file://" + Application.persistentDataPath + fileName);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                texture.LoadImage(www.bytes);
                Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                // The key is the text after the space, so "/Poster 5" becomes "5". A key that is
                // already present keeps its first sprite.
                if (!postersSpriteDict.ContainsKey(fileName.Split(' ')[1]))
                {
                    postersSpriteDict.Add(fileName.Split(' ')[1],sprite);
                }
            }
        }
    }

    IEnumerator DownloadSpriteForLevelMap(string URL, string fileName){
        yield return new WaitForSeconds(0); // In some cases the file might not be ready for access by the time this function was called, so we wait for 1 frame to avoid this.

        if (File.Exists(Application.persistentDataPath + fileName))
            yield break; // file already downloaded, nothing to do.

        WWW www = new WWW(URL);
        yield return www;

        if (www.error == null)
        {
            // save file locally, this will overwrite if any previous file with same name existed.
            File.WriteAllBytes(Application.persistentDataPath + fileName, www.bytes);
        }
    }

}
