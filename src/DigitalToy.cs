/*
 * Drives one marker-tracked toy. While its target is tracked, the toy sits in the shared
 * activeToys pool, and NearestToyToCenter picks the pooled toy at the smallest angle from the
 * camera's view direction. The toy can be hidden or shown inside a cull chamber, either instantly
 * with SetHidden and SetShown or animated by the HideChild and ShowChild coroutines. PlayAnimation
 * acts only on DigitalToyUI.FocusedToy. Awake must run first, since it caches the chamber parts
 * and reparents the toy under the chamber floor so the floor's motion carries it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DigitalToy : MonoBehaviour, ITrackableEventHandler {
	/// <summary>
	/// Durations in seconds of the three hide and show phases; together they equal the 1.5 seconds
	/// timeToWait returns.
	/// </summary>
	public const float timeToShrink = .5f;
	public const float timeToDrop = .5f;
	public const float timeToClose = .5f;

	Renderer[] rends;
	public enum PagePosition{TopLeft,TopCenter,TopRight,BottomLeft,BottomCenter,BottomRight}
	public PagePosition pagePosition;
	public AudioClip roarSound;
	public AudioClip attackSound;
	public GameObject mChild;
	GameObject mToy;
	[HideInInspector]public Transform cullChamber;
	Transform cullChamberLid;
	Transform cullChamberFloor;
	Animation mAnim;
	[HideInInspector]public bool isActive;
	bool isHidingToy;
	float mAngle;
	GameObject myTapMe;
	GameObject hideChild;

	public string name = string.Empty;
	public string runAnimName = "run";
	public string attackAnimName = "attack_2";

	public static float timeToWait{
		get {return 1.5f;}
	}

	public static List<DigitalToy> activeToys;
	/// <summary>
	/// Returns the pooled toy with the smallest mAngle, and ties keep the earlier entry. Update
	/// refreshes mAngle only for active toys.
	/// </summary>
	public static DigitalToy NearestToyToCenter(){
		if(activeToys == null) return null;
		if(activeToys.Count == 0) return null;
		if(activeToys.Count == 1) return activeToys[0];

		DigitalToy _best = activeToys[0];
		for(int i=1;i<activeToys.Count;i++){
			if(activeToys[i].mAngle < _best.mAngle){
				_best = activeToys[i];
			}
		}
		return _best;
	}

	Vector3 defaultToyScale = Vector3.one;

	static string currentAnimation = string.Empty;
	/// <summary>
	/// Maps UI command names to clips on the focused toy; Attack_01 and Roar also play their
	/// sounds. Unknown names do nothing. When no toy is focused, it logs a warning and returns.
	/// </summary>
	public static void PlayAnimation(string animationName){
		if(DigitalToyUI.FocusedToy == null){
			Debug.LogWarning("Null focus toy");
			return;
		}
		switch(animationName){
			case "Attack_01":
				NGUITools.PlaySound(DigitalToyUI.FocusedToy.attackSound);
				DigitalToyUI.FocusedToy.mAnim.Play(DigitalToyUI.FocusedToy.attackAnimName);
				break;
			case "Roar":
				DigitalToyUI.FocusedToy.mAnim.Play("Roar");
				NGUITools.PlaySound(DigitalToyUI.FocusedToy.roarSound);
				break;
			case "Idle_03":
				DigitalToyUI.FocusedToy.mAnim.Play("Idle_01");
				break;
			case "Run":
				DigitalToyUI.FocusedToy.mAnim.Play("Run");
				break;
		}
	}

	/// <summary>
	/// True while at least one toy has been found and not yet lost.
	/// </summary>
	public static bool isTracking{
		get{
			if(activeToys == null || activeToys.Count == 0) return false;
			return true;
		}
	}

	/// <summary>
	/// Requires children named Child, CullChamber (holding innerLid and innerFloor) and TapMe, plus
	/// an Animation under Child; mToy is the object carrying that Animation. Renderers are cached
	/// including inactive ones, so hiding and showing covers them all.
	/// </summary>
	void Awake(){
		rends = GetComponentsInChildren<Renderer>(true);
		mChild = transform.Find("Child").gameObject;
		mAnim = mChild.GetComponentInChildren<Animation>();
		mToy = mAnim.gameObject;
		defaultToyScale = mToy.transform.localScale;
		cullChamber = transform.Find("CullChamber");
		cullChamberLid = cullChamber.Find("innerLid");
		cullChamberFloor = cullChamber.Find("innerFloor");
		// The floor is never drawn. Reparenting the child under it lets HideChild lower the toy by
		// moving the floor.
		cullChamberFloor.renderer.enabled = false;
		mChild.transform.parent = cullChamberFloor;
		myTapMe = transform.Find("TapMe").gameObject;
	}

	void Start(){
		hideChild = gameObject.transform.Find("CullChamber").gameObject;
		GetComponent<TrackableBehaviour>().RegisterTrackableEventHandler(this);
	}

	public void OnTrackableStateChanged(
								TrackableBehaviour.Status previousStatus,
								TrackableBehaviour.Status newStatus)
	{
		if (newStatus == TrackableBehaviour.Status.DETECTED ||
			newStatus == TrackableBehaviour.Status.TRACKED ||
			newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED){
			OnTrackingFound();
		}else{
			OnTrackingLost();
		}
	}

	/// <summary>
	/// Three timed phases run on real time, unaffected by timeScale. The child shrinks from its
	/// current scale to 0.5, the floor drops from zero to one unit down, then the lid's X scale
	/// grows from 0 to 1 to close it. Renderers switch off last.
	/// </summary>
	public IEnumerator HideChild(){
		float startTime = Time.realtimeSinceStartup;
		float elapsed = 0;
		float startScale = mChild.transform.localScale.x;
		while(elapsed < 1){
			mChild.transform.localScale = Vector3.Lerp(Vector3.one * startScale, Vector3.one * 0.5f, elapsed);
			elapsed = (Time.realtimeSinceStartup - startTime) / timeToShrink;
			yield return null;
		}
		
		startTime = Time.realtimeSinceStartup;
		elapsed = 0;
		while(elapsed < 1){
			cullChamberFloor.transform.localPosition = Vector3.Lerp(Vector3.zero, -Vector3.up, elapsed);
			elapsed = (Time.realtimeSinceStartup - startTime) / timeToDrop;
			yield return null;
		}
		cullChamberFloor.transform.localPosition = -Vector3.up;
		startTime = Time.realtimeSinceStartup;
		elapsed = 0;
		while(elapsed < 1){
			cullChamberLid.transform.localScale = Vector3.one.WithX(elapsed);
			elapsed = (Time.realtimeSinceStartup - startTime) / timeToClose;
			yield return null;
		}
		cullChamberLid.transform.localScale = Vector3.one;
		foreach(Renderer rend in rends){
			if(rend != null) rend.enabled = false;
		}
	}

	/// <summary>
	/// Reverse of HideChild. Renderers come on first so the opening is visible, the lid's X scale
	/// shrinks from 1 to 0, and the floor rises back to zero. The child then grows from 0.5 to 3
	/// when isFocus is set, else to 1.
	/// </summary>
	public IEnumerator ShowChild(bool isFocus = false){
		foreach(Renderer rend in rends){
			if(rend != null) rend.enabled = true;
		}
		float startTime = Time.realtimeSinceStartup;
		float elapsed = 0;
		while(elapsed < 1){
			cullChamberLid.transform.localScale = Vector3.one.WithX(1 - elapsed);
			elapsed = (Time.realtimeSinceStartup - startTime) / timeToClose;
			yield return null;
		}
		cullChamberLid.transform.localScale = Vector3.zero;
		startTime = Time.realtimeSinceStartup;
		elapsed = 0;
		while(elapsed < 1){
			cullChamberFloor.transform.localPosition = Vector3.Lerp(-Vector3.up, Vector3.zero, elapsed);
			elapsed = (Time.realtimeSinceStartup - startTime) / timeToDrop;
			yield return null;
		}
		cullChamberFloor.transform.localPosition = Vector3.zero;
		startTime = Time.realtimeSinceStartup;
		elapsed = 0;
		while(elapsed < 1){
			mChild.transform.localScale = Vector3.Lerp(Vector3.one * 0.5f, Vector3.one * (isFocus ? 3 : 1), elapsed);
			elapsed = (Time.realtimeSinceStartup - startTime) / timeToShrink;
			yield return null;
		}
	}

	/// <summary>
	/// Instant end states of ShowChild and HideChild; the child's scale is left untouched.
	/// </summary>
	public void SetShown(){
		cullChamberLid.transform.localScale = Vector3.zero;
		cullChamberFloor.transform.localPosition = Vector3.zero;
		foreach(Renderer rend in rends){
			if(rend != null) rend.enabled = true;
		}
	}

	public void SetHidden(){
		cullChamberFloor.transform.localPosition = -Vector3.up;
		cullChamberLid.transform.localScale = Vector3.one;
		foreach(Renderer rend in rends){
			if(rend != null) rend.enabled = false;
		}
	}

	/// <summary>
	/// Idle_03 is crossfaded in whenever no clip is playing, so the toy falls back to idle after
	/// any clip ends.
	/// </summary>
	void Update(){
		if(isActive){
			mAngle = Vector3.Angle(Camera.main.transform.forward, transform.position - Camera.main.transform.position);
		}
		if(!mAnim.isPlaying){
			mAnim.CrossFade("Idle_03");
		}
	}

	void OnTrackingFound(){
		collider.enabled = isActive = true;

		// Whether the toy shows is decided by DigitalToyUI and applied instantly, without
		// animation.
		isHidingToy = !DigitalToyUI.ShouldBeShown(this);
		if(isHidingToy){
			SetHidden();
		}else{
			SetShown();
		}

		//add self to pool
		if(activeToys == null) activeToys = new List<DigitalToy>();
		// Listed once however many finds come before a loss.
		if(!activeToys.Contains(this)) activeToys.Add(this);

		mToy.SetActive(true);

		hideChild.SetActive(true);
		// fmGround is switched only when it is a direct child of this toy.
		foreach(Transform t in transform){
			if(t.gameObject == fmGround){
				fmGround.SetActive(true);
			}
		}
		foreach(MeshRenderer rend in myTapMe.GetComponentsInChildren<MeshRenderer>()){
			rend.enabled = true;
		}

		// Child scale follows focus: 1.5 for the focused toy, 0.5 for the others while one is
		// focused, and 1 when none is.
		if(DigitalToyUI.FocusedToy != null){
			if(DigitalToyUI.FocusedToy == this){
				mChild.transform.localScale = Vector3.one * 1.5f;
			}else{
				mChild.transform.localScale = Vector3.one * 0.5f;
			}
		}else{
			mChild.transform.localScale = Vector3.one;
		}
	}

	void OnTrackingLost(){
		// Restores the shown state and the toy scale captured in Awake before deactivating, so the
		// next find starts from a known state and decides hiding afresh.
		collider.enabled = isHidingToy = isActive = false;
		SetShown();
		mToy.transform.localScale = defaultToyScale;

		//remove from pool
		if(activeToys != null) activeToys.Remove(this);
		mToy.SetActive(false);
		// Parks the target at the origin.
		transform.position = Vector3.zero;
		transform.rotation = Quaternion.identity;

		hideChild.SetActive(false);
		foreach(Transform t in transform){
			if(t.gameObject == fmGround){
				fmGround.SetActive(false);
			}
		}
		foreach(MeshRenderer rend in myTapMe.GetComponentsInChildren<MeshRenderer>()){
			rend.enabled = false;
		}
	}

	public GameObject fmGround;
	static	Dictionary<string,int>		ca;
}
