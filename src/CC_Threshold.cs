using UnityEngine;

// A simple effect that thresholds the screen
[ExecuteInEditMode]
[AddComponentMenu("Colorful/Threshold")]
public class CC_Threshold : CC_Base
{
    #region Members
    // The amount of thresholding
    public float threshold = 128.0f;
    #endregion

    #region Methods
    // The OnRenderImage function copies the source render texture to destination
    // render texture, applying the Threshold material during the process. 
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // Threshold
        material.SetFloat("_threshold", threshold / 255.0f);

        // Blit
        Graphics.Blit(source, destination, material);
    }
    #endregion
}
