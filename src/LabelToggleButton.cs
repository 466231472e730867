/*
 * Binds a UIToggle to LabelToggle's shared visibility: clicks push the toggle value to all labels,
 * while OnEnable and Update pull the shared state back.
 */
using UnityEngine;

[RequireComponent(typeof(UIToggle))]
public class LabelToggleButton : MonoBehaviour
{

	UIToggle toggle;

	void Awake ()
	{
		toggle = GetComponent<UIToggle> ();
	}

	void OnClick ()
	{
		LabelToggle.ToggleLabels (toggle.value);
	}

	void OnEnable ()
	{
		toggle.value = LabelToggle.isShowing;
	}

	void Update ()
	{
		if (toggle.value != LabelToggle.isShowing) {
			toggle.value = LabelToggle.isShowing;
		}
	}
}
