/*
 * Slides slideObject horizontally between x = 0 and maxX. Drags near the screen bottom move it
 * directly, and on release it snaps with a short tween to the nearest multiple of slideIncrements.
 * SlideLeft and SlideRight step one increment from the last snap target, which is kept in newPos.
 * The arrow sprites turn grey at whichever end is reached.
 */
using UnityEngine;

public class MiniSlider : MonoBehaviour {

	public float minX;
	public float maxX = -875;

	public float slideIncrements = 125;

	public GameObject slideObject;

	public UISprite leftArrow;
	public UISprite rightArrow;

	private Vector3 newPos = Vector3.zero;

	void OnEnable() {
		FingerGestures.OnDragMove += OnFingerDrag;
		FingerGestures.OnDragEnd += OnDragEnd;
	
		if(leftArrow && rightArrow) {
			leftArrow.color = Color.gray;
			rightArrow.color = Color.white;
		}
	}
	void OnDisable() {
		FingerGestures.OnDragMove -= OnFingerDrag;
		FingerGestures.OnDragEnd -= OnDragEnd;
	}

	void OnFingerDrag(Vector2 _fingerPos, Vector2 _delta) {
		// Only drags whose current screen position is below 80 pixels from the bottom move the
		// strip.
		if(_fingerPos.y < 80) {
			slideObject.transform.localPosition += new Vector3(_delta.x, 0, 0);

			// Clamps x to the range from maxX to 0; a clamp also resets y and z to zero.
			if(slideObject.transform.localPosition.x > 0)
				slideObject.transform.localPosition = Vector3.zero;
			else if(slideObject.transform.localPosition.x < maxX)
				slideObject.transform.localPosition = Vector3.zero.WithX(maxX);
		}
	}

	void OnDragEnd(Vector2 _fingerPos) {

		// Example: x = -300 with increments of 125 gives -2.4, which rounds to -2, so the snap
		// target is -250.
		float pctPos = slideObject.transform.localPosition.x / slideIncrements;
		pctPos = Mathf.RoundToInt(pctPos);
		pctPos = pctPos * slideIncrements;

		newPos.x = pctPos;
		// With the default maxX of -875 and increments of 125, the strip has eight stops: 0 down
		// to -875.
		if(newPos.x >= 0) {
			newPos.x = 0;
			
			if(leftArrow)
				leftArrow.color = Color.gray;
			if(rightArrow)
				rightArrow.color = Color.white;
			
		} else if(newPos.x <= maxX) {
			newPos.x = maxX;

			if(rightArrow)
				rightArrow.color = Color.gray;
			if(leftArrow)
				leftArrow.color = Color.white;
		
		} else {
			if(rightArrow)
				rightArrow.color = Color.white;
			if(leftArrow)
				leftArrow.color = Color.white;
		}

		// Any running tween is stopped before the new one starts, so the two never pull the strip
		// toward different targets.
		iTween.Stop (slideObject);
		iTween.MoveTo (slideObject, iTween.Hash ("position", newPos, "time", 0.25f, "isLocal", true));
	}
	
	void SlideLeft() {
		// Moves the content right, toward x = 0; stepping from newPos rather than the live
		// position keeps rapid presses on the grid.
		newPos.x += slideIncrements;
		
		if(newPos.x >= 0) {
			newPos.x = 0;

			if(leftArrow)
				leftArrow.color = Color.gray;
			if(rightArrow)
				rightArrow.color = Color.white;

		} else {   

			if(leftArrow)
				leftArrow.color = Color.white;
			if(rightArrow)
				rightArrow.color = Color.white;
		}
		
		iTween.Stop (slideObject);
		iTween.MoveTo (slideObject, iTween.Hash ("position", newPos, "time", 0.25f, "isLocal", true));
		
	}

	void SlideRight() {
		newPos.x -= slideIncrements;

		if(newPos.x <= maxX) {
			newPos.x = maxX;
		
			if(rightArrow)
				rightArrow.color = Color.gray;
			if(leftArrow)
				leftArrow.color = Color.white;

		} else {   
			
			if(rightArrow)
				rightArrow.color = Color.white;
			if(leftArrow)
				leftArrow.color = Color.white;
		}

		iTween.Stop (slideObject);
		iTween.MoveTo (slideObject, iTween.Hash ("position", newPos, "time", 0.25f, "isLocal", true));

	}

}
