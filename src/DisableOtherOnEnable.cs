/*
 * Keeps a target object hidden while this one is active. Enabling this object deactivates the
 * target, and disabling it reactivates the target when the flag allows; a missing target only logs
 * a warning.
 */
using UnityEngine;

public class DisableOtherOnEnable : MonoBehaviour {

	public GameObject targetToDisable;
	public bool alsoEnableTargetOnDisable = true;

	void OnEnable()
	{
		if (targetToDisable == null)
		{
			Debug.LogWarning("Target is null for: " + this.gameObject.name);
			return;
		}
		targetToDisable.SetActive(false);
	}
	void OnDisable()
	{
		if (targetToDisable == null)
		{
			Debug.LogWarning("Target is null for: " + this.gameObject.name);
			return;
		}

		if (alsoEnableTargetOnDisable)
			targetToDisable.SetActive(true);
	}
}
