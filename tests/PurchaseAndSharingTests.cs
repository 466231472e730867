/*
 * Builds the menu and VR scenes together in code and checks code entry, store purchase and
 * restore, VR unlock, screenshot capture and sharing. Launch wires each component through Wire, so
 * every panel the tests assert on exists. Reload loads level 1, runs a frame and rebuilds
 * everything without resetting static state, so it shows what unlocks, purchases and counters
 * persist. Every field then points at new objects. Network reachability changes only in Online,
 * and the tests expect a purchase to succeed only for a product marked owned.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PurchaseAndSharingTests : Fresh {
	const string Unlock = IAPHandler.FULL_UNLOCK;
	/// <summary>
	/// Launch reassigns all of these, so after Reload they refer to the rebuilt scene.
	/// </summary>
	Camera uiCam, bgCam;
	IAPHandler store;
	AuthCheck auth;
	Viewer viewer;
	ImageTargetBehaviour vrTarget;
	VRTrackingAndUnlock vr;
	SocialPictureSharing share;

	public PurchaseAndSharingTests() {
		Launch();
	}

	/// <summary>The menu and VR scenes in one: store, key screen, VR unlock with its viewer, screenshot prompt.</summary>
	void Launch() {
		Host.Scene(() => {
			BookScene.Add<UIRoot>("UI Root");
			uiCam = BookScene.Add<Camera>("UI Camera");
			uiCam.gameObject.AddComponent<UICamera>();
			bgCam = BookScene.Add<Camera>("TextureBufferCamera");
			store = Wire<IAPHandler>();
			auth = Wire<AuthCheck>();
			auth.codeEntry = BookScene.Add<UIInput>("Code", auth.transform);
			auth.codeEntry.label = BookScene.Add<UILabel>("Label", auth.codeEntry.transform);
			// The viewer starts inactive, but its tabs still exist for the VR layout checks.
			viewer = BookScene.Obj("Viewer", null, false).AddComponent<Viewer>();
			viewer.modelBtnSprite = Tab();
			viewer.sceneBtnSprite = Tab();
			viewer.modelBtnSprite_Vert = BookScene.Obj("Model Vert", viewer.transform);
			viewer.sceneBtnSprite_Vert = BookScene.Obj("Scene Vert", viewer.transform);
			viewer.videoBtnSprite = new[] { BookScene.Obj("Video", viewer.transform) };
			vrTarget = BookScene.Add<ImageTargetBehaviour>("VR Target");
			vrTarget.gameObject.AddComponent<VRTracking>();
			vr = Wire<VRTrackingAndUnlock>();
			// After an unlock is read on reload, this prompt is expected to be destroyed within
			// 1.1 s.
			vr.destroyIfUnlocked = new[] { BookScene.Obj("Unlock Prompt") };
			share = Wire<SocialPictureSharing>();
			share.gameObject.AddComponent<SocialController>();
			share.screenshotPreviewObject.SetActive(true);
			share.screenshotPreviewObjectRend = share.screenshotPreviewObject.AddComponent<MeshRenderer>();
			share.screenshotPreviewObject.AddComponent<ResizeByScreen>();
			// The sharing panel starts off-screen at y = 1200. Capture slides it to 0, and a
			// finished post sends it back.
			share.transform.localPosition = new Vector3(0, 1200, 0);
		});
	}

	/// <summary>Each unset GameObject field gets a hidden child named after it, as the inspector wires them.</summary>
	static T Wire<T>() where T : MonoBehaviour {
		T c = BookScene.Add<T>(typeof(T).Name);
		// Fields already holding an object are left as they are.
		foreach (FieldInfo f in typeof(T).GetFields())
			if (f.FieldType == typeof(GameObject) && f.GetValue(c) == null) f.SetValue(c, BookScene.Obj(f.Name, c.transform, false));
		return c;
	}

	UISprite Tab() {
		UISprite tab = BookScene.Add<UISprite>("Tab", viewer.transform);
		tab.gameObject.AddComponent<PositionByScreen>();
		tab.gameObject.AddComponent<ResizeByScreen>();
		return tab;
	}

	/// <summary>
	/// The frame lets the loaded level replace the old objects before Launch builds new ones.
	/// </summary>
	void Reload() {
		Application.LoadLevel(1);
		Host.Frame();
		Launch();
	}

	static void Online() { Host.reachability = NetworkReachability.ReachableViaLocalAreaNetwork; }

	/// <summary>
	/// Four frames give the store time to answer and show its alert.
	/// </summary>
	static void Wait(System.Action a) {
		a();
		Host.Frames(4);
	}

	/// <summary>
	/// The input block must appear while a code is checked and be gone two frames later. The
	/// returned label text is the verdict.
	/// </summary>
	string Submit(string code) {
		auth.codeEntry.value = code;
		auth.OnCodeSubmit();
		Assert.True(auth.inputBlock.activeSelf);
		Host.Frames(2);
		Assert.False(auth.inputBlock.activeSelf);
		return auth.codeEntry.label.text;
	}

	[Fact]
	public void J17_AuthCheck_HelpUntilTap_WellFormedCodeRefusedByLicenceServer() {
		Host.Frame();
		auth.ShowHelp();
		Host.Frames(3);
		Assert.True(auth.keyHelp.activeSelf);
		Assert.False(auth.keyEntry.activeSelf);
		// Any pointer press dismisses the help and returns to key entry.
		Host.Pointer(Vector2.zero, true);
		Host.Frame();
		Assert.True(auth.keyEntry.activeSelf);
		Assert.False(auth.keyHelp.activeSelf);
		// A well-formed code refused by the server leaves the key screen in place.
		Assert.Equal("Bad Key", Submit("1234567B"));
		Assert.True(auth);
	}

	[Fact]
	public void AuthCheck_NormalisesCode_ThenChecksLengthAndChecksum() {
		Host.Frame();
		// Seven characters is too short and nine is too long. Digits only, or a bad checksum, is
		// invalid.
		Assert.Equal("Too Short", Submit("1234567"));
		Assert.Equal("TooLong", Submit("1234567BB"));
		Assert.Equal("Invalid", Submit("12345678"));
		Assert.Equal("Invalid", Submit("XYZ1234B"));
		// This code has nine characters yet reaches the server check, so it is normalised before
		// its length is tested.
		Assert.Equal("Bad Key", Submit("l0o0|i0bb"));
	}

	[Fact]
	public void AuthCheck_PurchaseAndRestoreKeepScreenUnlessStoreSells_PurchasedDeviceSkipsIt() {
		Online();
		Host.Frames(3);
		Wait(auth.PurchaseKey);
		Assert.True(store.alertPurchaseFail.activeSelf);
		store.ButtonPurchaseBad();
		Wait(auth.RestoreKey);
		Assert.True(store.alertPurchaseNotFound.activeSelf);
		store.ButtonRestoreBad();
		Host.Frame();
		Assert.True(auth);
		// Once the product is owned, a purchase succeeds and the key screen is destroyed, and it
		// is skipped again after a reload.
		GoogleIAB.MarkOwned(Unlock);
		Wait(auth.PurchaseKey);
		Assert.True(store.alertPurchaseSuccessful.activeSelf);
		store.ButtonPurchaseGood();
		Host.Frame();
		Assert.False(auth);
		Reload();
		Host.Frame();
		Assert.False(auth);
	}

	[Fact]
	public void J18_IAPHandler_OfflineCannotBuy_StoreRefusesUnpaid_OwnedProductIsBoughtAndReadBack() {
		GoogleIAB.SetPrice(Unlock, "$2.99");
		// No price is known before the store has been queried. The first purchase attempt makes it
		// available.
		Assert.Null(IAPHandler.GetFormattedPrice(Unlock));
		Wait(() => IAPHandler.MakePurchase(Unlock));
		Assert.True(store.mLocalMenu.activeSelf);
		Assert.True(store.alertCannotPurchase.activeSelf);
		Assert.Equal("$2.99", IAPHandler.GetFormattedPrice(Unlock));
		store.ButtonOtherBad();
		Online();
		bool? told = null;
		// The event reports false for a refused purchase and true for a bought one.
		IAPHandler.OnPurchaseFinished += (ok, id) => told = ok;
		Wait(() => IAPHandler.MakePurchase(Unlock));
		Assert.True(store.alertPurchaseFail.activeSelf);
		store.ButtonPurchaseBad();
		Assert.False(told);
		Assert.False(store.mLocalMenu.activeSelf || store.alertPurchaseFail.activeSelf);
		GoogleIAB.MarkOwned(Unlock);
		Wait(() => IAPHandler.MakePurchase(Unlock));
		Assert.True(store.alertPurchaseSuccessful.activeSelf);
		store.ButtonPurchaseGood();
		Assert.True(told);
		Reload();
		Assert.True(IAPHandler.IsProductUnlocked(Unlock));
	}

	[Fact]
	public void IAPHandler_RestoreUnboughtIsNotFound_AndEachStoreErrorPicksItsAlert() {
		Online();
		Host.Frames(3);
		Wait(() => IAPHandler.RestorePurchase(Unlock));
		Assert.True(store.alertPurchaseNotFound.activeSelf);
		Assert.False(store.alertPurchaseRestored.activeSelf);
		// Each store error text selects its own alert: cancellation, missing billing, and failed
		// inventory.
		store.SendMessage("HandleGoogleIABManager_purchaseFailedEvent", "User cancelled (response: 1005)");
		Assert.True(store.alertPurchaseCancelled.activeSelf);
		Assert.False(store.alertPurchaseFail.activeSelf);
		store.SendMessage("HandleGoogleIABManager_billingNotSupportedEvent", "3");
		Assert.True(store.alertCannotPurchase.activeSelf);
		store.SendMessage("HandleGoogleIABManager_queryInventoryFailedEvent", "timeout");
		Assert.True(store.alertRestoreFailed.activeSelf);
	}

	[Fact]
	public void J19_VRTrackingAndUnlock_PromptsUntilBought_RefusedPurchaseHidesAcquiredMenu_OwnedShowsIt() {
		Online();
		Host.Frames(3);
		Assert.True(vr.promptUnlockMenus.activeSelf);
		Assert.False(vr.tutorialMenu.activeSelf);
		// The background camera clears depth only and is moved 100 units up.
		Assert.Equal(CameraClearFlags.Depth, bgCam.clearFlags);
		Assert.Equal(Vector3.up * 100, bgCam.transform.position);
		Wait(vr.BuyVRMode);
		store.ButtonPurchaseBad();
		Assert.False(vr.unlockAcquiredMenu.activeSelf);
		GoogleIAB.MarkOwned(Unlock);
		Wait(vr.BuyVRMode);
		store.ButtonPurchaseGood();
		Assert.True(vr.unlockAcquiredMenu.activeSelf);
		Assert.False(vr.promptUnlockMenus.activeSelf);
	}

	[Fact]
	public void VRUnlock_ScanningUnlocksWithVideoLayout_AndIsReadBackOnReload() {
		Host.Frame();
		// Scanning the VR target unlocks without a purchase and applies the narrow button layout
		// with video.
		vrTarget.SetStatus(TrackableBehaviour.Status.TRACKED);
		Host.Frame();
		Assert.True(vr.unlockAcquiredMenu.activeSelf);
		Assert.False(vr.promptUnlockMenus.activeSelf);
		Assert.Equal(0.30f, viewer.sceneBtnSprite.GetComponent<PositionByScreen>().positionByX);
		Assert.Equal(0.13f, viewer.modelBtnSprite.GetComponent<ResizeByScreen>().percentWidth);
		Assert.Equal(270f, viewer.modelBtnSprite_Vert.transform.localPosition.y);
		vrTarget.SetStatus(TrackableBehaviour.Status.NOT_FOUND);
		Reload();
		Assert.True(vr.tutorialMenu.activeSelf);
		Assert.False(vr.promptUnlockMenus.activeSelf);
		Host.Seconds(1.1f);
		// After a reload the unlock is read back, the tutorial shows, and the prompt is destroyed
		// within 1.1 s.
		Assert.False(vr.destroyIfUnlocked[0]);
	}

	[Fact]
	public void VRUnlock_RestoredPurchaseShowsAcquiredMenu_ReloadWidensButtonsAndHidesVideo() {
		Online();
		Host.Frames(3);
		GoogleIAB.MarkOwned(Unlock);
		Wait(vr.RestorePurchases);
		Assert.True(store.alertPurchaseRestored.activeSelf);
		store.ButtonRestoreGood();
		Assert.True(vr.unlockAcquiredMenu.activeSelf);
		Reload();
		Assert.True(vr.tutorialMenu.activeSelf);
		// A restored unlock read on reload uses the wider layout and hides the video button,
		// unlike the scan path.
		Assert.Equal(0.39f, viewer.sceneBtnSprite.GetComponent<PositionByScreen>().positionByX);
		Assert.Equal(0.17f, viewer.modelBtnSprite.GetComponent<ResizeByScreen>().percentWidth);
		Assert.Equal(156f, viewer.sceneBtnSprite_Vert.transform.localPosition.y);
		Assert.False(viewer.videoBtnSprite[0].activeSelf);
	}

	/// <summary>
	/// Counts the frames the UI camera renders.
	/// </summary>
	class Rendered : MonoBehaviour {
		public int frames;
		void OnRenderImage(RenderTexture a, RenderTexture b) { frames++; }
	}

	[Fact]
	public void J20_SocialPictureSharing_CaptureSavesNumberedShot_PreviewSlidesIn_SaveLocalToGallery() {
		Rendered ui = uiCam.gameObject.AddComponent<Rendered>();
		share.CaptureScreenshotShowPrompt();
		Assert.True(share.imageProcessing.activeSelf);
		Host.Frames(40);
		// One of the forty frames skips the UI camera, which is enabled again once capture ends.
		Assert.Equal(39, ui.frames);
		Assert.True(uiCam.enabled);
		// The counter starts at 1, names the file 001 for the gallery save, and continues to 002
		// after a reload.
		Assert.Equal(1, PlayerPrefs.GetInt("ssIndex"));
		Assert.Equal(1024, share.screenshotPreviewObjectRend.material.mainTexture.width);
		Assert.Equal(0f, share.transform.localPosition.y);
		Assert.False(share.imageProcessing.activeSelf);
		share.SaveLocal();
		Assert.True(File.Exists(Path.Combine(dataPath, "Gallery", "DorviviaScreenshot001.png")));
		Assert.True(share.saveSuccessful.activeSelf);
		Reload();
		share.CaptureScreenshotShowPrompt();
		Host.Frames(3);
		Assert.True(File.Exists(Path.Combine(dataPath, "DorviviaScreenshot002.png")));
	}

	[Fact]
	public void SocialPictureSharing_FacebookFailsOffline_ElseLogsInGetsPermissionPostsAndOpensPost() {
		// With a 160×120 screen, posting fails offline and the prompt closes. Online, a pending
		// state lasts about a second before the post opens in the web view and the panel returns
		// to y = 1200.
		Host.SetScreen(160, 120);
		share.CaptureScreenshotShowPrompt();
		Host.Frames(3);
		share.SaveFacebook();
		Assert.True(share.saveFailed.activeSelf);
		share.ClosePrompt();
		Assert.False(share.saveFailed.activeSelf);
		Online();
		share.SaveFacebook();
		Assert.True(share.savePending.activeSelf);
		Host.Seconds(1.2f);
		Assert.StartsWith("https://facebook.com/post", EtceteraAndroid.lastWebViewUrl);
		Assert.False(share.savePending.activeSelf || share.saveFailed.activeSelf);
		Assert.Equal(1200f, share.transform.localPosition.y);
	}

	[Fact]
	public void SocialPictureSharing_PreviewTurnsWithScreen() {
		Host.Frame();
		// Landscape and portrait each give the preview their own rotation, and portrait resizes it
		// to a tenth of the width.
		Assert.Equal(Quaternion.Euler(90, 180, 0), share.screenshotPreviewObject.transform.localRotation);
		Host.SetScreen(768, 1024);
		Host.Frame();
		Assert.Equal(Quaternion.Euler(0, -90, 90), share.screenshotPreviewObject.transform.localRotation);
		Assert.Equal(0.1f, share.screenshotPreviewObject.GetComponent<ResizeByScreen>().percentWidth, 4);
	}

	[Fact]
	public void J21_InlineURLOnClick_OpensUrlInWebView() {
		InlineURLOnClick link = BookScene.Add<InlineURLOnClick>("Link");
		// A click opens exactly the component's url in the web view.
		link.gameObject.SendMessage("OnClick");
		Assert.Equal(link.url, EtceteraAndroid.lastWebViewUrl);
	}
}
