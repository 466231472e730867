/*
 * Sets the _Outline shader float on each listed renderer, zeroed when overrideOutline is set and
 * scaled by outlineStrengthModifier, and reactivates myTapMe every frame it is inactive.
 */
using UnityEngine;

public class VRDinoColliders : MonoBehaviour {
	
	// An array of all renderers this dino object has to handle
	public Renderer[] affectedRenderers;
	public GameObject myTapMe;
	
	public bool overrideOutline;
	public float outlineStrengthModifier = 1f;
	
	public void SetOutline(float _outlineStrength) {
		
		if(overrideOutline){
			_outlineStrength = 0f;
		}
		
		foreach (Renderer renderChild in affectedRenderers) {		
			renderChild.material.SetFloat("_Outline", _outlineStrength * outlineStrengthModifier);
		}
	}
	
	void Update(){
		if(!myTapMe.activeSelf){
			myTapMe.SetActive(true);
		}
	}
}
