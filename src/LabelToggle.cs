/*
 * Keeps a static registry of every LabelToggle so all labels can be shown, hidden or
 * un-highlighted together. Each instance registers in Awake, takes the shared visibility and finds
 * its background widget; OnDestroy removes it.
 */
using UnityEngine;
using System.Collections.Generic;

public class LabelToggle : MonoBehaviour
{

	/// <summary>
	/// Static, so the setting outlives scene changes; labels created later adopt it in Awake.
	/// </summary>
	private static bool isShow = true;
	public static bool isShowing { get{ return isShow; } }
	private static List<LabelToggle> allToggles;
	private UIWidget labelBackground;
	[HideInInspector]
	public bool highlighted = false;

	public static void ToggleLabels (bool show)
	{
		isShow = show;
		if (allToggles != null) {
			foreach (LabelToggle t in allToggles) {
				if (isShow) {
					t.Show ();
				} else {
					t.Hide ();
				}
			}
		}
	}

	private void Show ()
	{
		gameObject.SetActive (true);
	}

	private void Hide ()
	{
		gameObject.SetActive (false);
	}

	public void ColorLabel ()
	{
		labelBackground.color = Color.green;
		highlighted = true;
	}

	/// <summary>
	/// Called on one label but resets every registered label.
	/// </summary>
	public void ClearLabels ()
	{
		if (allToggles != null) {
			foreach (LabelToggle t in allToggles) {
				t.labelBackground.color = Color.white;
				t.highlighted = false;
			}
		}
	}


	void Awake ()
	{
		if (allToggles == null) {
			allToggles = new List<LabelToggle> ();
		}
		allToggles.Add (this);
		if (!isShow) {
			Hide ();
		} else {
			Show ();
		}
		// Takes the "Sprite (rect)" widget under a child whose name contains "LABEL" in any case;
		// a later matching child overwrites an earlier one.
		foreach (Transform child in gameObject.transform) {
			if (child.gameObject.name.ToUpper().Contains ("LABEL")) {
				labelBackground = child.FindChild ("Sprite (rect)").GetComponent<UIWidget> ();
			}
		}
	}

	void OnDestroy ()
	{
		allToggles.Remove (this);
	}
}
