using UnityEngine;

// A simple radial blur based on sampling effect
[ExecuteInEditMode]
[AddComponentMenu("Colorful/Radial Blur")]
public class CC_RadialBlur : CC_Base
{
    #region Members
    // The amount of radial blurring to apply
    public float amount = 0.1f;

    // The location of the blur center
    public Vector2 center = new Vector2(0.5f, 0.5f);

    // The number of samples to use
    public int quality = 1;
    #endregion

    #region Methods
    // The OnRenderImage function copies the source render texture to destination
    // render texture, applying the radial blur material during the process. 
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // Pass in material variables
        material.SetFloat("amount", amount);
        material.SetVector("center", center);

        // Render
        if (amount == 0)
        {
            Graphics.Blit(source, destination);
        }
        else
        {
            // quality is passed as the shader pass index, so it must name a pass that exists in
            // the material.
            Graphics.Blit(source, destination, material, quality);
        }
    }
    #endregion
}
