/*
 * On every enable, hides hideObjects and then shows showObjects, so an object in both lists ends
 * up active.
 */
using UnityEngine;

public class SetActiveOnEnable : MonoBehaviour {

	public GameObject[] hideObjects;
	public GameObject[] showObjects;

	void OnEnable() {
		foreach (GameObject o in hideObjects) {
			o.SetActive (false);
		}

		foreach (GameObject o in showObjects) {
			o.SetActive (true);
		}
	}

}
