/*
 * Drives the focus mode for tracked DigitalToy objects. Focusing a toy hides the others, pulses
 * its scale, parents a ground object under it and dissolves that ground in; clearing the focus
 * runs the reverse. Static methods forward to the instance stored in Awake, and the transitions
 * run as coroutines on MainController.i. The isDoingMagic flag is set when a transition starts and
 * cleared at its end, and the entry points return early while it is set. Update scrolls the ground
 * texture and switches between the solo and focus panels each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DigitalToyUI : MonoBehaviour
{
	const string TEXT_TAP_SOMETHING = "Tap a Dinosaur";

	public static Vector2 scrolling = Vector2.zero;

	/// <summary>
	/// True while a focus or unfocus transition runs; it is cleared at the end of the coroutines or
	/// in SetGroundToNoneInstant.
	/// </summary>
	static bool isDoingMagic = false;

	public static DigitalToy FocusedToy = null;
	/// <summary>
	/// With no toy focused, every toy is shown; otherwise only the focused one is.
	/// </summary>
	public static bool ShouldBeShown(DigitalToy dt)
	{
		if (FocusedToy == null)
			return true;
		return (FocusedToy == dt);
	}

	/// <summary>
	/// Set in Awake so the static entry points can call instance methods; the last instance to wake
	/// is the one used.
	/// </summary>
	static DigitalToyUI i;
	void Awake()
	{
		i = this;
	}

	void Start()
	{
		groundRends = ground.GetComponentsInChildren <Renderer> ();
		ground.SetActive (false);
		soloUI.SetActive (false);
		focusUI.SetActive (false);
	}

	/// <summary>
	/// Only enters focus; when a toy is already focused it does nothing, so leaving focus goes
	/// through ClearFocus or ShowAllCreatures.
	/// </summary>
	public static void ToggleFocus(DigitalToy dt)
	{
		if (FocusedToy == null)
		{
			// we're not in focus mode...
			SetFocus(dt);
		}
	}
	public static void SetFocus(DigitalToy dt)
	{
		if (isDoingMagic)
			return;

		i.SetGroundToFrame(dt);
	}
	public static void ClearFocus()
	{
		if (isDoingMagic)
			return;
		i.SetGroundToNone();
	}
	public void ShowAllCreatures()
	{
		if (isDoingMagic)
			return;
		SetGroundToNone ();
	}
	IEnumerator coSetGroundFrame(DigitalToy dt)
	{
		if (FocusedToy != null){
			Debug.Log ("Why.");
			yield break;
		}

		FocusedToy = dt;
		selectedToyLabel.text = FocusedToy.name;
		// Replaces the placeholder with the toy's name; coSetGroundNone swaps the name back so the
		// text can be reused.
		focusHereText.text = focusHereText.text.Replace("[OBJECT]", FocusedToy.name);
		foreach (DigitalToy otherDT in DigitalToy.activeToys) {
			if (FocusedToy != otherDT){
				MainController.i.StartCoroutine(otherDT.HideChild());
			}
		}

		yield return new WaitForSeconds( 0.5f);
		float t = 0.5f;
		while (t > 0)
		{
			// The Lerp goes from 1.5 at the start to 1 as t reaches 0, so the scale snaps up to
			// 1.5 and then eases back toward 1, then the line after the loop sets it to 1.5 again.
			FocusedToy.mChild.transform.localScale = Vector3.one * Mathf.Lerp(1.5f, 1f, t / 0.5f);
			t -= Time.deltaTime;
			yield return null;
		}
		FocusedToy.mChild.transform.localScale = Vector3.one * 1.5f;

		// The ground sits at the toy's origin, and the cull chamber moves under the ground, 0.02
		// units down, so it follows the ground while the toy is focused.
		ground.SetActive (true);
		ground.transform.parent = FocusedToy.transform;
		ground.transform.localPosition = Vector3.zero;
		ground.transform.localRotation = Quaternion.identity;

		FocusedToy.cullChamber.transform.parent = ground.transform;
		FocusedToy.cullChamber.transform.localPosition = (-Vector3.up) * 0.02f;

		yield return MainController.i.StartCoroutine(coShowGround (0.5f));

		yield return null;
		isDoingMagic = false;
	}
	IEnumerator coSetGroundNone()
	{
		if (FocusedToy == null){
			Debug.Log ("Why.");
			yield break;
		}

		foreach (DigitalToy otherDT in DigitalToy.activeToys) {
			if (FocusedToy != otherDT){
				MainController.i.StartCoroutine(otherDT.ShowChild(false));
			}
		}

		// Dissolves the ground away first and then shrinks the toy from 1.5 back to 1, the reverse
		// of the focus order.
		yield return MainController.i.StartCoroutine(coHideGround (0.5f));

		float t = 0.5f;
		while (t > 0)
		{
			FocusedToy.mChild.transform.localScale = Vector3.one * Mathf.Lerp(1f, 1.5f, t / 0.5f);
			t -= Time.deltaTime;
			yield return null;
		}
		FocusedToy.mChild.transform.localScale = Vector3.one;

		yield return new WaitForSeconds (0.5f);

		ground.transform.parent = null;
		ground.SetActive (false);

		selectedToyLabel.text = TEXT_TAP_SOMETHING;
		focusHereText.text = focusHereText.text.Replace(FocusedToy.name, "[OBJECT]");
		FocusedToy.cullChamber.transform.parent = FocusedToy.transform;
		FocusedToy.cullChamber.transform.localPosition = Vector3.zero;

		FocusedToy = null;
		yield return null;
		isDoingMagic = false;
	}
	IEnumerator coShowGround(float timeToFade = 1)
	{
		float startTime = Time.realtimeSinceStartup;
		// Progress is a 0-to-1 ratio of real time. With timeToFade 0 this is 0/0 (NaN) or a
		// positive value over 0 (infinity), and neither is below 1, so the loop is skipped and
		// only the final value is set.
		float elapsed = (Time.realtimeSinceStartup - startTime) / timeToFade;
		while(elapsed < 1)
		{
			foreach(Renderer rend in groundRends)
			{
				rend.material.SetFloat("_DissolvePower", DissolveMultiplier(elapsed));
			}

			elapsed = (Time.realtimeSinceStartup - startTime) / timeToFade;
			yield return null;
		}
		foreach(Renderer rend in groundRends)
		{
			rend.material.SetFloat("_DissolvePower", DissolveMultiplier(1));
		}
	}
	IEnumerator coHideGround(float timeToFade = 1)
	{
		float startTime = Time.realtimeSinceStartup;
		float elapsed = (Time.realtimeSinceStartup - startTime) / timeToFade;
		while(elapsed < 1)
		{
			foreach(Renderer rend in groundRends)
			{
				rend.material.SetFloat("_DissolvePower", DissolveMultiplier(1-elapsed));
			}

			elapsed = (Time.realtimeSinceStartup - startTime) / timeToFade;
			yield return null;
		}
		foreach(Renderer rend in groundRends)
		{
			rend.material.SetFloat("_DissolvePower", DissolveMultiplier(0));
		}
	}

	float DissolveMultiplier(float scale)
	{
		const float FULL = 0.75f;
		const float NONE = -0.15f;

		if (scale == 1)
			return FULL;
		if (scale == 0)
			return NONE;

		// Maps 0..1 linearly onto -0.15..0.75; for example, 0.5 gives -0.15 + 0.5 × 0.9 = 0.3.
		return NONE + scale*(FULL-NONE);
	}

	void SetGroundToFrame(DigitalToy dt)
	{
		if (isDoingMagic)
			return;

		// Stops any button-driven scrolling and returns every toy to idle before the transition
		// starts.
		scrolling = Vector2.zero;
		DigitalToy.PlayAnimation("Idle_01");
		isDoingMagic = true;

		MainController.i.StartCoroutine(coSetGroundFrame(dt));

		audio.clip = audioUp;
		audio.Play();
	}
	void SetGroundToNone()
	{
		if (FocusedToy == null || isDoingMagic)
			return;

		scrolling = Vector2.zero;
		DigitalToy.PlayAnimation("Idle_01");
		isDoingMagic = true;
		MainController.i.StartCoroutine(coSetGroundNone());

		audio.clip = audioDown;
		audio.Play();

		selectedToyLabel.text = TEXT_TAP_SOMETHING;
		soloUI.SetActive (false);
	}

	/// <summary>
	/// Resets everything at once with no animation and no isDoingMagic guard, and leaves the
	/// ground's dissolve value at full for the next time it is used.
	/// </summary>
	void SetGroundToNoneInstant()
	{
		scrolling = Vector2.zero;
		DigitalToy.PlayAnimation("Idle_01");
		ground.transform.parent = null;
		ground.SetActive (false);
		if (FocusedToy != null)
		{
			FocusedToy.cullChamber.transform.parent = FocusedToy.transform;
			FocusedToy.cullChamber.transform.localPosition = Vector3.zero;
			FocusedToy = null;
		}
		MainController.i.StartCoroutine(coShowGround(0));

		foreach (DigitalToy dt in DigitalToy.activeToys) {
			dt.SetShown();
		}

		isDoingMagic = false;
		selectedToyLabel.text = TEXT_TAP_SOMETHING;
		soloUI.SetActive (false);
	}

	Renderer[] groundRends;
	public UILabel selectedToyLabel;
	public GameObject ground;

	public AudioClip audioUp;
	public AudioClip audioDown;

	public GameObject soloUI;
	public GameObject focusUI;

	public UILabel focusHereText;

	void Update()
	{
		// Scrolls the ground texture by the scrolling amount per second while a button has set a
		// speed.
		if (scrolling != Vector2.zero) {
			foreach (Renderer rend in groundRends) {
				rend.material.mainTextureOffset += Time.deltaTime * scrolling;
			}
		}

		// Scrolling stops when tracking is lost or the focused toy is no longer among the active
		// toys.
		if (!DigitalToy.isTracking || !DigitalToy.activeToys.Contains (FocusedToy))
		{
			scrolling = Vector2.zero;
		}

		// While tracking: both panels hide when no toy is focused or a transition is running; the
		// solo panel shows when the focused toy is active; otherwise the focus panel shows.
		// SetActive is called only when a panel's state changes.
		if (DigitalToy.isTracking) {
			if(FocusedToy == null || isDoingMagic)
			{
				if (soloUI.activeSelf)
				{
					soloUI.SetActive(false);
				}
				if (focusUI.activeSelf)
				{
					focusUI.SetActive(false);
				}
			}
			// We gotta turn off if we're doing magic.
			else if(FocusedToy.isActive)
			{
				if (focusUI.activeSelf)
				{
					focusUI.SetActive(false);
				}
				if (!soloUI.activeSelf)
				{
					soloUI.SetActive(true);
				}
			}
			else // not active, but still local.
			{
				if (!focusUI.activeSelf)
				{
					focusUI.SetActive(true);
				}
				if (soloUI.activeSelf)
				{
					soloUI.SetActive(false);
				}
			}
		}
	}
}
