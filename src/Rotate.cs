using UnityEngine;

public class Rotate : MonoBehaviour {

	public Vector3 rotDegree;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Each axis turns separately in local space, scaled by frame time; rotDegree is passed
		// directly as the angle.
		gameObject.transform.RotateAroundLocal(Vector3.right, rotDegree.x * Time.deltaTime);
		gameObject.transform.RotateAroundLocal(Vector3.up, rotDegree.y * Time.deltaTime);
		gameObject.transform.RotateAroundLocal(Vector3.forward, rotDegree.z * Time.deltaTime);
	}
}
