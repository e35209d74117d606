/*
 * Both lobby buttons play the button sound and move the FSM to the level map state.
 */
using UnityEngine;

public class LobbyScreenPanel : MonoBehaviour 
{

	public void PlayWithFBAccnt()
	{
		SFXManager.instance.PlaySFX(Clip.Button);
		EnterLevelMapScreen ();
	}

	public void PlayAsGuest()
	{
		SFXManager.instance.PlaySFX(Clip.Button);
		EnterLevelMapScreen ();
	}
	
	private void EnterLevelMapScreen()
	{
		GameObject.Find ("FSMManager").GetComponent<FSM> ().ChangeState (FiniteStateList.LevelMapScreenState);
	}
}
