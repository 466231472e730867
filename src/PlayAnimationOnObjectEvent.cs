/*
 * Cross-fades a named clip on whichever entry of objectArray was last chosen by
 * SetAnimObjectIndex, which defaults to the first entry.
 */
using UnityEngine;

public class PlayAnimationOnObjectEvent : MonoBehaviour {

	public GameObject[] objectArray;
	private int cIndex = 0;
	
	public void PlayAnim(string _animName) {
		objectArray[cIndex].animation.CrossFade(_animName);
	}
	
	public void SetAnimObjectIndex(int _index) {
		cIndex = _index;
	}
}
