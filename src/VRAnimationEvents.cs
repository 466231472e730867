/*
 * Relays animation-event calls to the GameObjects in animationObjects through SendMessage, which
 * reaches any receiver method of the sent name and stays silent when none exists. Targets come
 * from a fixed slot, a passed index, or the index stored by SetObject.
 */
using UnityEngine;

public class VRAnimationEvents : MonoBehaviour {

	public GameObject[] animationObjects;
	
	public float roarBlurSeconds;

	/// <summary>
	/// Slot used by PlaySound, Play2DSound and SpecialFunction; it stays 0 until SetObject is
	/// called, so the event calling SetObject must fire before those.
	/// </summary>
	private int cIndex;
	
	public void PlayAnimationOn_00(string _animName){
		// False for an unassigned or destroyed object, which leads to the error log; an array
		// shorter than the slot number throws before this check.
		if (animationObjects[0]) {
			animationObjects[0].SendMessage ("PlayAnimation", _animName, SendMessageOptions.DontRequireReceiver);
		} else {
			Debug.LogError("Cannot play animation, target object '00' doesn't exist!");		
		}		
	}
	
	public void PlayAnimationOn_01(string _animName){
		if (animationObjects[1]) {
			animationObjects[1].SendMessage("PlayAnimation", _animName, SendMessageOptions.DontRequireReceiver);
		} else {
			Debug.LogError("Cannot play animation, target object '01' doesn't exist!");		
		}		
	}
	
	public void PlayAnimationOn_02(string _animName){
		if (animationObjects[2]) {
			animationObjects[2].SendMessage("PlayAnimation", _animName, SendMessageOptions.DontRequireReceiver);
		} else {
			Debug.LogError("Cannot play animation, target object '02' doesn't exist!");		
		}		
	}
	
	public void PlayAnimationOn_03(string _animName){
		if (animationObjects[3]) {
			animationObjects[3].SendMessage("PlayAnimation", _animName, SendMessageOptions.DontRequireReceiver);
		} else {
			Debug.LogError("Cannot play animation, target object '03' doesn't exist!");		
		}		
	}
	
	public void Roar(int _index){
		animationObjects[_index].SendMessage ("Roar", roarBlurSeconds, SendMessageOptions.DontRequireReceiver);
	}

	public void SetObject(int _index){
		cIndex = _index;
	}

	public void PlaySound(int _index){
		animationObjects[cIndex].SendMessage("PlaySound", _index, SendMessageOptions.DontRequireReceiver);
	}

	public void Play2DSound(int _index){
		animationObjects[cIndex].SendMessage("Play2DSound", _index, SendMessageOptions.DontRequireReceiver);
	}	
	
	public void SpecialFunction(string _functionName){
		animationObjects[cIndex].SendMessage (_functionName, SendMessageOptions.DontRequireReceiver);
	}
}
