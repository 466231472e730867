/*
 * Keeps one music player alive across scene loads, since any later copy destroys itself in Awake.
 * ToggleMusic plays or stops the AudioSource according to the UI toggle currently firing.
 */
using UnityEngine;

public class AppMusic : MonoBehaviour {
	public static AppMusic i;
	
	void Awake () {
		if(i) { Destroy(gameObject); } else { i = this; DontDestroyOnLoad(gameObject); }
	}
	
	public void SetVolume (float _vol) {
		audio.volume = _vol;
	}
	
	public void ToggleMusic() {
		if( UIToggle.current.value ) {
			audio.Play();
		}else{
			audio.Stop();
		}
	}
}
