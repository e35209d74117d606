/**
 * This file is used to communicate with the server (staging or production) to 
 * save, replace or delete level data.  
 * 
 * */
using Pathfinding.Serialization.JsonFx;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/** This class is used to connect to the server. This class helps to save,replace and delete the json files from the server.
 * 
 * */
public class LevelEditorServerSideManager : MonoBehaviour
{
    /** Used to fetch the level editor data */
    private LevelEditor levelEditor;

    /** Used to access the file manager */
    private FileManager fileManager;

    /** Used to manage the levels */
    private LevelManager levelManager;
    /** Used to submit the level data */
    private SubmitLevelData submitLevelData;

    /** Ok button which is dispalyed once the call to the server is completed */
    public Button okBtn;

    /// <summary>
    /// Used to intialize the scene
    /// </summary>
    private void Start()
    {
        // LevelEditor and SubmitLevelData must sit on this same GameObject, and the scene needs
        // objects named FileManager and LevelManager, because GameObject.Find looks them up by
        // exact name and the chained GetComponent call fails if nothing is found.
        levelEditor = GetComponent<LevelEditor>();
        submitLevelData = GetComponent<SubmitLevelData>();
        fileManager = GameObject.Find("FileManager").GetComponent<FileManager>();
        levelManager = GameObject.Find("LevelManager").GetComponent<LevelManager>();
        // Both fetches run as independent coroutines, so either may finish first; each fills its
        // own lists, so their order does not matter.
        StartCoroutine(fnFetchStagingServerLevelData());
        StartCoroutine(fnFetchProductionServerLevelData());
    }

    /// <summary>
    /// Used before saving the data.
    /// Displays the selected server type in the confirmation dialog.
    /// </summary>
    public void fnSaveLevelDataConfirmation()
    {
        string jsonLevelData = submitLevelData.fetchLevelDataString();
        // PlayerPrefs.GetString returns an empty string when no Server key has been stored, so the
        // dialog then shows no server name.
        GameObject.Find("ServerTypeSelectedText").GetComponent<Text>().text = PlayerPrefs.GetString("Server");
    }

    /// <summary>
    /// Used to save the level data to server
    /// </summary>
    public void fnSaveLevelDataToServer() {

        // Convert.ToInt16 throws FormatException on an empty or non-numeric field and
        // OverflowException outside -32768..32767. The guard passes only when all seven items
        // parse to exactly 0: a single 1 in any field skips it and the save goes ahead.
        if (Convert.ToInt16(submitLevelData.itemPineApple.text) == 0 &&
        Convert.ToInt16(submitLevelData.itemStrawBerry.text) == 0 &&
                Convert.ToInt16(submitLevelData.itemBlueBerry.text) == 0 &&
                        Convert.ToInt16(submitLevelData.itemWater.text) == 0 &&
                                 Convert.ToInt16(submitLevelData.itemMango.text) == 0 &&
                                            Convert.ToInt16(submitLevelData.itemBeetRoot.text) == 0 &&
                                                       Convert.ToInt16(submitLevelData.itemOrange.text) == 0)
        {

            // The popup doubles as the result dialog for every server call here, with okBtn
            // enabled so the user can dismiss it.
            GameObject.Find("savedToServerPopup").SetActive(true);
            okBtn.interactable = true;
            GameObject.Find("savedToServerText").GetComponent<Text>().text = "Add probability to at least one of the elements.";
            return;
        }
        // The staging flag only picks the coroutine to run; both paths check the probability sum
        // again before sending anything.
        if (levelEditor.isStagingServer)
        {
            fnSendLevelDataToStagingServer();
        }
        else {
         fnSendLevelDataToProductionServer();
        }
       
    }

    /// <summary>
    /// Used to send the level data to the staging server 
    /// </summary>
    public void fnSendLevelDataToStagingServer()
    {
        // When the sum check fails, this returns without opening the result popup, so no message
        // comes from this method.
        if (!submitLevelData.isValidSumOfProbabilities())
        {
            return;
        }
        StartCoroutine(connectStagingServer());
    }

    /** To connect to the staging server and save the level json data */
    IEnumerator connectStagingServer()
    {
        // The JSON is read again when the coroutine starts, so it reflects the editor fields at
        // send time, not at confirmation time.
        string jsonLevelData = submitLevelData.fetchLevelDataString();
        Debug.Log("Post : " + jsonLevelData + "");
        WWWForm form = new WWWForm();
               
        form.AddField("json_file", jsonLevelData);
        // Adding binary data makes WWWForm encode the body as multipart form data, and
        // form.headers then carries the matching Content-Type, which is kept when Authorization is
        // added below.
        form.AddBinaryData("binary",new byte[1]);
        Dictionary<String, String> headers = form.headers;
        byte[] rawData = form.data;
        // HTTP Basic authentication: the Base64 of the ASCII "user:password" string, prefixed with
        // "Basic ".
        headers["Authorization"] = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("YOUR_USER:YOUR_PASSWORD"));      
        WWW www = new WWW("http://203.0.113.10/update_level_json_by_level_id/1", form.data, headers);
        
        yield return www;
        Debug.Log("Response from the  server : " + www.text);
        // Success is judged only by whether the response body contains the substring ok anywhere.
        if (www.text.Contains("ok"))
        {

            GameObject.Find("savedToServerPopup").SetActive(true);
            okBtn.interactable = true;
            GameObject.Find("savedToServerText").GetComponent<Text>().text = "Successfully saved to the Server...";

            // index tracks the position of the foreach item so the matching slot can be written
            // through the list indexer.
            int index = 0;
            bool levelDataFound = false;
            foreach (LevelData tempLevelData in levelManager.levelDataList)
            {
                if (tempLevelData.levelNo == LevelData.Instance.levelNo)
                {
                    // The edited level replaces its entry locally, so the lists show the new data
                    // until the refetch below finishes and replaces them.
                    levelManager.levelDataList[index] = LevelData.Instance;
                    int jungleLevelCounter = 0;
                    if (tempLevelData.cityName != null) {
                    // Enum.Parse throws ArgumentException if cityName does not match a Cities
                    // member name exactly. Only the Jungle case updates a second list; other
                    // cities change only the main list.
                    Cities cityItem = (Cities)Enum.Parse(typeof(Cities), tempLevelData.cityName);
                    switch (cityItem)
                    {
                        case Cities.Jungle:                          
                            jungleLevelCounter = 0;
                            // Iterating a ToArray copy lets the loop write into
                            // JungleLevelDataList without invalidating its own enumerator. For
                            // example, with entries for levels 3 and 7 and level 7 matching, the
                            // counter is 1 at the match, so slot 1 is replaced.
                            foreach (LevelData tempJungleLevelData in levelManager.JungleLevelDataList.ToArray())
                            {
                                
                                if (tempJungleLevelData.levelNo == tempLevelData.levelNo)
                                {
                                    levelManager.JungleLevelDataList[jungleLevelCounter] = LevelData.Instance;
                                }
                              
                                jungleLevelCounter = jungleLevelCounter + 1;
                            }                         
                            
                            break;

                    }
                    }
                    levelDataFound = true;
                    // The break follows the indexer write above. Setting a List element changes
                    // its version, so another step of this foreach would throw
                    // InvalidOperationException.
                    break;
                }
                index += 1;

            }

            // Refetching pulls the server's full list back down, which overwrites the local patch
            // and any manual server-side edits.
            StartCoroutine(fnFetchStagingServerLevelData());

        }
        else
        {
            // On failure the refetch still runs, but it is a coroutine, so the popup text is set
            // before the download completes.
            StartCoroutine(fnFetchStagingServerLevelData());
            GameObject.Find("savedToServerPopup").SetActive(true);
            okBtn.interactable = true;
            GameObject.Find("savedToServerText").GetComponent<Text>().text = "Oops!! Server Connection Failed";
        }
    }

    /** To fetch the level information from the server
     *  This is used to override any changes made manually  in the staging server
     */
    IEnumerator fnFetchStagingServerLevelData()
    {
        WWWForm form = new WWWForm();
        // The timestamp field is sent empty; the form exists only to make this a POST.
        form.AddField("timestamp", "");

        WWW www = new WWW("http://203.0.113.10/retrieve_level_json/1", form);

        yield return www;

        // The body is treated as level data only if it contains the text levelNo. Otherwise, for
        // example on an error page or an empty reply, the existing lists and the saved file stay
        // unchanged.
        if (www.text.Contains("levelNo"))
        {
            levelManager.levelDataList = JsonReader.Deserialize<List<LevelData>>(www.text);
            // The Jungle list is cleared and rebuilt from the new download so it never keeps
            // entries from an earlier fetch. Entries whose cityName is null are kept in the main
            // list but left out of the Jungle list.
            levelManager.JungleLevelDataList.Clear();
            List<int> levels = new List<int>();

            foreach (LevelData levelData in levelManager.levelDataList)
            {
                levels.Add(levelData.levelNo);
               
                if (levelData.cityName != null) {
                if (levelData.cityName.Equals(Cities.Jungle.ToString()))
                {
                    levelManager.JungleLevelDataList.Add(levelData);

                }
                }
            }

            // The raw response text is written to local storage and then read back through
            // FileManager, so the local copy matches the server's latest list.
            fileManager.saveLevelDataToSDCard(www.text);
            fileManager.readLevelDataFromSDCard();
        }

    }

    /** Used to send the data to the production server */
    public void fnSendLevelDataToProductionServer()
    {
        // As on the staging path, a failed probability check returns silently.
        if (!submitLevelData.isValidSumOfProbabilities())
        {
            return;
        }
        StartCoroutine(connectProductionServer());
    }

    /** To connect to the production server */
    IEnumerator connectProductionServer()
    {
        // This request sends the form without the extra header dictionary used on the staging
        // path.
        string jsonLevelData = submitLevelData.fetchLevelDataString();                      
        WWWForm form = new WWWForm();            
        form.AddField("json_file", jsonLevelData);           
        form.AddBinaryData("binary", new byte[1]);     
        WWW www = new WWW("http://203.0.113.10/update_level_json_by_level_id/1", form);       
        yield return www;
        Debug.Log("Post : " + www.text + "");
        if (www.text.Contains("ok"))
        {

            GameObject.Find("savedToServerPopup").SetActive(true);
            okBtn.interactable = true;
            Debug.LogError("Setting the Button as interactable....");
            GameObject.Find("savedToServerText").GetComponent<Text>().text = "Successfully saved to the Server...";

            int index = 0;
            bool levelDataFound = false;
            // The same patch-in-place as the staging path, but applied to the editor's production
            // lists, not LevelManager's.
            foreach (LevelData tempLevelData in levelEditor.productionServerLevelData)
            {
                if (tempLevelData.levelNo == LevelData.Instance.levelNo)
                {
                    levelEditor.productionServerLevelData[index] = LevelData.Instance;
                    int jungleLevelCounter = 0;
                    if (tempLevelData.cityName != null) { 
                        if (tempLevelData.cityName.Equals(Cities.Jungle.ToString()))
                    {
                        jungleLevelCounter = 0;
                        // The ToArray copy again lets prodJungleLevelDataList be written inside
                        // the loop.
                        foreach (LevelData tempJungleLevelData in levelEditor.prodJungleLevelDataList.ToArray())
                        {
                            if (tempJungleLevelData.levelNo == tempLevelData.levelNo)
                            {
                                levelEditor.prodJungleLevelDataList[jungleLevelCounter] = LevelData.Instance;
                            }
                            jungleLevelCounter = jungleLevelCounter + 1;
                        }

                    }
                    }
                    levelDataFound = true;
                    // The break leaves the foreach right after its list has been written through
                    // the indexer.
                    break;
                }
                index += 1;

            }

            StartCoroutine(fnFetchProductionServerLevelData());

        }
        else
        {
            StartCoroutine(fnFetchProductionServerLevelData());
            GameObject.Find("savedToServerPopup").SetActive(true);
            okBtn.interactable = true;
            GameObject.Find("savedToServerText").GetComponent<Text>().text = "Oops!! Server Connection Failed";
        }

    }

    /** To fetch the level information from the server
    *  This is used to override any changes made manually  in the production server
    */
    IEnumerator fnFetchProductionServerLevelData()
    {
        WWWForm form = new WWWForm();
        form.AddField("timestamp", "");

        WWW www = new WWW("http://203.0.113.10/retrieve_level_json/1", form);

        yield return www;
        if (www.text.Contains("levelNo"))
        {
            // The deserialized list replaces the production list wholesale. A body that contains
            // levelNo but is not a valid level array makes JsonReader fail here.
            levelEditor.productionServerLevelData = JsonReader.Deserialize<List<LevelData>>(www.text);
            levelEditor.prodJungleLevelDataList.Clear();
            List<int> levels = new List<int>();

            foreach (LevelData levelData in levelEditor.productionServerLevelData)
            {
                levels.Add(levelData.levelNo);
                if (levelData.cityName != null) { 
                if (levelData.cityName.Equals(Cities.Jungle.ToString()))
                    {
                        levelEditor.prodJungleLevelDataList.Add(levelData);

                    }
                }
            }
        }
    }

    /// <summary>
    /// Dispaly a message if the user is sure if he want to delete the json level data
    /// </summary>
    public void fnDeleteLevelDataConfirmation() {
        // Uses the level number currently held in LevelData.Instance, which is also the level
        // deleteFromServer targets.
        GameObject.Find("deletefromServerTxt").GetComponent<Text>().text = "Are you sure you want to delete Level - " + LevelData.Instance.levelNo + " ?";
        
    }

    /** To delete the level information from the server  */
    public void fnDeleteLevelDataFromServer()
    {
        StartCoroutine(deleteFromServer());
    }

    /** To connect the server and delete the level json data */
    IEnumerator deleteFromServer()
    {
       
        WWWForm form = new WWWForm();
        // The binary field only shapes form.headers; the form body itself is not sent, since the
        // request below passes null as its data.
        form.AddBinaryData("binary", new byte[1]);
       Dictionary<String, String> headers = form.headers;
       byte[] rawData = form.data;
        headers["Authorization"] = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("YOUR_USER:YOUR_PASSWORD"));        
        // The level number is appended to the URL path, so the request names a single level and
        // carries only the URL and the Authorization header.
        WWW www = new WWW("http://203.0.113.10/delete_level_json_by_level_id/1/" + LevelData.Instance.levelNo, null, headers);
        
        yield return www;
        // Three outcomes: ok refreshes the list for whichever server is selected; a
        // level-not-present reply gets its own message; anything else is reported as a connection
        // failure without a refetch.
        if (www.text.Contains("ok"))
        {

            GameObject.Find("savedToServerPopup").SetActive(true);
            okBtn.interactable = true;
            GameObject.Find("savedToServerText").GetComponent<Text>().text = "Deleted successfully";

            if (levelEditor.isStagingServer)
            {
                StartCoroutine(fnFetchStagingServerLevelData());
            }
            else
            {
                StartCoroutine(fnFetchProductionServerLevelData());
            }


        }
        else if(www.text.Contains("level not present in json"))
        {
            GameObject.Find("savedToServerPopup").SetActive(true);
            okBtn.interactable = true;
            GameObject.Find("savedToServerText").GetComponent<Text>().text = "Level not present on server.";
        }
        else
        {
            GameObject.Find("savedToServerPopup").SetActive(true);
            okBtn.interactable = true;          
                GameObject.Find("savedToServerText").GetComponent<Text>().text = "Oops!! Server Connection Failed";
        }
    }
}
