/*
 * Captures the game view as a watermarked PNG, shows it on a preview object that slides into view,
 * and lets the player copy it to the Android gallery or post it to Facebook. ProcessScreenshot
 * writes the file and loads it back as the preview texture. SaveLocal and the Facebook path both
 * work from that result, so a capture has to finish before either is used. Posting runs through
 * login and reauthorization handlers that subscribe to FacebookManager events, then
 * PostImageFacebook and HandlePost. LateUpdate keeps the preview turned and sized to the current
 * orientation, compared with the one recorded at capture.
 */
using System.IO;
using System.Collections;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Text;

public class SocialPictureSharing : MonoBehaviour {
    /// <summary>
    /// Set in Awake; the last instance to run Awake is the one stored here.
    /// </summary>
    public static SocialPictureSharing instance;
    
    public string screenShotPrefix = "Screenshot";
    public string facebookFlavorText = "TAKEN WITH GENERICPOPARTITLE3D";
    /// <summary>
    /// Running screenshot number, persisted under the PlayerPrefs key ssIndex so numbering
    /// continues across launches.
    /// </summary>
    private int ssIndex;
    private string fileName;

    /// <summary>
    /// Full path of the latest capture under persistentDataPath; null until the first
    /// ProcessScreenshot sets it.
    /// </summary>
    private string filePath;

    public GameObject screenshotPreviewObject;
    public Renderer screenshotPreviewObjectRend;
    
    public GameObject saveSuccessful;
    public GameObject savePending;
    public GameObject saveFailed;
    public GameObject imageProcessing;

    public AudioClip shutterSound;

    public Texture watermark;
    public Texture watermark2;

    /// <summary>
    /// Whether the screen was landscape at the last capture, or at Awake before any capture;
    /// LateUpdate compares it with the current orientation.
    /// </summary>
    bool startHorz;

    // Use this for initialization
    void Awake () {
        startHorz = Screen.width > Screen.height;
        instance = this;
        ssIndex = PlayerPrefs.GetInt ("ssIndex", 0);
    }

    public void CaptureScreenshotShowPrompt () {
        StartCoroutine (ProcessScreenshot ());
    }

    
    public void SaveLocal () { 
        // For Android
        if (File.Exists (filePath)) { 
            EtceteraAndroid.saveImageToGallery(filePath, "Dorvivia");
        }
        // Shown whether or not the file existed and was copied to the gallery.
        saveSuccessful.SetActive (true);
    }

    public void SaveFacebook () {
        // Offline posts fail at once, before the pending indicator is shown.
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            saveFailed.SetActive (true);
            return;
        }
        savePending.SetActive (true);
				// A missing session and missing publish permission both go through LoginToPublish,
				// which skips the login step when the session is already valid.
				if (!SocialController.IsFacebookValid () || !SocialController.HasPublishPermissionFacebook ()) {
				LoginToPublish ();
        } else {
					StartCoroutine (PostImageFacebook ());
        }
    }

		IEnumerator PostImageFacebook () {
        // Waits one frame, then yields each frame until the encoder reports isDone before taking
        // the bytes.
        yield return 0;
			// Encodes whatever texture the preview material holds, at quality 100, so
			// ProcessScreenshot must have loaded one first.
			JPGEncoder jpgEncoder = new JPGEncoder ((Texture2D)screenshotPreviewObjectRend.material.mainTexture, 100);
			while (!jpgEncoder.isDone) {
				yield return 0;
			}
        byte[] bytes = jpgEncoder.GetBytes ();
        Facebook.instance.postImage (bytes, facebookFlavorText, (string err, object o) => HandlePost (err, o));
    }
    void LoginToPublish () {
				if (!SocialController.IsFacebookValid ()) {
                // Handlers are attached before the login UI opens, and each one detaches both, so
                // a login attempt reaches at most one of them.
                FacebookManager.loginFailedEvent += onFacebookLoginFailed;
                FacebookManager.preLoginSucceededEvent += onFacebookLoginSuccess;
                SocialController.ShowLoginFacebook ();
        } else {
            onFacebookLoginSuccess ();
        }
    }
    
    void onFacebookLoginFailed (Prime31.P31Error obj) {
        FacebookManager.loginFailedEvent -= onFacebookLoginFailed;
        FacebookManager.preLoginSucceededEvent -= onFacebookLoginSuccess;
        
        savePending.SetActive (false);
        saveFailed.SetActive (true);
    }

    void onFacebookLoginSuccess () {
        FacebookManager.loginFailedEvent -= onFacebookLoginFailed;
        FacebookManager.preLoginSucceededEvent -= onFacebookLoginSuccess;
				if (!SocialController.HasPublishPermissionFacebook ()) {
						// Publish permission is requested again; the result goes to
						// onReauthorizeSuccess or onReauthorizeFailed, and each of these detaches
						// both handlers.
						SocialController.ReauthPublishFacebook ();
            FacebookManager.reauthorizationSucceededEvent += onReauthorizeSuccess;
            FacebookManager.reauthorizationFailedEvent += onReauthorizeFailed;
        } else {
            onReauthorizeSuccess ();
        }
    }
    

    void onReauthorizeSuccess () {
        FacebookManager.reauthorizationSucceededEvent -= onReauthorizeSuccess;
        FacebookManager.reauthorizationFailedEvent -= onReauthorizeFailed;
			StartCoroutine (PostImageFacebook ());
    }
    void onReauthorizeFailed (Prime31.P31Error obj) {
        FacebookManager.reauthorizationSucceededEvent -= onReauthorizeSuccess;
        FacebookManager.reauthorizationFailedEvent -= onReauthorizeFailed;
        
        savePending.SetActive (false);
        saveFailed.SetActive (true);
    }
    
    public void HandlePost (string message, object result) {
        savePending.SetActive (false);
        
        // A non-empty error string means failure. On success the result is cast to a dictionary,
        // and its "id" entry is appended to the address opened in the web view.
        if (!string.IsNullOrEmpty (message)) {
            Debug.Log ("err: " + message);
            saveFailed.SetActive (true);
            return;
        } 

        var sb = new StringBuilder ("Post Results\n");
        var dict = result as Dictionary<string, object>;
        foreach (var i in dict.Keys) {
            sb.Append (i);
            sb.Append (" : ");
            sb.Append (dict [i]);
            sb.AppendLine ();
        }

        EtceteraAndroid.showWebView ("https://facebook.com/" + dict ["id"]);
    }

    public void ClosePrompt () {
        savePending.SetActive (false);
        saveSuccessful.SetActive (false);
        saveFailed.SetActive (false);
        // Any running slide is stopped first so two tweens do not overlap; the panel moves to
        // local Y 1200 over one second, and ProcessScreenshot later moves it back to 0.
        iTween.Stop (gameObject);
        iTween.MoveTo (gameObject, iTween.Hash ("position", transform.localPosition.WithY (1200f), "time", 1, "islocal", true));
    }

    IEnumerator ProcessScreenshot () {
        imageProcessing.SetActive (true);
        // Waits for unused assets to be unloaded before the capture starts.
        yield return Resources.UnloadUnusedAssets ();
        NGUITools.PlaySound (shutterSound);
        // Saved immediately so a crash mid-capture does not reuse the same number. With index 7
        // the file is DorviviaScreenshot007.png.
        ssIndex++;
        PlayerPrefs.SetInt ("ssIndex", ssIndex);
        PlayerPrefs.Save ();
        yield return null;
        fileName = string.Format ("DorviviaScreenshot{0:000}.png", ssIndex);
        // Application.CaptureScreenshot is given only fileName, and the loop below waits for the
        // file at this persistentDataPath location.
        filePath = Application.persistentDataPath + "/" + fileName;

        Camera uiCam = UICamera.mainCamera;

        // The UI camera is switched off so the prompt and buttons stay out of the capture, and it
        // is switched back on right after the capture call.
        uiCam.enabled = false;

        // Watermark rectangles are 100 by 60 pixels, 120 pixels in from the right edge and stacked
        // 60 pixels apart. On a 1920 by 1080 screen they start at (1800, 1000) and (1800, 940).
        Rect drawPosition = new Rect (Screen.width - 120, Screen.height - 80, 100, 60);
        Rect drawPosition2 = new Rect (Screen.width - 120, Screen.height - 140, 100, 60);

        yield return new WaitForEndOfFrame (); //Wait until all rendering is done
        // Drawn after rendering ends and before the capture call, so the watermarks are part of
        // the captured frame.
        Graphics.DrawTexture (drawPosition, watermark);
        Graphics.DrawTexture ( drawPosition2, watermark2);

        // Records this capture's orientation for LateUpdate.
        startHorz = Screen.width > Screen.height;
        Application.CaptureScreenshot (fileName);
        uiCam.enabled = true;

        Debug.Log ("Capture");
			// The file appears after the capture call returns, so the coroutine polls each frame
			// until it exists.
			while (!File.Exists (filePath)) {
            yield return null;
			}

        Debug.Log ("Loading");

        // Starts at screen size; LoadImageIntoTexture replaces that with the PNG's own size.
        Texture2D tex2D = new Texture2D (Screen.width, Screen.height);
        WWW www = new WWW ("file://" + filePath);
        while (!www.isDone) {
            yield return null;

        }
        www.LoadImageIntoTexture (tex2D);
        screenshotPreviewObjectRend.material.mainTexture = tex2D;

        Debug.Log ("Finish Screen Capture");
        iTween.Stop (gameObject);
        // Slides the panel to local Y 0 to show the preview, then hides the processing indicator.
        iTween.MoveTo (gameObject, iTween.Hash ("position", transform.localPosition.WithY (0f), "time", 1, "islocal", true));
        imageProcessing.SetActive (false);
    }
    
    
    
    void LateUpdate () {
        // When the orientation differs from the capture's, the preview turns to Euler (0, -90, 90)
        // and its size fractions scale by aspect. A 1920 by 1080 capture now shown at 1080 by 1920
        // gives width 0.075 × 1920 / 1080 ≈ 0.133 and height 0.075 × 1080 / 1920 ≈ 0.042. When
        // orientations match, it uses Euler (90, 180, 0) and 0.075 for both.
        if (startHorz) {
            if (Screen.width < Screen.height) {
                screenshotPreviewObject.transform.localRotation = Quaternion.Euler (0, -90, 90);
                screenshotPreviewObject.GetComponent<ResizeByScreen> ().percentWidth = 0.075f * Screen.height / Screen.width;
                screenshotPreviewObject.GetComponent<ResizeByScreen> ().percentHeight = 0.075f * Screen.width / Screen.height;
            } else {
                screenshotPreviewObject.transform.localRotation = Quaternion.Euler (90, 180, 0);
                screenshotPreviewObject.GetComponent<ResizeByScreen> ().percentWidth = 0.075f;
                screenshotPreviewObject.GetComponent<ResizeByScreen> ().percentHeight = 0.075f;
            }
        } else {
            if (Screen.width < Screen.height) {
                screenshotPreviewObject.transform.localRotation = Quaternion.Euler (90, 180, 0);
                screenshotPreviewObject.GetComponent<ResizeByScreen> ().percentWidth = 0.075f;
                screenshotPreviewObject.GetComponent<ResizeByScreen> ().percentHeight = 0.075f;
            } else {
                screenshotPreviewObject.transform.localRotation = Quaternion.Euler (0, -90, 90);
                screenshotPreviewObject.GetComponent<ResizeByScreen> ().percentWidth = 0.075f * Screen.height / Screen.width;
                screenshotPreviewObject.GetComponent<ResizeByScreen> ().percentHeight = 0.075f * Screen.width / Screen.height;
            }			
        }	
    }
    

		
}
