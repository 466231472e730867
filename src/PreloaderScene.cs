/*
 * Loads the scene named by sceneToLoad as soon as this object starts.
 */
using UnityEngine;

public class PreloaderScene : MonoBehaviour {

	public string sceneToLoad;

	public void Start() {
		Application.LoadLevel(sceneToLoad);
	}
	
}
