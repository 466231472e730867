/*
 * Builds a VR scene on top of a BookScene and checks its gyro camera, d-pad, tap input, creature
 * animation, attack screen, radial blur and image effects. The constructor wires every component
 * inside Host.Scene and keeps them in fields so each test can reach them directly. Tests then
 * advance time with Host.Frame, Host.Frames and Host.Seconds and send touches through
 * FingerGestures. Assertions read back component state, clip playback, audio, Host.vibrations and
 * the materials recorded in Host.blits. Order inside a test matters, because most checks depend on
 * the frames and seconds already run.
 */
using UnityEngine;
using Xunit;

public class VrAndCreatureTests : Fresh {
	readonly BookScene book;
	Camera cam;
	GameObject rig, dino, dino2, director, particles;
	GyroController gyro;
	GyroCameraController pad;
	VRModeInput input;
	AttackScreen attack;
	CC_RadialBlur blur;
	AnimationController ctrl;
	VRDinoAnimationEvents steps;
	VRDinoColliders outline;
	VRAnimationEvents relay;
	ImageTargetBehaviour target;
	/// <summary>
	/// padAt is the screen point over the d-pad and center is the middle of a 1024×768 screen; the
	/// 1/1024 and 1/768 pixel sizes checked in J27 match that screen.
	/// </summary>
	readonly Vector2 padAt = new Vector2(200, 150), center = new Vector2(512, 384);

	/// <summary>
	/// Passes the parent's transform to BookScene.Obj, so a null parent makes a root object.
	/// </summary>
	static GameObject Obj(string name, GameObject parent = null, bool active = true) {
		return BookScene.Obj(name, parent ? parent.transform : null, active);
	}

	/// <summary>
	/// Adds an Animation holding one clip per name, each made by Host.Clip with 1 as its second
	/// argument, so the one-second waits in the tests line up with clip ends.
	/// </summary>
	static Animation Anim(GameObject g, params string[] clips) {
		Animation a = g.AddComponent<Animation>();
		foreach (string c in clips) a.AddClip(Host.Clip(c, 1), c);
		return a;
	}

	// The VR scene: camera rig under the gyro, d-pad on the UI layer (UI root 200 units up), creatures
	// ahead of the camera; the book scene lends its viewer, UI camera and page DataNode.
	public VrAndCreatureTests() {
		Host.supportsGyroscope = true;
		// This quaternion is a 90° rotation about the x axis, the starting attitude the gyro
		// reads.
		Host.gyroAttitude = new Quaternion(0.7071068f, 0, 0, 0.7071068f);
		book = new BookScene();
		book.main.enabled = false;
		cam = book.arCamera;
		book.uiCamera.transform.rotation = Quaternion.identity;
		// The UI camera looks down +z at the UI root at y = 200 from √3 units behind, so a ray
		// through the screen centre meets that root at (0, 200, 0); J22 puts a button there.
		book.uiCamera.transform.position = new Vector3(0, 200, -1.7320508f);
		book.viewer.transform.position = new Vector3(0, -500, 0);
		AudioClip sound = Host.Sound("Sound", 1);
		Host.Scene(() => {
			rig = Obj("Camera Rig");
			gyro = Obj("Gyro", rig).AddComponent<GyroController>();
			gyro.CameraPivot = rig;
			cam.name = "VRCamera";
			cam.transform.parent = gyro.transform;
			cam.gameObject.AddComponent<VRCameraShake>();
			attack = cam.gameObject.AddComponent<AttackScreen>();
			attack.doubleVisionScripts = new[] { cam.gameObject.AddComponent<CC_DoubleVision>() };
			attack.rgbVisionScripts = new[] { cam.gameObject.AddComponent<CC_RGBSplit>() };
			attack.photoFilterScripts = new[] { cam.gameObject.AddComponent<CC_PhotoFilter>() };
			// Filters start off so J25 can see Attack turn them on and back off.
			attack.doubleVisionScripts[0].enabled = attack.rgbVisionScripts[0].enabled = attack.photoFilterScripts[0].enabled = false;
			attack.clawsAnimation = Anim(Obj("Claws", cam.gameObject), "CameraClaws", "CameraClaws_Back");
			attack.attackSound = sound;
			blur = cam.gameObject.AddComponent<CC_RadialBlur>();
			// Blur starts disabled so the radial blur tests can see the helper enable it.
			blur.enabled = false;

			pad = Obj("Gyro Camera").AddComponent<GyroCameraController>();
			pad.cInner = rig;
			pad.controller = gyro;
			GameObject dpad = Obj("D-Pad");
			// −0.8125 is (200 − 512)·2/768 and −0.609375 is (150 − 384)·2/768, so at 2/768 world
			// units per pixel the d-pad is centred under padAt.
			dpad.transform.position = new Vector3(-0.8125f, 200 - 0.609375f, 0);
			// At this scale one local unit of the d-pad equals one screen pixel, so the 200-unit
			// box below is 200 pixels square and drags in pixels map straight onto dongle offsets.
			dpad.transform.localScale = Vector3.one * (2f / 768);
			dpad.AddComponent<BoxCollider>().size = new Vector3(200, 200, 1);
			pad.dPadBackground = dpad.AddComponent<UISprite>();
			pad.dPadDongle = Obj("Dongle", dpad).AddComponent<UISprite>();
			pad.GyroButton = Obj("Gyro Button");
			pad.overrideVRObjects = new GameObject[0];
			pad.zoomSlider = Obj("Zoom").AddComponent<UISlider>();
			pad.zoomSlider.onChange.Add(pad.ZoomCamera);
			pad.lookAroundPrompt = Obj("Look Around", null, false);

			input = pad.vrInput = Obj("VR Input").AddComponent<VRModeInput>();
			input.ExploreUI = Obj("Explore UI");
			input.tapMeObjects = new[] { Obj("Hint") };
			input.tutorialObject = Obj("Tutorial");
			input.shadowLight = book.main.shadowLight.light;

			director = Obj("Director");
			// The default clip is "Intro", which is not one of the named clips; J24 expects it to
			// play first and then hand over to "Walk".
			Anim(director, "Walk").clip = Host.Clip("Intro", 1);
			director.AddComponent<RadialBlurVisionHelper>();
			ctrl = director.AddComponent<AnimationController>();
			ctrl.secondAnimationName = "Walk";
			dino = Obj("T-Rex");
			dino2 = Obj("Raptor");
			dino.transform.position = new Vector3(0, 0, 30);
			dino2.transform.position = new Vector3(-30, 0, 10);
			// Both creatures get the same clip names, so SetDino can route a clip to either one.
			foreach (GameObject d in new[] { dino, dino2 }) Anim(d, "Idle_01", "Idle_02", "Idle_03", "Attack_02", "Roar");
			ctrl.sceneDino = new[] { dino, dino2 };
			ctrl.particleObjects = new[] { particles = Obj("Particles") };
			// roarSound and soundPool share one array.
			ctrl.roarSound = ctrl.soundPool = new[] { sound };
			ctrl.attackSound = sound;
			// Idle_02 is set to half speed, which J24 checks on the first frame.
			ctrl.dinoAnimSpeeds = new[] { new AnimationSpeedArray { animationNames = new[] { "Idle_02" }, animationSpeeds = new[] { 0.5f } } };
			input.dinosaurAnimations = new[] { dino };

			steps = dino.AddComponent<VRDinoAnimationEvents>();
			steps.feetPositions = new[] { Obj("Left Foot", dino).transform, Obj("Right Foot", dino).transform };
			steps.footstepSounds = steps.soundPool = new[] { sound };
			steps.roarSound = sound;
			steps.radialBlurFocus = dino;
			steps.kickUpDustOnStep = true;
			steps.footstepDustPrefab = Host.Prefab("Dust");
			steps.extraParticlePrefab = Host.Prefab("Sparks");
			steps.extraParticlePosition = dino;
			steps.extraSoundVolume = 0.5f;
			dino.AddComponent<RadialBlurVisionHelper>();
			outline = dino.AddComponent<VRDinoColliders>();
			// The Outline property below reads _Outline from this renderer's material.
			outline.affectedRenderers = new Renderer[] { dino.AddComponent<MeshRenderer>() };
			outline.myTapMe = Obj("TapMe", dino);
			outline.outlineStrengthModifier = 2;
			relay = Obj("Animation Events").AddComponent<VRAnimationEvents>();
			// Slots 0 and 3 both point at the T-Rex, so J28 can play clips through slot 0 and roar
			// or play sound through slot 3 on the same creature.
			relay.animationObjects = new[] { dino, dino2, director, dino };
			relay.roarBlurSeconds = 1;
			target = Obj("VR Target").AddComponent<ImageTargetBehaviour>();
			target.gameObject.AddComponent<VRTracking>();
		});
	}

	/// <summary>
	/// Reads _Outline from the T-Rex material; 0.025 is the value the tests expect while hints are
	/// shown.
	/// </summary>
	float Outline { get { return dino.renderer.material.GetFloat("_Outline"); } }
	float Speed(string clip) { return dino.animation[clip].speed; }

	[Fact]
	public void J22_VRModeInput_TapOnNodeOpensViewerAndPausesCreatures_HintsFollowToggle() {
		Options.shadowsEnabled = true;
		Host.Frame();
		Assert.Equal(LightShadows.Soft, input.shadowLight.shadows);
		Assert.True(input.tapMeObjects[0].activeSelf);
		// With hints on, the T-Rex outline starts at 0.025.
		Assert.Equal(0.025f, Outline, 4);
		UIToggle toggle = Obj("Hints Toggle").AddComponent<UIToggle>();
		toggle.onChange.Add(input.ToggleTapMe);
		toggle.value = true;
		toggle.value = false;
		Assert.False(input.tapMeObjects[0].activeSelf);
		// Turning hints off hides the hint object, zeroes the outline and sets overrideOutline.
		Assert.Equal(0f, Outline);
		Assert.True(outline.overrideOutline);
		toggle.value = true;
		Assert.True(input.tapMeObjects[0].activeSelf);
		Assert.Equal(0.025f, Outline, 4);

		GameObject button = Obj("Button");
		button.transform.position = new Vector3(0, 200, 0);
		button.AddComponent<BoxCollider>();
		// The tap at the screen centre hits the button at the UI root, so it must not open the
		// viewer.
		FingerGestures.Tap(center);
		Object.Destroy(button);
		// Destroyed objects go away only at the end of the frame, so a frame runs before the next
		// tap.
		Host.Frame();
		input.DestroyTutorial();
		FingerGestures.Tap(center);
		// Right after DestroyTutorial a tap still does not open the viewer; the tutorial object is
		// null only after the next frame.
		Assert.False(Viewer.isActive);
		Host.Frame();
		Assert.True(input.tutorialObject == null);

		FingerGestures.Tap(center);
		Assert.True(Viewer.isActive);
		// Opening the viewer pauses the creature: Idle_01 speed drops to 0.
		Assert.Equal(0f, Speed("Idle_01"));
		input.ToggleDinosaurAnimations();
		FingerGestures.Tap(center);
		// After ToggleDinosaurAnimations the next tap leaves Idle_01 at normal speed.
		Assert.Equal(1f, Speed("Idle_01"));
		Host.Frame();
		Assert.False(input.ExploreUI.activeSelf);

		book.viewer.gameObject.SendMessage("OnCloseViewer");
		Host.Frame();
		Assert.True(input.ExploreUI.activeSelf);
		// BackToMainMenu ends with MemoryDumpScene as the loaded level after one frame.
		input.BackToMainMenu();
		Host.Frame();
		Assert.Equal("MemoryDumpScene", Application.loadedLevelName);
	}

	[Fact]
	public void J23_GyroCamera_DPadTurnsCameraWithinRange_GyroFollowsAttitude_PinchZooms() {
		Host.Frame();
		// Red marks gyro mode and green marks d-pad mode.
		Assert.Equal(Color.red, pad.dPadBackground.color);
		FingerGestures.FingerDown(0, padAt);
		FingerGestures.FingerMove(0, padAt + new Vector2(300, 0));
		// A 300-pixel drag moves the dongle by only 90 local units, the limit of its travel.
		Assert.Equal(new Vector3(90, 0, 0), pad.dPadDongle.transform.localPosition);
		Assert.Equal(Color.green, pad.dPadBackground.color);
		Assert.True(pad.GyroButton.activeSelf);
		Host.Seconds(1);
		// After one second of a full-right drag the camera faces +x, a 90° turn, and the turn
		// stays after the finger lifts.
		Assert.Equal(1f, cam.transform.forward.x, 2);
		FingerGestures.FingerUp(0, padAt, 1);
		Assert.Equal(Vector3.zero, pad.dPadDongle.transform.localPosition);
		Host.Frame();
		Assert.Equal(1f, cam.transform.forward.x, 2);

		pad.gameObject.SendMessage("EnableGyro");
		Assert.Equal(Color.red, pad.dPadBackground.color);
		Assert.False(pad.GyroButton.activeSelf);
		Host.gyroAttitude = Quaternion.identity;
		Host.Frames(30);
		// With identity attitude and gyro on, the camera faces straight down after 30 frames.
		Assert.Equal(-1f, cam.transform.forward.y, 3);

		FingerGestures.Pinch(center, center, 15);
		Assert.Equal(42.5f, cam.fieldOfView, 3);
		// A pinch of 15 zooms the field of view to 42.5 and sets skipFingerUp on VRModeInput.
		Assert.True(input.skipFingerUp);

		target.SetStatus(TrackableBehaviour.Status.TRACKED);
		Assert.True(VRTracking.isTracking);
		target.SetStatus(TrackableBehaviour.Status.NOT_FOUND);
		Assert.False(VRTracking.isTracking);

		FingerGestures.FingerDown(1, padAt);
		pad.gameObject.SendMessage("EnableGyro");
		FingerGestures.FingerDown(2, padAt);
		// Touching the d-pad after EnableGyro switches back to d-pad mode and turns the background
		// green.
		Assert.Equal(Color.green, pad.dPadBackground.color);
	}

	[Fact]
	public void GyroCamera_TwistsUprightWhenUpsideDown_AndPromptsAfterFiveStillSeconds() {
		Host.Frame();
		Host.Seconds(4);
		Assert.False(pad.lookAroundPrompt.activeSelf);
		Host.Seconds(1.5f);
		// The prompt appears between 4 and 5.5 seconds without gyro movement, and a changed
		// attitude hides it again.
		Assert.True(pad.lookAroundPrompt.activeSelf);
		Host.gyroAttitude = Quaternion.identity;
		Host.Frame();
		Assert.False(pad.lookAroundPrompt.activeSelf);

		FingerGestures.FingerDown(0, padAt);
		rig.transform.rotation = Quaternion.Euler(0, 0, 170);
		Host.Seconds(1);
		// With the d-pad held, a rig rolled 170° rights itself to within 15° of upright within one
		// second.
		Assert.True(Vector3.Angle(Vector3.up, rig.transform.up) < 15);
	}

	[Fact]
	public void J24_AnimationController_IntroThenSecond_IdlesWithoutRepeats_AttacksCloseCamera() {
		Host.Frame();
		Assert.True(director.animation.IsPlaying("Intro"));
		Assert.False(particles.activeSelf);
		Assert.Equal(0.5f, Speed("Idle_02"));
		Host.Seconds(1);
		Assert.True(director.animation.IsPlaying("Walk"));

		ctrl.StartIdleActivities();
		string last = null;
		for (int i = 0; i < 8; i++) {
			string now = System.Array.Find(new[] { "Idle_01", "Idle_02", "Idle_03" }, dino.animation.IsPlaying);
			Assert.NotNull(now);
			// Across eight one-second steps an idle clip always plays and never repeats the one
			// before it.
			Assert.NotEqual(last, now);
			last = now;
			Host.Seconds(1);
		}

		ctrl.attackCameraIfTooClose = true;
		// The T-Rex stands at z = 30, so a rig at z = 15 is 15 units away, close enough to attack.
		rig.transform.position = new Vector3(0, 0, 15);
		Host.Frame();
		Assert.True(dino.animation.IsPlaying("Attack_02"));
		Assert.True(book.uiCamera.audio.isPlaying);
		Host.Seconds(0.3f);
		// The vibration comes within 0.3 seconds of the attack starting.
		Assert.Equal(1, Host.vibrations);
		Assert.True(attack.doubleVisionScripts[0].enabled);
		Host.Seconds(1);
		// One second later the creature is back on Idle_01.
		Assert.True(dino.animation.IsPlaying("Idle_01"));

		ctrl.StartAnimationOver();
		Assert.True(director.animation.IsPlaying("Intro"));
		Host.Seconds(1.1f);
		Assert.True(director.animation.IsPlaying("Walk"));
	}

	[Fact]
	public void Creature_AttacksAgainOnlyAfterCameraLeavesBeyond25Units() {
		ctrl.attackCameraIfTooClose = true;
		// At the start the rig is 30 units from the T-Rex, so there is no attack.
		Host.Seconds(2.1f);
		Assert.Equal(0, Host.vibrations);
		// Distances 15, 22 and 15 never pass 25 units, so only the first approach attacks and
		// vibrations stay at 1.
		foreach (float z in new[] { 15f, 8f, 15f }) {
			rig.transform.position = new Vector3(0, 0, z);
			Host.Seconds(1.5f);
		}
		Assert.Equal(1, Host.vibrations);
		// At z = 4 the rig is 26 units away, beyond 25, which rearms the attack; the return to 15
		// units makes a second one.
		rig.transform.position = new Vector3(0, 0, 4);
		Host.Seconds(1.5f);
		rig.transform.position = new Vector3(0, 0, 15);
		Host.Seconds(1.5f);
		Assert.Equal(2, Host.vibrations);
	}

	[Fact]
	public void Creature_SetDinoRoutesClipsRoarAndBlurToThatCreature_SoundsAndParticlesOnCall() {
		Host.Frame();
		ctrl.SetDino(1);
		ctrl.Roar();
		Assert.True(dino2.animation.IsPlaying("Roar"));
		Assert.False(dino.animation.IsPlaying("Roar"));
		Assert.True(book.uiCamera.audio.isPlaying);
		ctrl.RadialBlurForSeconds(1);
		Host.Frame();
		// The Raptor at (−30, 0, 10) lies far outside the view to the left, so blur focused on it
		// has zero amount.
		Assert.Equal(0f, blur.amount);
		ctrl.SetDino(0);
		ctrl.RadialBlurForSeconds(1);
		Host.Frames(5);
		// Focused on the T-Rex straight ahead, the blur reaches its full 0.1 within five frames.
		Assert.Equal(0.1f, blur.amount, 4);
		ctrl.ActivateParticles(0);
		Assert.True(particles.activeSelf);
	}

	[Fact]
	public void J25_AttackScreen_FiltersAndClawsOn_ThenBackAndOffAfterTheTime() {
		Host.Frame();
		cam.gameObject.SendMessage("Attack", 0.5f);
		Assert.True(attack.rgbVisionScripts[0].enabled && attack.photoFilterScripts[0].enabled && attack.doubleVisionScripts[0].enabled);
		Assert.True(attack.clawsAnimation.IsPlaying("CameraClaws"));
		Assert.True(book.uiCamera.audio.isPlaying);
		Host.Seconds(0.5f);
		Assert.True(attack.clawsAnimation.IsPlaying("CameraClaws_Back"));
		Assert.False(attack.rgbVisionScripts[0].enabled || attack.photoFilterScripts[0].enabled || attack.doubleVisionScripts[0].enabled);
	}

	[Fact]
	public void J26_RadialBlur_CentresOnCreature_ZeroOffScreen_OffAtEndAndOnDisable() {
		Host.Frame();
		RadialBlurVisionHelper helper = director.GetComponent<RadialBlurVisionHelper>();
		helper.RadialVisionTimer(2, dino);
		Assert.True(blur.enabled);
		Host.Frames(10);
		// The T-Rex straight ahead centres the blur on the middle of the screen.
		Assert.Equal(new Vector2(0.5f, 0.5f), blur.center);
		// At 30 units a 60° vertical field on a 4:3 screen spans ±23.094 sideways, and 11.547 is
		// half of that, so the blur centre moves to viewport x 0.75.
		dino.transform.position = new Vector3(11.547005f, 0, 30);
		Host.Frame();
		Assert.Equal(0.75f, blur.center.x, 3);
		Assert.Equal(0.1f, blur.amount, 4);
		// Behind the camera the creature cannot centre the blur, so its amount drops to 0.
		dino.transform.position = new Vector3(0, 0, -30);
		Host.Frame();
		Assert.Equal(0f, blur.amount);
		Host.Seconds(2);
		Assert.False(blur.enabled);

		helper.RadialVisionTimer(2, dino);
		Assert.True(blur.enabled);
		helper.enabled = false;
		// Disabling the helper mid-timer turns the blur off at once.
		Assert.False(blur.enabled);
	}

	[Fact]
	public void RadialBlur_FadesInOverFirstTenthAndOutOverLastTenth() {
		Host.Frame();
		director.GetComponent<RadialBlurVisionHelper>().RadialVisionTimer(1, dino);
		float[] amounts = new float[30];
		for (int i = 0; i < 30; i++) {
			amounts[i] = blur.amount;
			Host.Frame();
		}
		// Amount rises over the first frames, sits at 0.1 mid-way and falls below 0.1 in the last
		// frames; the frame after that the blur is off.
		Assert.True(amounts[0] > 0 && amounts[0] < amounts[1] && amounts[1] < amounts[2]);
		Assert.Equal(0.1f, amounts[15], 4);
		Assert.True(amounts[29] < amounts[28] && amounts[28] < amounts[27] && amounts[27] < 0.1f);
		Host.Frame();
		Assert.False(blur.enabled);
	}

	/// <summary>
	/// Makes a fresh camera holding seven effects; the tests index them in this order: pixelate,
	/// posterize, radial blur, sharpen, threshold, vibrance, wiggle.
	/// </summary>
	CC_Base[] Effects() {
		CC_Base[] fx = null;
		Host.Scene(() => {
			GameObject g = Obj("FX Camera");
			g.AddComponent<Camera>();
			fx = new CC_Base[] { g.AddComponent<CC_Pixelate>(), g.AddComponent<CC_Posterize>(), g.AddComponent<CC_RadialBlur>(),
				g.AddComponent<CC_Sharpen>(), g.AddComponent<CC_Threshold>(), g.AddComponent<CC_Vibrance>(), g.AddComponent<CC_Wiggle>() };
		});
		return fx;
	}

	[Fact]
	public void J27_ImageEffects_PassParametersToMaterialOnRender_WiggleTimerAdvances() {
		CC_Base[] fx = Effects();
		((CC_Vibrance)fx[5]).amount = 50;
		((CC_Wiggle)fx[6]).speed = 2;
		Host.Seconds(1);
		// One material per effect is recorded, in the order the effects were added.
		Material[] m = Host.blits.ToArray();
		Assert.Equal(7, m.Length);
		Assert.Equal(80f, m[0].GetFloat("_scale"));
		Assert.Equal(4f, m[1].GetFloat("_levels"));
		Assert.Equal(0.1f, m[2].GetFloat("amount"));
		Assert.Equal(new Vector4(0.5f, 0.5f, 0, 0), m[2].GetVector("center"));
		Assert.Equal(1f / 1024, m[3].GetFloat("_px"));
		Assert.Equal(1f / 768, m[3].GetFloat("_py"));
		Assert.Equal(0.6f, m[3].GetFloat("_strength"));
		Assert.Equal(0.05f, m[3].GetFloat("_clamp"));
		Assert.Equal(128f / 255, m[4].GetFloat("_threshold"));
		// A vibrance amount of 50 reaches the material as 1.
		Assert.Equal(1f, m[5].GetFloat("_amount"));
		// A wiggle speed of 2 over one second gives a timer of 2.
		Assert.Equal(2f, m[6].GetFloat("_timer"), 3);
		Assert.Equal(12f, m[6].GetFloat("_scale"));
	}

	[Fact]
	public void ImageEffects_CopyStraightThroughAtZeroAmount() {
		CC_Base[] fx = Effects();
		((CC_RadialBlur)fx[2]).amount = 0;
		((CC_Sharpen)fx[3]).strength = 0;
		Host.Frame();
		// null entries mark a straight copy: radial blur and sharpen at zero, and vibrance at its
		// default amount, copy without a material.
		Assert.Equal(new[] { false, false, true, true, false, true, false }, System.Array.ConvertAll(Host.blits.ToArray(), b => b == null));
	}

	[Fact]
	public void J28_CreatureEvents_FootstepsDustShakeRoarSoundsParticles_RelayedBySlot() {
		Host.Frame();
		// Slot 0 is the T-Rex, so the clip plays there.
		relay.PlayAnimationOn_00("Idle_03");
		Assert.True(dino.animation.IsPlaying("Idle_03"));
		// At z = 20 the rig is 10 units from the T-Rex, close enough for the footstep to shake the
		// camera.
		rig.transform.position = new Vector3(0, 0, 20);
		steps.Footstep(1);
		AudioSource foot = steps.feetPositions[1].audio;
		// Only the right foot sounds, at a pitch between 0.8 and 1.2.
		Assert.True(foot.isPlaying && foot.pitch >= 0.8f && foot.pitch <= 1.2f);
		Assert.False(steps.feetPositions[0].audio.isPlaying);
		Assert.NotNull(GameObject.Find("Dust(Clone)"));
		Host.Frame();
		Assert.NotEqual(Vector3.zero, cam.transform.localPosition);
		Host.Seconds(0.5f);
		// The shake settles back to zero offset within half a second, and the dust clone is gone
		// within two seconds.
		Assert.Equal(Vector3.zero, cam.transform.localPosition);
		Host.Seconds(1.5f);
		Assert.Null(GameObject.Find("Dust(Clone)"));

		relay.Roar(3);
		Assert.True(dino.animation.IsPlaying("Roar"));
		AudioSource[] sources = dino.GetComponents<AudioSource>();
		// The roar plays on the creature's second AudioSource; Play2DSound below uses the first at
		// the 0.5 extra-sound volume.
		Assert.True(sources[1].isPlaying);
		Assert.True(blur.enabled);
		relay.SetObject(3);
		relay.Play2DSound(0);
		Assert.True(sources[0].isPlaying);
		Assert.Equal(0.5f, sources[0].volume);
		relay.SpecialFunction("SpawnExtraParticle");
		Assert.NotNull(GameObject.Find("Sparks(Clone)"));

		outline.SetOutline(0.5f);
		// An outline of 0.5 times the strength modifier 2 gives 1.
		Assert.Equal(1f, Outline);
		outline.myTapMe.SetActive(false);
		Host.Frame();
		// A hidden tap-me object is shown again within one frame.
		Assert.True(outline.myTapMe.activeSelf);
	}

	/// <summary>
	/// Records the power of the last Shake message; −1 means no Shake arrived.
	/// </summary>
	class ShakeLog : MonoBehaviour {
		public float power = -1;
		void Shake(float p) { power = p; }
	}

	[Fact]
	public void Footstep_ShakeFadesWithDistance_NoneFrom25Units() {
		ShakeLog log = cam.gameObject.AddComponent<ShakeLog>();
		Host.Frame();
		// Rig positions 25, 10 and 5 put it 5, 20 and 25 units from the T-Rex; the powers 0.08 and
		// 0.02 both fit 0.1 × (25 − distance) / 25, and at 25 units no Shake is sent.
		foreach (float[] zPower in new[] { new[] { 25, 0.08f }, new[] { 10, 0.02f }, new[] { 5, -1f } }) {
			rig.transform.position = new Vector3(0, 0, zPower[0]);
			// Resetting to −1 before each step makes a missing Shake show up as −1.
			log.power = -1;
			steps.Footstep(0);
			Assert.Equal(zPower[1], log.power, 4);
		}
	}
}
