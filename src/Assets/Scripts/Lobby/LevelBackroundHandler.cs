/*
 * Chooses the background sprite for the current level from LevelManager.instance.levelNo and loads
 * it from Resources into the background object's SpriteRenderer. Level 1 has its own image, and
 * later levels share one image per block of levels. LoadBackground must be called after the level
 * number has been set.
 */
using UnityEngine;

public class LevelBackroundHandler : MonoBehaviour {
	public GameObject background;
	public static LevelBackroundHandler instance;
	// Use this for initialization
	public void Awake () {
		instance = GetComponent<LevelBackroundHandler> ();
	}

	public void LoadBackground () {
		if (LevelManager.instance.levelNo == 1) {
			background.GetComponent<SpriteRenderer> ().sprite = Resources.Load<Sprite>("BG/bg_0");
		} else if(LevelManager.instance.levelNo > 1 && LevelManager.instance.levelNo < 16){
			background.GetComponent<SpriteRenderer> ().sprite = Resources.Load<Sprite>("BG/bg_1");
		}
		else if (LevelManager.instance.levelNo > 15 && LevelManager.instance.levelNo < 31) {
			background.GetComponent<SpriteRenderer> ().sprite = Resources.Load<Sprite>("BG/bg_2");
		} else if (LevelManager.instance.levelNo > 30 && LevelManager.instance.levelNo < 46) {
			background.GetComponent<SpriteRenderer> ().sprite = Resources.Load<Sprite>("BG/bg_3");
		}else if (LevelManager.instance.levelNo > 45 && LevelManager.instance.levelNo < 61) {
			background.GetComponent<SpriteRenderer> ().sprite = Resources.Load<Sprite>("BG/bg_4");
		}else if (LevelManager.instance.levelNo > 60 && LevelManager.instance.levelNo < 76) {
			background.GetComponent<SpriteRenderer> ().sprite = Resources.Load<Sprite>("BG/bg_5");
		}else if (LevelManager.instance.levelNo > 75 && LevelManager.instance.levelNo < 91) {
			background.GetComponent<SpriteRenderer> ().sprite = Resources.Load<Sprite>("BG/bg_6");
		}else if (LevelManager.instance.levelNo > 90 && LevelManager.instance.levelNo < 106) {
			background.GetComponent<SpriteRenderer> ().sprite = Resources.Load<Sprite>("BG/bg_7");
		}else if (LevelManager.instance.levelNo > 105) {
			background.GetComponent<SpriteRenderer> ().sprite = Resources.Load<Sprite>("BG/bg_8");
		}
	}
}
