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

	public void ChangeState(FiniteStateList state){
		foreach (Transform child in transform) {
			if (child.name != state.ToString ()) {
				child.gameObject.SetActive (false);
			}
		}
		CurrentState = transform.Find (state.ToString ()).gameObject;
		CurrentState.SetActive (true);
	}
}
