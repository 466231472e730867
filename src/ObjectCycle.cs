/*
 * Shows one of CycleObjects at a time, moving to the next every cycleTime seconds and wrapping to
 * the first. With dismissOnClick set, a click resets the cycle to the first object and hides this
 * component's own object.
 */
using UnityEngine;

public class ObjectCycle : MonoBehaviour {

	public GameObject[] CycleObjects;

	public float cycleTime = 1f;
	private float cycleTimeCache;
	private int cycleIndex = 0;

	public bool dismissOnClick = false;

	void OnEnable() {
		foreach (GameObject s in CycleObjects)
			s.SetActive (false);
		// cycleIndex survives disabling, so re-enabling resumes on the same object unless OnClick
		// reset it to 0.
		CycleObjects [cycleIndex].SetActive (true);

		cycleTimeCache = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		// Example: with cycleTime 1, an object shown at t = 5.0 is replaced on the first frame
		// after t = 6.0.
		if (Time.time - cycleTimeCache > cycleTime) {
			cycleIndex ++;
			if(cycleIndex >= CycleObjects.Length)
				cycleIndex = 0;

			foreach (GameObject s in CycleObjects)
				s.SetActive (false);
			CycleObjects [cycleIndex].SetActive (true);

			cycleTimeCache = Time.time;
		}
	}

	void OnClick() {
		if(dismissOnClick) {

			foreach (GameObject obj in CycleObjects) {
				obj.SetActive(false);
			}

			CycleObjects[0].SetActive (true);
			cycleIndex = 0;

			gameObject.SetActive(false);
		}
	}
}
