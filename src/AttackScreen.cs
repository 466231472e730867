/*
 * Plays a timed screen-attack effect when it receives an Attack message, such as the one
 * AnimationController sends the main camera with 1 second. The message reaches the private Attack
 * method through SendMessage. The coroutine enables every listed image-effect component, plays the
 * claws clip and sound, and waits attackTimer seconds. It then plays the reverse clip and disables
 * the same components.
 */
using UnityEngine;
using System.Collections;

public class AttackScreen : MonoBehaviour {
	
	public CC_DoubleVision[] doubleVisionScripts;
	public CC_RGBSplit[] rgbVisionScripts;
	public CC_PhotoFilter[] photoFilterScripts;
	
	public Animation clawsAnimation;
	
	public AudioClip attackSound;
	
	private float attackTimer = 1f;
	
	private void Attack(float _attackTimer) {
		attackTimer = _attackTimer;
		StartCoroutine("AttackingEnumerator");
	}
	
	IEnumerator AttackingEnumerator() {
		foreach(CC_DoubleVision dv in doubleVisionScripts) {
			dv.enabled = true;
		}
		
		foreach(CC_RGBSplit rs in rgbVisionScripts) {
			rs.enabled = true;	
		}
		
		foreach(CC_PhotoFilter ps in photoFilterScripts) {
			ps.enabled = true;	
		}
		
		clawsAnimation.Play("CameraClaws");
		NGUITools.PlaySound(attackSound);
		
		yield return new WaitForSeconds(attackTimer);
		
		clawsAnimation.Play("CameraClaws_Back");
		
		foreach(CC_DoubleVision dv in doubleVisionScripts) {
			dv.enabled = false;		
		}
		
		foreach(CC_RGBSplit rs in rgbVisionScripts) {
			rs.enabled = false;	
		}
		
		foreach(CC_PhotoFilter ps in photoFilterScripts) {
			ps.enabled = false;	
		}
	}
}
