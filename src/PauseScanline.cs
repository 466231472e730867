/*
 * Starts line at +range and moves it along local y by lineSpeed units every frame, bouncing
 * between +range and -range.
 */
using UnityEngine;

public class PauseScanline : MonoBehaviour {
	public Transform line;
	public float lineSpeed = 5f;
	public float range = 750f;
	
	void Start () {
		line.transform.localPosition = Vector3.up * range;
	}
	
	void Update () {
		line.transform.localPosition -= Vector3.up * lineSpeed;
		// On crossing either bound, the direction flips and the line turns 180 degrees around z.
		if (line.transform.localPosition.y > range || line.transform.localPosition.y < -range) {
			lineSpeed = -lineSpeed;
			line.transform.Rotate( 0, 0, 180f );
		}
	}
}
