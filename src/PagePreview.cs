/*
 * Previews page images to line up with the book. Toggles named "Page" plus a number, and the two
 * arrows, choose the page, and the label text changes for the cover. The drag panel's position is
 * reset 0.25 seconds after enabling and whenever screen orientation changes.
 */
using UnityEngine;

public class PagePreview : MonoBehaviour {

	public Texture2D[] pages;
	public Renderer pagePreview;

	public UILabel textLabel;

	public UIDraggablePanel myDragPanel;

	ScreenOrientation cOrientation;
	int shownPage;
	
	public void ChangePage() {
		// Toggle callbacks fire on both on and off, so only the toggle being switched on changes
		// the page.
		if (!UIToggle.current.value)
			return;

		// Example: a toggle named "Page3" shows page 3; a name that isn't "Page" plus digits makes
		// int.Parse throw.
		ShowPage(int.Parse(UIToggle.current.name.Replace ("Page", string.Empty)));
	}

	void ShowPage(int newPage) {
		shownPage = newPage;
		
		// An out-of-range index is still stored and updates the label, but the current texture
		// stays.
		if (newPage < pages.Length && newPage >= 0) {
			pagePreview.material.mainTexture = pages[newPage];
		}

		if (newPage == 0) {
			textLabel.text = "Line up this image to the front cover of your book!";
		} else {
			textLabel.text = "Line up this image to the matching page in your book!";
		}
	}

	void OnEnable() {

		Invoke ("ResetPanelPosition", 0.25f);
		cOrientation = Screen.orientation;
	}

	void ResetPanelPosition() {
		myDragPanel.ResetPosition ();
	}

	void Update() {
		if (Screen.orientation != cOrientation) {
			ResetPanelPosition();
			cOrientation = Screen.orientation;
		}
	}

	public void ArrowLeft() {
		if (shownPage > 0)
			ShowPage(shownPage - 1);
	}

	public void ArrowRight() {
		if (shownPage < pages.Length - 1)
			ShowPage(shownPage + 1);
	}

}
