using UnityEngine;

// An effect the simply sharpens the screen.
[ExecuteInEditMode]
[AddComponentMenu("Colorful/Sharpen")]
public class CC_Sharpen : CC_Base
{
    #region Members
    // The strength of the sharpening
    public float strength = 0.6f;

    // The amount of clamping
    public float clamp = 0.05f;
    #endregion

    #region Methods
    // The OnRenderImage function copies the source render texture to destination
    // render texture, applying the sharpen material during the process. 
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // A zero strength skips the shader and does a plain copy.
        if (strength == 0)
        {
            Graphics.Blit(source, destination);
        }
        else
        {
            // These are one-pixel steps in UV space, for example 1/1920 ≈ 0.00052 on a 1920-wide
            // screen.
            material.SetFloat("_px", 1.0f / Screen.width);
            material.SetFloat("_py", 1.0f / Screen.height);
            material.SetFloat("_strength", strength);
            material.SetFloat("_clamp", clamp);
            Graphics.Blit(source, destination, material);
        }
    }
    #endregion
}
