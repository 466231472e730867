/*
 * Steers the inner camera object either from the gyroscope controller or from an on-screen d-pad
 * dragged with one finger. A touch that hits the d-pad's collider claims that finger and turns the
 * gyro controller off. It also swaps the gesture subscriptions from finger-down to finger-move and
 * finger-up, and releasing the finger swaps them back. Update hides the camera while an override
 * object or the viewer is active; otherwise it turns the stored d-pad values into yaw and pitch.
 * While the gyro is on, Update times how long the device stays still so it can show a look-around
 * prompt. Pinches move the zoom slider, and ZoomCamera maps the slider value to field of view.
 */
using UnityEngine;

public class GyroCameraController : MonoBehaviour
{

	public GameObject cInner;
	public GyroController controller;
	public UISprite dPadDongle;
	public float dPadRange = 90f;
	public GameObject GyroButton;
	/// <summary>
	/// Id of the finger that grabbed the d-pad; move and up events from any other finger are
	/// ignored. Starting at -1 means no finger matches before a hit.
	/// </summary>
	private int activeFingerIndex = -1;
	private const float UIRootHeight = 200f;
	/// <summary>
	/// xVal and yVal are the d-pad offsets scaled to the range -1..1 and read every frame by
	/// Update; accelerometerTimer counts seconds since the last noticeable device rotation.
	/// </summary>
	private float xVal, yVal, accelerometerTimer;
	private Vector3 lastVRRotation;
	public VRModeInput vrInput;
	private bool isTwisting;
	public UIWidget dPadBackground;
	public GameObject[] overrideVRObjects;
	public UISlider zoomSlider;
	public GameObject lookAroundPrompt;
	public GameObject lookAroundPromptDeleteChild;

	private void OnEnable ()
	{
		// Move and up handlers are added only once a finger has grabbed the d-pad, in
		// CheckFingerHit.
		FingerGestures.OnFingerDown += CheckFingerHit;
		FingerGestures.OnPinchMove += OnPinch;
		GyroButton.SetActive (false);
		// Gyro steering starts on only where the hardware reports a gyroscope.
		controller.enabled = SystemInfo.supportsGyroscope;
		ColorDpad ();
	}

	private void ColorDpad ()
	{
		// Red while the gyro drives the camera, green while the d-pad does.
		dPadBackground.color = controller.enabled ? Color.red : Color.green;
	}

	private void OnDisable ()
	{
		FingerGestures.OnFingerDown -= CheckFingerHit;
		// All four are removed so that disabling mid-drag leaves no handler attached; removing a
		// handler that was never added to a C# event does nothing.
		FingerGestures.OnFingerMove -= CheckFingerMove;
		FingerGestures.OnFingerUp -= CheckFingerUp;
		FingerGestures.OnPinchMove -= OnPinch;
	}

	private void OnPinch (Vector2 _fingerPos1, Vector2 _fingerPos2, float _delta)
	{
		zoomSlider.value += _delta * Time.deltaTime;
		vrInput.skipFingerUp = true;
	}

	private void CheckFingerHit (int fingerIndex, Vector2 fingerPos)
	{
		RaycastHit rayHit;
		// The ray goes through the UI camera, and only a hit on the collider of the dongle's
		// parent, the d-pad base, counts as grabbing the d-pad.
		bool didHit = Physics.Raycast (UICamera.mainCamera.ScreenPointToRay (fingerPos), out rayHit);
		if (didHit && rayHit.collider == dPadDongle.transform.parent.collider) {
			activeFingerIndex = fingerIndex;
			// Finger-down is dropped while dragging, so a second finger cannot take over the d-pad
			// until this one lifts.
			FingerGestures.OnFingerDown -= CheckFingerHit;
			FingerGestures.OnFingerUp += CheckFingerUp;
			FingerGestures.OnFingerMove += CheckFingerMove;
			controller.enabled = false;
			ColorDpad ();
			// The gyro button appears only on devices with a gyroscope, giving a way back to gyro
			// control through EnableGyro.
			if (SystemInfo.supportsGyroscope) {
				GyroButton.SetActive (true);
			}
			// Looking along the current forward with world up removes any roll left by the gyro,
			// so d-pad yaw and pitch start from an upright camera.
			cInner.transform.LookAt (cInner.transform.position + cInner.transform.forward, Vector3.up);
			// Applies the touch position at once, so the dongle jumps to the finger without
			// waiting for a move event.
			CheckFingerMove (fingerIndex, fingerPos);
		}
	}

	private void CheckFingerMove (int fingerIndex, Vector2 fingerPos)
	{
		if (fingerIndex != activeFingerIndex)
			return;
		// Offset from screen centre, scaled so 1 equals half the screen height; on 1920x1080 a
		// finger at (1500, 540) gives ((1500 - 960) * 2 / 1080, 0) = (1, 0).
		Vector2 fingerOffset = (fingerPos - new Vector2 (Screen.width / 2, Screen.height / 2)) * 2f / Screen.height;
		// The offset is placed UIRootHeight units up in world space and converted into the d-pad
		// base's local space, giving the dongle position.
		Vector3 dPos = dPadDongle.transform.parent.worldToLocalMatrix.MultiplyPoint (Vector3.up * UIRootHeight
			+ new Vector3 (fingerOffset.x, fingerOffset.y));
		// Clamps to a circle of radius dPadRange; with range 90, a local point (180, 0) becomes
		// (90, 0), so xVal is 1.
		if (dPos.sqrMagnitude > dPadRange * dPadRange) {
			dPos = dPos.normalized * dPadRange;
		}
		dPadDongle.transform.localPosition = dPos;
		xVal = dPos.x / dPadRange;
		yVal = dPos.y / dPadRange;
	}

	private void CheckFingerUp (int fingerIndex, Vector2 fingerPos, float timeHeldDown)
	{
		if (fingerIndex != activeFingerIndex)
			return;
		// Restores the waiting state: no move or up handling until a new touch hits the d-pad.
		FingerGestures.OnFingerMove -= CheckFingerMove;
		FingerGestures.OnFingerUp -= CheckFingerUp;
		FingerGestures.OnFingerDown += CheckFingerHit;
		ResetDPadDongle ();
	}

	private void ResetDPadDongle ()
	{
		dPadDongle.transform.localPosition = Vector3.zero;
		xVal = yVal = 0f;
	}

	private void Update ()
	{
		// Any active override object hides the camera and ends the frame here, skipping d-pad
		// steering and prompt timing.
		foreach (GameObject vr in overrideVRObjects) {
			if (!vr)
				continue;
			if (vr.activeInHierarchy) {
				cInner.SetActive (false);
				return;
			}
		}
		if (Viewer.isActive) {
			if (cInner.activeSelf)
				cInner.SetActive (false);
			return;
		} else if (!cInner.activeSelf)
			cInner.SetActive (true);
		if (!controller.enabled) {
			// When the camera's up is more than 135 degrees from world up, a half-turn roll
			// starts; TwistCamera ignores starts while one is already running.
			if (Vector3.Angle (Vector3.up, cInner.transform.up) > 135)
				StartCoroutine (TwistCamera ());
			// Yaw turns about world up at up to 90 degrees per second; pitch turns about local
			// right at up to 45 degrees per second and is negated so pushing the dongle up tilts
			// the view up. Pitch pauses while a twist runs.
			cInner.transform.Rotate (Vector3.up, xVal * 90 * Time.deltaTime, Space.World);
			if (!isTwisting)
				cInner.transform.Rotate (Vector3.right, -yVal * 90 * Time.deltaTime * 0.5f, Space.Self);
		}
		if (controller.enabled) {
			MeasureAccelerometer ();
		} else if (lookAroundPrompt.activeSelf) {
			lookAroundPrompt.SetActive (false);
		}
	}

	private void MeasureAccelerometer ()
	{
		accelerometerTimer += Time.deltaTime;
		// The change in Euler angles since last frame; a magnitude above 2 counts as movement and
		// restarts the stillness timer.
		Vector3 vec = lastVRRotation - controller.transform.rotation.eulerAngles;
		if (vec.magnitude > 2) {
			accelerometerTimer = 0f;
			if (lookAroundPrompt.activeSelf) {
				lookAroundPrompt.SetActive (false);
			}
		}
		// After more than 5 seconds without movement, the prompt shows for 4 seconds.
		if (accelerometerTimer > 5) {
			accelerometerTimer = 0f;
			if (!lookAroundPrompt.activeSelf) {
				StartCoroutine (GyroPrompt ());
			}
		}
		lastVRRotation = controller.transform.rotation.eulerAngles;

	}

	private System.Collections.IEnumerator GyroPrompt ()
	{
		lookAroundPrompt.SetActive (true);
		yield return new WaitForSeconds (4f);
		lookAroundPrompt.SetActive (false);
		// Resetting here means another full 5 still seconds must pass before the next prompt.
		accelerometerTimer = 0f;
	}

	/// <summary>
	/// Hands control back to the gyro. Finger-down is removed and then added, so exactly one
	/// subscription remains whether or not a drag was in progress.
	/// </summary>
	private void EnableGyro ()
	{
		controller.enabled = true;
		ColorDpad ();
		GyroButton.SetActive (false);
		FingerGestures.OnFingerMove -= CheckFingerMove;
		FingerGestures.OnFingerUp -= CheckFingerUp;
		FingerGestures.OnFingerDown -= CheckFingerHit;
		FingerGestures.OnFingerDown += CheckFingerHit;
		ResetDPadDongle ();
	}

	private System.Collections.IEnumerator TwistCamera ()
	{
		if (isTwisting)
			yield break;
		isTwisting = true;
		// The roll starts one frame after the twist is flagged.
		yield return null;
		float twistTime = 0.5f;
		// Rolls at 360 degrees per second for 0.5 s, 180 degrees in all; with deltaTime 0.2 the
		// loop rolls 72 and 72, leaving 0.1 s, and the final line adds 36.
		while (twistTime > Time.deltaTime) {
			twistTime -= Time.deltaTime;
			cInner.transform.Rotate (Vector3.forward, 360 * Time.deltaTime, Space.Self);
			yield return null;
		}
		cInner.transform.Rotate (Vector3.forward, 360 * twistTime, Space.Self);
		// isTwisting stays set for one more frame after the last roll, so pitch resumes a frame
		// later.
		yield return null;
		isTwisting = false;
	}

	public void ZoomCamera ()
	{
		if (Viewer.isActive) {
			return;
		}
		// Slider 0 gives 60 degrees, 1 gives 25; for example 0.5 gives 42.5.
		Camera.main.fieldOfView = Mathf.Lerp (60, 25, UISlider.current.value);
	}

	public void DeleteLookAroundPrompt ()
	{
		// Only the child is destroyed; the prompt object itself is still toggled by
		// MeasureAccelerometer and GyroPrompt.
		Destroy (lookAroundPromptDeleteChild);
	}

}
