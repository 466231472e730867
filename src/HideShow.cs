/*
 * On click, deactivates every non-null object in HideThese and then activates every non-null one
 * in ShowThese, so an object listed in both ends up active.
 */
using UnityEngine;

public class HideShow : MonoBehaviour {
	public GameObject[] HideThese;
	public GameObject[] ShowThese;
	
	public void OnClick(){
		foreach(GameObject h in HideThese){
			if(h){
				h.SetActive(false);
			}
		}
		foreach(GameObject s in ShowThese){
			if(s){
				s.SetActive(true);
			}
		}
	}
}
