/*
 * Spins the object each frame by rotateAmount degrees per second, around its own axes or the world
 * axes.
 */
using UnityEngine;

public class PlanetRotate : MonoBehaviour {

	public Vector3 rotateAmount;
	public bool isLocal = true;

	void Update () {
	   gameObject.transform.Rotate (rotateAmount * Time.deltaTime, isLocal ? Space.Self : Space.World);
	}
}
