/*
 * Shows one data node in a full-screen 3D viewer: the node's title, fun fact and narration fill
 * the UI, and its model or scene prefab is loaded from Resources under a pivot that can be rotated
 * and zoomed. SetNode and SetNodeLabel are the static entry points and both route through the
 * shared non-tutorial instance. SetNodeInternal chooses the first view by calling OnSelectModel,
 * OnSelectScene or OnSelectVideo. Drag and pinch move handlers are subscribed only when a gesture
 * begins outside the info panels, and they are removed when it ends. LateUpdate repositions the
 * pivot for screen orientation and panel visibility, and playing narration lowers both the app
 * music and the model's own sound.
 */
using UnityEngine;
using System;
using System.Collections;

public class Viewer : MonoBehaviour
{
    /// <summary>
    /// Neither Awake nor the lookup in i stores a tutorial viewer here.
    /// </summary>
    private static Viewer instance;
    
    public DataNode activeNode;
    
    public UILabel nameLabel;
    public UILabel descriptionLabel;
    public UILabel descriptionHeaderLabel;
    public GameObject audioPlaybackButton;
    public UISprite modelBtnSprite;
    public UISprite sceneBtnSprite;
    public GameObject modelBtnSprite_Vert;
    public GameObject sceneBtnSprite_Vert;
    public GameObject[] videoBtnSprite;
    public Transform objectPivot;
    private PositionByScreen objectPivotPositionByScreen;
    public GameObject infoPanels;
    
    public GameObject camPanel;
    public GameObject bgPanel;
    
    public GameObject[] labelToggleButtons;
    
    /// <summary>
    /// A tutorial viewer skips Start and LateUpdate and is never registered as the shared instance.
    /// </summary>
    public bool isTutorialViewer = false;
    
    [HideInInspector]
    public UIWidget modelBtnText, sceneBtnText;
    bool isPlaying = false;
    
    /// <summary>
    /// Resources folder prefix read by SpawnObject; OnSelectModel and OnSelectScene switch it
    /// before they spawn, so it must be set before SpawnObject runs.
    /// </summary>
    string resourcesLoadPrefix = "_Viewer_Platter/";
    
    public static Viewer i
    {
        get
        {
            if (instance == null)
            {
                // When nothing has registered yet, every Viewer is scanned, including inactive
                // ones and assets; the last non-tutorial one found is kept, and null is returned
                // if there is none.
                foreach (Viewer viewer in (Viewer[])FindObjectsOfTypeIncludingAssets(typeof(Viewer)))
                {
                    Debug.Log(viewer);
                    
                    if (!viewer.isTutorialViewer)
                    {
                        instance = viewer;
                    }
                }
            }
            
            return instance;
        }
        set
        {
            instance = value;
        }
    }
    
    void Awake()
    {
        if (!isTutorialViewer)
        {
            // Registering in Awake lets i return this viewer without the scan.
            i = this;
        }
    }
    
    /// <summary>
    /// True only while the shared viewer is active in the hierarchy; the tracked-image handler
    /// skips showing its own model while this holds.
    /// </summary>
    public static bool isActive
    {
        get
        {
            return i != null && i.gameObject.activeInHierarchy;
        }
    }
    
    void Update()
    {
        if (AppMusic.i)
        {
            // Music drops to 0.25 while this viewer's own source plays and returns to 0.75
            // otherwise; OnDisable restores it as well, because Update stops running once the
            // viewer is disabled.
            AppMusic.i.SetVolume(audio.isPlaying ? 0.25f : 0.75f);
        }
    }
    
    void LateUpdate()
    {
        if (isTutorialViewer)
        {
            return;
        }
        
        // The pivot's screen offset and scale depend on orientation and panel visibility: with
        // panels shown, landscape puts the model at X -0.2 and portrait at Y 0.175, both at scale
        // 1; with panels hidden it is centred at 1.25. A square screen takes the portrait branch.
        if (Screen.width > Screen.height)
        {
            if (infoPanels.activeSelf)
            {
                // Values are written only when the offset differs, so the scale is reset only on a
                // layout change and a pinch zoom otherwise survives from frame to frame.
                if (objectPivotPositionByScreen.positionByX != -0.2f || objectPivotPositionByScreen.positionByY != 0f)
                {
                    objectPivotPositionByScreen.positionByX = -0.2f;
                    objectPivotPositionByScreen.positionByY = 0f;
                    objectPivot.transform.localScale = Vector3.one;
                }
            }
            else
            {
                if (objectPivotPositionByScreen.positionByX != 0f || objectPivotPositionByScreen.positionByY != 0f)
                {
                    objectPivotPositionByScreen.positionByX = 0f;
                    objectPivotPositionByScreen.positionByY = 0f;
                    objectPivot.transform.localScale = Vector3.one * 1.25f;
                }
            }
        }
        else
        {
            if (infoPanels.activeSelf)
            {
                if (objectPivotPositionByScreen.positionByX != 0f || objectPivotPositionByScreen.positionByY != 0.175f)
                {
                    objectPivotPositionByScreen.positionByX = 0f;
                    objectPivotPositionByScreen.positionByY = 0.175f;
                    objectPivot.transform.localScale = Vector3.one;
                }
            }
            else
            {
                if (objectPivotPositionByScreen.positionByX != 0f || objectPivotPositionByScreen.positionByY != 0f)
                {
                    objectPivotPositionByScreen.positionByX = 0f;
                    objectPivotPositionByScreen.positionByY = 0f;
                    objectPivot.transform.localScale = Vector3.one * 1.25f;
                }
            }
        }
    }
    
    void Start()
    {
        if (isTutorialViewer)
        {
            return;
        }
        
        // Caches the pivot's layout component used by LateUpdate and the text widget under each
        // mode button (its first child); the vertical info panel copies its colours from these
        // widgets.
        objectPivotPositionByScreen = objectPivot.GetComponent<PositionByScreen>();
        modelBtnText = modelBtnSprite.transform.GetChild(0).gameObject.GetComponent<UIWidget>();
        sceneBtnText = sceneBtnSprite.transform.GetChild(0).gameObject.GetComponent<UIWidget>();
    }
    
    void OnEnable()
    {
        FingerGestures.OnDragBegin += HandleFingerGesturesOnDragBegin;
        FingerGestures.OnPinchBegin += HandleFingerGesturesOnPinchBegin;
        
        // Ending a drag or pinch removes its move handler, so moves are handled only between a
        // begin that passed the region test and the matching end.
        FingerGestures.OnDragEnd += fingerPos =>
        {
            FingerGestures.OnDragMove -= OnFingerDragMove;
        };
        FingerGestures.OnPinchEnd += (fingerPos1, fingerPos2) =>
        {
            FingerGestures.OnPinchMove -= OnPinchMove;
        };
    }
    
    void OnDisable()
    {
        // Move handlers are removed here too, in case the viewer is disabled in the middle of a
        // gesture, before the end event arrives.
        FingerGestures.OnDragMove -= OnFingerDragMove;
        FingerGestures.OnPinchMove -= OnPinchMove;
        
        FingerGestures.OnDragBegin -= HandleFingerGesturesOnDragBegin;
        FingerGestures.OnPinchBegin -= HandleFingerGesturesOnPinchBegin;
        
        if (AppMusic.i)
        {
            AppMusic.i.SetVolume(0.75f);
        }
    }

    void HandleFingerGesturesOnPinchBegin (Vector2 fingerPos1, Vector2 fingerPos2)
    {
        if (enabled == false)
        {
            return;
        }
        
        // A gesture moves the model only when the panels are hidden, or when the fingers are left
        // of 60% of the width in landscape, or above 40% of the height in portrait. On a square
        // screen neither test matches, so while the panels are shown no pinch or drag starts.
        if (infoPanels.activeSelf == false || 
            (Screen.width > Screen.height && fingerPos1.x < Screen.width * 0.6f && fingerPos2.x < Screen.width * 0.6f) ||
            (Screen.height > Screen.width && fingerPos1.y > Screen.height * 0.4f && fingerPos2.y > Screen.height * 0.4f))
        {
            FingerGestures.OnPinchMove += OnPinchMove;
        }
    }

    void HandleFingerGesturesOnDragBegin (Vector2 fingerPos, Vector2 startPos)
    {
        if (infoPanels.activeSelf == false ||
            (Screen.width > Screen.height && fingerPos.x < Screen.width * 0.6f)||
            (Screen.height > Screen.width && fingerPos.y > Screen.height * 0.4f))
        {
            FingerGestures.OnDragMove += OnFingerDragMove;
        }
    }
    
    void OnFingerDragMove(Vector2 fingerPos, Vector2 delta)
    {
        // Both axes divide by screen width, so a full-width drag turns the pivot 360 degrees; on a
        // 1000-pixel-wide screen a delta.x of -250 gives x = 90 degrees about world up, while
        // vertical drags tilt the pivot about its own right axis.
        float x = -360.0f * delta.x / Screen.width;
        float y = 360.0f * delta.y / Screen.width;
        objectPivot.Rotate(Vector3.up * x, Space.World);
        objectPivot.Rotate(Vector3.right * y, Space.Self);
    }
    
    void OnPinchMove(Vector2 fingerPos1, Vector2 fingerPos2, float delta)
    {
        // Each unit of pinch delta changes the scale by 0.001, so scale 1 with delta 200 becomes
        // 1.2; the upper bound is 4 in landscape and 2 in portrait, and the lower bound is 0.1.
        float scale = objectPivot.transform.localScale.x;
        if (Screen.width > Screen.height)
        {
            scale = Mathf.Clamp(scale + delta * 0.001f, 0.1f, 4f);
        }
        else
        {
            scale = Mathf.Clamp(scale + delta * 0.001f, 0.1f, 2f);
        }
        objectPivot.transform.localScale = Vector3.one * scale;
    }
    
    void OnPlayVoiceover()
    {
        // The same action toggles narration off and on.
        if (audio.isPlaying)
        {
            audio.Stop();
        }
        else
        {
            audio.Play();
            // isPlaying is checked again because Play does nothing without a clip; only real
            // playback starts the pulse and lowers the model's sources to a tenth, which
            // PulseAudioButton later multiplies back by ten.
            if (audio.isPlaying)
            {
                StartCoroutine(PulseAudioButton());
                foreach (AudioSource source in objectPivot.GetComponentsInChildren<AudioSource>())
                {
                    source.volume *= 0.1f;
                }
            }
        }
    }
    
    IEnumerator PulseAudioButton()
    {
        UISprite sprite = audioPlaybackButton.GetComponentInChildren<UISprite>();
        // Tint of 20% green mixed with 80% white.
        sprite.color = Color.green * 0.2f + Color.white * 0.8f;
        // Taken before OnPlayVoiceover ducks them, so a model spawned later is not raised.
        AudioSource[] duckedSources = objectPivot.GetComponentsInChildren<AudioSource>();
        
        float start = Time.realtimeSinceStartup;

        while (audio.isPlaying)
        {
            // The sine is shifted by three half-pi, so val is 0 at t = 0, reaches 1 after one
            // second and returns to 0 at two seconds, giving a button scale between 1 and 1.2;
            // real time keeps the pulse independent of Time.timeScale.
            float val = Mathf.Sin((Time.realtimeSinceStartup - start) * Mathf.PI + Mathf.PI * 3f / 2f) * 0.5f + 0.5f;
            audioPlaybackButton.transform.localScale = Vector3.one * (1f + val * 0.2f);
            yield return null;
        }
        
        start = Time.realtimeSinceStartup;
        
        // The loop also ends if narration starts again, leaving the button's scale and tint to the
        // new pulse.
        while (audio.isPlaying == false && audioPlaybackButton.transform.localScale != Vector3.one)
        {
            // Each frame the enlargement above 1 shrinks by 0.2 times the seconds since narration
            // stopped; that time keeps accumulating, so the shrink speeds up, and once val reaches
            // 0 the button snaps to scale 1 and turns white.
            float val = audioPlaybackButton.transform.localScale.x - 1f;
            val -= (Time.realtimeSinceStartup - start) * 0.2f;
            
            if (val <= 0f)
            {
                val = 1f;
                audioPlaybackButton.transform.localScale = Vector3.one;
                sprite.color = Color.white;
                break;
            }
            
            audioPlaybackButton.transform.localScale = Vector3.one * (1f + val);
            yield return null;
        }
        
        // Reverses the 0.1 ducking from OnPlayVoiceover on the sources it ducked that still exist.
        // This runs even when the loop ends because narration restarted.
        foreach (AudioSource source in duckedSources)
        {
            if (source != null)
                source.volume *= 10f;
        }
    }
    
    void OnCloseViewer()
    {
        // Hiding the object triggers OnDisable, which drops the gesture handlers and restores the
        // music volume.
        gameObject.SetActive(false);
        foreach (UIToggle toggle in objectPivot.GetComponentsInChildren<UIToggle>())
        {
            toggle.value = false;
        }
        
        descriptionLabel.text = descriptionHeaderLabel.text = String.Empty;
    }
    
    void OnTakePicture()
    {
        SocialPictureSharing.instance.CaptureScreenshotShowPrompt();
    }
    
    /// <summary>
    /// Model mode shows the label toggle buttons, marks the model button as chosen (white
    /// background, orange text) and greys out the scene button, then loads from the toy folder.
    /// </summary>
    void OnSelectModel()
    {
        foreach (GameObject go in labelToggleButtons)
        {
            go.SetActive(true);
        }
        
        modelBtnSprite.color = Color.white;
        modelBtnSprite.transform.GetChild(0).GetComponent<UIWidget>().color = new Color(1, 0.5f, 0, 1);
        
        sceneBtnSprite.color = new Color(0.5f, 0.5f, 0.5f, 1);
        sceneBtnSprite.transform.GetChild(0).GetComponent<UIWidget>().color = Color.white;
        
        resourcesLoadPrefix = "_Viewer_Toy/";
        
        SpawnObject(activeNode.modelPrefab);
    }
    
    void OnSelectScene()
    {
        foreach (GameObject go in labelToggleButtons)
        {
            go.SetActive(false);
        }
        
        modelBtnSprite.color = new Color(0.5f, 0.5f, 0.5f, 1);
        modelBtnSprite.transform.GetChild(0).GetComponent<UIWidget>().color = Color.white;
        
        sceneBtnSprite.color = Color.white;
        sceneBtnSprite.transform.GetChild(0).GetComponent<UIWidget>().color = new Color(1, 0.5f, 0, 1);
        
        resourcesLoadPrefix = "_Viewer_Platter/";
        
        SpawnObject(activeNode.scenePrefab);
        
        // Must run after SpawnObject, which resets the pivot's rotation to identity; the scene is
        // shown tilted 15 degrees about X.
        objectPivot.transform.localRotation = Quaternion.Euler(-15, 0, 0);
    }
    
    void SpawnObject(string prefabName)
    {
        try
        {
            // GetChild throws when the pivot has no child, for example before the first spawn; the
            // exception is only logged. Only the first child is removed, so the pivot is expected
            // to hold a single spawned object.
            Destroy(objectPivot.GetChild(0).gameObject);
        }
        catch (Exception e)
        {
            Debug.Log("no children to destroy\n\n" + e);
        }

        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        
        // Rotation and scale are reset so the new object does not inherit the previous one's drag
        // or pinch.
        objectPivot.transform.rotation = Quaternion.identity;
        objectPivot.transform.localScale = Vector3.one;
        
        GameObject resourceGo = Resources.Load(resourcesLoadPrefix + prefabName, typeof(GameObject)) as GameObject;
        GameObject obj = Instantiate(resourceGo) as GameObject;
        // Assigning a parent keeps the instance's world pose, so the prefab's local rotation,
        // position and scale are copied afterwards to place it relative to the pivot as it was
        // authored.
        obj.transform.parent = objectPivot;
        obj.transform.localRotation = resourceGo.transform.localRotation;
        obj.transform.localPosition = resourceGo.transform.localPosition;
        obj.transform.localScale = resourceGo.transform.localScale;
        
        obj.SetLayerRecursively(9);
        // Every spawn puts the fun fact back in the description, replacing any label info.
        descriptionHeaderLabel.text = "Fun Fact";
        SetDescriptionText(activeNode.funFact);
        
        audioPlaybackButton.SetActive(true);
    }
    
    void OnSelectTitle()
    {
        Debug.Log("Title");
        audio.PlayOneShot(activeNode.nameAudio);
    }
    
    void OnSelectVideo()
    {
        if (isPlaying == false)
        {
            // isPlaying blocks a second video coroutine until the first one finishes.
            StartCoroutine(PlayVideoCo());
        }
    }
    
    IEnumerator PlayVideoCo()
    {
        isPlaying = true;
        yield return null;
        
        if (activeNode.videoName != string.Empty)
        {
            // The node's videoName is rewritten in place to "Videos/<name>.m4v"; the Contains
            // check stops a later call from adding the prefix again, and after a copy the field
            // holds the full persistent path.
            if (activeNode.videoName.Contains("Videos") == false)
            {
                activeNode.videoName = "Videos/" + activeNode.videoName + ".m4v";
            }

            // A path containing "://" is a URL rather than a plain folder, so the file is first
            // copied into persistent storage and played from there.
            if (Application.streamingAssetsPath.Contains("://"))
            {
                yield return StartCoroutine(CopyVideoCo());
            }
            
            Handheld.PlayFullScreenMovie(activeNode.videoName, Color.black, FullScreenMovieControlMode.CancelOnInput);
        }
        
        isPlaying = false;
    }
    
    IEnumerator CopyVideoCo()
    {
        string oldPath = activeNode.videoName;
        // The copy uses the same relative path under persistentDataPath.
        string newPath = System.IO.Path.Combine(Application.persistentDataPath, oldPath);
        
        // A copy left by an earlier run is reused.
        if (System.IO.File.Exists(newPath))
        {
            activeNode.videoName = newPath;
            yield break;
        }

        
        if (!System.IO.Directory.Exists(Application.persistentDataPath + "/Videos/")) 
        {
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/Videos/");
        }

        string existPath = System.IO.Path.Combine(Application.streamingAssetsPath, oldPath);
        WWW www = new WWW(existPath);
        float startTime = Time.realtimeSinceStartup;
        // The read is abandoned after 5 seconds of real time; videoName then keeps its relative
        // path for playback.
        while (www.isDone == false)
        {
            if (Time.realtimeSinceStartup - startTime > 5f)
            {
                Debug.Log("timed out");
                yield break;
            }
            yield return null;
        }

        // videoName is switched only when the read finished.
        activeNode.videoName = newPath;
        System.IO.File.WriteAllBytes(newPath, www.bytes);
    }
    
    void EnlargeZoom()
    {
        // Hiding infoPanels makes LateUpdate centre the pivot at scale 1.25; ResetZoom reverses
        // this.
        infoPanels.SetActive(false);
        bgPanel.SetActive(false);
        camPanel.SetActive(true);
    }
    
    void ResetZoom()
    {
        infoPanels.SetActive(true);
        bgPanel.SetActive(true);
        camPanel.SetActive(false);
    }
    
    public static void SetNode(DataNode dn)
    {
        // A null node is ignored.
        if (dn == null) return;
        i.SetNodeInternal(dn);
    }
    
    void SetNodeInternal(DataNode dn)
    {
        NGUITools.PlaySound(dn.nameAudio);
        // The viewer is activated before anything else, because OnSelectVideo starts a coroutine,
        // which needs an active object, and OnEnable subscribes the gesture begin handlers.
        if (gameObject.activeSelf == false)
        {
           gameObject.SetActive(true);
        }
        
        activeNode = dn;
        nameLabel.text = dn.title;

        SetDescriptionText(dn.funFact);
        

        // The fun-fact narration is loaded but stopped, so it plays only through OnPlayVoiceover.
        audio.clip = dn.audioFunFact;
        audio.Stop();
        
        switch (dn.startWith)
        {
            case DataNode.FirstItem.Model:
                OnSelectModel();
                break;
            case DataNode.FirstItem.Scene:
                OnSelectScene();
                break;
            // Starting with a video still spawns the model first, so the viewer has a model loaded
            // when the video starts.
            case DataNode.FirstItem.Video:
                OnSelectModel();
                OnSelectVideo();
                break;
        }
        
        // Ends with the panels shown, undoing any EnlargeZoom left from a previous node.
        ResetZoom();
    }
    
    public static void SetNodeLabel(LabelNode ln)
    {
        i.SetNodeLabelInternal(ln);
    }
    
    void SetNodeLabelInternal(LabelNode ln)
    {
        // A label of another node switches to that node first, which respawns that node's default
        // prefab.
        if (activeNode != ln.parentNode)
        {
            SetNode(ln.parentNode);
        }

        // Choosing a label whose info is already shown switches back to the fun fact; otherwise
        // the label's info is shown. Because texts are compared, two labels with identical info
        // act as the same choice.
        if (descriptionLabel.text == ln.info)
        {
            SetDescriptionText(activeNode.funFact);
            audioPlaybackButton.SetActive(true);
            descriptionHeaderLabel.text = "Fun Fact";
            
            // Here the toggle on the label's own object is set on and other toggles with the same
            // name off; the branch below does the reverse, and toggles with other names are
            // cleared in both branches.
            foreach (UIToggle toggle in objectPivot.GetComponentsInChildren<UIToggle>())
            {
                if (toggle.name == ln.name)
                {
                    toggle.value = (ln.gameObject == toggle.gameObject);
                }
                else
                {
                    toggle.value = false;
                }
            }
        }
        else
        {
            SetDescriptionText(ln.info);
            audioPlaybackButton.SetActive(false);
            
            // The header takes the text of the first UILabel under the label object, and narration
            // stops because the audio button is hidden while label info is shown.
            descriptionHeaderLabel.text = ln.gameObject.GetComponentInChildren<UILabel>().text;
            
            if (audio.isPlaying)
            {
                audio.Stop();
            }
            
            foreach (UIToggle toggle in objectPivot.GetComponentsInChildren<UIToggle>())
            {
                if (toggle.name == ln.name)
                {
                    toggle.value = !(ln.gameObject == toggle.gameObject);
                }
                else
                {
                    toggle.value = false;
                }
            }
        }
    }
    
    void SetDescriptionText(string newText)
    {
        // The collider is sized to the label and centred half a width to the right and half a
        // height down, so a 300 by 120 label gives centre (150, -60); width and height are
        // integers, so odd sizes are truncated. ResetPosition then scrolls the panel back to its
        // start for the new text.
        UIPanel parentPanel = descriptionLabel.transform.parent.GetComponent<UIPanel>();
        UIDraggablePanel panelDrag = parentPanel.GetComponent<UIDraggablePanel>();
        BoxCollider labelBox = descriptionLabel.GetComponent<BoxCollider>();
        descriptionLabel.text = newText;
        labelBox.size = new Vector3(descriptionLabel.width, descriptionLabel.height, 0);
        labelBox.center = new Vector3(descriptionLabel.width / 2, -descriptionLabel.height / 2, 0);
        panelDrag.ResetPosition();
    }
    
}
