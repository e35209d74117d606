/*
 * Builds a vertical column of level buttons from a prefab, numbering each from a running counter.
 * It can also remove the newest button or all of them, and the counter stays in step with the
 * list.
 */
using System.Collections.Generic;
using UnityEngine;
public class PopulateButtons : MonoBehaviour {

	[SerializeField]
	private int levelNo;
	public GameObject button;
	public Transform buttonParent;

	[HideInInspector]
	public List<GameObject> buttonList = new List<GameObject>();
	public void InstantiateButtons(){
		levelNo++;
		GameObject buttonIns = Instantiate (button, buttonParent);
		buttonList.Add (buttonIns);
		buttonIns.transform.parent = buttonParent;
		buttonIns.transform.name = levelNo.ToString ();
		buttonIns.GetComponent<LevelButtonInfo>().LevelNo = levelNo;
		buttonIns.GetComponent<LevelButtonInfo>().Activate = false;
		if (buttonList.Count > 1) {
			// Each new button is placed 100 units above the previous one, while the first keeps
			// its instantiated position.
			buttonIns.transform.position = buttonList [buttonList.Count - 2].transform.position + Vector3.up*100.0f; 
		}
	}
	public void DestroyLastButton()
	{
		if (buttonList.Count > 0) {
			GameObject btn = buttonList [buttonList.Count - 1];
			buttonList.Remove (btn);
			DestroyImmediate (btn);
			levelNo--;
		}
	}
	public void DestroyAllButtons()
	{
		for (int i = 0; i < buttonList.Count; i++) {
			DestroyImmediate (buttonList [i]);
		}
		buttonList.Clear ();
		levelNo = 0;
	}

}
