/*
 * Keeps crossfading to randomly picked animation names every 2 to 6.5 seconds.
 */
using UnityEngine;

public class RandomizeAnimations : MonoBehaviour {
	public string[] animationList;
	
	void OnEnable(){
		// Cancels any pending call so re-enabling starts one loop, not two.
		CancelInvoke("NewAnim");
		NewAnim();
	}
	
	void NewAnim(){
		animation.CrossFade(animationList[Random.Range(0, animationList.Length)]);
		Invoke("NewAnim", Random.Range(2f,6.5f));
	}
}
