/*
 * Places this UI object at a fraction of the screen size, converted to UIRoot units, plus a fixed
 * offset. It rechecks the position on enable and every frame, including in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PositionByScreen : MonoBehaviour {
	public bool setX = false;
	public float positionByX = 0.0f;
	public int offsetX = 0;
	
	public bool setY = false;
	public float positionByY = 0.0f;
	public int offsetY = 0;

	public bool keepUpdating = false;
	
	private UIRoot uiRoot;
	private float scaleFactor;
	
	
	// Use this for initialization
	void Start () {
	}
	
	void OnEnable () {
		CheckPosition();
	}
	
	// Update is called once per frame
	void Update () {
		CheckPosition();
	}
	
	void CheckPosition() {
		if(uiRoot == null) {
			uiRoot = FindObjectOfType(typeof(UIRoot)) as UIRoot;
		}
		
		// Converts pixels to UI units. With activeHeight 720 on a 1080-pixel-high screen the
		// factor is 0.667, so positionByX 0.5 on a 1920-wide screen gives x = 640 + offsetX.
		scaleFactor = (uiRoot.activeHeight * 1.0f / Screen.height);
		
		// A mismatch on either axis triggers RePosition, which still writes only the axes whose
		// setX or setY flag is on.
		if(transform.localPosition.x != (Screen.width * positionByX * scaleFactor + offsetX)) {
			RePosition();
			return;
		}else if(transform.localPosition.y != (Screen.height * positionByY * scaleFactor + offsetY)) {
			RePosition();
			return;
		}
	}
	
	void RePosition() {
		Vector3 localPosition = transform.localPosition;
		if(setX) {
			localPosition.x = Screen.width*positionByX * scaleFactor + offsetX;
		}
		if(setY) {
			localPosition.y = Screen.height*positionByY * scaleFactor + offsetY;
		}
		transform.localPosition = localPosition;
	}
}
