/*
 * After one second, unloads unused assets, forces a garbage collection a frame later, then loads
 * the scene named by sceneToLoad.
 */
using UnityEngine;
using System.Collections;

public class MemoryDumpScene : MonoBehaviour {

	public string sceneToLoad;

	void Start () {
		StartCoroutine ("WaitAndLoad");
	}

	IEnumerator WaitAndLoad() {
		yield return new WaitForSeconds(1f);
		yield return Resources.UnloadUnusedAssets();
		yield return null;
		System.GC.Collect();
		yield return null;
		Application.LoadLevel (sceneToLoad);
	}
}
