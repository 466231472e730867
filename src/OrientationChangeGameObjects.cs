using UnityEngine;

/// <summary>
/// Runs in the editor as well, so the orientation sets can be previewed without entering play mode.
/// </summary>
[ExecuteInEditMode]
public class OrientationChangeGameObjects : MonoBehaviour {

	public GameObject[] verticalObject;
	public GameObject[] horizontalObject;

	bool h = false;

	/// <summary>
	/// A square screen counts as vertical here; Update only switches on a strict inequality.
	/// </summary>
	void OnEnable() {
		if (Screen.width > Screen.height) {
			h = true;
			foreach (GameObject g in verticalObject)
				g.SetActive (false);
			
			foreach (GameObject g in horizontalObject)
				g.SetActive (true);
		} else {
			h = false;
			foreach (GameObject g in verticalObject)
				g.SetActive (true);
			
			foreach (GameObject g in horizontalObject)
				g.SetActive (false);
		}
	}

	void Update () {
		if (h && Screen.width < Screen.height) {
			h = false;
			foreach (GameObject g in verticalObject)
				g.SetActive (true);
			
			foreach (GameObject g in horizontalObject)
				g.SetActive (false);
		}
		
		if (!h && Screen.width > Screen.height) {
			h = true;
			foreach (GameObject g in verticalObject)
				g.SetActive (false);
			
			foreach (GameObject g in horizontalObject)
				g.SetActive (true);
		}
	}
}
