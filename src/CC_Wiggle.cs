using UnityEngine;

// An effect that nudges the texture up and down to create an artistic effect
[ExecuteInEditMode]
[AddComponentMenu("Colorful/Wiggle")]
public class CC_Wiggle : CC_Base
{
    #region Members
    // The current offset due to time
    public float timer = 0;

    // The speed of time
    public float speed = 1.0f;

    // The amount of wiggling to accomplish
    public float scale = 12.0f;
    #endregion

    #region Methods
    // Advance the timer every frame
    void Update()
    {
        // Scaling by deltaTime keeps the wiggle rate independent of frame rate; a speed of 0
        // freezes the effect.
        timer += speed * Time.deltaTime;
    }

    // The OnRenderImage function copies the source render texture to destination
    // render texture, applying the wiggle material during the process. 
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // Set vars
        material.SetFloat("_timer", timer);
        // timer only grows, so the shader receives an ever-increasing time value.
        material.SetFloat("_scale", scale);

        // Convert
        Graphics.Blit(source, destination, material);
    }
    #endregion
}
