/*
 * Copies renderQueue onto this renderer's material instance at start. Update copies it again
 * whenever the value differs from the one recorded at start.
 */
using UnityEngine;

public class RenderQueue : MonoBehaviour {
	public int renderQueue = 0;
	int rendQ = 0;
	Material mMat;
	
	void Start () {
		mMat = GetComponent<Renderer>().material;
		mMat.renderQueue = renderQueue;
		rendQ = renderQueue;
	}
	
	void Update () {
		if(rendQ!=renderQueue) {
			mMat.renderQueue = renderQueue;
		}
	}
}
