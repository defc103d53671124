/*
 * Swaps the inside and outside renderers' main textures whenever the game manager reports a new
 * phase.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextureChanger : MonoBehaviour
{
    public List<Texture2D> inside = new List<Texture2D>();
    public List<Texture2D> outside = new List<Texture2D>();

    public List<Renderer> insideRenderers = new List<Renderer>();
    public List<Renderer> outsideRenderers = new List<Renderer>();

    void Start()
    {
        GameManager.Instance.OnPhaseChange += Instance_OnPhaseChange;
    }

    private void Instance_OnPhaseChange(int phase)
    {
        // Phases count from 1, so phase 1 uses index 0, and each list needs at least as many
        // textures as there are phases.
        insideRenderers.ForEach(r => r.material.mainTexture = inside[phase - 1]);
        outsideRenderers.ForEach(r => r.material.mainTexture = outside[phase - 1]);
    }
}
