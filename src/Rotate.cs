using UnityEngine;

public class Rotate : MonoBehaviour {

	public Vector3 rotDegree;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Each axis turns separately in local space, scaled by frame time; rotDegree is in degrees
		// per second and RotateAroundLocal takes radians.
		gameObject.transform.RotateAroundLocal(Vector3.right, rotDegree.x * Mathf.Deg2Rad * Time.deltaTime);
		gameObject.transform.RotateAroundLocal(Vector3.up, rotDegree.y * Mathf.Deg2Rad * Time.deltaTime);
		gameObject.transform.RotateAroundLocal(Vector3.forward, rotDegree.z * Mathf.Deg2Rad * Time.deltaTime);
	}
}
