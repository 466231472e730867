/*
 * Runs a timed radial blur on the main camera, with the blur centered on a given object's screen
 * position. RadialVisionTimer finds the camera and its CC_RadialBlur component once and stops any
 * blur already running. It then stores the duration and target and starts StartRB, which updates
 * the center and amount each frame and disables the effect at the end. ForceRBOff is the shared
 * early stop used on restart and on disable.
 */
using UnityEngine;
using System.Collections;

public class RadialBlurVisionHelper : MonoBehaviour {

	GameObject arCam = null;
	CC_RadialBlur rbScript = null;
	
	private bool rbActive = false;
	private float rbTime;
	private GameObject cObj;
	
	public void RadialVisionTimer(float _time, GameObject _centerObj) {
		if(arCam == null) {
			arCam = Camera.main.gameObject;
			if(arCam.GetComponent<CC_RadialBlur>()) {
				rbScript = arCam.GetComponent<CC_RadialBlur>();
				rbScript.enabled = true;
			}
		}
		
		if(arCam == null || rbScript == null) {
			Debug.LogError("Cannot start screen blur, camera or script is null.");
			return;
		}
		
		if(rbActive) {
			ForceRBOff();
		}
		
		rbTime = _time;
		cObj = _centerObj;
		
		StartCoroutine("StartRB");
	}
	
	IEnumerator StartRB() {
		rbActive = true;
		rbScript.enabled = true;
		float cTimer = rbTime;
		
		while(cTimer > 0) {
			cTimer -= Time.deltaTime;
			
			Vector3 screenPos = arCam.camera.WorldToScreenPoint(cObj.transform.position);
			
			// When the target is off screen or behind the camera, the blur amount is zero for that
			// frame, but the timer keeps counting down.
			if(screenPos.x > arCam.camera.pixelWidth || screenPos.x < 0 || screenPos.y > arCam.camera.pixelHeight || screenPos.y < 0 || Vector3.Angle(cObj.transform.position - arCam.transform.position, arCam.transform.forward) > 90) {
				rbScript.amount = 0;
				yield return null;
				continue;
			}else{
				Vector2 newCenter = Vector2.zero;
				newCenter.x = screenPos.x/arCam.camera.pixelWidth;
				newCenter.y = screenPos.y/arCam.camera.pixelHeight;
				rbScript.center = newCenter;
				
				// Lerp clamps t, so these bands give a fade-in over the first tenth of the time
				// and a fade-out over the last tenth. With rbTime 2, the amount rises from 0 to
				// 0.1 in the first 0.2 s, holds at 0.1, and falls to 0 in the last 0.2 s.
				if(cTimer < (rbTime*0.2f)) {
					rbScript.amount = Mathf.Lerp(0, 0.1f, cTimer/(rbTime*0.1f));
				}else if(cTimer > (rbTime*0.8f)) {
					rbScript.amount = Mathf.Lerp(0.1f, 0.0f, ((cTimer - (rbTime*0.9f))/(rbTime*0.1f) ));
				}else{
					rbScript.amount = 0.1f;
				}
				
				yield return null;
				continue;
			}
		}
		
		rbScript.enabled = false;
		rbActive = false;
	}
	
	void OnDisable() {
		if(rbActive) {
			ForceRBOff();
		}
	}
	
	void ForceRBOff() {
		StopCoroutine("StartRB");
		rbScript.amount = 0;
		rbScript.enabled = false;
		rbActive = false;
	}
}
