using UnityEngine;

// An effect that adjusts the vibrance per pixel
[ExecuteInEditMode]
[AddComponentMenu("Colorful/Vibrance")]
public class CC_Vibrance : CC_Base
{
    #region Members
    // The amount to adjust the channels by
    public float amount = 0;
    #endregion

    #region Methods
    // The OnRenderImage function copies the source render texture to destination
    // render texture, applying the vibrance material during the process. 
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (amount == 0)
        {
            Graphics.Blit(source, destination);
        }
        else
        {
            // Scales the inspector value down, so an amount of 50 reaches the shader as 1.0.
            material.SetFloat("_amount", amount * 0.02f);
            Graphics.Blit(source, destination, material);
        }
    }
    #endregion
}
