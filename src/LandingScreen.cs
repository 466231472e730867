/*
 * Landing menu that slides between pages and loads the book or VR scene. A page change tweens the
 * panels' horizontal position with iTween and moves the background a quarter as far for parallax.
 * Starting a mode slides to page -1, blocks taps, waits out the tween and loads the scene
 * asynchronously while filling the progress bars.
 */
using UnityEngine;
using System.Collections;

public class LandingScreen : MonoBehaviour
{

	public PositionByScreen panels;
	public PositionByScreen backgroundParalax;
	public float tweenTime = 0.25f;
	public UISlider[] progressBarBook;
	public string BookModeSceneName;
	public string VRModeSceneName;
	public GameObject tapBlocker;

	void Start ()
	{
		// Frees assets and memory left over from the previous scene on arrival.
		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
	}

	public void ShowAbout ()
	{
		StartCoroutine (TweenPanelTo (0));
	}

	public void ShowMain ()
	{
		StartCoroutine (TweenPanelTo (1));
	}

	public void StartBookMode ()
	{
		StartCoroutine (TweenPanelTo (-1));
		StartCoroutine (LoadScene (BookModeSceneName));
	}

	public void StartVRMode ()
	{
		StartCoroutine (TweenPanelTo (-1));
		StartCoroutine (LoadScene (VRModeSceneName));
	}

	private IEnumerator LoadScene (string _scene)
	{
		tapBlocker.SetActive (true);
		// Waiting tweenTime lets the slide finish before loading begins.
		yield return new WaitForSeconds (tweenTime);
		AsyncOperation aso = Application.LoadLevelAsync (_scene);
		while (!aso.isDone) {
			foreach (UISlider sld in progressBarBook) {
				sld.value = aso.progress;
			}
			yield return null;
		}
	}

	private IEnumerator TweenPanelTo (int pageIndex)
	{
		float start = panels.positionByX;
		// iTween calls TweenPanels on this object each update with the interpolated value.
		iTween.ValueTo (gameObject, iTween.Hash ("from", start, "to", pageIndex, "time", tweenTime,
			"onupdatetarget", gameObject, "onupdate", "TweenPanels", "easetype", iTween.EaseType.spring));
		yield return new WaitForSeconds (tweenTime);
		// Sets the exact target after the tween time; page 1 puts the background at 0.25.
		panels.positionByX = pageIndex;
		backgroundParalax.positionByX = pageIndex * 0.25f;
	}

	void TweenPanels (float newValue)
	{
		panels.positionByX = newValue;
		backgroundParalax.positionByX = newValue * 0.25f;
	}
}
