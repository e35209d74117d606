/*
 * Every frame, shows the highlight sprite on targetSprite while this object's Toggle is on, and
 * the normal sprite while it is off.
 */
using UnityEngine;
using UnityEngine.UI;
public class TabbedMenuScript : MonoBehaviour 
{
	public GameObject targetSprite;
	public GameObject parent;

	public Sprite normal;
	public Sprite hilight;

	void Update () 
	{
		if (gameObject.GetComponent<Toggle> ().isOn) 
		{
			targetSprite.GetComponent<Image> ().sprite = hilight;
		} 
		else 
		{
			targetSprite.GetComponent<Image> ().sprite = normal;
		} 
		
	}

}
