/*
 * Every frame, including in the editor, scales this object's transform to fractions of the screen
 * in UIRoot units minus padding: x comes from the width, and y or z from the height. CheckSize
 * resizes only when an enabled axis differs from its target. When scaleHeight is off,
 * scaleHeightByWidth copies the width target into z and, with yIsZ, into y as well.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class ResizeByScreen_WidthByHeight : MonoBehaviour {
	
	public bool scaleWidth = false;
	public float percentWidth = 1.0f;
	public int widthPadding = 0;
	
	public bool scaleHeight = false;
	public float percentHeight = 1.0f;
	public int heightPadding = 0;
	
	public bool scaleHeightByWidth = false;
	public bool yIsZ = false;
	
	private float scaleFactor;
	private UIRoot uiRoot;
	
	void Update() {
		CheckSize();
	}
	
	IEnumerator WaitAndCheckSize() {
		yield return new WaitForSeconds(0.25f);
		CheckSize();
	}
	
	public void CheckSize() {
		if(uiRoot == null) {
			uiRoot = FindObjectOfType(typeof(UIRoot)) as UIRoot;
		}
		
		// For example, activeHeight 768 on a 1536-pixel-high screen gives a factor of 0.5, so each
		// screen pixel counts as half a UI unit.
		scaleFactor = (uiRoot.activeHeight * 1.0f / Screen.height);
		
		if(scaleWidth) {
			if(transform.localScale.x != (Screen.width * scaleFactor*percentWidth - widthPadding)) {
				ResizeMe();
				return;
			}
		}
		
		if(scaleHeight) {
			if(transform.localScale.z != (Screen.height * scaleFactor*percentHeight - heightPadding)) {
				ResizeMe();
				return;
			}
		}
	}
	
	void ResizeMe() {
		Vector3 localScale = transform.localScale;
		if(scaleWidth) {
			localScale.x = Screen.width * scaleFactor*percentWidth - widthPadding;
		}
		
		if(scaleHeight) {
			if(yIsZ) {
				localScale.y = Screen.height * scaleFactor*percentHeight - heightPadding;
			} else {
				localScale.z = Screen.height * scaleFactor*percentHeight - heightPadding;
			}
		}else if(scaleHeightByWidth) {
			localScale.z =  Screen.width * scaleFactor*percentWidth - widthPadding;
			if(yIsZ) {
				localScale.y = localScale.z;
			}
		}
		
		transform.localScale = localScale;
	}
}
