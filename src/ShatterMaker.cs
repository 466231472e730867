/*
 * At start, gives every mesh renderer's object under and including this one a convex mesh collider
 * and a rigidbody. It then disables collisions between all pairs of those pieces and pushes each
 * one outward with an explosion impulse from this object's position.
 */
using UnityEngine;

public class ShatterMaker : MonoBehaviour {
	
	void Start () {
		MeshRenderer[] meshRs = GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer mr in meshRs) {
			mr.gameObject.AddComponent<MeshCollider>().convex = true;
			mr.gameObject.AddComponent<Rigidbody>();
		}
		
		foreach(MeshRenderer mr in meshRs) {
			foreach(MeshRenderer mr2 in meshRs) {
				Physics.IgnoreCollision(mr.collider, mr2.collider);
			}
			mr.rigidbody.AddExplosionForce(100f, transform.position, 15f, 15f, ForceMode.Impulse);
		}
	}
}
