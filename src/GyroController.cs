/*
 * Turns the device's gyroscope attitude into this object's local rotation. On enable it switches
 * the gyro on and builds a reference rotation from a fixed 90-degree base about x and a
 * calibration taken from the device's current horizontal heading. It also records a camera base
 * from the object's current horizontal facing. Each frame the attitude is corrected by the
 * reference, converted by ConvertRotation, placed on the camera base and blended in.
 */
using System.Collections;
using UnityEngine;

public class GyroController : MonoBehaviour
{
	public GameObject CameraPivot;

	private readonly Quaternion baseIdentity = Quaternion.Euler (90, 0, 0);

	private Quaternion cameraBase = Quaternion.identity;
	private Quaternion calibration = Quaternion.identity;
	private Quaternion baseOrientation = Quaternion.Euler (90, 0, 0);
	private Quaternion baseOrientationRotationFix = Quaternion.identity;

	private Quaternion referenceRotation = Quaternion.identity;

	protected void OnEnable ()
	{
		Input.gyro.enabled = true;
		AttachGyro ();
	}

	protected void Update ()
	{
		// Slerping 35 percent of the way each frame smooths jitter; the blend is per frame, so it
		// catches up faster at higher frame rates.
		transform.localRotation = Quaternion.Slerp (transform.localRotation, cameraBase * (ConvertRotation (referenceRotation * Input.gyro.attitude) * Quaternion.identity), .35f);
	}

	private void AttachGyro ()
	{
		ResetBaseOrientation ();
		UpdateCalibration (true);
		UpdateCameraBaseRotation (true);
		RecalculateReferenceRotation ();
	}

	private void UpdateCalibration (bool onlyHorizontal)
	{
		if (onlyHorizontal) {
			// Takes the device's viewing direction and zeroes its z, keeping only the part in the
			// gyro's x-y plane; a direction straight along z leaves zero, which falls back to
			// identity.
			var fw = (Input.gyro.attitude) * (-Vector3.forward);
			fw.z = 0;
			if (fw == Vector3.zero) {
				calibration = Quaternion.identity;
			} else {
				calibration = (Quaternion.FromToRotation (baseOrientationRotationFix * Vector3.up, fw));
			}
		} else {
			calibration = Input.gyro.attitude;
		}
	}

	private void UpdateCameraBaseRotation (bool onlyHorizontal)
	{
		if (onlyHorizontal) {
			// Flattens the camera's forward onto the horizontal plane; looking straight up or down
			// leaves zero and falls back to identity.
			var fw = transform.forward;
			fw.y = 0;
			if (fw == Vector3.zero) {
				cameraBase = Quaternion.identity;
			} else {
				cameraBase = Quaternion.FromToRotation (Vector3.forward, fw);
			}
		} else {
			cameraBase = transform.localRotation;
		}
	}

	private static Quaternion ConvertRotation (Quaternion q)
	{
		// Negating z and w turns the gyroscope's right-handed attitude into Unity's left-handed
		// convention.
		return new Quaternion (q.x, q.y, -q.z, -q.w);
	}

	private void ResetBaseOrientation ()
	{
		baseOrientationRotationFix = Quaternion.identity;
		baseOrientation = baseOrientationRotationFix * baseIdentity;
	}

	/// <summary>
	/// Waits until the gyro is enabled plus one frame before reading the attitude. It then sets the
	/// pivot to the inverse of the corrected attitude and levels it, keeping only its horizontal
	/// heading.
	/// </summary>
	private IEnumerator ResetOr ()
	{
		while (!Input.gyro.enabled) {
			yield return null;
		}
		yield return null;
		CameraPivot.transform.localRotation = (Quaternion.Inverse (ConvertRotation (referenceRotation * Input.gyro.attitude)));
		Vector3 lookPoint = CameraPivot.transform.position + CameraPivot.transform.forward;
		lookPoint.y = CameraPivot.transform.position.y;
		CameraPivot.transform.LookAt (lookPoint);
	}


	private void ResetOrientation ()
	{
		StartCoroutine (ResetOr ());
	}

	private void RecalculateReferenceRotation ()
	{
		// The reference undoes both the base orientation and the calibration when multiplied in
		// front of the live attitude in Update.
		referenceRotation = Quaternion.Inverse (baseOrientation) * Quaternion.Inverse (calibration);
	}
}
