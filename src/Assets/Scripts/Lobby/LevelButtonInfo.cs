/*
 * Drives one level-select button. Each property setter stores its value and immediately updates
 * the visuals: the button label, its sprite and interactability, the star icons, or the
 * current-level marker.
 */
using UnityEngine;
using UnityEngine.UI;
public class LevelButtonInfo : MonoBehaviour {
	public Sprite disabled;
	public Sprite enabled;
	public GameObject stars;
	public GameObject button;
	bool isCurrent;

	int levelNo = 1;
	int starRating = 0;
	bool isActive = false;
	// Use this for initialization
	public int LevelNo{
		get{ return levelNo; }
		set{ 
			levelNo = value; 
			SetLevelNo ();
		}
	}

	public int StarRating{
		get{ return starRating; }
		set{ 
			starRating = value;
			// A rating of 0 skips SetStars, so any stars shown earlier stay on.
			if (starRating > 0) {
				SetStars ();
			}
		}
	}

	public bool Activate{
		get{ return isActive; }
		set{ 
			isActive = value; 
			LevelActivation ();
		}
	}

	public bool IsCurrent{
		get{ return isCurrent; }
		set { 
			isCurrent = value;
			CurrentLevel ();
		}
	}
	void Start () {
		
	}
	void LevelActivation()
	{
		if (isActive) {
			button.GetComponent<Image>().sprite = enabled;
            button.GetComponent<Button>().interactable = true;
		} else {
			button.GetComponent<Image>().sprite = disabled;
            button.GetComponent<Button>().interactable = false;
		}
	}

	void SetLevelNo()
	{
        button.GetComponentInChildren<Text>().text = levelNo.ToString();
	}
	void SetStars()
	{
		stars.SetActive (true);
        for (int i = 0; i < stars.transform.childCount; i++)
        {
			// Star i is lit when i is below the rating; with three stars and a rating of 2,
			// children 0 and 1 light up and child 2 turns off.
			if (i < starRating) {
				stars.transform.GetChild (i).GetChild (0).gameObject.SetActive (true);
			} else {
				stars.transform.GetChild (i).GetChild (0).gameObject.SetActive (false);
			}
		}
	}
	void CurrentLevel() {
		if (isCurrent) {
            transform.Find("UserImage").gameObject.SetActive(true);
		} else {
			transform.Find("UserImage").gameObject.SetActive(false);
		}
	}
}
