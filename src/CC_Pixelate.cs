using UnityEngine;

// A simple effect that pixelates the screen
[ExecuteInEditMode]
[AddComponentMenu("Colorful/Pixelate")]
public class CC_Pixelate : CC_Base
{
    #region Members
    // The pixelation scale
    public float scale = 80.0f;
    #endregion

    #region Methods
    // The OnRenderImage function copies the source render texture to destination
    // render texture, applying the pixelation material during the process. 
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // Scale
        material.SetFloat("_scale", scale);

        // Blit to shader
        Graphics.Blit(source, destination, material);
    }
    #endregion
}
