/*
 * When clicked, plays the named animation on the toys and sets the ground texture scroll speed.
 */
using UnityEngine;

public class DigitalToyButton : MonoBehaviour
{
	public string clipName;
	public Vector2 planeScroll;

	void OnClick()
	{
		DigitalToy.PlayAnimation(clipName);
		DigitalToyUI.scrolling = planeScroll;
	}
}
