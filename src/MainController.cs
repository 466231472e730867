/*
 * Runs the AR screen's menus and tap handling. Each frame, Update chooses which menu shows from
 * isTracking, which merges three tracking sources, and the open viewer takes priority over both
 * menus. A tap first checks for a hit under the UI camera, then advances the cover cycle if that
 * is tracked, and otherwise raycasts into the world. A hit on a label or node opens the Viewer,
 * and a coroutine pauses the trackers until the Viewer closes. The static i is set in Awake so
 * other scripts can reach this controller.
 */
using UnityEngine;
using System.Collections;

public class MainController : MonoBehaviour {

	/// <summary>
	/// Holds the most recently awakened instance; nothing here clears it when the object is
	/// destroyed.
	/// </summary>
	public static MainController i;
	
	public GameObject menu_Pause;
	public GameObject menu_Tracking;
	public GameObject menu_Viewer;

	public GameObject resetAnimButton;
	public GameObject toggleLabelsButton;

	public GameObject shadowLight;

	public GameObject arCull;

	private bool unlockedByScanning;

	
	/// <summary>
	/// True while anything is tracked: the cover cycle, any DataNode state but TRACKING_NONE, or a
	/// digital toy.
	/// </summary>
	public static bool isTracking {
		get {
			if(BookCoverCycle.isTracking)
				return true;

			if (DataNode.isTracking != DataNode.TRACKING_NONE)
				return true;

			if (DigitalToy.isTracking)
				return true;

			return false;
		}
	}

	void Awake() {
		i = this;
	}

	// Use this for initialization
	void Start () {
		// Paired with the removal in OnDisable; Start runs once per component, so the subscription
		// is made only at first start.
		FingerGestures.OnFingerTap += HandleFingerGesturesOnTap;
		
		// A missing key reads as "false"; any other stored string, such as "true" or "1", gives
		// true.
		unlockedByScanning = (PlayerPrefs.GetString ("unlockedByScanning", "false") == "false") ? false : true;
		
		// Reads the static option once, so toggling shadows in Options later leaves this light
		// unchanged while this component lives.
		shadowLight.light.shadows = Options.shadowsEnabled ? LightShadows.Soft : LightShadows.None;

		// When the device rejects continuous autofocus, CameraFocus is polled every second,
		// starting after two seconds, to trigger single autofocus.
		if (!CameraDevice.Instance.SetFocusMode (CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO))
			InvokeRepeating ("CameraFocus", 2f, 1f);
	}

	void OnDisable() {
		FingerGestures.OnFingerTap -= HandleFingerGesturesOnTap;
	}

	void CameraFocus() {
		// Refocusing happens only while nothing is tracked; for example, with a digital toy
		// tracked the call returns without touching the camera.
		if (isTracking)
			return;
		
		CameraDevice.Instance.SetFocusMode (CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO);
	}

	void GoHome() {
		Application.LoadLevel (0);
	}

	void HandleFingerGesturesOnTap(int finger, Vector2 fingerPos)
	{
		// Any collider under the UI camera's ray counts as a UI tap and ends handling; the pointer
		// comes from Input.mousePosition, not fingerPos.
		Ray r = UICamera.mainCamera.ScreenPointToRay(Input.mousePosition);
		if (Physics.Raycast(r))
			return;
		
		// While the cover cycle is tracked, every tap that is not on the UI advances the cover,
		// and no world raycast is made.
		if (BookCoverCycle.isTracking) {
			Debug.Log("Book Cycle");
			TapMeBookMode.i.CoverTapped();
			BookCoverCycle.instance.Next ();
			return;
		}
		
		Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
		RaycastHit hit;
		if (Physics.Raycast (ray, out hit)) {
			GameObject clickedObject = hit.collider.gameObject;
			
			DigitalToy dt = clickedObject.GetComponent<DigitalToy> ();
			LabelNode label = clickedObject.GetComponent<LabelNode> ();
			DataNode node = clickedObject.GetComponent<DataNode> ();
			
			Debug.Log(clickedObject.name);
			
			// One object may carry several of these components, and each one present acts, so a
			// node that also has a DigitalToy both toggles toy focus and opens the viewer.
			if (dt != null)
			{
				DigitalToyUI.ToggleFocus(dt);
				TapMeBookMode.i.DigitalToyTapped();
			}

			// The Viewer is activated before SetNodeLabel or SetNode is called; the coroutine
			// stops the trackers and restarts them once the viewer closes.
			if (label != null || node != null) {
				Viewer.i.gameObject.SetActive (true);
				StartCoroutine (DisableTrackingWhileViewer ());
			}
			
			if (label != null)
				Viewer.SetNodeLabel (label);
			
			if (node != null) {
				Viewer.SetNode (node);
				TapMeBookMode.i.BookTapped();
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		// The open viewer overrides tracking: the AR cull object and both menus are hidden, and
		// the rest of Update is skipped.
		if (menu_Viewer.activeSelf) {
			arCull.SetActive(false);

			if (menu_Pause.activeSelf)
				menu_Pause.SetActive (false);
			if (menu_Tracking.activeSelf)
				menu_Tracking.SetActive (false);

			return;
		}

		// The cull object is active exactly when nothing is tracked.
		arCull.SetActive(!isTracking);
		if (!isTracking) {
			// enable pause menu
			if (!menu_Pause.activeSelf)
				menu_Pause.SetActive (true);

			// disable tracking menu
			if (menu_Tracking.activeSelf)
				menu_Tracking.SetActive (false);

		} else {
			// Reset shows only for DataNode tracking; a tracked cover cycle or digital toy alone
			// hides it.
			resetAnimButton.SetActive(DataNode.isTracking != DataNode.TRACKING_NONE);
			
			// enable tracking menu
			if (!menu_Tracking.activeSelf)
				menu_Tracking.SetActive (true);
			
			if (menu_Pause.activeSelf)
				menu_Pause.SetActive (false);
		}

		if (menu_Tracking.activeSelf) {
			// The labels toggle shows only when DataNode.isTracking is exactly TRACKING_TOY.
			toggleLabelsButton.SetActive(DataNode.isTracking == DataNode.TRACKING_TOY);
		}

	}
	
		
	IEnumerator DisableTrackingWhileViewer() {
		// Trackers are stopped one frame after the tap, not in the same frame.
		yield return null;
		ImageTracker it = TrackerManager.Instance.GetTracker<ImageTracker> ();
		MarkerTracker mt = TrackerManager.Instance.GetTracker<MarkerTracker> ();

		// Either tracker may be missing; a missing one is logged and is not restarted later.
		if (mt != null)
			mt.Stop ();
		else
			Debug.Log ("MarkerTracker null");

		if (it != null)
			it.Stop ();
		else 
			Debug.Log ("ImageTracker null");

		// Polls once per frame until Viewer.isActive turns false, then restarts the image tracker
		// before the marker tracker.
		while (Viewer.isActive) {
			yield return null;
		}

		if (it != null)
			it.Start();
		if (mt != null)
			mt.Start();
	}
	
	void BackToMenu () {
		Application.LoadLevel("MemoryDumpScene");
	}

	/// <summary>
	/// TRACKING_BOTH runs both branches, respawning the platter and then resetting toy rotation and
	/// scale.
	/// </summary>
	public void ResetAnimation() {

		// check for platter
		if (DataNode.isTracking == DataNode.TRACKING_BOTH || DataNode.isTracking == DataNode.TRACKING_PLATTER) {
			DataNode.RespawnPlatter ();
		}
		
		// check for toys
		if (DataNode.isTracking == DataNode.TRACKING_BOTH || DataNode.isTracking == DataNode.TRACKING_TOY) {
			DataNode.ResetToyRotScale ();
		}
	}

}
