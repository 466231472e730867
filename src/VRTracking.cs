/*
 * Reports through the static isTracking whether its image target is currently tracked, playing
 * TrackingBoop on each find. instance holds the most recently awoken component.
 */
using UnityEngine;

public class VRTracking : MonoBehaviour, ITrackableEventHandler {
	public static VRTracking instance = null;

	static bool trackingVR = false;
	public static bool isTracking{
		get{return trackingVR;}
	}

	void Awake () {
		instance = this;
	}

	void Start(){
		GetComponent<TrackableBehaviour>().RegisterTrackableEventHandler(this);
		trackingBoop = Resources.Load("TrackingBoop") as AudioClip;
	}

	public void OnTrackableStateChanged(
		TrackableBehaviour.Status previousStatus,
		TrackableBehaviour.Status newStatus)
	{
		// Same split as the other handlers: DETECTED, TRACKED and EXTENDED_TRACKED count as found.
		if  (newStatus == TrackableBehaviour.Status.DETECTED ||
			newStatus == TrackableBehaviour.Status.TRACKED ||
			newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED){
			OnTrackingFound();
		}else{
			OnTrackingLost();
		}
	}

	AudioClip trackingBoop;

	void OnTrackingFound(){
		Debug.LogWarning("Tracking");
		NGUITools.PlaySound(trackingBoop, 1);
		trackingVR = true;
	}

	void OnTrackingLost(){
		trackingVR = false;
	}
}
