/*
 * Whenever this object is enabled, sets the playback speed of each named clip on its Animation,
 * pairing animationNames[i] with animationSpeeds[i].
 */
using UnityEngine;

public class AnimationSpeedAdjuster : MonoBehaviour {
	public float[] animationSpeeds;
	public string[] animationNames;
	
	void OnEnable () {
		for (int i = 0; i < animationSpeeds.Length; i++) {
			gameObject.animation[animationNames[i]].speed = animationSpeeds[i];
		}
	}
}
