/*
 * Shows verticalObject items in portrait and horizontalObject items in landscape, and runs in the
 * editor as well. OnEnable sets the initial state. Update swaps the groups only when the screen's
 * orientation flips, and isHorizontal keeps SetActive calls from repeating every frame. A square
 * screen is treated as vertical on enable and causes no swap afterward.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OrientationChangeGameObjects : MonoBehaviour {

	public GameObject[] verticalObject;
	public GameObject[] horizontalObject;

	bool isHorizontal = false;

	void OnEnable() {
		if (Screen.width > Screen.height) {
			isHorizontal = true;
			foreach (GameObject g in verticalObject)
				g.SetActive (false);
			
			foreach (GameObject g in horizontalObject)
				g.SetActive (true);
		} else {
			isHorizontal = false;
			foreach (GameObject g in verticalObject)
				g.SetActive (true);
			
			foreach (GameObject g in horizontalObject)
				g.SetActive (false);
		}
	}

	void Update () {
		if (isHorizontal && Screen.width < Screen.height) {
			isHorizontal = false;
			foreach (GameObject g in verticalObject)
				g.SetActive (true);
			
			foreach (GameObject g in horizontalObject)
				g.SetActive (false);
		}
		
		if (!isHorizontal && Screen.width > Screen.height) {
			isHorizontal = true;
			foreach (GameObject g in verticalObject)
				g.SetActive (false);
			
			foreach (GameObject g in horizontalObject)
				g.SetActive (true);
		}
	}
}
