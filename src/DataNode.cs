/*
 * Ties an image-tracking target to a spawned content prefab. When the target is found, a toy or
 * platter prefab is loaded from Resources, parented to the target, and made controllable by
 * drag-to-rotate and pinch-to-scale. When the target is lost, the prefab is frozen and hidden
 * rather than destroyed. Static fields let all DataNodes share at most one live toy prefab and one
 * live platter prefab, each owned by the page that last found it. Visibility goes through
 * SetChild, which records each prefab's state in a shared dictionary read by isTracking and
 * RespawnPlatter.
 */
using UnityEngine;
using System.Collections.Generic;

public class DataNode : MonoBehaviour , ITrackableEventHandler {
	/// <summary>
	/// Return values of isTracking; TRACKING_BOTH equals TRACKING_TOY plus TRACKING_PLATTER.
	/// </summary>
	public const int TRACKING_NONE = 0;
	public const int TRACKING_TOY = 1;
	public const int TRACKING_PLATTER = 2;
	public const int TRACKING_BOTH = 3;

	/// <summary>
	/// The last state SetChild gave each prefab, shared by all pages. SetChild creates it lazily,
	/// so a read before any find sees null and reports inactive.
	/// </summary>
	static Dictionary<GameObject,bool> childActiveDirectory;

	public enum FirstItem {
		Model,
		Scene,
		Video
	}
	public FirstItem	startWith		= FirstItem.Model;
	public string		spawnPrefab		= string.Empty;
	GameObject			watchedPrefab;
	/// <summary>
	/// When set, the getters below return that node's content instead of this node's own fields.
	/// </summary>
	public DataNode		cloneData		= null;

	[SerializeField] string _VideoName			= string.Empty;
	[SerializeField] string _ModelPrefab		= string.Empty;
	[SerializeField] string _ScenePrefab		= string.Empty;
	[SerializeField] AudioClip _NameAudio		= null;
	[SerializeField] AudioClip _FunFactAudio	= null;
	[SerializeField] string _Title				= string.Empty;
	[SerializeField] NodeInfo _NodeInfo			= new NodeInfo();

	public string videoName{
		get{return cloneData != null ? cloneData._VideoName : _VideoName;}
		set{if(cloneData != null) cloneData._VideoName = value; else _VideoName = value;}
	}
	public string modelPrefab{
		get{return cloneData != null ? cloneData._ModelPrefab : _ModelPrefab;}
		set{ _ModelPrefab = value;}
	}
	public string scenePrefab{
		get{return cloneData != null ? cloneData._ScenePrefab : _ScenePrefab;}
		set{ _ScenePrefab = value;}
	}
	public AudioClip nameAudio{
		get {return cloneData != null ? cloneData._NameAudio : _NameAudio;}
		set {_NameAudio = value;}
	}
	public AudioClip audioFunFact{
		get {return cloneData != null ? cloneData._FunFactAudio : _FunFactAudio;}
		set {_FunFactAudio = value;}
	}
	public string title{
		get {return cloneData != null ? cloneData._Title : _Title;}
		set {_Title = value;}
	}
	public NodeInfo nodeInfo{
		get {return cloneData != null ? cloneData._NodeInfo : _NodeInfo;}
		set {_NodeInfo = value;}
	}
	public string funFact{
		get {return nodeInfo.definition;}
	}
	/// <summary>
	/// The page that currently owns each shared prefab, and the prefab itself. On loss, a page
	/// hides a prefab only if it is still the owner.
	/// </summary>
	static DataNode activeToyPage;
	static DataNode activePlatterPage;
	static GameObject activeToyPrefab;
	static GameObject activePlatterPrefab;
	

	GameObject myTapMe;

	/// <summary>
	/// Rebuilds the platter only while it is shown. It hides the platter via the owner's
	/// OnTrackingLost, destroys it and clears both statics, so the following OnTrackingFound sees
	/// activePlatterPrefab null and instantiates a fresh copy. Returns false and does nothing when
	/// no platter exists or it is hidden.
	/// </summary>
	public static bool RespawnPlatter(){
		if(activePlatterPage != null && activePlatterPrefab != null && IsChildActive(activePlatterPrefab)){
			DataNode page	= activePlatterPage;
			page.OnTrackingLost();
			Destroy(activePlatterPrefab);
			activePlatterPage	= null;
			activePlatterPrefab	= null;
			page.OnTrackingFound();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Undoes pinch scaling and drag rotation on the live toy prefab; has no effect when there is
	/// none.
	/// </summary>
	public static void ResetToyRotScale(){
		if(activeToyPrefab){
			activeToyPrefab.transform.localRotation = Quaternion.identity;
			activeToyPrefab.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// A prefab counts only if it exists and SetChild last marked it shown, so a prefab whose page
	/// was lost reports false while still existing.
	/// </summary>
	public static int isTracking{
		get{
			bool _isToy = activeToyPrefab != null && IsChildActive(activeToyPrefab);
			bool _isPlatter = activePlatterPrefab != null && IsChildActive(activePlatterPrefab);

			if(_isToy && _isPlatter) return TRACKING_BOTH;
			if(_isToy) return TRACKING_TOY;
			if(_isPlatter) return TRACKING_PLATTER;
			return TRACKING_NONE;
		}
	}

	static bool IsChildActive(GameObject child){
		if(childActiveDirectory == null) return false;
		if(!childActiveDirectory.ContainsKey(child)) return false;
		return childActiveDirectory[child];
	}

	void Start () {
		TrackableBehaviour trackableBehaviour = GetComponent<TrackableBehaviour>();
    	if (trackableBehaviour != null){
        	trackableBehaviour.RegisterTrackableEventHandler(this);
		}
		trackingBoop = Resources.Load("TrackingBoop") as AudioClip;
		// TapMe is optional; when present it stays hidden until tracking is found.
		if(transform.Find("TapMe")){
			myTapMe = transform.Find("TapMe").gameObject;
			myTapMe.SetActive(false);
		}
	}

	void Update(){
		// Public one-shot flags, cleared before use, that run the same found and lost paths as the
		// tracker so tracking can be simulated without a target.
		if(forceOn){
			forceOn = false;
			OnTrackingFound();
		}
		if(forceOff){
			forceOff = false;
			OnTrackingLost();
		}
	}

	public void OnTrackableStateChanged(
								TrackableBehaviour.Status previousStatus,
								TrackableBehaviour.Status newStatus)
	{
		// DETECTED, TRACKED and EXTENDED_TRACKED count as found; every other status counts as
		// lost.
		if (newStatus == TrackableBehaviour.Status.DETECTED ||
			newStatus == TrackableBehaviour.Status.TRACKED ||
			newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED){
			OnTrackingFound();
		}else{
			OnTrackingLost();
		}
	}

	public bool forceOn;
	public bool forceOff;
	AudioClip trackingBoop;
	/// <summary>
	/// A page with startWith Video spawns nothing, so watchedPrefab stays null and only the collider
	/// and TapMe are switched on.
	/// </summary>
	void OnTrackingFound(){
		NGUITools.PlaySound(trackingBoop, 1f);

		//Toy prefab
		if(startWith == FirstItem.Model){
			// If another page owned the toy, its prefab is destroyed so only one toy exists across
			// pages. If this page already owns it, the existing prefab is reused and only
			// re-shown.
			if(activeToyPage != this){
				Destroy(activeToyPrefab);
				activeToyPrefab = null;
			}
			activeToyPage = this;

			//Instantiate new toy
			if(activeToyPrefab == null){
				// Loaded by spawnPrefab name from the _Page_Toy resources folder. watchedPrefab is
				// assigned only here, so a reused prefab keeps the reference from the earlier
				// find.
				watchedPrefab = activeToyPrefab = Instantiate(Resources.Load("_Page_Toy/" + spawnPrefab, typeof(GameObject)), transform.position, transform.rotation) as GameObject;
			}
			SetChild(activeToyPrefab, true);
		}

		//platter page
		if(startWith == FirstItem.Scene){

			// Same ownership rule as the toy, applied to the shared platter prefab from
			// _Page_Platter.
			if(activePlatterPage != this){
				Destroy(activePlatterPrefab);
				activePlatterPrefab = null;
			}
			activePlatterPage = this;

			//instantiate new scene
			if(activePlatterPrefab == null){
				watchedPrefab = activePlatterPrefab = Instantiate(Resources.Load("_Page_Platter/" + spawnPrefab, typeof(GameObject)), transform.position, transform.rotation) as GameObject;
			}
			SetChild(activePlatterPrefab, true);
		}
		// Snaps the prefab onto the target and parents it so it follows tracking. Local scale
		// resets to one, discarding any pinch scale from the previous find.
		if(watchedPrefab != null){
			watchedPrefab.transform.position = transform.position;
			watchedPrefab.transform.rotation = transform.rotation;
			watchedPrefab.transform.parent = transform;
			watchedPrefab.transform.localScale = Vector3.one;
			// Removed first so that finds without a loss in between subscribe once; unsubscribed
			// in OnTrackingLost.
			FingerGestures.OnPinchMove -= HandleFingerGesturesOnPinchMove;
			FingerGestures.OnDragMove -= HandleFingerGesturesOnDragMove;
			FingerGestures.OnPinchMove += HandleFingerGesturesOnPinchMove;
			FingerGestures.OnDragMove += HandleFingerGesturesOnDragMove;
		}
		// The page's own collider and TapMe are on only while the target is found.
		collider.enabled = true;
		// Runs on every find: unloads resource assets nothing references and forces a full garbage
		// collection.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();

		if(myTapMe){
			myTapMe.SetActive(true);
		}
	}

	/// <summary>
	/// A horizontal drag spins the prefab about its local up axis by an angle scaled by the drag's
	/// share of screen width, frame time and Rad2Deg. Example: delta.x -100 on a 1000-pixel screen
	/// gives div 0.2; at deltaTime 0.02 the turn is 360*0.02*0.2*57.3 ≈ 82.5 degrees. A rightward
	/// drag turns the other way.
	/// </summary>
	void HandleFingerGesturesOnDragMove (Vector2 fingerPos, Vector2 delta)
	{
		float div = -delta.x / Screen.width;
		div *= 2;
		watchedPrefab.transform.Rotate(Vector3.up, 360 * Time.deltaTime * div * Mathf.Rad2Deg);
	}

	/// <summary>
	/// A pinch changes the uniform scale by delta as a fraction of screen width, clamped to 0.25–2.
	/// Example: scale 1, delta 200 and width 1000 give 1.2.
	/// </summary>
	void HandleFingerGesturesOnPinchMove (Vector2 fingerPos1, Vector2 fingerPos2, float delta){
		float scale = watchedPrefab.transform.localScale.x;
		scale = Mathf.Clamp(scale + delta / Screen.width, 0.25f, 2f);
		watchedPrefab.transform.localScale = Vector3.one * scale;
	}

	/// <summary>
	/// Hides only prefabs this page still owns, so losing a page after another took over leaves the
	/// newer prefab alone. Gesture handlers are removed in every case.
	/// </summary>
	void OnTrackingLost(){
		//Toy prefab
		if(activeToyPage == this && activeToyPrefab != null) SetChild(activeToyPrefab, false);

		//platter prefab
		if(activePlatterPage == this && activePlatterPrefab != null) SetChild(activePlatterPrefab, false);

		FingerGestures.OnPinchMove -= HandleFingerGesturesOnPinchMove;
		FingerGestures.OnDragMove -= HandleFingerGesturesOnDragMove;
		// Resets the target to the origin; a prefab still parented to it moves along while hidden.
		transform.position = Vector3.zero;
		transform.rotation = Quaternion.identity;
		collider.enabled = false;
		if(myTapMe){
			myTapMe.SetActive(false);
		}
	}

	/// <summary>
	/// Freezes or resumes a prefab without deactivating it, after recording the state for
	/// IsChildActive. Animation speed drops to 0 or returns to 1, and renderers, scripts and
	/// colliders in the hierarchy are switched to match.
	/// </summary>
	void SetChild(GameObject obj, bool value){
		if(childActiveDirectory == null) childActiveDirectory = new Dictionary<GameObject,bool>();
		if(!childActiveDirectory.ContainsKey(obj)){
			childActiveDirectory.Add(obj, value);
		}else{
			childActiveDirectory[obj] = value;
		}

		foreach(Animation anim in obj.GetComponentsInChildren<Animation>()){
			foreach(AnimationState state in anim){
				state.speed = value ? 1 : 0;
			}
		}

		foreach(Renderer rend in obj.GetComponentsInChildren<Renderer>()){
			rend.enabled = value;
		}

		foreach(MonoBehaviour mono in obj.GetComponentsInChildren<MonoBehaviour>()){
			mono.enabled = value;
		}

		foreach(Collider col in obj.GetComponentsInChildren<Collider>()){
			col.enabled = value;
		}

		// Audio that is playing pauses. On resume, only sources with non-zero time play, which are
		// clips stopped part-way, so sources that never started stay silent.
		foreach(AudioSource aud in obj.GetComponentsInChildren<AudioSource>()){
			if(!value && aud.isPlaying){
				aud.Pause();
			}
			if(value && aud.time != 0){
				aud.Play();
			}
		}
		// Particles pause and resume the same way; only systems that are paused are replayed.
		foreach(ParticleSystem part in obj.GetComponentsInChildren<ParticleSystem>()){
			if(value && part.isPaused){
				part.Play();
			}
			if(!value && part.isPlaying){
				part.Pause();
			}
		}
	}
}
