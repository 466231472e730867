/*
 * Keeps a target object shown while this one is active. Enabling this object activates the target,
 * and disabling it deactivates the target when the flag allows; a missing target only logs a
 * warning.
 */
using UnityEngine;

public class EnableOtherOnEnable : MonoBehaviour {
	
	public GameObject targetToEnable;
	public bool alsoDisableTargetOnDisable = true;

	void OnEnable()
	{
		if (targetToEnable == null)
		{
			Debug.LogWarning("Target is null for: " + this.gameObject.name);
			return;
		}
		targetToEnable.SetActive(true);
	}
	void OnDisable()
	{
		if (targetToEnable == null)
		{
			Debug.LogWarning("Target is null for: " + this.gameObject.name);
			return;
		}
		
		if (alsoDisableTargetOnDisable)
			targetToEnable.SetActive(false);
	}
}
