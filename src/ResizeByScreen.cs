/*
 * Sizes a UI element to fractions of the screen, in UIRoot units, minus padding, on enable and
 * every frame including in the editor. OnEnable picks one of three paths: a widget without a panel
 * gets its width and height set, a panel gets its clip range set, and any other object gets its
 * transform scale set. Update repeats the same choice and then clears conflicting flags:
 * setHeightToWidth turns off scaleHeight, and a widget turns off the scale-only options.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ResizeByScreen : MonoBehaviour {
	
	public bool scaleWidth = false;
	public float percentWidth = 1.0f;
	public int widthPadding = 0;
	
	public bool scaleHeight = false;
	public float percentHeight = 1.0f;
	public int heightPadding = 0;
	
	public bool zOne = false;
	
	public bool setHeightToWidth = false;
	public bool yIsZ = false;
	
	private float scaleFactor;
	
	private UIWidget widget;
	private UIPanel panel;

	/// <summary>
	/// The field is static, so the first UIRoot found is shared by every instance.
	/// </summary>
	private static UIRoot uiRoot;

	// Use this for initialization
	void OnEnable () {
		widget = GetComponent<UIWidget>();
		panel = GetComponent<UIPanel>();
		// Widgets are sized through width and height, so their scale is reset to one.
		if(widget != null)
			transform.localScale = Vector3.one;
		if(uiRoot == null) {
			uiRoot = FindObjectOfType(typeof(UIRoot)) as UIRoot;
		}
		
		if(widget != null && panel == null)
			CheckSizeWidget();
		else if(panel != null)
			CheckSizePanel();
		else
			CheckSize();
	}
	
	// Update is called once per frame
	void Update () {
		if(widget != null && panel == null)
			CheckSizeWidget();
		else if(panel != null)
			CheckSizePanel();
		else
			CheckSize();
		
		if(setHeightToWidth) {
			scaleHeight = false;
		}
		
		if(widget) {
			setHeightToWidth = zOne = yIsZ = false;
		}
	}
	
	void CheckSize() {
		// For example, activeHeight 720 on a 2560×1440 screen gives a factor of 0.5. With
		// percentWidth 0.5 and widthPadding 20, the x scale becomes 2560 × 0.5 × 0.5 − 20 = 620.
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
			// For objects sized on z, yIsZ copies that size into y, and zOne then resets z to 1.
			localScale.z = Screen.height * scaleFactor*percentHeight - heightPadding;
			if(yIsZ) {
				localScale.y = localScale.z;
			}
			
			if(zOne) {
				localScale.z = 1.0f;
			}
		}else if(setHeightToWidth) {
			localScale.z =  Screen.width * scaleFactor*percentWidth - widthPadding;
			if(yIsZ) {
				localScale.y = localScale.z;
			}
			
			if(zOne) {
				localScale.z = 1.0f;
			}
		}
		
		transform.localScale = localScale;
	}
	void CheckSizeWidget() {
		scaleFactor = (uiRoot.activeHeight * 1.0f / Screen.height);
		
		if(scaleWidth) {
			if(widget.width != (Screen.width * scaleFactor*percentWidth - widthPadding)) {
				ResizeMeWidget();
			}
		}
		
		if(scaleHeight) {
			if(widget.height != (Screen.height * scaleFactor*percentHeight - heightPadding)) {
				ResizeMeWidget();
				return;
			}
		}
		
	}
	
	void ResizeMeWidget() {
		if(scaleWidth) {
			widget.width = (int)(Screen.width * scaleFactor*percentWidth - widthPadding);
		}
		
		if(scaleHeight) {
			widget.height = (int)(Screen.height * scaleFactor*percentHeight - heightPadding);
		}
	}
	
	void CheckSizePanel() {
		scaleFactor = (uiRoot.activeHeight * 1.0f / Screen.height);
		// Only clipped panels are resized, and clipRange z and w hold the clip width and height.
		if(panel.clipping != UIDrawCall.Clipping.None) {
			Vector4 clipRange = panel.clipRange;
			if(scaleWidth) {
				clipRange.z = (Screen.width * scaleFactor * percentWidth - widthPadding);
			}
			if(scaleHeight) {
				clipRange.w = Screen.height * scaleFactor * percentHeight - heightPadding;
			}
			
			panel.clipRange = clipRange;
		}
	}
}
