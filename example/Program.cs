using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: plays the host's part for the book-mode scene. It builds the scene, lets the camera
/// find the page, taps it, reads the viewer and closes it again, printing what comes back.
/// </summary>
public static class Program {
	public static int Main() {
		Host.Reset();
		Host.persistentDataPath = Path.Combine(Path.GetTempPath(), "book-example");
		BookScene scene = new BookScene();
		Host.Frames(2);
		Console.WriteLine("Started: pause menu shown = {0}, tracking menu shown = {1}", scene.pauseMenu.activeSelf, scene.trackingMenu.activeSelf);

		scene.pageTarget.SetStatus(TrackableBehaviour.Status.TRACKED);
		Host.Frame();
		Transform toy = scene.pageTarget.transform.Find(BookScene.Toy + "(Clone)");
		Console.WriteLine("Page tracked: toy spawned on the page = {0}, tracking menu shown = {1}, reset button shown = {2}",
			toy != null ? toy.name : "none", scene.trackingMenu.activeSelf, scene.resetButton.activeSelf);

		FingerGestures.Tap(new Vector2(Screen.width / 2, Screen.height / 2));
		Host.Frames(2);
		Console.WriteLine("Page tapped: viewer open = {0}, title = \"{1}\", header = \"{2}\"", Viewer.isActive, scene.viewer.nameLabel.text, scene.viewer.descriptionHeaderLabel.text);
		Console.WriteLine("Fun fact from data.csv: \"{0}\"", scene.viewer.descriptionLabel.text);
		Console.WriteLine("While the viewer is open: image tracker running = {0}", TrackerManager.Instance.GetTracker<ImageTracker>().IsActive);

		scene.viewer.gameObject.SendMessage("OnCloseViewer");
		Host.Frames(2);
		bool resumed = TrackerManager.Instance.GetTracker<ImageTracker>().IsActive && TrackerManager.Instance.GetTracker<MarkerTracker>().IsActive;
		Console.WriteLine("Viewer closed: viewer open = {0}, tracking resumed = {1}", Viewer.isActive, resumed);
		return Host.exceptions.Count == 0 && resumed ? 0 : 1;
	}
}
