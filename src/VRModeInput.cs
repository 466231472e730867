/*
 * Handles taps in the VR explore scene: a tap that misses the UI and hits a DataNode hands it to
 * Viewer and pauses the dinosaur animations. It also toggles tap-me hints and outlines on the
 * VRDinoColliders found when enabled. SkipFingerUp suppresses taps until LateUpdate clears the
 * flag at the end of that frame.
 */
using UnityEngine;

public class VRModeInput : MonoBehaviour {

    public GameObject ExploreUI;
    VRDinoColliders[] colliders;
    public GameObject[] tapMeObjects;

	public GameObject[] dinosaurAnimations;

    public GameObject tutorialObject;

    public Light shadowLight;


    public bool skipFingerUp;

    VRDinoColliders lastOutlineObj;
	/// <summary>
	/// Starts true so the first ToggleDinosaurAnimations pauses the animations.
	/// </summary>
	bool dinoAnimPlaying = true;

	// Use this for initialization
	void Start () {
        shadowLight.shadows = Options.shadowsEnabled ? LightShadows.Soft : LightShadows.None;
	
		// With no current UIToggle the value counts as true, so hints show and outlines are drawn.
		ToggleTapMe ();
	}
    
    void OnTap(Vector2 _fingerPos) {
        if ( Viewer.isActive || skipFingerUp) {
            return;
        }

        // Any hit from the UI camera ray means the tap landed on UI. Both rays use the mouse
        // position, not the finger position passed in.
        if (Physics.Raycast(UICamera.mainCamera.ScreenPointToRay(Input.mousePosition))) {
            return;
        } 

        if (Camera.main) {
            RaycastHit hit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            {
                Debug.Log("hit");
                DataNode node = hit.collider.gameObject.GetComponent<DataNode>();
                if (node != null)
                {
                    Viewer.SetNode(node);
										// Forcing true before the toggle leaves the animations
										// paused whatever their previous state.
										dinoAnimPlaying = true;
					ToggleDinosaurAnimations ();
                }
            }	
        }
    }

    public void SkipFingerUp() {
        skipFingerUp = true;
    }
	
	// Update is called once per frame
	void Update () {
        ExploreUI.SetActive(!Viewer.isActive);
    }
    
    void LateUpdate () {
        skipFingerUp = false;
    }

    void OnEnable () {
        // The collider list is captured once per enable, so colliders created later are not
        // outlined or reset.
        colliders = FindObjectsOfType(typeof(VRDinoColliders)) as VRDinoColliders[];
        FingerGestures.OnTap += OnTap;
    }
    
    void OnDisable () {
        FingerGestures.OnTap -= OnTap;
    }

    public void DestroyTutorial() {
        SkipFingerUp();
        Destroy(tutorialObject);
    }


    //Raycast from the camera and see if we hit DinoColliders to set their outline around them
    void CheckCameraDirection()
    {
        RaycastHit hit;
        // Screen-centre ray: a hit VRDinoColliders gets the 0.0125 outline and every other cached
        // one gets 0. A ray that hits nothing leaves lastOutlineObj unchanged, so the previous
        // outline stays.
        if (Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0)),out hit))
        {
            VRDinoColliders dino = hit.collider.gameObject.GetComponent<VRDinoColliders>();
            if (dino != null)
            {
                lastOutlineObj = dino;
                lastOutlineObj.SetOutline(.0125f); 
            }
            else
            {
                lastOutlineObj = null;
            } 
        } 

        foreach(VRDinoColliders vrdino in colliders)
        {
            if (vrdino != lastOutlineObj)
            {
                vrdino.SetOutline(0);
            }
        }
    }

	public void ToggleDinosaurAnimations() {
	    dinoAnimPlaying = !dinoAnimPlaying;
	    foreach(GameObject dinoAnim in dinosaurAnimations) {
	        foreach(AnimationState animState in dinoAnim.animation) {
	            animState.speed =  (dinoAnimPlaying ? 1: 0);
            }
        }
        
	}

	public void ToggleTapMe () {
		foreach (GameObject go in tapMeObjects) {
			// Toggle on gives hints shown, override off and outline 0.0125; toggle off gives hints
			// hidden, override on and outline 0.
			go.SetActive(UIToggle.current ? UIToggle.current.value : true);
		}
		foreach(VRDinoColliders dino in colliders) {
			dino.overrideOutline = !(UIToggle.current ? UIToggle.current.value : true);
			dino.SetOutline((UIToggle.current ? UIToggle.current.value : true) ? 0.0125f : 0);
		}
	}

    public void BackToMainMenu () {
        Application.LoadLevel("MemoryDumpScene");
    }
}
