using UnityEngine;
using Xunit;

public class BookModeTests : Fresh {
	readonly BookScene scene;

	public BookModeTests() { scene = new BookScene(); }

	Vector2 center { get { return new Vector2(Screen.width / 2, Screen.height / 2); } }

	[Fact]
	public void J6_PageTracking_SpawnsToyOnFind_HidesItOnLoss_AndScalesWithPinch() {
		Host.Frame();
		scene.pageTarget.SetStatus(TrackableBehaviour.Status.DETECTED);
		Transform toy = scene.pageTarget.transform.Find(BookScene.Toy + "(Clone)");
		Assert.NotNull(toy);
		Assert.True(scene.pageTarget.transform.Find("TapMe").gameObject.activeSelf);
		Assert.Equal(DataNode.TRACKING_TOY, DataNode.isTracking);

		FingerGestures.Pinch(center, center, Screen.width * 5);
		Assert.Equal(2f, toy.localScale.x, 3);

		scene.pageTarget.SetStatus(TrackableBehaviour.Status.NOT_FOUND);
		Assert.False(toy.renderer.enabled);
		Assert.False(scene.page.collider.enabled);
		Assert.Equal(DataNode.TRACKING_NONE, DataNode.isTracking);
		Assert.Equal(Vector3.zero, scene.pageTarget.transform.position);
	}

	[Fact]
	public void J7_TapRouting_UiHitsAreIgnored_NodeTapOpensViewerAndPausesTracking() {
		Host.Frame();
		scene.pageTarget.SetStatus(TrackableBehaviour.Status.TRACKED);
		GameObject button = BookScene.Obj("Button");
		button.transform.position = new Vector3(0, 0, -5);
		button.AddComponent<BoxCollider>().size = new Vector3(100, 100, 1);
		FingerGestures.Tap(center);
		Host.Frames(2);
		Assert.False(Viewer.isActive);

		Object.Destroy(button);
		Host.Frame();
		FingerGestures.Tap(center);
		Assert.True(Viewer.isActive);
		Host.Frame();
		ImageTracker tracker = TrackerManager.Instance.GetTracker<ImageTracker>();
		Assert.False(tracker.IsActive);
		Assert.False(TrackerManager.Instance.GetTracker<MarkerTracker>().IsActive);
		Assert.False(scene.trackingMenu.activeSelf);

		scene.viewer.gameObject.SendMessage("OnCloseViewer");
		Host.Frame();
		Assert.True(tracker.IsActive);
	}
}
