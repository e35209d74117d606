/*
 * Shows a sprite picked by how many tiles were cleared and hides it two seconds later, and
 * separately flashes the win-bonus object for two seconds. Start stores this component in a static
 * field so other code can start these coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ImpactTextManager : MonoBehaviour {
	public GameObject impactObject;

	public Sprite[] impactSprites;

	public GameObject winBonus;

	public static ImpactTextManager instance;

	// Use this for initialization
	void Start () {
		instance = GetComponent<ImpactTextManager> ();
	}
	
	public IEnumerator DisplayImpactText(int tileCount) {
		if (GetImpactText (tileCount) != null) {
			impactObject.SetActive (true);
			impactObject.GetComponent<SpriteRenderer> ().sprite = GetImpactText (tileCount);
			yield return StartCoroutine (DestroyImpactText ());
		}
		yield return 0;
	}

	Sprite GetImpactText(int tileCount)
	{
		// Bands: 15–21 gives sprite 0, 22–31 gives 1, 32–41 gives 2, and 42 or more gives 3.
		// Counts of 14 or fewer return null, so DisplayImpactText shows nothing; for example, 30
		// tiles selects sprite 1.
		if (tileCount > 14 && tileCount < 22) {
			
			return impactSprites [0];
		} else if (tileCount > 21 && tileCount < 32) {
			return impactSprites [1];
		} else if (tileCount > 31 && tileCount < 42) {
			return impactSprites [2];
		} else if (tileCount > 41) {
			return impactSprites [3];
		}
		return null;
	}

	public IEnumerator DestroyImpactText()
	{
		yield return new WaitForSeconds (2.0f);
		impactObject.SetActive (false);
	}

	public IEnumerator DisplayWinBonusSprites()
	{
		winBonus.SetActive (true);
		yield return new WaitForSeconds (2.0f);
		winBonus.SetActive (false);
	}

}
