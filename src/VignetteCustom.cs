using UnityEngine;

/// <summary>
/// Vignette image effect on the player's camera, switched on while looking through the scope.
/// </summary>
public class VignetteCustom : MonoBehaviour
{
    public Material VignetteMaterial;

    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        Graphics.Blit(src, dest, VignetteMaterial, 0);
    }
}
