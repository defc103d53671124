/*
 * Runs every rendered camera image through the assigned material as a full-screen pass, also in
 * edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ImageEffectApplier : MonoBehaviour
{
    public Material material;

    void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
        if (!material)
            return;

        Graphics.Blit(src, dst, material);
    }
}
