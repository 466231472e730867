/*
 * Drives the scene creatures' intro, idle-cycle and attack animations, along with their sounds,
 * particles and blur. Start stores the first clip of this object's Animation and applies speed
 * overrides from dinoAnimSpeeds. Update plays secondAnimationName once that clip ends. If
 * attackCameraIfTooClose is set, Update also attacks the main camera when it comes near
 * activeDino. Most public methods act on activeDino, which SetDino changes and CycleActivities
 * resets to sceneDino[0].
 */
using UnityEngine;
using System.Collections;

public class AnimationController : MonoBehaviour {

	public GameObject[] sceneDino;
	private GameObject activeDino;
	private bool introPlayed = false;
	public string secondAnimationName;
	private string firstAnimationName;
	public string staticDinoAnimationName = "Idle_01";
	public string[] activities = new string[] { "Idle_01", "Idle_02", "Idle_03" };
	public GameObject[] particleObjects;

	public bool attackCameraIfTooClose = false;
	
	public AudioClip[] roarSound;
	public AudioClip attackSound;

	public AudioClip[] soundPool; // set through events

	public bool playRoarSoundInIdleCycle = false;
    public AnimationSpeedArray[] dinoAnimSpeeds;
	
	/// <summary>
	/// This flag gives the attack check a gap between trigger and reset. After an attack, the
	/// camera must move beyond 25 units before coming under 20 units can fire another attack, so
	/// hovering at 22 units never retriggers.
	/// </summary>
	private bool cameraMovedAway = true;
	private string lastAnimName = string.Empty;
	
	void Start(){
		firstAnimationName = animation.clip.name;
		activeDino = sceneDino[0];

        // Each entry picks a creature by its index into sceneDino and pairs animationNames[j] with
        // animationSpeeds[j], so the speeds array must be at least as long as the names array.
        for (int i = 0; i < dinoAnimSpeeds.Length; i++) {
            AnimationSpeedArray asa = dinoAnimSpeeds[i];
            for (int j = 0; j < asa.animationNames.Length; j++) {
                sceneDino[asa.dinoIndex].animation[asa.animationNames[j]].speed = asa.animationSpeeds[j];
            }
           
        }
	}
	
	void OnEnable() {
		foreach(GameObject po in particleObjects) {
			po.SetActive(false);
		}
	}
	
	void Update(){
		if( !animation.isPlaying && !introPlayed ){
			introPlayed = true;
			animation.Play( secondAnimationName );
		}
		
		if(attackCameraIfTooClose) {
			if(!animation.isPlaying) {
				if(Vector3.Distance(Camera.main.transform.position, activeDino.transform.position) < 20f && cameraMovedAway) {
					cameraMovedAway = false;	
					AttackCamera();
				}else if(Vector3.Distance(Camera.main.transform.position, activeDino.transform.position) > 25f) {
					cameraMovedAway = true;
				}
			}
		}
	}
	
	public void StartIdleActivities(){
		CycleActivities();
	}
	
	void CycleActivities() {
		activeDino = sceneDino[0];
		// A random name is drawn and then redrawn until it differs from the last one, so with
		// three activities the same clip never plays twice in a row. With a single activity the
		// loop is skipped, because it could never exit.
		string actName = activities[Random.Range(0, activities.Length)];
		if(activities.Length > 1) {
			while(actName == lastAnimName) {
				actName = activities[Random.Range(0, activities.Length)];
			}
			lastAnimName = actName;
		}
		if(actName.Contains("Roar") && playRoarSoundInIdleCycle) {
			NGUITools.PlaySound(roarSound[Random.Range(0, roarSound.Length)]);
		}
		PlayAnimation(actName);
		// Schedules the next pick after the chosen clip's length on sceneDino[0], so the cycle
		// keeps itself going. Each call to StartIdleActivities starts one more such chain.
		Invoke("CycleActivities", activeDino.animation[actName].length);
	}

	public void PlaySound(int _index) {
		NGUITools.PlaySound(soundPool[_index]);
	}

	public void ActivateParticles(int _index) {
		particleObjects[_index].SetActive(true);
	}

	public void SetDino(int _index) {
		activeDino = sceneDino[_index];
	}
	
	public void PlayAnimation(string animName) {
		activeDino.animation.CrossFade(animName);
	}
	
	public void RadialBlurForSeconds(float _seconds) {
		if(gameObject.GetComponent<RadialBlurVisionHelper>()) {
			gameObject.GetComponent<RadialBlurVisionHelper>().RadialVisionTimer(_seconds, activeDino);
		}else{
			Debug.LogError("Can't blur screen, no blur helper attached.");
		}
	}
	
	void AttackCamera() {
		if(!attackingCamera) {
			StartCoroutine("AttackingCamera");
		}
	}
	
	private bool attackingCamera = false;
	
	IEnumerator AttackingCamera() {
		attackingCamera = true;
		Attack();
		yield return new WaitForSeconds(0.25f);
		Vibrate();
		Camera.main.gameObject.SendMessage("Attack", 1f);
		yield return new WaitForSeconds(activeDino.animation["Attack_02"].length-0.25f);
		PlayAnimation(staticDinoAnimationName);
		attackingCamera = false;
	}
	
	public void Vibrate() {
		Handheld.Vibrate();
	}

	public void StartAnimationOver() {
		animation.Play(firstAnimationName);
		introPlayed = false;
	}
	
	public void Attack() {
		PlayAnimation("Attack_02");
		NGUITools.PlaySound(attackSound);
	}
	
	public void Roar() {
		PlayAnimation("Roar");
		NGUITools.PlaySound(roarSound[Random.Range(0, roarSound.Length)]);
	}
}
