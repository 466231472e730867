using UnityEngine;

// A really simple script that posterizes the screen to a liner palette.
[ExecuteInEditMode]
[AddComponentMenu("Colorful/Posterize")]
public class CC_Posterize : CC_Base
{
    #region Members
    // The number of levels for the coloring
    public int levels = 4;
    #endregion

    #region Methods
    // This function copies the source render texture to the destination texture,
    // modifying colors in the channels via the shader
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // Set levels
        material.SetFloat("_levels", levels);

        // Blit to shader
        Graphics.Blit(source, destination, material);
    }
    #endregion
}
