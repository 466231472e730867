/*
 * Shows three groups of tap-me hints (cover, book and digital toy) and hides each group for good
 * once it is tapped. The tapped flags are static, so they outlive this object, and Awake restores
 * the matching visibility whenever a new instance wakes.
 */
using UnityEngine;

public class TapMeBookMode : MonoBehaviour {
    public static TapMeBookMode i = null;
	
	public GameObject coverTapMe;
	public GameObject[] bookTapMes;
	public GameObject[] digitalToyTapMes;

	/// <summary>
	/// Static, so a later instance, for example after a scene reload, still sees earlier taps.
	/// </summary>
	static bool coverTapped;
	static bool bookTapped;
    static bool digitalToyTapped; 

	void Awake () {
	    i = this;
        if(coverTapped) {
			coverTapMe.SetActive(false);
		}
		else {
			coverTapMe.SetActive(true);
		}
		
		if(bookTapped) {
			foreach(GameObject go in bookTapMes) {
				go.SetActive(false);
			}
		}
		else {
			foreach(GameObject go in bookTapMes) {
				go.SetActive(true);
			}
		}

	    if (digitalToyTapped)
	    {
	        foreach (GameObject go in digitalToyTapMes)
	        {
	            go.SetActive(false);
	        }
	    }
	    else
	    {
	        foreach (GameObject go in digitalToyTapMes)
	        {
	            go.SetActive(true);
	        }
	    }
    }
	
	public void CoverTapped () {
		if(coverTapped) {
			return;
		}
		coverTapped = true;
		coverTapMe.SetActive(false);
	}
	
	public void BookTapped () {
		if(bookTapped) {
			return;
		}
		bookTapped = true;
		foreach(GameObject go in bookTapMes) {
			if(go != null) {
				// Book hints are destroyed rather than deactivated; the null check skips entries
				// already destroyed.
				Destroy(go);
			}
		}
	}
    
    
    public void DigitalToyTapped () {
		if(digitalToyTapped) {
			return;
		}
		digitalToyTapped = true;
		foreach(GameObject go in digitalToyTapMes) {
			go.SetActive(false);
		}
	}
}
