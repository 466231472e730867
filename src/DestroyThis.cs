/*
 * Destroys the GameObject it is attached to whenever UtterDestruction is called.
 */
using UnityEngine;

public class DestroyThis : MonoBehaviour {

	public void UtterDestruction()
	{
		Destroy (gameObject);
	}
}
