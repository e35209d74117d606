/*
 * Holds Inspector references for a level-complete popup: level number text, enabled and disabled
 * star objects, and an achieved-score popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSucceedLoader : MonoBehaviour {
    public GameObject levelPopup1;
    public Text popup1LevelNoText;

    public GameObject[] starsEnable;
    public GameObject[] starsDisable;

    public GameObject popupAcheivedScore;

    FileManager fileManager;
}
