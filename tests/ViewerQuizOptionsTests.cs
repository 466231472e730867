/*
 * Exercises the book viewer, the digital toy quiz and the options screen, with folders under
 * dataPath holding what later launches read back. The constructor creates a StreamingAssets folder
 * there, copies data.csv into it, and calls Launch. Launch resets Host, points its persistent and
 * streaming paths at those folders, and clears the static answered-question and shadow settings.
 * It then rebuilds the book scene with music, a portrait info panel, the quiz, a lock and an
 * inactive toy. Calling Launch again inside a test therefore acts as the next run of the app.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ViewerQuizOptionsTests : Fresh {
	const string Toy = BookScene.Toy;
	/// <summary>
	/// A selected tab shows a white sprite with Orange text. An unselected tab shows a Grey sprite
	/// with white text.
	/// </summary>
	static readonly Color Orange = new Color(1, 0.5f, 0), Grey = new Color(0.5f, 0.5f, 0.5f);
	readonly string assets;
	BookScene s;
	Viewer v;
	ViewerVerticalInfoPanel vert;
	DTQuestions quiz;
	DTLock lck;
	DigitalToy toy;

	public ViewerQuizOptionsTests() {
		assets = Path.Combine(dataPath, "StreamingAssets");
		Directory.CreateDirectory(assets);
		File.Copy(Path.Combine(Application.streamingAssetsPath, "data.csv"), Path.Combine(assets, "data.csv"));
		Launch();
	}

	/// <summary>A launch of the player: the book scene with music, the portrait info panel and the quiz.</summary>
	void Launch() {
		Host.Reset();
		Host.persistentDataPath = dataPath;
		Host.streamingAssetsPath = assets;
		// Both settings are static, so they are cleared here. Otherwise a relaunch would keep the
		// previous launch's values in memory instead of starting from what was saved.
		DTQuestions.answeredQuestions = null;
		Options.shadowsEnabled = false;
		s = new BookScene();
		v = s.viewer;
		// The shadows toggle is wired to SetShadows by hand.
		s.options.shadowsToggle.onChange.Add(s.options.SetShadows);
		s.page.audioFunFact = Host.Sound("Narration", 3);
		s.page.nameAudio = Host.Sound("Name", 1);
		s.page.scenePrefab = "Herd";
		// Placeholders are registered at the Herd scene path and the toy model path. The model
		// gets an AudioSource, which narration ducks, and a Plates child with a UIToggle that
		// later turns up under the pivot as the label toggle.
		BookScene.Placeholder("_Viewer_Platter/Herd");
		GameObject model = BookScene.Placeholder("_Viewer_Toy/" + Toy);
		model.AddComponent<AudioSource>();
		new GameObject("Plates").transform.parent = model.transform;
		model.transform.GetChild(0).gameObject.AddComponent<UIToggle>();
		Host.Scene(() => {
			BookScene.Add<AudioSource>("Music").gameObject.AddComponent<AppMusic>();
			vert = BookScene.Add<ViewerVerticalInfoPanel>("Vertical Info", v.transform);
			Transform t = vert.transform;
			vert.viewer = v;
			vert.nameLabel = BookScene.Add<UILabel>("Name", t);
			// The description label sits under a UIDraggablePanel that also carries a UIPanel, and
			// the label gets a BoxCollider.
			vert.descriptionLabel = BookScene.Add<UILabel>("Description", BookScene.Add<UIDraggablePanel>("Panel", t).gameObject.AddComponent<UIPanel>().transform);
			vert.descriptionLabel.gameObject.AddComponent<BoxCollider>();
			vert.descriptionHeaderLabel = BookScene.Add<UILabel>("Header", t);
			vert.audioPlaybackButton = BookScene.Obj("Narration", t);
			vert.modelBtnSprite = BookScene.Add<UISprite>("Model", t);
			vert.sceneBtnSprite = BookScene.Add<UISprite>("Scene", t);
			// Each tab sprite gets a Text label as its first child; Text() reads that label's
			// colour.
			BookScene.Add<UILabel>("Text", vert.modelBtnSprite.transform);
			BookScene.Add<UILabel>("Text", vert.sceneBtnSprite.transform);

			quiz = BookScene.Add<DTQuestions>("Quiz");
			// Content must be the quiz's first child, because the content property reads
			// GetChild(0).
			Transform c = BookScene.Obj("Content", quiz.transform).transform;
			quiz.questionLabel = BookScene.Add<UILabel>("Question", c);
			quiz.hintPanel = BookScene.Obj("Hint", c, false);
			quiz.hintLabel = BookScene.Add<UILabel>("Hint Text", quiz.hintPanel.transform);
			quiz.winPanel = BookScene.Add<UIPanel>("Win");
			// Four answer slots, each with a Text label and a Done child. Done shows on blank
			// slots and after a wrong answer.
			quiz.answers = new DTAnswer[4];
			for (int i = 0; i < 4; i++) {
				DTAnswer a = quiz.answers[i] = BookScene.Add<DTAnswer>("Answer", c);
				BookScene.Add<UILabel>("Text", a.transform);
				a.done = BookScene.Obj("Done", a.transform);
			}
			// The lock guards question index 1, and its Padlock is child 0, which J15 reads.
			lck = BookScene.Add<DTLock>("Lock");
			lck.questionIndex = 1;
			lck.gameObject.AddComponent<BoxCollider>();
			BookScene.Obj("Padlock", lck.transform);
			// Obj names the object Toy, so it is renamed to BookScene.Toy.
			toy = BookScene.Obj("Toy", null, false).AddComponent<DigitalToy>();
			toy.name = Toy;
		});
	}

	GameObject content { get { return quiz.transform.GetChild(0).gameObject; } }
	/// <summary>
	/// The pivot's first child is whatever model or scene the viewer is showing.
	/// </summary>
	Transform shown { get { return v.objectPivot.GetChild(0); } }
	static Color Text(UISprite tab) { return tab.transform.GetChild(0).GetComponent<UIWidget>().color; }
	static void Send(Component c, string message) { c.gameObject.SendMessage(message); }

	/// <summary>
	/// A frame is stepped both before and after SetNode, so tests start from an open viewer that
	/// has run one update.
	/// </summary>
	void Open() {
		Host.Frame();
		Viewer.SetNode(s.page);
		Host.Frame();
	}

	[Fact]
	public void J14_Viewer_SetNodeOpensModelSceneOrVideoWithTitleFunFactAndNarration() {
		Host.Frame();
		Viewer.SetNode(s.page);
		Assert.True(Viewer.isActive);
		Assert.True(s.uiCamera.audio.isPlaying);
		Assert.Equal(Toy, v.nameLabel.text);
		Assert.StartsWith("Stegosaurus had a brain", v.descriptionLabel.text);
		Assert.Equal("Fun Fact", v.descriptionHeaderLabel.text);
		Assert.Same(s.page.audioFunFact, v.audio.clip);
		Assert.NotNull(shown.audio);
		Assert.Equal(9, shown.GetChild(0).gameObject.layer);
		// Opening on the model selects the Model tab and leaves the Scene tab unselected.
		Assert.Equal(new[] { Color.white, Orange, Grey, Color.white }, new[] { v.modelBtnSprite.color, Text(v.modelBtnSprite), v.sceneBtnSprite.color, Text(v.sceneBtnSprite) });
		Assert.True(v.labelToggleButtons[0].activeSelf);
		// Opening does not start narration; OnSelectTitle does.
		Assert.False(v.audio.isPlaying);
		Send(v, "OnSelectTitle");
		Assert.True(v.audio.isPlaying);

		// Starting with the scene loads a Herd clone, tilts the pivot to 345° about x, swaps the
		// tab colours and hides the first label toggle button.
		s.page.startWith = DataNode.FirstItem.Scene;
		Viewer.SetNode(s.page);
		Host.Frame();
		Assert.Equal("Herd(Clone)", shown.name);
		Assert.Equal(345f, v.objectPivot.localRotation.eulerAngles.x, 3);
		Assert.Equal(new[] { Grey, Color.white, Color.white, Orange }, new[] { v.modelBtnSprite.color, Text(v.modelBtnSprite), v.sceneBtnSprite.color, Text(v.sceneBtnSprite) });
		Assert.False(v.labelToggleButtons[0].activeSelf);

		s.page.startWith = DataNode.FirstItem.Video;
		s.page.videoName = "Stego";
		Viewer.SetNode(s.page);
		// With a video start, OnSelectVideo leaves the model shown. Each of the two calls is
		// expected to add the same movie path to Host.movies.
		Send(v, "OnSelectVideo");
		Host.Frames(2);
		Assert.Equal(Toy + "(Clone)", shown.name);
		Send(v, "OnSelectVideo");
		Host.Frames(2);
		Assert.Equal(new[] { "Videos/Stego.m4v", "Videos/Stego.m4v" }, Host.movies);
	}

	[Fact]
	public void Viewer_NarrationPulsesTheButtonAndDucksModelSoundsAndMusicUntilItEndsOrIsStopped() {
		Open();
		AudioSource model = shown.audio, music = AppMusic.i.audio;
		Transform button = v.audioPlaybackButton.transform;
		// Music starts at 0.75. Narration drops the model's sound to 0.1 at once and the music to
		// 0.25 within a second, while the button grows past 1.15 with a green tint. By four
		// seconds the narration has ended and all of these are restored.
		Assert.Equal(0.75f, music.volume);
		Send(v, "OnPlayVoiceover");
		Assert.Equal(0.1f, model.volume, 4);
		Host.Seconds(1);
		Assert.Equal(0.25f, music.volume);
		Assert.True(button.localScale.x > 1.15f);
		Assert.Equal(new Color(0.8f, 1, 0.8f), button.GetComponentInChildren<UISprite>().color);
		Host.Seconds(3);
		Assert.Equal(Vector3.one, button.localScale);
		Assert.Equal(Color.white, button.GetComponentInChildren<UISprite>().color);
		Assert.Equal(1f, model.volume, 4);
		Assert.Equal(0.75f, music.volume);

		// A second OnPlayVoiceover stops the narration, and the model volume recovers within a
		// second.
		Send(v, "OnPlayVoiceover");
		Host.Frame();
		Send(v, "OnPlayVoiceover");
		Assert.False(v.audio.isPlaying);
		Host.Seconds(1);
		Assert.Equal(1f, model.volume, 4);

		// Switching to the model during narration must still leave the newly shown model at full
		// volume once the narration is over.
		Send(v, "OnPlayVoiceover");
		Send(v, "OnSelectModel");
		Host.Seconds(4);
		Assert.Equal(1f, shown.audio.volume, 4);
	}

	[Fact]
	public void Viewer_DragAndPinchOnlyInsideTheModelArea_ScaleClampedByOrientation() {
		Open();
		Transform pivot = v.objectPivot;
		// The panel point (900, 300) lies outside the model area, so its drag and pinch change
		// nothing, while the model point (100, 300) does. A 256-pixel drag turns the pivot to 270°
		// about y, and pinches clamp the scale at 4 and 0.1.
		Vector2 panel = new Vector2(900, 300), model = new Vector2(100, 300);
		FingerGestures.Drag(panel, panel + new Vector2(256, 0));
		FingerGestures.Pinch(panel, model, 5000);
		Assert.Equal(Quaternion.identity, pivot.rotation);
		Assert.Equal(1f, pivot.localScale.x);
		FingerGestures.Drag(model, model + new Vector2(256, 0));
		Assert.Equal(270f, pivot.rotation.eulerAngles.y, 2);
		FingerGestures.Pinch(model, model * 2, 5000);
		Assert.Equal(4f, pivot.localScale.x);
		FingerGestures.Pinch(model, model * 2, -50000);
		Assert.Equal(0.1f, pivot.localScale.x);

		// In portrait, a pinch at (100, 300) leaves the scale at 1, while one at (100, 600)
		// reaches the portrait cap of 2.
		Host.SetScreen(768, 1024);
		Host.Frame();
		FingerGestures.Pinch(model, model * 1.2f, 5000);
		Assert.Equal(1f, pivot.localScale.x);
		FingerGestures.Pinch(new Vector2(100, 600), new Vector2(200, 700), 5000);
		Assert.Equal(2f, pivot.localScale.x);
	}

	[Fact]
	public void Viewer_ZoomAndOrientationLayOutThePivot_PortraitPanelMirrors_CloseClears() {
		Open();
		PositionByScreen at = v.objectPivot.GetComponent<PositionByScreen>();
		// The pivot starts at x −0.2 with scale 1. EnlargeZoom hides the info and background
		// panels, shows the camera panel and centres the pivot at scale 1.25.
		Assert.Equal(new Vector3(-0.2f, 0, 1), new Vector3(at.positionByX, at.positionByY, v.objectPivot.localScale.x));
		Send(v, "EnlargeZoom");
		Host.Frame();
		Assert.False(v.infoPanels.activeSelf || v.bgPanel.activeSelf);
		Assert.True(v.camPanel.activeSelf);
		Assert.Equal(new Vector3(0, 0, 1.25f), new Vector3(at.positionByX, at.positionByY, v.objectPivot.localScale.x));
		Host.SetScreen(768, 1024);
		// In portrait, ResetZoom brings the panels back and places the pivot at y 0.175 with scale
		// 1.
		Send(v, "ResetZoom");
		Send(v, "OnSelectScene");
		Host.Frame();
		Assert.True(v.infoPanels.activeSelf && v.bgPanel.activeSelf && !v.camPanel.activeSelf);
		Assert.Equal(new Vector3(0, 0.175f, 1), new Vector3(at.positionByX, at.positionByY, v.objectPivot.localScale.x));

		// The vertical panel is expected to mirror the viewer's name, description, header, tab
		// colours and narration button.
		Assert.Equal(new[] { Toy, v.descriptionLabel.text, "Fun Fact" }, new[] { vert.nameLabel.text, vert.descriptionLabel.text, vert.descriptionHeaderLabel.text });
		Assert.Equal(new[] { Grey, Color.white, Color.white, Orange }, new[] { vert.modelBtnSprite.color, Text(vert.modelBtnSprite), vert.sceneBtnSprite.color, Text(vert.sceneBtnSprite) });
		Assert.True(vert.audioPlaybackButton.activeSelf);

		Viewer.SetNode(s.page);
		Host.Frame();
		UIToggle label = v.objectPivot.GetComponentInChildren<UIToggle>();
		// The label toggle is switched on so the close can be seen to clear it, together with the
		// description and header text.
		label.value = true;
		Send(v, "OnCloseViewer");
		Assert.False(Viewer.isActive || label.value);
		Assert.Equal("", v.descriptionLabel.text + v.descriptionHeaderLabel.text);
	}

	[Fact]
	public void J15_Quiz_LockOpensTheFocusedToysQuestion_GoodAnswerHidesItRecordsItAndFadesTheWin() {
		GameObject padlock = lck.transform.GetChild(0).gameObject;
		// With the toy focused, the lock shows its padlock and an enabled collider. Clicking opens
		// question 1 and writes the saved-questions file immediately.
		DigitalToyUI.FocusedToy = toy;
		Host.Frame();
		Assert.True(padlock.activeSelf && lck.collider.enabled);
		Send(lck, "OnClick");
		Assert.True(content.activeSelf);
		Assert.StartsWith("The Stegosaurus was the largest", quiz.questionLabel.text);
		Assert.Equal(19, new FileInfo(DTQuestions.SAVED_QUESTIONS_PATH).Length);

		// The good answer closes the content and puts the win panel at full alpha on the next
		// frame, with padlock and collider removed. The panel then fades out, reaching 0 by 3.1 s.
		Send(quiz.answers.Single(a => a.isGood), "OnClick");
		Assert.False(content.activeSelf);
		Host.Frame();
		Assert.Equal(1f, quiz.winPanel.alpha);
		Assert.False(padlock.activeSelf || lck.collider.enabled);
		Host.Seconds(1.5f);
		Assert.Equal(0.875f, quiz.winPanel.alpha, 3);
		Host.Seconds(1.2f);
		Assert.Equal(0.271f, quiz.winPanel.alpha, 2);
		Host.Seconds(0.4f);
		Assert.Equal(0f, quiz.winPanel.alpha);
	}

	[Fact]
	public void Quiz_SlotsAreLetteredByPlace_OneHoldsTheRightAnswer_TrueFalseKeepsOrderWithBlankDoneSlots_BadAnswerHints() {
		Host.Frame();
		// Slots are prefixed a) to d) by position, three characters that Substring(3) strips. The
		// names are compared sorted, so slot order does not matter, and only Elephant is marked
		// good.
		DTQuestions.SetQuestion("Stegosaurus", 1);
		string[] texts = quiz.answers.Select(a => a.label.text).ToArray();
		for (int i = 0; i < 4; i++) Assert.StartsWith("abcd"[i] + ") ", texts[i]);
		Assert.Equal(new[] { "Cow", "Elephant", "Grizzly Bear", "Hippo" }, texts.Select(t => t.Substring(3)).OrderBy(t => t));
		Assert.EndsWith(") Elephant", quiz.answers.Single(a => a.isGood).label.text);

		// A true/false question keeps True then False in the first two slots and leaves the rest
		// blank with Done shown. A wrong answer shows its Done, opens the hint and keeps the
		// content open.
		DTQuestions.SetQuestion("Allosaurus", 1);
		Assert.Equal(new[] { "a) True", "b) False", "", "" }, quiz.answers.Select(a => a.label.text));
		Assert.Equal(new[] { true, false, false, false }, quiz.answers.Select(a => a.isGood));
		Assert.Equal(new[] { false, false, true, true }, quiz.answers.Select(a => a.done.activeSelf));
		Send(quiz.answers[1], "OnClick");
		Assert.True(quiz.answers[1].done.activeSelf && quiz.hintPanel.activeSelf && content.activeSelf);
		Assert.StartsWith("True. They were still strong", quiz.hintLabel.text);
	}

	[Fact]
	public void Quiz_RecordsAreReadBackOnTheNextLaunch_UnknownQuestionsOnlyLogged_QuestionsDumped() {
		Host.Frame();
		// Neither Nessie nor Triceratops index 3 opens the content, and the other two calls record
		// their questions. The dump written to the streaming folder has 30 lines with fields
		// joined by '='.
		DTQuestions.SetQuestion("Nessie", 0);
		DTQuestions.SetQuestion("Triceratops", 3);
		Assert.False(content.activeSelf);
		DTQuestions.SetQuestion("Triceratops", 2);
		DTQuestions.SetQuestion("Velociraptor", 0);
		string[] dump = File.ReadAllLines(Path.Combine(assets, "dump.csv"));
		Assert.Equal(30, dump.Length);
		Assert.Contains(dump, l => l.StartsWith("Allosaurus=True or False: The Allosaurus") && l.EndsWith("prey.=True=False=="));

		// After a relaunch both recorded questions report unlocked and an unrecorded one does not.
		// Opening a recorded question again leaves the content closed.
		Launch();
		Host.Frame();
		Assert.True(DTQuestions.IsUnlocked("Triceratops", 2) && DTQuestions.IsUnlocked("Velociraptor", 0));
		Assert.False(DTQuestions.IsUnlocked("Triceratops", 1));
		DTQuestions.SetQuestion("Triceratops", 2);
		Assert.False(content.activeSelf);
	}

	[Fact]
	public void J16_Options_ShadowsToggleTakenOnTheNextLaunch_AnswerCountAndReset() {
		Host.Frame();
		// The shadows choice and two Diplodocus records are saved before the relaunch. The VR
		// input is built in the new launch, where its light is expected to take the restored
		// option.
		s.options.shadowsToggle.value = true;
		DTQuestions.SetQuestion("Diplodocus", 0);
		DTQuestions.SetQuestion("Diplodocus", 1);
		Launch();
		VRModeInput vr = null;
		Host.Scene(() => {
			vr = BookScene.Add<VRModeInput>("VR Input");
			vr.shadowLight = BookScene.Add<Light>("Sun");
			vr.ExploreUI = BookScene.Obj("Explore");
			vr.tapMeObjects = new GameObject[0];
		});
		Host.Frame();
		Assert.True(s.options.shadowsToggle.value);
		Assert.Equal(LightShadows.Soft, s.main.shadowLight.light.shadows);
		Assert.Equal(LightShadows.Soft, vr.shadowLight.shadows);
		// The count label shows the two records, with colour markup before the number.
		// ResetQuestionCount sets it to 0 and locks the questions again.
		Assert.Equal("Digital Toy Correct Answers: [ff0000]2", s.options.questionCountLabel.text);
		s.options.ResetQuestionCount();
		Assert.EndsWith("]0", s.options.questionCountLabel.text);
		Assert.False(DTQuestions.IsUnlocked("Diplodocus", 0));
	}
}
