using UnityEngine;
using Util;

public class VRCameraShake : MonoBehaviour {

    public float speed = 1f;
    private float magnitude = 1f;
    /// <summary>
    /// Starting elapsed at or above duration keeps the camera at rest until Shake is called.
    /// </summary>
    private float elapsed = 1f;
	public float duration = 0.5f;
	private float randomStart;

    // Update is called once per frame
    void Update () {

        if (elapsed < duration)
		{
            elapsed += Time.deltaTime;
            float percentComplete = elapsed / duration;

            // We want to reduce the shake from full power to 0 starting half way through
            float damper = 1.0f - Mathf.Clamp(2.0f * percentComplete - 1.0f, 0.0f, 1.0f);

            // Calculate the noise parameter starting randomly and going as fast as speed allows
            float alpha = randomStart + speed * percentComplete;
			
			// map noise to [-1, 1]
			float x = Noise.GetNoise(alpha, 0.0, 0.0) * 2.0f - 1.0f;
			float y = Noise.GetNoise(0.0, alpha, 0.0) * 2.0f - 1.0f;
			float z = Noise.GetNoise(0.0, 0.0, alpha) * 2.0f - 1.0f;
			
			x *= magnitude * damper;
			y *= magnitude * damper;
			z *= magnitude * damper;
			
			// Overwrites localPosition, so this must sit on a child whose rest pose is zero.
			transform.localPosition = new Vector3(x, y, z);
        }
        else
		{
            if (transform.localPosition != Vector3.zero)
			{
                transform.localPosition = Vector3.zero;
            }
        }
    }
	
	public void Shake(float _magnitude)
	{
	    magnitude = _magnitude;
	    elapsed = 0.0f;
		// Integer Range gives a whole number from -1000 to 999, so each shake samples a different
		// noise stretch.
		randomStart = Random.Range (-1000, 1000);
	}
}
