/*
 * Scales this UI element so its width matches the screen width in UIRoot units times setScale. It
 * recomputes on enable and whenever the screen width or setScale changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScaleGraphic : MonoBehaviour {
	
	private UIRoot 		uiRoot;
	private float 		setWidth;
	public float 		setScale = 1f;
	private UIWidget 	widget;
	private float 		mScale = 1f;
	
	void OnEnable(){
		uiRoot = FindObjectOfType(typeof(UIRoot)) as UIRoot;
		widget = GetComponent<UIWidget>();
		if(widget != null){ transform.localScale = Vector3.one; }
		setWidth = Screen.width;
		UpdateScale();
	}

	void Update() {
		if (setWidth != Screen.width || setScale != mScale) {
			UpdateScale();
			setWidth = Screen.width;
			mScale = setScale;
		}
	}
	
	void UpdateScale(){
		float newScale = (float)uiRoot.activeHeight/Screen.height*Screen.width;
		float scale = 1f;
		
		if (widget != null) {
			// Height is scaled by the same factor as width, which keeps the aspect ratio. For
			// example, a target of 1280 with width 640 and setScale 1 doubles both.
			scale = newScale/widget.width*setScale;
			widget.width = (int)(widget.width*scale);
			widget.height = (int)(widget.height*scale);
			
		} else {
			scale = newScale/transform.localScale.x*setScale;
			transform.localScale *= scale;
		}
	}
}
