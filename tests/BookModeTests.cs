/*
 * Drives the book scene through tracking, gestures, tap routing, toy focus, labels, definitions
 * and dataset restore, each test starting from Fresh's reset with its own BookScene. Targets are
 * built in code, and their tracking is changed with SetStatus, which calls every registered
 * handler before returning. Asserts placed straight after a status change therefore see the
 * handlers' effects without a frame. Effects driven by Update or coroutines need Host.Frame or
 * Host.Seconds first. Shown reads a target's last child as whatever the target currently displays.
 */
using System.IO;
using UnityEngine;
using Xunit;
using S = TrackableBehaviour.Status;

public class BookModeTests : Fresh {
	readonly BookScene scene;

	/// <summary>
	/// Fresh's constructor runs before this body, so the scene is built after the engine reset and
	/// the restore of static fields.
	/// </summary>
	public BookModeTests() { scene = new BookScene(); }

	/// <summary>
	/// Integer division, so an odd width rounds down: a width of 1025 gives x = 512.
	/// </summary>
	Vector2 center { get { return new Vector2(Screen.width / 2, Screen.height / 2); } }

	/// <summary>
	/// Found maps to TRACKED and lost maps to NOT_FOUND. The object must carry a
	/// TrackableBehaviour.
	/// </summary>
	static void Track(Component target, bool seen) {
		target.GetComponent<TrackableBehaviour>().SetStatus(seen ? S.TRACKED : S.NOT_FOUND);
	}

	/// <summary>
	/// Every target gets a collider for tap raycasts and a TapMe child that the tests look up by
	/// name. Spawned content is added after TapMe, so Shown picks it rather than TapMe.
	/// </summary>
	static GameObject Target(string name, Vector3 at) {
		GameObject g = BookScene.Obj(name);
		g.transform.position = at;
		g.AddComponent<ImageTargetBehaviour>();
		g.AddComponent<BoxCollider>();
		BookScene.Obj("TapMe", g.transform);
		return g;
	}

	/// <summary>
	/// Registers the platter prefab under the toy's name, then places the page at (0, 50, 20) with
	/// spawnPrefab and the first item to show.
	/// </summary>
	static DataNode Page(string name, DataNode.FirstItem first) {
		BookScene.Placeholder("_Page_Platter/" + BookScene.Toy);
		DataNode n = null;
		Host.Scene(() => {
			n = Target(name, new Vector3(0, 50, 20)).AddComponent<DataNode>();
			n.spawnPrefab = BookScene.Toy;
			n.startWith = first;
		});
		return n;
	}

	/// <summary>A digital toy target: Child holding the animated model, CullChamber with lid and floor, TapMe.</summary>
	static DigitalToy Toy(string name, Vector3 at) {
		DigitalToy t = null;
		Host.Scene(() => {
			GameObject g = Target(name, at);
			Animation a = BookScene.Add<Animation>("Model", BookScene.Obj("Child", g.transform).transform);
			a.gameObject.AddComponent<MeshRenderer>();
			// Each clip lasts one second. Roar and attack_2 are the names that J9 later checks for
			// playback.
			foreach (string clip in new[] { "Idle_03", "Roar", "attack_2" }) a.AddClip(Host.Clip(clip, 1), clip);
			Transform chamber = BookScene.Obj("CullChamber", g.transform).transform;
			BookScene.Obj("innerLid", chamber);
			BookScene.Add<MeshRenderer>("innerFloor", chamber);
			t = g.AddComponent<DigitalToy>();
			t.name = name;
			// A single one-second sound serves as both the attack and the roar clip.
			t.attackSound = t.roarSound = Host.Sound("Roar", 1);
		});
		return t;
	}

	/// <summary>
	/// Cover cycles through two prefabs. T carries Scale/Labels and a five-second clip, so J8 can
	/// check that labels start hidden and that audio is playing after Next.
	/// </summary>
	static BookCoverCycle Cover() {
		BookScene.Placeholder("_Page_Platter/P");
		GameObject toy = BookScene.Placeholder("_Page_Toy/T");
		BookScene.Obj("Labels", BookScene.Obj("Scale", toy.transform).transform);
		toy.AddComponent<AudioSource>().clip = Host.Sound("Hello", 5);
		BookCoverCycle c = null;
		Host.Scene(() => {
			c = Target("Cover", new Vector3(0, 0, 30)).AddComponent<BookCoverCycle>();
			// The order matters: P shows first, Next gives T, and a second Next wraps back to P.
			c.PrefabCycles = new[] { "P", "T" };
		});
		return c;
	}

	static Transform Shown(Component target) { return target.transform.GetChild(target.transform.childCount - 1); }

	[Fact]
	public void J5_ModeHud_MenusFollowTracking_ShadowsAndFocusFallback_AndLevels() {
		// SetFocusMode refuses CONTINUOUSAUTO here and records only the modes it accepts. After
		// 2.5 seconds the list should hold just the trigger-auto fallback.
		CameraDevice.Instance.supportsContinuousAutofocus = false;
		// The toggle is wired before its value is set, so the change reaches SetShadows and then
		// the shadow light.
		scene.options.shadowsToggle.onChange.Add(scene.options.SetShadows);
		scene.options.shadowsToggle.value = true;
		Host.Frame();
		Assert.Equal(LightShadows.Soft, scene.main.shadowLight.light.shadows);
		Assert.True(scene.pauseMenu.activeSelf && scene.arCull.activeSelf);
		Assert.False(scene.trackingMenu.activeSelf);
		Host.Seconds(2.5f);
		Assert.Equal(new[] { CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO }, CameraDevice.Instance.focusModes);

		Track(scene.page, true);
		Host.Seconds(2);
		// Two seconds of tracking a page must add no further focus mode.
		Assert.Single(CameraDevice.Instance.focusModes);
		Assert.True(scene.trackingMenu.activeSelf && scene.resetButton.activeSelf && scene.labelsButton.activeSelf);
		Assert.False(scene.pauseMenu.activeSelf || scene.arCull.activeSelf);
		Transform toy = Shown(scene.page);
		// A negative distance pinches inward. The reset that follows must bring the toy back to
		// scale one.
		FingerGestures.Pinch(center, center, -Screen.width);
		scene.main.ResetAnimation();
		Assert.Equal(Vector3.one, toy.localScale);

		// With the viewer open, the pause menu, tracking menu and AR cull object are all hidden.
		Viewer.SetNode(scene.page);
		Host.Frame();
		Assert.False(scene.pauseMenu.activeSelf || scene.trackingMenu.activeSelf || scene.arCull.activeSelf);
		scene.viewer.gameObject.SendMessage("OnCloseViewer");
		// The viewer is closed before tracking is lost. The pause menu then returns.
		Track(scene.page, false);
		Host.Frame();
		Assert.True(scene.pauseMenu.activeSelf && scene.arCull.activeSelf);

		scene.main.gameObject.SendMessage("BackToMenu");
		Host.Frame();
		Assert.Equal("MemoryDumpScene", Application.loadedLevelName);
		// GoHome is sent to a newly built scene's controller after the level change. The expected
		// loaded level name is empty.
		new BookScene().main.gameObject.SendMessage("GoHome");
		Host.Frame();
		Assert.Equal(string.Empty, Application.loadedLevelName);
	}

	[Fact]
	public void TrackingStates_CombineToyAndPlatterPages_ForButtonsAndReset() {
		// A page that starts with its scene item counts as a platter for the tracking state.
		DataNode platter = Page("Platter Page", DataNode.FirstItem.Scene);
		Host.Frame();
		Track(platter, true);
		Host.Frame();
		// With only the platter tracked, reset is offered and labels are not.
		Assert.Equal(DataNode.TRACKING_PLATTER, DataNode.isTracking);
		Assert.True(scene.resetButton.activeSelf);
		Assert.False(scene.labelsButton.activeSelf);
		Transform dish = Shown(platter);
		scene.main.ResetAnimation();
		Host.Frame();
		// A destroyed engine object compares false. Reset replaces the dish with a fresh one at
		// scale one.
		Assert.False(dish);
		Assert.Equal(Vector3.one, Shown(platter).localScale);

		Track(scene.page, true);
		Host.Frame();
		// Tracking both pages gives TRACKING_BOTH. Labels stay hidden while the platter is in
		// view.
		Assert.Equal(DataNode.TRACKING_BOTH, DataNode.isTracking);
		Assert.False(scene.labelsButton.activeSelf);
		Transform toy = Shown(scene.page);
		dish = Shown(platter);
		// The pinch grows the toy first, so the later scale of one proves that reset applies to
		// the toy as well as the dish.
		FingerGestures.Pinch(center, center, Screen.width);
		scene.main.ResetAnimation();
		Host.Frame();
		Assert.Equal(Vector3.one, toy.localScale);
		Assert.False(dish);

		// Losing a page updates isTracking straight away, without a frame: both → toy → none.
		Track(platter, false);
		Assert.Equal(DataNode.TRACKING_TOY, DataNode.isTracking);
		Track(scene.page, false);
		Assert.Equal(DataNode.TRACKING_NONE, DataNode.isTracking);
		// Respawning is refused while nothing is tracked.
		Assert.False(DataNode.RespawnPlatter());
	}

	[Fact]
	public void J6_PageTracking_SpawnsOnFind_PausesOnLoss_ResumesOnReturn_AndPagesTakeOver() {
		// The prefab carries every component that pausing touches: a nine-second Walk animation
		// and sound, particles, a collider and Rotate.
		GameObject prefab = BookScene.Placeholder("_Page_Toy/" + BookScene.Toy);
		prefab.AddComponent<Animation>().clip = Host.Clip("Walk", 9);
		prefab.AddComponent<AudioSource>().clip = Host.Sound("Roar", 9);
		prefab.AddComponent<ParticleSystem>();
		prefab.AddComponent<BoxCollider>();
		prefab.AddComponent<Rotate>();
		DataNode page2 = Page("Page 2", DataNode.FirstItem.Model);
		Host.Frame();
		// DETECTED and then TRACKED. The spawned clone must already be a child when the second
		// call returns.
		scene.pageTarget.SetStatus(S.DETECTED);
		scene.pageTarget.SetStatus(S.TRACKED);
		Transform toy = scene.pageTarget.transform.Find(BookScene.Toy + "(Clone)");
		GameObject tapMe = scene.pageTarget.transform.Find("TapMe").gameObject;
		Assert.True(tapMe.activeSelf && scene.page.collider.enabled);
		Assert.Equal(DataNode.TRACKING_TOY, DataNode.isTracking);
		ParticleSystem dust = toy.GetComponent<ParticleSystem>();
		toy.audio.Play();
		dust.Play();
		Host.Frame();
		// A pinch of five screen widths either way shows the scale stopping at 2 and at 0.25.
		FingerGestures.Pinch(center, center, Screen.width * 5);
		Assert.Equal(2f, toy.localScale.x, 3);
		FingerGestures.Pinch(center, center, -Screen.width * 5);
		Assert.Equal(0.25f, toy.localScale.x, 3);
		FingerGestures.Drag(center, center + new Vector2(100, 0));
		Assert.NotEqual(Quaternion.identity, toy.localRotation);

		// Losing the page pauses the toy rather than destroying it. Animation speed drops to 0,
		// the renderer, collider and Rotate are disabled, sound and dust stop, TapMe hides, and
		// the target is moved to the origin.
		scene.pageTarget.SetStatus(S.NOT_FOUND);
		Assert.Equal(0f, toy.animation["Walk"].speed);
		Assert.False(toy.renderer.enabled || toy.collider.enabled || toy.GetComponent<Rotate>().enabled);
		Assert.False(toy.audio.isPlaying || dust.isPlaying || tapMe.activeSelf || scene.page.collider.enabled);
		Assert.Equal(DataNode.TRACKING_NONE, DataNode.isTracking);
		Assert.Equal(Vector3.zero, scene.pageTarget.transform.position);
		// Pinching while nothing is tracked leaves the scale at 0.25.
		FingerGestures.Pinch(center, center, Screen.width);
		Assert.Equal(0.25f, toy.localScale.x, 3);

		// EXTENDED_TRACKED counts as found. The same instance resumes, and its scale is reset to
		// one.
		scene.pageTarget.SetStatus(S.EXTENDED_TRACKED);
		Assert.Same(toy, Shown(scene.page));
		Assert.Equal(1f, toy.animation["Walk"].speed);
		Assert.True(toy.renderer.enabled && toy.audio.isPlaying && dust.isPlaying);
		Assert.Equal(Vector3.one, toy.localScale);

		// A second page taking over destroys the first page's toy and spawns its own clone.
		Track(page2, true);
		Host.Frame();
		Assert.False(toy);
		Assert.Equal(BookScene.Toy + "(Clone)", Shown(page2).name);
		// Each flag is read on the next frame: forceOff clears the tracking state and forceOn
		// restores it.
		page2.forceOff = true;
		Host.Frame();
		Assert.Equal(DataNode.TRACKING_NONE, DataNode.isTracking);
		page2.forceOn = true;
		Host.Frame();
		Assert.Equal(DataNode.TRACKING_TOY, DataNode.isTracking);

		// A video page shows TapMe and enables its collider as soon as it is found.
		DataNode video = Page("Video page", DataNode.FirstItem.Video);
		Host.Frame();
		Track(video, true);
		Assert.True(video.transform.Find("TapMe").gameObject.activeSelf && video.collider.enabled);
	}

	[Fact]
	public void J7_TapRouting_UiIgnored_CoverCycles_ToyFocuses_NodeOpensViewerAndPausesTracking() {
		BookCoverCycle cover = Cover();
		DigitalToy rex = Toy("Rex", new Vector3(0, -8, 20));
		Host.Frame();
		Track(scene.page, true);
		Track(rex, true);
		// A 100×100 collider at z = -5 sits in front of everything at the screen centre. The tap
		// must hit it and open no viewer.
		GameObject button = BookScene.Obj("Button");
		button.transform.position = new Vector3(0, 0, -5);
		button.AddComponent<BoxCollider>().size = new Vector3(100, 100, 1);
		FingerGestures.Tap(center);
		Host.Frames(2);
		Assert.False(Viewer.isActive);
		// The frame after Destroy lets the button disappear before the next tap.
		Object.Destroy(button);
		Host.Frame();

		Track(cover, true);
		// Tapping the cover advances its cycle from P to T and hides the cover's TapMe.
		FingerGestures.Tap(center);
		Assert.Equal("T(Clone)", Shown(cover).name);
		Assert.False(scene.tapMe.coverTapMe.activeSelf);
		Track(cover, false);

		// A tap on the toy's own screen point focuses that toy and opens no viewer.
		FingerGestures.Tap(scene.arCamera.WorldToScreenPoint(rex.transform.position));
		Assert.Same(rex, DigitalToyUI.FocusedToy);
		Assert.False(scene.tapMe.digitalToyTapMes[0].activeSelf);
		Assert.False(Viewer.isActive);

		// With the toy out of the way, a central tap reaches the page and opens the viewer. Both
		// trackers stop a frame later, and closing the viewer restarts the image tracker.
		FingerGestures.Tap(center);
		Assert.True(Viewer.isActive);
		Host.Frame();
		ImageTracker tracker = TrackerManager.Instance.GetTracker<ImageTracker>();
		Assert.False(tracker.IsActive);
		Assert.False(TrackerManager.Instance.GetTracker<MarkerTracker>().IsActive);
		Assert.False(scene.trackingMenu.activeSelf);
		Assert.False(scene.tapMe.bookTapMes[0]);

		scene.viewer.gameObject.SendMessage("OnCloseViewer");
		Host.Frame();
		Assert.True(tracker.IsActive);
	}

	[Fact]
	public void J8_CoverCycle_ShowsPrefabOnFind_NextWraps_GesturesTurnIt_LossRemovesIt() {
		BookCoverCycle cover = Cover();
		Host.Frame();
		Track(cover, true);
		Transform first = Shown(cover);
		// EXTENDED_TRACKED after TRACKED keeps the same instance, which the check after the next
		// frame confirms.
		cover.GetComponent<TrackableBehaviour>().SetStatus(S.EXTENDED_TRACKED);
		Assert.Equal("P(Clone)", first.name);
		Host.Frame();
		Assert.Same(first, Shown(cover));
		Assert.True(cover.transform.Find("TapMe").gameObject.activeSelf && scene.trackingMenu.activeSelf);
		// The cover shows the tracking menu but offers no reset.
		Assert.False(scene.resetButton.activeSelf);
		cover.Next();
		Transform shown = Shown(cover);
		Assert.Equal("T(Clone)", shown.name);
		Assert.False(shown.Find("Scale/Labels").gameObject.activeSelf);
		Assert.True(shown.audio.isPlaying);
		FingerGestures.Pinch(center, center, Screen.width * 5);
		FingerGestures.Drag(center, center + new Vector2(100, 0));
		Assert.Equal(2f, shown.localScale.x, 3);
		Assert.NotEqual(Quaternion.identity, shown.localRotation);

		// Loss destroys the shown prefab, leaving TapMe as the only child.
		Track(cover, false);
		Host.Frame();
		Assert.False(shown);
		Assert.Equal(1, cover.transform.childCount);
		Assert.False(BookCoverCycle.isTracking || cover.transform.Find("TapMe").gameObject.activeSelf);
		FingerGestures.Pinch(center, center, Screen.width);
		// The cycle position survives the loss: T returns, and Next wraps to P.
		Track(cover, true);
		Assert.Equal("T(Clone)", Shown(cover).name);
		cover.Next();
		Assert.Equal("P(Clone)", Shown(cover).name);
	}

	[Fact]
	public void J9_DigitalToy_PoolNearestPhasesAndAnimations() {
		// Both toys are at z = 20. Mid, at x = 0, is nearer the screen centre than Side at x = 8.
		DigitalToy side = Toy("Side", new Vector3(8, 0, 20)), mid = Toy("Mid", new Vector3(0, 0, 20));
		Host.Frame();
		Track(side, true);
		Track(mid, true);
		mid.GetComponent<TrackableBehaviour>().SetStatus(S.EXTENDED_TRACKED);
		Host.Frame();
		// The pool keeps the order in which toys were found. A second status for Mid adds no
		// duplicate.
		Assert.Equal(new[] { side, mid }, DigitalToy.activeToys);
		Assert.Same(mid, DigitalToy.NearestToyToCenter());
		Track(side, false);
		Assert.Equal(new[] { mid }, DigitalToy.activeToys);
		// A lost toy is parked at the origin with its collider and child disabled.
		Assert.Equal(Vector3.zero, side.transform.position);
		Assert.False(side.collider.enabled || side.mChild.activeInHierarchy);

		Transform floor = mid.cullChamber.Find("innerFloor"), lid = mid.cullChamber.Find("innerLid");
		Renderer model = mid.mChild.GetComponentInChildren<Renderer>();
		// At 0.75 s the floor is partway down while the lid is still at scale zero. By 1.75 s the
		// floor sits at -1, the lid is full size, the child has shrunk to about 0.5, and the model
		// is hidden.
		mid.StartCoroutine(mid.HideChild());
		Host.Seconds(0.75f);
		Assert.InRange(floor.localPosition.y, -0.99f, -0.01f);
		Assert.Equal(Vector3.zero, lid.localScale);
		Host.Seconds(1);
		Assert.Equal(-Vector3.up, floor.localPosition);
		Assert.Equal(Vector3.one, lid.localScale);
		Assert.InRange(mid.mChild.transform.localScale.x, 0.5f, 0.55f);
		Assert.False(model.enabled);
		// Showing reverses this: after 1.75 s the model is visible, the floor is back at zero, and
		// the child has grown to 2.7–3.
		mid.StartCoroutine(mid.ShowChild(true));
		Host.Seconds(1.75f);
		Assert.True(model.enabled);
		Assert.Equal(Vector3.zero, floor.localPosition);
		Assert.InRange(mid.mChild.transform.localScale.x, 2.7f, 3f);

		// While Mid is focused, a newly found toy stays hidden at scale 0.5.
		DigitalToyUI.ToggleFocus(mid);
		Track(side, true);
		Assert.Equal(0.5f, side.mChild.transform.localScale.x);
		Assert.False(side.mChild.GetComponentInChildren<Renderer>().enabled);
		// The button's clip name is set as it stands. The asserts expect attack_2 to advance and
		// the UI camera's audio to play.
		DigitalToyButton button = BookScene.Add<DigitalToyButton>("Attack");
		button.clipName = "Attack_01";
		button.planeScroll = new Vector2(1, 0);
		button.SendMessage("OnClick", null);
		Host.Frame();
		Animation anim = mid.mChild.GetComponentInChildren<Animation>();
		Assert.True(anim["attack_2"].time > 0 && scene.uiCamera.audio.isPlaying);
		Assert.Equal(new Vector2(1, 0), DigitalToyUI.scrolling);
		DigitalToy.PlayAnimation("Roar");
		Host.Frame();
		Assert.True(anim["Roar"].time > 0);
	}

	[Fact]
	public void J10_FocusMode_FocusesOneToy_BlocksDuringTransitions_PanelsAndScrollFollow() {
		DigitalToy a = Toy("Ankylosaurus", new Vector3(0, 0, 20)), b = Toy("Brachiosaurus", new Vector3(8, 0, 20));
		Host.Frame();
		Track(a, true);
		Track(b, true);
		// Focusing updates both texts at once, using the toy's name.
		DigitalToyUI.ToggleFocus(a);
		Assert.Equal("Ankylosaurus", scene.toyUI.selectedToyLabel.text);
		Assert.Equal("Tap the Ankylosaurus to focus", scene.toyUI.focusHereText.text);
		// Clearing focus during the transition is ignored. A stays focused, and the solo panel
		// waits for the transition to end.
		DigitalToyUI.ClearFocus();
		Host.Frame();
		Assert.Same(a, DigitalToyUI.FocusedToy);
		Assert.False(scene.toyUI.soloUI.activeSelf);
		// After the transition the ground is parented to A with dissolve at 0.75, A is scaled to
		// 1.5, and B is hidden.
		Host.Seconds(2.5f);
		Assert.Same(a.transform, scene.toyUI.ground.transform.parent);
		Assert.Equal(0.75f, scene.toyUI.ground.renderer.material.GetFloat("_DissolvePower"));
		Assert.Equal(1.5f, a.mChild.transform.localScale.x);
		Assert.False(b.mChild.GetComponentInChildren<Renderer>().enabled);
		Assert.True(scene.toyUI.soloUI.activeSelf);

		// Scrolling moves the ground texture offset. Losing A resets the scroll and brings back
		// the focus panel.
		DigitalToyUI.scrolling = new Vector2(1, 0);
		Host.Frame();
		Assert.True(scene.toyUI.ground.renderer.material.mainTextureOffset.x > 0);
		Track(a, false);
		Host.Frame();
		Assert.Equal(Vector2.zero, DigitalToyUI.scrolling);
		Assert.True(scene.toyUI.focusUI.activeSelf);
		Assert.False(scene.toyUI.soloUI.activeSelf);
		Track(a, true);
		Assert.Equal(1.5f, a.mChild.transform.localScale.x);

		// SetFocus is ignored while ShowAllCreatures runs. Afterwards nothing is focused, the
		// texts show their placeholders, and A's chamber is back under A.
		scene.toyUI.ShowAllCreatures();
		DigitalToyUI.SetFocus(b);
		Assert.Equal("Tap a Dinosaur", scene.toyUI.selectedToyLabel.text);
		Host.Seconds(2.5f);
		Assert.Null(DigitalToyUI.FocusedToy);
		Assert.False(scene.toyUI.ground.activeSelf || scene.toyUI.focusUI.activeSelf);
		Assert.Equal(-0.15f, scene.toyUI.ground.renderer.material.GetFloat("_DissolvePower"));
		Assert.Equal("Tap the [OBJECT] to focus", scene.toyUI.focusHereText.text);
		Assert.True(b.mChild.GetComponentInChildren<Renderer>().enabled);
		Assert.Same(a.transform, a.cullChamber.parent);
	}

	[Fact]
	public void Dissolve_RisesFromNoneToFullUnderTheFocus_AndFallsBack() {
		DigitalToy a = Toy("A", new Vector3(0, 0, 20));
		Host.Frame();
		Track(a, true);
		Material ground = scene.toyUI.ground.renderer.material;
		float last = -1;
		DigitalToyUI.ToggleFocus(a);
		// Host.Frame runs after each body. The value may only rise while the ground is shown; the
		// first check accepts anything from -1.
		for (int i = 0; i < 75; i++, Host.Frame())
			if (scene.toyUI.ground.activeSelf) {
				Assert.InRange(ground.GetFloat("_DissolvePower"), last, 0.75f);
				last = ground.GetFloat("_DissolvePower");
			}
		Assert.Equal(0.75f, last);
		DigitalToyUI.ClearFocus();
		// After ClearFocus the value may only fall. It ends exactly at -0.15.
		for (int i = 0; i < 75; i++, Host.Frame()) {
			Assert.InRange(ground.GetFloat("_DissolvePower"), -0.15f, last);
			last = ground.GetFloat("_DissolvePower");
		}
		Assert.Equal(-0.15f, last);
	}

	[Fact]
	public void J11_Labels_TapShowsDefinitionAndTogglesBack_LabelTogglesShowHideHighlight() {
		// A viewer model for the toy with a Plates part, which carries a toggle, a LabelToggle and
		// a widget to colour.
		GameObject model = BookScene.Placeholder("_Viewer_Toy/" + BookScene.Toy);
		GameObject plates = BookScene.Obj("Plates", model.transform);
		plates.AddComponent<UIToggle>();
		BookScene.Obj("Sprite (rect)", BookScene.Obj("Label", plates.transform).transform).AddComponent<UIWidget>();
		plates.AddComponent<LabelToggle>();
		LabelNode label = null;
		Host.Scene(() => {
			// A label under the page target at z = -0.5, so a central tap can hit it. Its node
			// info names Body/Plates.
			label = BookScene.Add<LabelNode>("Plates", scene.pageTarget.transform);
			label.transform.localPosition = new Vector3(0, 0, -0.5f);
			label.gameObject.AddComponent<BoxCollider>();
			BookScene.Add<UILabel>("Text", label.transform).text = "Back Plates";
			label.nInfo = new NodeInfo { category = "Body", subCategory = "Plates" };
		});
		UIToggle button = scene.viewer.labelToggleButtons[0].AddComponent<LabelToggleButton>().GetComponent<UIToggle>();
		Host.Frame();
		// One frame links the label to its parent page.
		Assert.Same(scene.page, label.parentNode);
		Track(scene.page, true);
		FingerGestures.Tap(center);
		Viewer v = scene.viewer;
		Assert.Same(scene.page, v.activeNode);
		Assert.StartsWith("The back plates", v.descriptionLabel.text);
		Assert.Equal("Back Plates", v.descriptionHeaderLabel.text);
		Assert.False(v.audioPlaybackButton.activeSelf);
		UIToggle shown = v.objectPivot.GetComponentInChildren<UIToggle>();
		Assert.True(shown.value);
		// Clicking the label switches the description to the fun fact and turns the model's toggle
		// off.
		label.SendMessage("OnClick", null);
		Assert.StartsWith("Stegosaurus had", v.descriptionLabel.text);
		Assert.Equal("Fun Fact", v.descriptionHeaderLabel.text);
		Assert.False(shown.value);

		LabelToggle toggle = shown.GetComponent<LabelToggle>();
		// The button is set off before its click, which hides the labels. ToggleLabels(true)
		// brings them back and sets the button on.
		button.value = false;
		button.SendMessage("OnClick", null);
		Assert.False(toggle.gameObject.activeSelf);
		LabelToggle.ToggleLabels(true);
		Host.Frame();
		Assert.True(toggle.gameObject.activeSelf && button.value);
		toggle.ColorLabel();
		Assert.Equal(Color.green, toggle.GetComponentInChildren<UIWidget>().color);
		toggle.ClearLabels();
		Assert.Equal(Color.white, toggle.GetComponentInChildren<UIWidget>().color);
		Assert.False(toggle.highlighted);
	}

	[Fact]
	public void J12_Definitions_ReadFromDataCsv_CachedAndRepairedFromIndexes() {
		NodeInfo info = scene.page.nodeInfo;
		Assert.StartsWith("Stegosaurus had", scene.page.funFact);
		// Categories come out in insertion order.
		Assert.Equal(new[] { "Dinosaurs", "Body" }, NodeInfo.nodes.Keys);
		// Editing the dictionary does not change the page's fun fact, but changing the info's
		// subCategory does.
		NodeInfo.nodes["Dinosaurs"][BookScene.Toy] = "changed";
		Assert.StartsWith("Stegosaurus had", scene.page.funFact);
		info.subCategory = "Tyrannosaurus Rex";
		Assert.StartsWith("A Tyrannosaurus", scene.page.funFact);
		// Unknown names are replaced using the indexes, and the info itself is rewritten to
		// Dinosaurs/Triceratops.
		scene.page.nodeInfo = new NodeInfo { category = "Bones", intCat = 1, subCategory = "Spikes", intSub = 2 };
		Assert.StartsWith("Triceratops had", scene.page.funFact);
		Assert.Equal("Dinosaurs", scene.page.nodeInfo.category);
		Assert.Equal("Triceratops", scene.page.nodeInfo.subCategory);

		string assets = Path.Combine(dataPath, "Assets");
		Directory.CreateDirectory(assets);
		// Lines are split on '='. The blank line and the line with an empty category add no key,
		// so Body keeps only Tail.
		File.WriteAllText(Path.Combine(assets, "data.csv"), "Body=Tail=Balance\n\n=Horns\nBones=Skull=Heavy\n");
		Host.streamingAssetsPath = assets;
		NodeInfo.PopulateDictionary();
		Assert.True(NodeInfo.ready);
		Assert.Equal(new[] { "Tail" }, NodeInfo.nodes["Body"].Keys);
		Assert.Equal("Heavy", NodeInfo.nodes["Bones"]["Skull"]);
	}

	[Fact]
	public void DefinitionRepair_FallsBackToNoneOrTheLastKey() {
		// A missing subcategory with an index past the end gives an empty definition, and the name
		// becomes "none".
		NodeInfo none = new NodeInfo { category = "Bones", subCategory = "Tail", intSub = 3 };
		Assert.Equal(string.Empty, none.definition);
		Assert.Equal("none", none.subCategory);
		// Indexes of 9 fall back to the last key, whose definition begins "A long tail".
		NodeInfo past = new NodeInfo { category = "Bones", intCat = 9, subCategory = "Spikes", intSub = 9 };
		Assert.StartsWith("A long tail", past.definition);
		NodeInfo noSub = new NodeInfo { category = "Body", subCategory = "Spikes" };
		Assert.Equal(string.Empty, noSub.definition);
		Assert.Equal(string.Empty, new NodeInfo().definition);
	}

	[Fact]
	public void J13_DatasetRestore_CopiesLoadsAndMovesTheAuthoredPage() {
		string assets = Path.Combine(dataPath, "Assets", "QCAR");
		Directory.CreateDirectory(assets);
		// One ImageTarget in the XML means DataSet.Load creates exactly one new target object,
		// named page_01.
		File.WriteAllText(Path.Combine(assets, "PlayAR_DinosaurBook.xml"), "<QCARConfig><Tracking><ImageTarget name=\"page_01\"/></Tracking></QCARConfig>");
		File.WriteAllText(Path.Combine(assets, "PlayAR_DinosaurBook.dat"), "data");
		Host.streamingAssetsPath = Path.GetDirectoryName(assets);
		// Android makes RestoreDatasets copy from streaming assets into the persistent Tracking
		// folder. Six frames cover the copy and the load.
		Host.platform = RuntimePlatform.Android;
		Host.Scene(() => BookScene.Add<RestoreDatasets>("Restore"));
		Host.Frames(6);
		Assert.True(RestoreDatasets.isDone);
		Assert.Equal("data", File.ReadAllText(Path.Combine(dataPath, "Tracking", "PlayAR_DinosaurBook.dat")));
		// The authored page is cloned onto the loaded target. The clone keeps the name, position
		// and collider size, points back through cloneData, and the original is deactivated.
		DataNode moved = (DataNode)Object.FindObjectOfType(typeof(DataNode));
		Assert.NotSame(scene.page, moved);
		Assert.Same(scene.page, moved.cloneData);
		Assert.Equal("Page 1", moved.name);
		Assert.Equal(new Vector3(0, 0, 20), moved.transform.position);
		Assert.Equal(new Vector3(10, 10, 0.1f), ((BoxCollider)moved.collider).size);
		Assert.False(scene.page.gameObject.activeSelf);
		Track(moved, true);
		Assert.True(moved.transform.Find("TapMe").gameObject.activeSelf);
		Assert.NotNull(moved.transform.Find(BookScene.Toy + "(Clone)"));
	}
}
