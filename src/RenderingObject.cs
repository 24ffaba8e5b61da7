using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Wraps one renderer of a character: it keeps the default (skin) material and shadow mode, swaps
/// in a temporary material (invisibility) and puts the default back. A line renderer keeps its
/// colour through a swap.
/// </summary>
public class RenderingObject : ScriptableObject
{
    public bool matManContollable;
    public Renderer myRend;

    private Material defaultMaterial;
    private Material changedMaterial;
    private ShadowCastingMode defaultShadowCastingMode;
    private int colorPropertyId;
    private bool isLineRenderer;
    private Color lineColor;

    public void Initialize(bool _matManContollable, Renderer _renderer, Material _changedMaterial, int _colorPropertyId, bool _isLineRenderer)
    {
        matManContollable = _matManContollable;
        myRend = _renderer;
        colorPropertyId = _colorPropertyId;
        isLineRenderer = _isLineRenderer;

        defaultMaterial = myRend.sharedMaterial;
        defaultShadowCastingMode = myRend.shadowCastingMode;

        if (isLineRenderer && defaultMaterial != null)
        {
            lineColor = defaultMaterial.GetColor(colorPropertyId);
        }

        if (_changedMaterial != null)
        {
            ChangeMaterial(_changedMaterial, false);
        }
    }

    /// <summary>
    /// Only controllable renderers take a new skin. While a temporary material is shown, the new
    /// default waits for ResetMaterial.
    /// </summary>
    public void SetDefaultMaterial(Material material)
    {
        if (!matManContollable || material == null)
        {
            return;
        }

        defaultMaterial = material;

        if (changedMaterial == null && myRend != null)
        {
            myRend.material = defaultMaterial;
        }
    }

    public void ChangeMaterial(Material mat, bool forceDisableShadows)
    {
        if (myRend == null)
        {
            return;
        }

        // A renderer the skin does not control (the weapon) may have had its material changed since it was wrapped.
        if (changedMaterial == null && !matManContollable) defaultMaterial = myRend.sharedMaterial;
        changedMaterial = mat;
        myRend.material = mat;

        if (isLineRenderer)
        {
            myRend.material.SetColor(colorPropertyId, lineColor);
        }

        if (forceDisableShadows)
        {
            myRend.shadowCastingMode = ShadowCastingMode.Off;
        }
    }

    public void ResetMaterial()
    {
        if (myRend == null)
        {
            return;
        }

        changedMaterial = null;
        myRend.material = defaultMaterial;
        myRend.shadowCastingMode = defaultShadowCastingMode;
    }
}
