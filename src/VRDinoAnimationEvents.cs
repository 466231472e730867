/*
 * Plays a creature's footstep, roar and extra sounds, animations and particles in response to
 * messages such as those sent by VRAnimationEvents. Start builds the audio sources that every
 * other method plays through and looks up the camera object by name, so it must run before any
 * event arrives. Footsteps also shake that camera, more strongly the closer it is.
 */
using UnityEngine;
using System.Collections.Generic;

public class VRDinoAnimationEvents : MonoBehaviour {
	
	public bool kickUpDustOnStep;
	public GameObject footstepDustPrefab;
	public Transform[] feetPositions;
	public AudioClip[] footstepSounds;
	public AudioClip roarSound;
	public GameObject radialBlurFocus;
	public float footstepPitchAdjustment = 1f;
	
	// foot to audio source dictionary
	private Dictionary<Transform, AudioSource> footstepSourcesDictionary = new Dictionary<Transform, AudioSource>();
	
	public float maxFootstepCameraShake = 1f;

	// test sound pool system
	public AudioClip[] soundPool;
	
	private AudioSource roarSource;
	private AudioSource extraAudioSource;
	private GameObject VRCamera;

	// Extra spawnable particles
	public GameObject extraParticlePosition;
	public GameObject extraParticlePrefab;
	public float extraSoundVolume = 1f;

	// Use this for initialization
	void Start () {

        // Each foot gets its own AudioSource so steps can overlap; a foot listed twice makes Add
        // throw.
        foreach (Transform foot in feetPositions){
            footstepSourcesDictionary.Add(foot, foot.gameObject.AddComponent<AudioSource>());
        }

		extraAudioSource = gameObject.AddComponent<AudioSource>();

		roarSource = gameObject.AddComponent<AudioSource>();
		if (roarSound) {
			roarSource.clip = roarSound;
		}
		
		VRCamera = GameObject.Find ("VRCamera");
	}
	
	public void Footstep(int _index){
		Transform currentFoot = feetPositions[_index];
        AudioSource currentFootAudio = footstepSourcesDictionary[currentFoot];
        // Random.Range with int bounds excludes the upper bound, so every clip index is valid.
        currentFootAudio.clip = footstepSounds[Random.Range(0, footstepSounds.Length)];
		currentFootAudio.pitch = Random.Range (.8f, 1.2f) * footstepPitchAdjustment;
        currentFootAudio.Play();
		
		if (kickUpDustOnStep) {
	    	Destroy (Instantiate(footstepDustPrefab, currentFoot.transform.position, Quaternion.identity), 2f);
		}
		
		float distance = Vector3.Distance(gameObject.transform.position,VRCamera.transform.position);
		// Shake fades linearly to zero at 25 units: at distance 10, power is 0.6 and the shake is
		// 0.06 times maxFootstepCameraShake; at 25 or beyond the method returns.
		float power = 1 - (distance / 25f);
		
		if(power <= 0f){
			return;
		}
		
		float dynamicShakePower = Mathf.Lerp(0,maxFootstepCameraShake * .1f,power);
		VRCamera.SendMessage("Shake",dynamicShakePower, SendMessageOptions.DontRequireReceiver);
	}
	
	public void Roar(float _blurSeconds){
		PlayAnimation("Roar");
		roarSource.Play();
		if (_blurSeconds > 0 && radialBlurFocus) {
			gameObject.GetComponent<RadialBlurVisionHelper>().RadialVisionTimer(_blurSeconds, radialBlurFocus);
		}
	}
	
	public void PlayAnimation(string _animationName){
		gameObject.animation.CrossFade(_animationName);
	}

	/// <summary>
	/// Private, but still reachable through SendMessage; it keeps whatever volume Play2DSound last
	/// set.
	/// </summary>
	private void PlaySound(int _index){
		extraAudioSource.clip = soundPool[_index];
		extraAudioSource.Play();
	}
	
	private void Play2DSound(int _index){
		extraAudioSource.clip = soundPool[_index];
		extraAudioSource.volume = extraSoundVolume;
		extraAudioSource.Play();
	}	

	public void SpawnExtraParticle(){
		Destroy (Instantiate(extraParticlePrefab, extraParticlePosition.transform.position, Quaternion.identity), 2f);
	}
}
