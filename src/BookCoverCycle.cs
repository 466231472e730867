using UnityEngine;

// Cycles between the prefabs shown on a tracked image target
public class BookCoverCycle : MonoBehaviour, ITrackableEventHandler {

    // The prefab names to cycle through
    public string[] PrefabCycles;

    // Index of the prefab currently shown
    private static int index = 0;
    /// <summary>
    /// Index and active model are static, so every target shares one cycle and one shown model.
    /// </summary>
    private static GameObject activeCycle = null;
    private GameObject myTapMe;
    private AudioClip trackingBoop;
    public static BookCoverCycle instance = null;

	// Function that acts as the "Next" button. When the button is clicked, the following function will execute
	public void Next()
	{
		// Ensures that when the end of a list is reached, the prefab cycle will reset back to the beginning
		index++;
        // Wraps the index back into range. An empty array divides by zero here.
        index %= PrefabCycles.Length;

		// This destroys the model that is currently shown
        if (activeCycle != null)
            Destroy(activeCycle);

        // Odd indices load from the toy folder and even ones from the platter folder, so the names
        // in PrefabCycles must alternate to match.
        string loadPrefix = ((index % 2) == 1) ? "_Page_Toy/" : "_Page_Platter/";
        
        // This instantiates a new 3D model and positions it on the image target
        activeCycle = Instantiate(Resources.Load(loadPrefix + PrefabCycles[index])) as GameObject;
        
        if (loadPrefix.Contains("Toy"))
        {
            // Toy prefabs are expected to contain Scale/Labels. The labels are hidden on the page.
            activeCycle.transform.FindChild("Scale").FindChild("Labels").gameObject.SetActive(false);
        }
        
        activeCycle.transform.position = transform.position;
        activeCycle.transform.rotation = transform.rotation;
        activeCycle.transform.parent = transform;
        activeCycle.transform.localScale = Vector3.one;
        
        if (activeCycle.audio)
        {
            activeCycle.audio.Play();
        }
        
        // Runs after Destroy, which only takes effect at the end of the frame.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
    
    public void Show()
    {
        // Stepping back one lets Next reload the current index. From 0 this gives -1 and then 0,
        // since the increment runs before the wrap.
        index--;
        Next();
    }
    
    public void Stop()
    {
        if (activeCycle != null)
            Destroy(activeCycle);
        activeCycle = null;
    }
    
    public static bool isTracking
    {
        get { return activeCycle != null && activeCycle.activeSelf; }
    }
    
    void Start()
    {
        // The last target to start becomes instance.
        instance = this;
        GetComponent<TrackableBehaviour>().RegisterTrackableEventHandler(this);
        trackingBoop = Resources.Load("TrackingBoop") as AudioClip;
        myTapMe = transform.Find("TapMe").gameObject;
        myTapMe.SetActive(false);
    }
    
    public void OnTrackableStateChanged(
			TrackableBehaviour.Status previousStatus,
			TrackableBehaviour.Status newStatus)
	{
		// Detected, tracked and extended tracking all count as visible, and every other status
		// counts as lost.
		if (newStatus == TrackableBehaviour.Status.DETECTED ||
			newStatus == TrackableBehaviour.Status.TRACKED ||
			newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
		{
			// Show the model when the target is found, unless the viewer is open
			if (Viewer.isActive == false)
			{
				OnTrackingFound();
			}
		}
		else
		{
			// Remove the model when the target is lost
			OnTrackingLost();
		}
	}
	
	void OnTrackingFound()
	{
        // A model already shown on this target is kept when the status only moves between found
        // states.
        if (activeCycle == null || activeCycle.transform.parent != transform)
            Show();
        
        NGUITools.PlaySound(trackingBoop, 1f);
        
        // Subscriptions pair with OnTrackingLost; removing first keeps a second found without a
        // lost in between from subscribing twice.
        FingerGestures.OnPinchMove -= HandleFingerGesturesOnPinchMove;
        FingerGestures.OnDragMove -= HandleFingerGesturesOnDragMove;
        FingerGestures.OnPinchMove += HandleFingerGesturesOnPinchMove;
        FingerGestures.OnDragMove += HandleFingerGesturesOnDragMove;
        if (myTapMe != null)
            myTapMe.SetActive(true);
    }
    
    void OnTrackingLost()
	{
        Stop();
        FingerGestures.OnPinchMove -= HandleFingerGesturesOnPinchMove;
        FingerGestures.OnDragMove -= HandleFingerGesturesOnDragMove;
        if (myTapMe != null)
            myTapMe.SetActive(false);
    }
    
    private void HandleFingerGesturesOnDragMove (Vector2 fingerPos, Vector2 delta)
    {
        float x = -delta.x / Screen.width;
        // Scaled by frame time and Rad2Deg, so the spin depends on frame rate rather than mapping
        // one drag to a fixed angle.
        activeCycle.transform.Rotate(Vector3.up, 360.0f * Time.deltaTime * x * Mathf.Rad2Deg);
    }

    private void HandleFingerGesturesOnPinchMove (Vector2 fingerPos1, Vector2 fingerPos2, float delta)
    {
        float scale = activeCycle.transform.localScale.x;
        // A pinch the width of the screen changes scale by 1, clamped to 0.25–2.
        scale = Mathf.Clamp(scale + delta / Screen.width, 0.25f, 2.0f);
        activeCycle.transform.localScale = Vector3.one * scale;
    }
}
