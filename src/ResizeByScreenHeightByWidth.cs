/*
 * Every frame, including in the editor, sizes this object to fractions of the screen in UIRoot
 * units minus padding. It uses widget width and height when a UIWidget is present and transform
 * scale otherwise. CheckSize looks the widget up again on each call, so adding or removing one
 * switches the path, and it calls ResizeMe when the first enabled axis differs from its target.
 * scaleHeightByWidth applies only when scaleHeight is off, and sets the height to the same value
 * as the width.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ResizeByScreenHeightByWidth : MonoBehaviour {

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
	
	private UIWidget myWidget;
	private bool isWidget = true;
	
	void Update(){
		CheckSize();
	}

	public void CheckSize() {
		if(uiRoot == null) {
			uiRoot = FindObjectOfType(typeof(UIRoot)) as UIRoot;
		}
		if(GetComponent<UIWidget>() != null) {
			myWidget = GetComponent<UIWidget>();
			isWidget = true;
		}else{
			isWidget = false;
		}
		
		scaleFactor = (uiRoot.activeHeight * 1.0f / Screen.height);
		
		if(isWidget) {
			if(scaleWidth) {
				if(myWidget.width != (Screen.width * scaleFactor*percentWidth - widthPadding)) {
					ResizeMe();
					return;
				}
			}
			
			if(scaleHeight) {
				if(myWidget.height != (Screen.height * scaleFactor*percentHeight - heightPadding)) {
					ResizeMe();
					return;
				}
			}
		}else{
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
	}
	
	void ResizeMe() {
		if(isWidget) {
			if(scaleWidth) {
				// Widget sizes are integers, so targets are rounded; for example, 333.4 becomes
				// 333.
				myWidget.width = Mathf.RoundToInt(Screen.width * scaleFactor*percentWidth - widthPadding);
			} 
			if(scaleHeight) {
				myWidget.height = Mathf.RoundToInt(Screen.height * scaleFactor*percentHeight - heightPadding);
			} else if(scaleHeightByWidth) {
				myWidget.height = Mathf.RoundToInt( Screen.width * scaleFactor*percentWidth - widthPadding) ;
			}
		}else{
			Vector3 localScale = transform.localScale;
			if(scaleWidth) {
				localScale.x = Screen.width * scaleFactor*percentWidth - widthPadding;
			}
			
			if(scaleHeight) {
				// yIsZ writes the height into y instead of z.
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
}
