/*
 * A serializable entry that AnimationController reads to set clip speeds on the sceneDino at
 * dinoIndex.
 */
using UnityEngine;

[System.Serializable]
public class AnimationSpeedArray {
	public int dinoIndex;
	public float[] animationSpeeds;
	public string[] animationNames;
}
