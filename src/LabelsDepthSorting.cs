using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rewrites UIPanel depths every frame so that nearer panels draw on top.
/// </summary>
[ExecuteInEditMode]
public class LabelsDepthSorting : MonoBehaviour {
	public int startDepth = 0;
	int count;
	public bool refresh;						// Toggle this if you spawn objects after Awake() has run.

	/// <summary>
	/// Only panels present when GetPanels runs are sorted, so spawned panels need refresh set.
	/// </summary>
	private List<UIPanel> panels;			// These are found in the heirachy when the script starts.
	
	void Awake()
	{
		GetPanels();
	}
	
	void GetPanels()
	{
		panels = new List<UIPanel>();
		
		//Find an array of all UIPanels under object
		panels.AddRange(gameObject.GetComponentsInChildren<UIPanel>());
		// Stored count lets Update notice list changes, but it only differs if panels is rebuilt
		// elsewhere.
		count = panels.Count;
	}
	
	void Update()
	{
		if ( refresh || count != panels.Count ) {
			refresh = false;
			GetPanels();
		}

		// With the viewer active the camera is fixed, so panels are ordered by world z alone; the
		// parameters are swapped so higher z gets lower depth.
		if ( Viewer.i != null && Viewer.i.gameObject.activeSelf ) {
			panels.Sort( delegate(UIPanel y, UIPanel x) {  
				Vector3 xp = x.transform.position; 
				return  ( xp.z ).CompareTo( y.transform.position.z ); 
			});
			
		} else { // The further the label from the camera, the less deep it is.
			panels.Sort(delegate(UIPanel x, UIPanel y) { 
				// Compares squared distances to avoid square roots; the order is the same as for
				// true distances.
				return Vector3.SqrMagnitude( Camera.main.transform.position - y.transform.position ).CompareTo( Vector3.SqrMagnitude( Camera.main.transform.position - x.transform.position ) ); 
			});
		}

		for (int i = 0; i < panels.Count; i++){ // Apply the depth in that order
			// Example: startDepth 10 with three panels gives depths 10, 11 and 12.
			panels[i].depth = startDepth + i;
		}
	}
}
