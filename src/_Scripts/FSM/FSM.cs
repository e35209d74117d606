using UnityEngine;

// The states are the children of this object, each named after its FiniteStateList value.
public class FSM : MonoBehaviour {

	public GameObject CurrentState;

	void Awake () {
		foreach (Transform state in transform) {
			if (state.gameObject.activeSelf) {
				CurrentState = state.gameObject;
			}
		}
	}

	// Entering a state, even the current one, starts it anew (its OnEnable runs again).
	public void ChangeState(FiniteStateList state){
		foreach (Transform child in transform) {
			child.gameObject.SetActive (false);
		}
		CurrentState = transform.Find (state.ToString ()).gameObject;
		CurrentState.SetActive (true);
	}
}
