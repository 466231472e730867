/*
 * Every frame, and in the editor, turns this object toward target and stretches its local z scale
 * to the distance between them, with x and y fixed at localThickness.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LookAtAndStretch : MonoBehaviour {
	public Transform target;
	public float localThickness = 1;

	void OnEnable() {
		Set();
	}
	
	void LateUpdate() {
		Set();
	}
	
	void Set() {
		transform.LookAt( target );

		Vector3 scale = new Vector3( localThickness, localThickness, 1 );
		scale.z = (( target.transform.position - transform.position ).magnitude);
		if ( transform.localScale != transform.lossyScale ) {
			// Divides out the parent's z scale so the world-space length matches the distance. For
			// example, a distance of 10 under a parent scaled 2 gives a local z of 5.
			scale.z /= ( transform.lossyScale.z / transform.localScale.z );
		}
		transform.localScale = scale;
	}

}
