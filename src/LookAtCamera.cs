/*
 * Turns this object to face the main camera each frame. While Viewer.i exists and is active, it
 * instead holds a fixed 180-degree yaw.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour {
	public float speed = 8f;
	
	void LateUpdate() {
		if ( Viewer.i != null && Viewer.i.gameObject.activeSelf ) {
			transform.rotation = Quaternion.Euler( 0f, 180f, 0f );
		} else {
			if ( Camera.main == null ) {
				return;
			}
			transform.LookAt( Camera.main.transform, Camera.main.transform.up );
		}
	}
}
