/*
 * Builds scenes through Host and BookScene's Add and Obj helpers, then checks the screen-driven
 * layout, UI helper and motion components. Each test creates its objects inside a Host.Scene
 * callback and steps time with Host.Frame, Host.Frames or Host.Seconds. It then asserts on
 * transforms, widget sizes, active flags and loaded level names, so each expectation depends on
 * how much time was stepped before it. The preview, pageToggles and slider fields are filled only
 * by BuildPreviewAndSlider, so the shownPage and arrows properties must not be read before it has
 * run.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static BookScene;

public class ScreenAndMotionTests : Fresh {
	/// <summary>
	/// Runs build inside Host.Scene and returns whatever build returned, so a test can keep a
	/// reference to a component it created there. The result stays default(T) unless Host.Scene
	/// invokes the callback.
	/// </summary>
	static T Scene<T>(System.Func<T> build) {
		T made = default(T);
		Host.Scene(() => made = build());
		return made;
	}

	/// <summary>
	/// Registers one clip from Host.Clip under each given name. Tests can then look a state up by
	/// name, as walker["Walk"] does, and a RandomizeAnimations list can refer to the same names.
	/// </summary>
	static Animation Anim(GameObject g, params string[] clips) {
		Animation a = g.AddComponent<Animation>();
		foreach (string c in clips) a.AddClip(Host.Clip(c, 100), c);
		return a;
	}

	[Fact]
	public void J1_Preloader_LoadsItsSceneAtStart() {
		// The preloader only gets a level name. After a single frame the test expects that level
		// to be loaded and no PreloaderScene left.
		Host.Scene(() => Add<PreloaderScene>("Preloader").sceneToLoad = "Landing");
		Host.Frame();
		Assert.Equal("Landing", Application.loadedLevelName);
		Assert.Null(Object.FindObjectOfType(typeof(PreloaderScene)));
	}

	[Fact]
	public void J2_MemoryDump_WaitsASecondThenLoads() {
		Host.Scene(() => Add<MemoryDumpScene>("Dump").sceneToLoad = "Landing");
		// After exactly one second the level name must still be unchanged. The load is expected
		// somewhere between 1 and 1.2 seconds.
		Host.Seconds(1);
		Assert.Equal("", Application.loadedLevelName);
		Host.Seconds(0.2f);
		Assert.Equal("Landing", Application.loadedLevelName);
	}

	[Fact]
	public void J3_Landing_SlidesPanelsWithParallax_AndStartBookModeLoadsWithProgress() {
		LandingScreen land = Scene(() => {
			// panels starts at positionByX 1, and both position components move only along x. Two
			// progress bars are given, so every progress step is reported once per bar.
			Add<UIRoot>("UI Root");
			LandingScreen l = Add<LandingScreen>("Landing");
			l.panels = Add<PositionByScreen>("Panels");
			l.backgroundParalax = Add<PositionByScreen>("Parallax");
			l.panels.setX = l.backgroundParalax.setX = true;
			l.panels.positionByX = 1;
			l.progressBarBook = new[] { Add<UISlider>("Bar"), Add<UISlider>("Bar 2") };
			l.tapBlocker = Obj("Tap Blocker", null, false);
			l.BookModeSceneName = "Book";
			return l;
		});
		Host.Frame();
		// ShowAbout takes the panels below zero within three frames, with the background at a
		// quarter of the panel value. They then settle on exactly 0 by 0.3 s.
		land.ShowAbout();
		Host.Frames(3);
		Assert.True(land.panels.positionByX < 0);
		Assert.Equal(land.panels.positionByX * 0.25f, land.backgroundParalax.positionByX);
		Host.Seconds(0.3f);
		Assert.Equal(0f, land.panels.positionByX);
		Assert.Equal(0f, land.panels.transform.localPosition.x);

		// ShowMain keeps positionByX above zero on each of the next 24 frames. The final 1024 and
		// 256 fit a 1024-wide layout: 1 × 1024 for the panels and 0.25 × 1024 for the background.
		land.ShowMain();
		for (int f = 0; f < 24; f++) {
			Host.Frame();
			Assert.True(land.panels.positionByX > 0);
		}
		Assert.Equal(1024f, land.panels.transform.localPosition.x);
		Assert.Equal(256f, land.backgroundParalax.transform.localPosition.x);

		var fill = new List<float>();
		// Each bar logs its value on change, so the expected list holds each of 0.25, 0.5 and 0.75
		// twice, in rising order.
		foreach (UISlider bar in land.progressBarBook) bar.onChange.Add(() => fill.Add(UISlider.current.value));
		land.StartBookMode();
		// The tap blocker must be active straight after the call, before any frame has run. The
		// Book level is loaded by 0.5 s.
		Assert.True(land.tapBlocker.activeSelf);
		Host.Seconds(0.5f);
		Assert.Equal(new[] { 0.25f, 0.25f, 0.5f, 0.5f, 0.75f, 0.75f }, fill);
		Assert.Equal("Book", Application.loadedLevelName);
	}

	[Fact]
	public void J4_AppMusic_OneCopySurvivesLoads_SetsVolume_AndToggles() {
		// Each call builds one music object with a Theme clip. Calling it again after loading Book
		// gives that level a second copy of its own.
		System.Func<AppMusic> music = () => Scene(() => {
			AppMusic m = Add<AppMusic>("Music");
			m.gameObject.AddComponent<AudioSource>().clip = Host.Sound("Theme", 60);
			return m;
		});
		AppMusic first = music();
		Application.LoadLevel("Book");
		Host.Frame();
		AppMusic second = music();
		Host.Frame();
		// Through Unity's overloaded bool conversion, these two checks mean the first copy
		// survived the load and the second was destroyed within a frame.
		Assert.True(first);
		Assert.False(second);
		Assert.Same(first, AppMusic.i);
		first.SetVolume(0.3f);
		Assert.Equal(0.3f, first.audio.volume);
		// Toggling through the UI is expected to start playback on true and stop it on false.
		UIToggle toggle = Add<UIToggle>("Music Toggle");
		toggle.onChange.Add(first.ToggleMusic);
		toggle.value = true;
		Assert.True(first.audio.isPlaying);
		toggle.value = false;
		Assert.False(first.audio.isPlaying);
	}

	[Fact]
	public void J29_ScreenLayout_SizesAndPlacesByScreen_TurnsWithIt_AndSortsLabels() {
		// On this 2048 × 1536 screen the expectations fit a 1024 × 768 layout. pos is 0.25 × 1024
		// + 10 = 266. The quad is 1024 wide and 0.5 × 768 − 4 = 380 high, with z forced to 1. The
		// clip range is 1024 − 24 = 1000 by 384, and the sprite is 0.25 × 1024 = 256 wide with its
		// scale of 3 reset to 1.
		Host.SetScreen(2048, 1536);
		BookScene book = new BookScene();
		GameObject v = null, h = null, quad = null, upright = null, beam = null, label = null, near = null, far = null;
		UISprite sprite = null, square = null, graphic = null;
		UIPanel clip = null;
		PositionByScreen pos = null;
		MeshRenderer queued = null;
		Host.Scene(() => {
			pos = Add<PositionByScreen>("Pos");
			pos.setX = true; pos.positionByX = 0.25f; pos.offsetX = 10;
			ResizeByScreen r = Add<ResizeByScreen>("Quad");
			r.scaleWidth = r.scaleHeight = r.yIsZ = r.zOne = true; r.percentHeight = 0.5f; r.heightPadding = 4;
			quad = r.gameObject;
			sprite = Add<UISprite>("Sprite");
			sprite.transform.localScale = Vector3.one * 3;
			r = sprite.gameObject.AddComponent<ResizeByScreen>();
			r.scaleWidth = true; r.percentWidth = 0.25f;
			clip = Add<UIPanel>("Clip");
			clip.clipping = UIDrawCall.Clipping.SoftClip;
			r = clip.gameObject.AddComponent<ResizeByScreen>();
			r.scaleWidth = r.scaleHeight = true; r.widthPadding = 24; r.percentHeight = 0.5f;
			square = Add<UISprite>("Square");
			// Square's height follows its width, so 0.25 × 1024 gives 256. Upright is expected to
			// take the full 768 height on z.
			ResizeByScreenHeightByWidth s = square.gameObject.AddComponent<ResizeByScreenHeightByWidth>();
			s.scaleWidth = s.scaleHeightByWidth = true; s.percentWidth = 0.25f;
			ResizeByScreen_WidthByHeight w = Add<ResizeByScreen_WidthByHeight>("Upright");
			w.scaleHeight = w.yIsZ = true;
			upright = w.gameObject;
			graphic = Add<UISprite>("Graphic");
			graphic.width = 512; graphic.height = 256;
			// ScaleGraphic is expected to double this 512 × 256 widget to 1024 × 512.
			graphic.gameObject.AddComponent<ScaleGraphic>();
			OrientationChangeGameObjects o = Add<OrientationChangeGameObjects>("Orientation");
			o.verticalObject = new[] { v = Obj("Vertical") };
			o.horizontalObject = new[] { h = Obj("Horizontal") };
			// The beam hangs under a root scaled by 2. Reaching the target 6 units above therefore
			// needs a local z scale of 6 / 2 = 3, with forward pointing straight up.
			GameObject root = Obj("Beam Root");
			LookAtAndStretch stretch = Add<LookAtAndStretch>("Beam", root.transform);
			stretch.target = Obj("Target").transform;
			stretch.target.position = new Vector3(0, 6, 0);
			root.transform.localScale = Vector3.one * 2;
			beam = stretch.gameObject;
			// Both panels under the sorter count from startDepth 10. In landscape Near gets 11 and
			// Far 10, and the order is expected to swap once the screen is portrait.
			LabelsDepthSorting sorting = Add<LabelsDepthSorting>("Labels");
			sorting.startDepth = 10;
			near = Add<UIPanel>("Near", sorting.transform).gameObject;
			near.transform.position = new Vector3(0, 0, 5);
			far = Add<UIPanel>("Far", sorting.transform).gameObject;
			far.transform.position = new Vector3(0, 20, -10);
			// LookAtCamera is expected to turn the label so its forward axis points back toward
			// the origin.
			label = Add<LookAtCamera>("Label").gameObject;
			label.transform.position = new Vector3(10, 0, 10);
			queued = Add<MeshRenderer>("Queued");
			// RenderQueue is expected to copy 3100 onto the renderer's material.
			queued.gameObject.AddComponent<RenderQueue>().renderQueue = 3100;
		});
		Host.Frame();
		Assert.Equal(266f, pos.transform.localPosition.x);
		Assert.Equal(new Vector3(1024, 380, 1), quad.transform.localScale);
		Assert.Equal(256, sprite.width);
		Assert.Equal(Vector3.one, sprite.transform.localScale);
		Assert.Equal(new Vector4(0, 0, 1000, 384), clip.clipRange);
		Assert.Equal(256, square.height);
		Assert.Equal(new Vector3(1, 768, 1), upright.transform.localScale);
		Assert.Equal(new[] { 1024, 512 }, new[] { graphic.width, graphic.height });
		Assert.Equal(new Vector3(1, 1, 3), beam.transform.localScale);
		Assert.Equal(Vector3.up, beam.transform.forward);
		Assert.Equal(-label.transform.position.normalized, label.transform.forward);
		Assert.Equal(new[] { 11, 10 }, new[] { near.GetComponent<UIPanel>().depth, far.GetComponent<UIPanel>().depth });
		Assert.Equal(3100, queued.material.renderQueue);
		Assert.False(v.activeSelf);

		// The viewer is opened on the book's page before the turn, so the portrait checks run with
		// it open.
		Viewer.SetNode(book.page);
		// In portrait the same rule gives 1536 × 768 / 2048 = 576 units of width, so pos becomes
		// 0.25 × 576 + 10 = 154. The vertical object is switched on and the horizontal one off.
		Host.SetScreen(1536, 2048);
		Host.Frame();
		Assert.True(v.activeSelf);
		Assert.False(h.activeSelf);
		Assert.Equal(154f, pos.transform.localPosition.x);
		Assert.Equal(new[] { 10, 11 }, new[] { near.GetComponent<UIPanel>().depth, far.GetComponent<UIPanel>().depth });
		Assert.Equal(Quaternion.Euler(0, 180, 0), label.transform.rotation);
	}

	/// <summary>
	/// Shared by the preview and slider tests and filled only by BuildPreviewAndSlider.
	/// </summary>
	PagePreview preview;
	UIToggle[] pageToggles;
	MiniSlider slider;

	/// <summary>
	/// Builds an inactive PagePreview over three 1×1 page textures, with one toggle per page wired
	/// to ChangePage. It also builds a MiniSlider with a strip and two arrow sprites. The preview
	/// is left inactive so each test enables it itself.
	/// </summary>
	void BuildPreviewAndSlider() {
		Host.Scene(() => {
			preview = Obj("Preview", null, false).AddComponent<PagePreview>();
			preview.pages = new[] { new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1) };
			preview.pagePreview = Add<MeshRenderer>("Page");
			preview.textLabel = Add<UILabel>("Text");
			preview.myDragPanel = Add<UIDraggablePanel>("Pages Panel");
			pageToggles = new UIToggle[3];
			for (int k = 0; k < 3; k++) {
				pageToggles[k] = Add<UIToggle>("Page" + k);
				pageToggles[k].onChange.Add(preview.ChangePage);
			}
			slider = Add<MiniSlider>("Slider");
			slider.slideObject = Obj("Strip");
			slider.leftArrow = Add<UISprite>("Left");
			slider.rightArrow = Add<UISprite>("Right");
		});
	}

	/// <summary>
	/// Both are read fresh on every access: the page renderer's current texture, and the arrow
	/// colours, left then right.
	/// </summary>
	Texture shownPage { get { return preview.pagePreview.material.mainTexture; } }
	Color[] arrows { get { return new[] { slider.leftArrow.color, slider.rightArrow.color }; } }

	[Fact]
	public void J30_UiHelpers_SwitchObjects_CycleHints_PreviewPages_AndSlide() {
		GameObject[] o = new GameObject[6];
		HideShow hideShow = null;
		GameObject linked = null, setter = null, doomed = null;
		ObjectCycle cycle = null;
		Host.Scene(() => {
			// Even indices start active and odd ones inactive. After the helpers run, the expected
			// pattern is exactly inverted.
			for (int k = 0; k < o.Length; k++) o[k] = Obj("O" + k, null, k % 2 == 0);
			hideShow = Add<HideShow>("Hide Show");
			// The null entry in HideThese must not stop OnClick from hiding O0.
			hideShow.HideThese = new[] { o[0], null };
			hideShow.ShowThese = new[] { o[1] };
			linked = Obj("Linked", null, false);
			linked.AddComponent<EnableOtherOnEnable>().targetToEnable = o[3];
			linked.AddComponent<DisableOtherOnEnable>().targetToDisable = o[2];
			// This DisableOtherOnEnable has no target and is expected not to fail when it is
			// enabled.
			Add<DisableOtherOnEnable>("Unlinked");
			setter = Obj("Setter", null, false);
			setter.AddComponent<SetActiveOnEnable>().hideObjects = new[] { o[4] };
			setter.GetComponent<SetActiveOnEnable>().showObjects = new[] { o[5] };
			doomed = Add<DestroyThis>("Doomed").gameObject;
			cycle = Add<ObjectCycle>("Cycle");
			cycle.CycleObjects = new[] { Obj("Hint 1", cycle.transform), Obj("Hint 2", cycle.transform, false) };
		});
		BuildPreviewAndSlider();
		// OnClick hides O0 and shows O1. Enabling Linked turns O3 on and O2 off, and enabling
		// Setter hides O4 and shows O5.
		hideShow.SendMessage("OnClick", null);
		linked.SetActive(true);
		setter.SetActive(true);
		Assert.Equal(new[] { false, true, false, true, false, true }, System.Array.ConvertAll(o, g => g.activeSelf));
		// Disabling Linked is expected to undo its effect, turning O2 back on and O3 off.
		linked.SetActive(false);
		Assert.True(o[2].activeSelf);
		Assert.False(o[3].activeSelf);
		// The destroy request must finish within 1.1 s. In that same span the cycle moves from the
		// first hint to the second.
		doomed.SendMessage("UtterDestruction", null);
		Host.Seconds(1.1f);
		Assert.False(doomed);
		Assert.Equal(new[] { false, true }, System.Array.ConvertAll(cycle.CycleObjects, g => g.activeSelf));

		// The drag panel is moved off-centre first, so the 0.3 s check shows that choosing a page
		// returns it to zero.
		preview.myDragPanel.transform.localPosition = new Vector3(300, 0, 0);
		preview.gameObject.SetActive(true);
		pageToggles[2].value = true;
		Assert.Same(preview.pages[2], shownPage);
		Assert.Equal("Line up this image to the matching page in your book!", preview.textLabel.text);
		Host.Seconds(0.3f);
		Assert.Equal(Vector3.zero, preview.myDragPanel.transform.localPosition);

		// A 100-pixel leftward drag moves the strip by exactly −100. Once released it settles on
		// −125, one 125-unit step, where neither arrow is grey.
		FingerGestures.Drag(new Vector2(500, 40), new Vector2(400, 40));
		Assert.Equal(-100f, slider.slideObject.transform.localPosition.x);
		Host.Seconds(0.3f);
		Assert.Equal(-125f, slider.slideObject.transform.localPosition.x);
		Assert.Equal(new[] { Color.white, Color.white }, arrows);
	}

	[Fact]
	public void J31_Motion_ScanlineTurns_ThingsRotateAndAnimate_AssetsGrow_AndPiecesShatter() {
		Transform line = null, planet = null, spinner = null, grower = null;
		Animation walker = null, random = null;
		GameObject[] actors = null, pieces = null;
		Host.Scene(() => {
			// The scanline swings over a range of 10. By the fifth frame the line is expected at
			// −15, five past the range, and turned 180° about z. One frame later it is back at
			// −10.
			PauseScanline scan = Add<PauseScanline>("Scanline");
			scan.line = line = Obj("Line", scan.transform).transform;
			scan.range = 10;
			PlanetRotate p = Add<PlanetRotate>("Planet");
			p.rotateAmount = new Vector3(0, 90, 0);
			planet = p.transform;
			Rotate r = Add<Rotate>("Spinner");
			r.rotDegree = new Vector3(0, 90, 0);
			spinner = r.transform;
			random = Anim(Obj("Random"), "Idle", "Look");
			random.gameObject.AddComponent<RandomizeAnimations>().animationList = new[] { "Idle", "Look" };
			walker = Anim(Obj("Walker"), "Walk");
			AnimationSpeedAdjuster speeds = walker.gameObject.AddComponent<AnimationSpeedAdjuster>();
			speeds.animationNames = new[] { "Walk" };
			speeds.animationSpeeds = new[] { 2f };
			actors = new[] { Anim(Obj("Actor 1"), "Roar").gameObject, Anim(Obj("Actor 2"), "Roar").gameObject };
			Add<PlayAnimationOnObjectEvent>("Events").objectArray = actors;
			grower = Obj("Grower").transform;
			grower.localScale = Vector3.one * 2;
			Add<ScaleAssets>("Scaler").scaleObjects = new[] { grower.gameObject };
			GameObject shatter = Obj("Shatter");
			pieces = new[] { Obj("Piece 1", shatter.transform), Obj("Piece 2", shatter.transform) };
			// The pieces sit at +1 and −1 on x, so the expected velocities point away from each
			// other along x.
			pieces[0].transform.position = Vector3.right;
			pieces[1].transform.position = -Vector3.right;
			foreach (GameObject g in pieces) g.AddComponent<MeshRenderer>();
			shatter.AddComponent<ShatterMaker>();
		});
		// ScaleAssets is expected to zero its targets as soon as the scene is built, before any
		// frame, and to restore the starting scale of 2 later.
		Assert.Equal(Vector3.zero, grower.localScale);
		Host.Frames(5);
		Assert.Equal(-15f, line.localPosition.y);
		Assert.Equal(Quaternion.Euler(0, 0, 180), line.localRotation);
		Host.Frame();
		Assert.Equal(-10f, line.localPosition.y);

		Assert.True(pieces[0].GetComponent<MeshCollider>().convex);
		// Each piece gets a convex MeshCollider, and Host.Ignored must report that the two pieces'
		// colliders ignore each other.
		Assert.True(Host.Ignored(pieces[0].collider, pieces[1].collider));
		Assert.True(pieces[0].rigidbody.velocity.x > 0);
		Assert.True(pieces[1].rigidbody.velocity.x < 0);
		Assert.Equal(2f, walker["Walk"].speed);
		Assert.True(random.isPlaying);

		GameObject events = GameObject.Find("Events");
		// SetAnimObjectIndex selects the second actor, so PlayAnim plays Roar only on it.
		events.SendMessage("SetAnimObjectIndex", 1);
		events.SendMessage("PlayAnim", "Roar");
		Assert.False(actors[0].animation.isPlaying);
		Assert.True(actors[1].animation.isPlaying);

		// After six frames and a further 0.8 s, the planet and the spinner are both expected at
		// 90° about y.
		Host.Seconds(0.8f);
		Assert.Equal(Quaternion.Euler(0, 90, 0), planet.rotation);
		Assert.Equal(Quaternion.Euler(0, 90, 0), spinner.rotation);
		// The grower stays at zero through another 0.7 s. It is part-grown, between 0.3 and 1,
		// after 0.55 s more, and back to its starting scale of 2 one second after that.
		Host.Seconds(0.7f);
		Assert.Equal(Vector3.zero, grower.localScale);
		Host.Seconds(0.55f);
		Assert.InRange(grower.localScale.x, 0.3f, 1f);
		Host.Seconds(1);
		Assert.Equal(Vector3.one * 2, grower.localScale);
	}

	/// <summary>
	/// The 1024-wide layout gives 0.65 × 1024 = 665.6. ResizeByScreen truncates this to 665 and
	/// ResizeByScreenHeightByWidth rounds it to 666. A sprite that also carries a non-clipping
	/// UIPanel keeps its width of 100 and its clip range.
	/// </summary>
	[Fact]
	public void Resize_WidgetWidthsTruncateOrRound_HeightCanFollowWidth_AndPanelsWinButOnlyResizeWhenClipping() {
		UISprite cut = null, round = null, both = null;
		Transform flat = null, graphic = null;
		Host.Scene(() => {
			Add<UIRoot>("UI Root");
			cut = Add<UISprite>("Cut");
			ResizeByScreen r = cut.gameObject.AddComponent<ResizeByScreen>();
			r.scaleWidth = true; r.percentWidth = 0.65f;
			round = Add<UISprite>("Round");
			ResizeByScreenHeightByWidth h = round.gameObject.AddComponent<ResizeByScreenHeightByWidth>();
			h.scaleWidth = true; h.percentWidth = 0.65f;
			both = Add<UISprite>("Both");
			both.gameObject.AddComponent<UIPanel>().clipRange = new Vector4(1, 2, 3, 4);
			both.gameObject.AddComponent<ResizeByScreen>().scaleWidth = true;
			r = Add<ResizeByScreen>("Flat");
			// setHeightToWidth copies the width into z, not y, so half of 1024 gives (512, 1,
			// 512).
			r.scaleWidth = r.setHeightToWidth = true; r.percentWidth = 0.5f;
			flat = r.transform;
			graphic = Add<ScaleGraphic>("Graphic").transform;
			// Each axis of (2, 1, 1) is multiplied by the same factor: 512 before setScale
			// changes, and 256 once it is set to 0.5.
			graphic.localScale = new Vector3(2, 1, 1);
		});
		Host.Frame();
		Assert.Equal(new[] { 665, 666, 100 }, new[] { cut.width, round.width, both.width });
		Assert.Equal(new Vector4(1, 2, 3, 4), both.GetComponent<UIPanel>().clipRange);
		Assert.Equal(new Vector3(512, 1, 512), flat.localScale);
		Assert.Equal(new Vector3(1024, 512, 512), graphic.localScale);
		graphic.GetComponent<ScaleGraphic>().setScale = 0.5f;
		Host.Frame();
		Assert.Equal(new Vector3(512, 256, 256), graphic.localScale);
	}

	/// <summary>
	/// Each object shows for about a second, so by 2.1 s the cycle has wrapped from B back to A. A
	/// click with dismissOnClick deactivates the cycle, and reactivating it starts again at A.
	/// </summary>
	[Fact]
	public void ObjectCycle_WrapsToTheFirst_AndAClickDismissesItBackToTheStart() {
		ObjectCycle cycle = Scene(() => {
			ObjectCycle c = Add<ObjectCycle>("Cycle");
			c.CycleObjects = new[] { Obj("A"), Obj("B") };
			c.dismissOnClick = true;
			return c;
		});
		System.Func<bool[]> shown = () => System.Array.ConvertAll(cycle.CycleObjects, g => g.activeSelf);
		Host.Seconds(2.1f);
		Assert.Equal(new[] { true, false }, shown());
		Host.Seconds(1);
		cycle.SendMessage("OnClick", null);
		Assert.False(cycle.gameObject.activeSelf);
		cycle.gameObject.SetActive(true);
		Assert.Equal(new[] { true, false }, shown());
	}

	[Fact]
	public void TapMeHints_StayDismissedAfterTheSceneReloads() {
		// Builds the three hints with the given starting state. The first build starts them
		// inactive and expects them shown. The rebuild after the Book load starts them active and
		// expects them hidden, because all three taps were recorded before the load.
		System.Func<bool, GameObject[]> build = active => Scene(() => {
			TapMeBookMode t = Add<TapMeBookMode>("Tap Hints");
			GameObject[] h = { Obj("Cover", null, active), Obj("Book", null, active), Obj("Toy", null, active) };
			t.coverTapMe = h[0];
			t.bookTapMes = new[] { h[1] };
			t.digitalToyTapMes = new[] { h[2] };
			return h;
		});
		Assert.All(build(false), g => Assert.True(g.activeSelf));
		TapMeBookMode.i.CoverTapped();
		TapMeBookMode.i.BookTapped();
		TapMeBookMode.i.DigitalToyTapped();
		Application.LoadLevel("Book");
		Host.Frame();
		Assert.All(build(true), g => Assert.False(g.activeSelf));
	}

	[Fact]
	public void PagePreview_ArrowsStepWithinThePages_UncheckedTogglesAreIgnored_AndTurningResetsThePanel() {
		BuildPreviewAndSlider();
		preview.gameObject.SetActive(true);
		pageToggles[1].value = true;
		// From page 1, two right arrows stop at the last of the three pages. Three left arrows
		// then stop at page 0, whose text refers to the front cover.
		preview.ArrowRight();
		preview.ArrowRight();
		Assert.Same(preview.pages[2], shownPage);
		preview.ArrowLeft();
		Assert.Same(preview.pages[1], shownPage);
		preview.ArrowLeft();
		preview.ArrowLeft();
		Assert.Equal("Line up this image to the front cover of your book!", preview.textLabel.text);
		// Unchecking a toggle must not change the page, which stays on 0.
		pageToggles[1].value = false;
		Assert.Same(preview.pages[0], shownPage);
		preview.myDragPanel.transform.localPosition = Vector3.one;
		// A screen change alone is expected to return the drag panel to zero.
		Host.SetScreen(768, 1024);
		Host.Frame();
		Assert.Equal(Vector3.zero, preview.myDragPanel.transform.localPosition);
	}

	[Fact]
	public void MiniSlider_DragsOnlyInTheStrip_ClampsAtTheEnds_AndArrowsStepFromTheLastSnap() {
		BuildPreviewAndSlider();
		Transform strip = slider.slideObject.transform;
		// At the start the strip sits at 0 and only the left arrow is grey.
		Assert.Equal(new[] { Color.gray, Color.white }, arrows);
		// A drag at y 200 lies outside the strip and leaves it in place. The same drag at y 40
		// clamps at −875, the far end, which greys the right arrow instead.
		FingerGestures.Drag(new Vector2(900, 200), new Vector2(0, 200));
		Assert.Equal(0f, strip.localPosition.x);
		FingerGestures.Drag(new Vector2(1000, 40), new Vector2(0, 40));
		Assert.Equal(-875f, strip.localPosition.x);
		Assert.Equal(new[] { Color.white, Color.gray }, arrows);
		// SlideLeft steps 125 toward zero, from −875 to −750, and turns both arrows white. A long
		// rightward drag then clamps at 0 and SlideRight steps to −125. Sliding left back to 0
		// greys the left arrow at once, with no time stepped.
		slider.SendMessage("SlideLeft", null);
		Host.Seconds(0.3f);
		Assert.Equal(-750f, strip.localPosition.x);
		Assert.Equal(new[] { Color.white, Color.white }, arrows);
		FingerGestures.Drag(new Vector2(0, 40), new Vector2(900, 40));
		Assert.Equal(0f, strip.localPosition.x);
		slider.SendMessage("SlideRight", null);
		Host.Seconds(0.3f);
		Assert.Equal(-125f, strip.localPosition.x);
		slider.SendMessage("SlideLeft", null);
		Assert.Equal(new[] { Color.gray, Color.white }, arrows);
	}

	[Fact]
	public void Motion_ScanlineTurnsAtBothEnds_AndAnimationsArePickedAgainFromTheWholeList() {
		string[] names = { "Idle", "Look", "Roar" };
		PauseScanline scan = null;
		Animation anim = null;
		Host.Scene(() => {
			scan = Add<PauseScanline>("Scanline");
			scan.line = Obj("Line", scan.transform).transform;
			scan.range = 10;
			anim = Anim(Obj("Random"), names);
			anim.gameObject.AddComponent<RandomizeAnimations>().animationList = names;
		});
		var seen = new SortedSet<string>();
		float top = 0;
		// Over 900 frames the line's highest y must be exactly 15, the mirror of the −15 turn.
		// Every name must be seen just starting, with a state time between 0 and 0.05, so a clip
		// already played can be picked again.
		for (int k = 0; k < 900; k++) {
			Host.Frame();
			top = System.Math.Max(top, scan.line.localPosition.y);
			foreach (AnimationState s in anim)
				if (s.time > 0 && s.time < 0.05f) seen.Add(s.name);
		}
		Assert.Equal(15f, top);
		Assert.Equal(new SortedSet<string>(names), seen);
	}
}
