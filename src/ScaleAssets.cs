/*
 * On first enable, records each scaleObjects entry's local scale and collapses it to zero. After
 * delay seconds, it grows each entry back over scaleUpTime seconds. Later enables return early, so
 * the animation plays only once per component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScaleAssets : MonoBehaviour {
	
	public GameObject[] scaleObjects;
	public float percentile;
	
	public float delay = 1.75f;
	public float scaleUpTime = 1.0f;
	private Dictionary<GameObject, Vector3> scales = new Dictionary<GameObject, Vector3>();
	
	private bool firstEnable = false;
	
	void OnEnable() {
		if(firstEnable) {
			return;
		}
		firstEnable = true;
		
		scales = new Dictionary<GameObject, Vector3>();
		
		foreach(GameObject go in scaleObjects) {
			// Dictionary.Add throws if the same object appears twice in scaleObjects.
			scales.Add(go, go.transform.localScale);
			go.transform.localScale = Vector3.zero;
		}
		
		StartCoroutine( DoMathCo() );
	}
	
	IEnumerator DoMathCo() {
		yield return new WaitForSeconds(delay);
		percentile = 0;
		float startTime = Time.timeSinceLevelLoad;
		
		while( percentile < 1 ) {
			// For example, with scaleUpTime 1, at 0.5 s the squared value is 0.25, so objects are
			// at a quarter of their size. The loop ends once the value reaches 1.
			percentile = (Time.timeSinceLevelLoad - startTime)/scaleUpTime;
			// Eases in quadratically, reaching 1 after scaleUpTime.
			percentile = percentile * percentile;
			
			foreach(GameObject go in scaleObjects) {
				go.transform.localScale = percentile * scales[go];
			}
			
			yield return null;
		}
		
		// The last loop step can go past 1, so this final pass sets each object exactly to its
		// stored scale.
		foreach(GameObject go in scaleObjects) {
			go.transform.localScale = scales[go];
		}
	}
	
}
